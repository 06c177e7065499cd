// Engine rules that the jobs rest on: path finding and the view scale.
using welleren.troll;
using Xunit;

// One game runs in the process, and its state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoulsRescue.Tests
{
    /// <summary>
    /// Engine-level tests that need no running game. They check the Pathfinder on small hand-drawn
    /// grids and Troll.set_scale on a made-up window size. Pathfinder results are read as the steps
    /// after the start cell, given in map coordinates: the grid is placed at a window offset and
    /// indexed [y, x].
    /// </summary>
    public class EngineTests
    {
        // 0 free, 1 blocked; indexed [y, x].
        static int[,] grid(params string[] rows)
        {
            // The size is taken from the first row, so every row is expected to be at least as
            // long. A '#' means blocked and any other character means free.
            int[,] g = new int[rows.Length, rows[0].Length];
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[0].Length; x++) g[y, x] = rows[y][x] == '#' ? 1 : 0;
            return g;
        }

        [Fact]
        public void path_goes_around_a_wall_and_ends_on_the_goal()
        {
            // The wall blocks the direct way from (0, 3) to (2, 3), so the path goes up column 0,
            // across row 0, down column 4, and left along row 2.
            int[,] env = grid(
                ".....",
                ".###.",
                ".#...",
                ".#...");
            Pathfinder pf = new Pathfinder();
            // The arguments are env, the window origin (0, 0), its width 5 and height 4, then
            // start and goal.
            Assert.True(pf.path(env, 0, 0, 5, 4, new PathPoint(0, 3), new PathPoint(2, 3)));
            foreach (PathPoint p in pf.result) Assert.Equal(0, env[p.y, p.x]);
            // Orthogonal mode: consecutive cells differ by exactly one in x or y.
            for (int i = 1; i < pf.result.Count; i++)
                Assert.Equal(1, System.Math.Abs(pf.result[i].x - pf.result[i - 1].x) + System.Math.Abs(pf.result[i].y - pf.result[i - 1].y));
            PathPoint last = pf.result[pf.result.Count - 1];
            Assert.Equal((2, 3), (last.x, last.y));
            // Tracing the route gives 13 cells from (0, 3) to (2, 3). The result holds 12, because
            // the start cell is not included.
            Assert.Equal(12, pf.result.Count);
        }

        [Fact]
        public void diagonal_path_is_shorter_and_a_window_offset_gives_map_coordinates()
        {
            int[,] env = grid("....", "....", "....", "....");
            Pathfinder pf = new Pathfinder();
            pf.diag_mode = true;
            // The grid sits at map offset (10, 20), so (10, 20) is its corner. Three diagonal
            // steps reach (13, 23), giving 3 cells, with the start left out.
            Assert.True(pf.path(env, 10, 20, 4, 4, new PathPoint(10, 20), new PathPoint(13, 23)));
            Assert.Equal(3, pf.result.Count);
            Assert.Equal((13, 23), (pf.result[2].x, pf.result[2].y));
        }

        [Fact]
        public void enclosed_goal_is_refused_but_a_blocked_goal_is_reached()
        {
            int[,] env = grid(
                "..#..",
                "..#..",
                "..#..");
            Pathfinder pf = new Pathfinder();
            pf.diag_mode = true;
            // The '#' column x = 2 splits the grid in two, so (4, 2) cannot be reached: the call
            // returns false and the result is empty.
            Assert.False(pf.path(env, 0, 0, 5, 3, new PathPoint(0, 0), new PathPoint(4, 2)));
            Assert.Empty(pf.result);
            // A closed door or a creature on the goal: the path still leads up to it.
            Assert.True(pf.path(env, 0, 0, 5, 3, new PathPoint(0, 0), new PathPoint(2, 2)));
            // The goal (2, 2) is itself blocked, so the path ends on (1, 1), which is diagonally
            // next to it in diagonal mode.
            Assert.Equal((1, 1), (pf.result[pf.result.Count - 1].x, pf.result[pf.result.Count - 1].y));
            // A goal outside the 5 x 3 window is refused.
            Assert.False(pf.path(env, 0, 0, 5, 3, new PathPoint(0, 0), new PathPoint(9, 9)));
        }

        [Fact]
        public void set_scale_clamps_and_sizes_the_view()
        {
            // Troll's settings are static and shared with the running game, so they are saved here
            // and put back at the end.
            TrollGame.Param game_param = Troll.param;
            int game_scale = Troll.scale, game_uiscale = Troll.uiscale;
            Troll.param = new TrollGame.Param { WindowsWidth = 1280, WindowsHeight = 720 };
            Troll.min_scale = 1;
            Troll.uiscale = 2;
            // With a 1280 x 720 window at scale 3, ScaledWidth is 1280 / 3 ≈ 426.67 and
            // HalfScaledHeight is 720 / 3 / 2 = 120. The UI size uses uiscale 2: 640 x 360.
            Troll.set_scale(3);
            Assert.Equal(3, Troll.scale);
            Assert.Equal(1280f / 3, Troll.param.ScaledWidth, 3);
            Assert.Equal(120f, Troll.param.HalfScaledHeight, 3);
            Assert.Equal((640, 360), (Troll.UIWidth, Troll.UIHeight));
            // Out-of-range scales are clamped: 0 rises to min_scale 1 and 40 falls to 10.
            Troll.set_scale(0);
            Assert.Equal(1, Troll.scale);
            Troll.set_scale(40);
            Assert.Equal(10, Troll.scale);
            Troll.param = game_param;
            Troll.uiscale = game_uiscale;
            // The saved scale is applied again only when the game had set a param, so that
            // set_scale runs with the real window size.
            if (game_param != null) Troll.set_scale(game_scale);
        }
    }
}
