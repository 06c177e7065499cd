// A* path search over a grid of 0 (free) and 1 (blocked) cells.
using System;
using System.Collections.Generic;

namespace welleren.troll
{
	public class PathPoint
	{
		public int x = 0;
		public int y = 0;

		public PathPoint() { }

		public PathPoint(int x, int y)
		{
			this.x = x; this.y = y;
		}
	}

	public class Pathfinder
	{
		// Allows the four diagonal steps.
		public bool diag_mode = false;

		// The steps after the start, up to the goal; a blocked goal is left out (the path ends beside it).
		public List<PathPoint> result = new List<PathPoint>();

		static int[] vx = { 0, 1, 0, -1, 1, 1, -1, -1 };
		static int[] vy = { -1, 0, 1, 0, -1, 1, 1, -1 };

		/// <summary>
		/// env is indexed [y, x] from the window's corner (x, y) of size w by h; from and to are in
		/// map coordinates. The goal may itself be blocked (a door, an entity): it still counts as reached,
		/// the path ending beside it.
		/// </summary>
		public bool path(int[,] env, int x, int y, int w, int h, PathPoint from, PathPoint to)
		{
			result.Clear();
			int sx = from.x - x, sy = from.y - y;
			int gx = to.x - x, gy = to.y - y;
			if (!inside(env, w, h, sx, sy) || !inside(env, w, h, gx, gy)) return false;
			if (sx == gx && sy == gy) return true;

			int[,] cost = new int[h, w];
			int[,] parent = new int[h, w];
			for (int j = 0; j < h; j++)
				for (int i = 0; i < w; i++) { cost[j, i] = int.MaxValue; parent[j, i] = -1; }

			PriorityQueue<int, int> open = new PriorityQueue<int, int>();
			cost[sy, sx] = 0;
			open.Enqueue(sy * w + sx, heuristic(sx, sy, gx, gy));
			int dirs = diag_mode ? 8 : 4;
			while (open.Count > 0)
			{
				int id = open.Dequeue();
				int cx = id % w, cy = id / w;
				if (cx == gx && cy == gy)
				{
					for (int p = id; p != sy * w + sx; p = parent[p / w, p % w])
						result.Insert(0, new PathPoint(p % w + x, p / w + y));
					if (env[gy, gx] != 0) result.RemoveAt(result.Count - 1);
					return true;
				}
				for (int d = 0; d < dirs; d++)
				{
					int nx = cx + vx[d], ny = cy + vy[d];
					if (!inside(env, w, h, nx, ny)) continue;
					bool goal = nx == gx && ny == gy;
					if (env[ny, nx] != 0 && !goal) continue;
					int c = cost[cy, cx] + (d < 4 ? 10 : 14);
					if (c >= cost[ny, nx]) continue;
					cost[ny, nx] = c;
					parent[ny, nx] = id;
					open.Enqueue(ny * w + nx, c + heuristic(nx, ny, gx, gy));
				}
			}
			return false;
		}

		bool inside(int[,] env, int w, int h, int i, int j)
		{
			return i >= 0 && j >= 0 && i < w && j < h && j < env.GetLength(0) && i < env.GetLength(1);
		}

		int heuristic(int x1, int y1, int x2, int y2)
		{
			int dx = Math.Abs(x1 - x2), dy = Math.Abs(y1 - y2);
			if (!diag_mode) return (dx + dy) * 10;
			return 10 * Math.Max(dx, dy) + 4 * Math.Min(dx, dy);
		}
	}
}
