// The map the generator builds and the cell rules the world rests on.
using System.Collections.Generic;
using System.Linq;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;
using Xunit;

namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class WorldTests
    {
        GameFixture g;
        /// <summary>
        /// Every test in the "game" collection shares one fixture, so the game is built once and
        /// each test must leave it usable for the others.
        /// </summary>
        public WorldTests(GameFixture g) { this.g = g; g.ensure_game(); }

        [Fact]
        public void crypt_floor_rooms_are_walled_linked_and_connected()
        {
            MapBase floor = Dungeon.instance[1];
            int w = Dungeon.instance.w, h = Dungeon.instance.h;
            // Entry d holds the index of the reverse direction, e.g. direction 0 pairs with 2 and
            // 4 with 6, so following d and then opposite[d] must lead back to the starting cell.
            int[] opposite = { 2, 3, 0, 1, 6, 7, 4, 5 };
            int floors = 0;
            // The border row and column are skipped, so every visited cell is expected to have all
            // eight neighbours to dereference.
            for (int y = 1; y < h - 1; y++)
                for (int x = 1; x < w - 1; x++)
                {
                    Cell c = floor[x, y];
                    for (int d = 0; d < 8; d++) Assert.Same(c, c.neighbors[d].neighbors[opposite[d]]);
                    if (!c.floor) continue;
                    floors++;
                    // A floor cell may touch only floor, wall or a door, which is what keeps rooms
                    // closed off.
                    foreach (Cell n in c.neighbor_list) Assert.True(n.floor || n.wall || n.any_door);
                }

            // Every floor cell is reached from the start through floors and doors.
            HashSet<Cell> seen = new HashSet<Cell>();
            Queue<Cell> todo = new Queue<Cell>();
            todo.Enqueue(floor[floor.StartX, floor.StartY]);
            while (todo.Count > 0)
            {
                Cell c = todo.Dequeue();
                // A cell can be queued twice before it is dequeued, so Add returning false drops
                // the repeat.
                if (!seen.Add(c)) continue;
                // Only the first four directions are followed, so reachability never counts a step
                // through directions 4 to 7.
                for (int d = 0; d < 4; d++)
                {
                    Cell n = c.neighbors[d];
                    // Neighbours can be null, so edge cells are checked before use.
                    if (n != null && (n.floor || n.any_door) && !seen.Contains(n)) todo.Enqueue(n);
                }
            }
            int reached = 0;
            foreach (Cell c in seen) if (c.floor) reached++;
            Assert.True(floors > 100);
            // Equal counts mean no floor cell is cut off from the start.
            Assert.Equal(floors, reached);

            // A map image with floor on its edge builds too: the edge cell has no neighbour there.
            uint wall = 0xFF3C3C3C, ground = 0xFF003C00;
            welleren.troll.TrollTexture map = new welleren.troll.TrollTexture(3, 3);
            // Each pixel becomes four bytes, and the ground value fills the first two pixels of
            // the middle row, so column 0 of row 1 is floor.
            map.set_data(new uint[] { wall, wall, wall, ground, ground, wall, wall, wall, wall }.SelectMany(System.BitConverter.GetBytes).ToArray());
            Assert.True(new FloorEntrance(9, map)[0, 1].floor);
        }

        [Fact]
        public void a_door_blocks_the_player_only_while_closed()
        {
            Cell door = null;
            for (int y = 0; y < Dungeon.instance.h && door == null; y++)
                for (int x = 0; x < Dungeon.instance.w && door == null; x++)
                    if (Dungeon.instance[1][x, y].door != null) door = Dungeon.instance[1][x, y];
            Assert.NotNull(door);
            // The door state is saved and restored at the end, because later tests see the same
            // map.
            bool was_open = door.door.Opened;
            door.door.change_state(0, false);
            Assert.True(door.PlayerDontPassWOEntities);
            Assert.True(door.MonsterDontPassWOEntities);
            door.door.change_state(1, false);
            Assert.False(door.PlayerDontPassWOEntities);
            door.door.change_state(was_open ? 1 : 0, false);
        }

        [Fact]
        public void loot_on_the_players_cell_goes_to_the_item_bar_and_then_the_bag()
        {
            Cell cell = Dungeon.instance[Player.instance.CX, Player.instance.CY];
            int before = cell.get_items_count();
            int in_bag = Player.instance.Bag.get_qty("reag_bp");
            // A stack of three counts as one entry on the cell.
            cell.push_loot(new Item(ItemType.get("reag_bp"), 3));
            Assert.Equal(before + 1, cell.get_items_count());

            WinCellItems bar = (WinCellItems)Gui.instance["cellitems"];
            // The bar has to load the cell's items before LOOT_ALL can move them into the bag.
            bar.get_from_cell();
            g.press(USERINPUT.LOOT_ALL);
            Assert.Equal(0, cell.get_items_count());
            Assert.Equal(in_bag + 3, Player.instance.Bag.get_qty("reag_bp"));
        }
    }
}
