/*
 * Builds a dungeon floor from an RGBA image instead of generating one. Each opaque pixel colour
 * marks its cell as floor, wall, door, lit floor or start point. A flood fill from the plain floor
 * pixels then groups connected floor into rooms and tags touching walls and doors with each room's
 * bit, and fill_rooms_gen turns those bits into room floor, door and wall lists. The layout comes
 * from the image, so the generation steps of the base class do nothing here.
 */
using System;
using welleren.troll;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace welleren.soulsrescue.roguelike.zone
{
	class FloorBitmap : MapBase
	{
		/// <summary>
		/// Stored row by row with 4 bytes per pixel, so it needs at least w * h * 4 bytes.
		/// </summary>
		private byte[] bitmap = null;

		public FloorBitmap(string spritename, byte[] bitmap, int w, int h, int id)
			: base(spritename, w, h, id)
		{
			this.bitmap = bitmap;
			// detect_rooms adds the rooms it finds to this generator, so the generator must exist
			// first.
			gen = new GeneratorDungeon(cells, cells1d, w, h);

			detect_rooms();
		}

		public override bool generate(int room_count = 0)
		{
			int count = 0;

			// Lists the cells in row order, skipping any that are not wall, door or floor; the
			// array is sized w * h, so it can hold every cell.
			cells_inuse = new Cell[w * h];
			for (int i = 0; i < h; i++)
			{
				for (int j = 0; j < w; j++)
				{
					Cell c = cells[i][j];
					if (!c.wall && !c.any_door && !c.floor)
						continue;
					cells_inuse[count++] = c;
				}
			}
			cells_inuse_count = count;

			return true;
		}

		protected void get_rgba(int x, int y, ref int r, ref int g, ref int b, ref int a)
		{
			// The pixel index is (y * w + x) * 4, e.g. w = 10, x = 3, y = 2 gives 92.
			int i = y * w * 4 + x * 4;
			r = bitmap[i];
			g = bitmap[i + 1];
			b = bitmap[i + 2];
			a = bitmap[i + 3];
		}
		protected void detect_rooms()
		{
			Dictionary<ulong, RoomGen> rooms = new Dictionary<ulong, RoomGen>();
			List<PointF> pts = new List<PointF>();
			int r = 0, g = 0, b = 0, a = 0;

			for (int i = 0; i < h; i++)
			{
				for (int j = 0; j < w; j++)
				{
					get_rgba(j, i, ref r, ref g, ref b, ref a);
					Cell c = this[j, i];
					// Pixels that are not fully opaque, and opaque black ones, leave their cell
					// unchanged.
					if (a == 255)
					{
						if (r == 0 && g == 60 && b == 0)
						{
							// Only this colour seeds the room fill; other floor colours join a
							// room only when the fill reaches them.
							pts.Add(new PointF(j, i));
							c.floor = true;
						}
						else if (r == 60 && g == 60 && b == 60)
						{
							c.wall = true;
						}
						else if (r == 150 && g == 150 && b == 150)
						{
							c.any_door = true;
						}
						else if (r == 255 && g == 255 && b == 0)
						{
							c.any_light = true;
							c.floor = true;
						}
						else if (r == 0 && g == 255 && b == 255)
						{
							start_x = j;
							// The start point is placed one row above the marked pixel.
							start_y = i - 1;
							
							c.floor = true;
						}
						else if (r > 0 || g > 0 || b > 0)
						{
							c.floor = true;
						}
					}
				}
			}

			// Runs after all cells are marked, so the in-use list sees the final flags.
			generate();

			List<PointF> inqueue = new List<PointF>();
			PointF p = null;
			int room_index = 0;

			while (pts.Count > 0)
			{
				PointF pt = pts[0];
				pts.RemoveAt(0);
				Cell c = this[(int)pt.x, (int)pt.y];
				// A seed that an earlier fill reached is skipped, so each connected floor area
				// makes one room.
				if (c.done)
				{
					continue;
				}
				inqueue.Add(pt);
				RoomGen rg1 = new RoomGen(room_index, 0, 0);
				rg1.broom_id[room_index] = true;
				rooms.Add((ulong)room_index, rg1);
				while (inqueue.Count > 0)
				{
					p = inqueue[0];
					inqueue.RemoveAt(0);
					int px = (int)p.x;
					int py = (int)p.y;
					Cell c1 = this[px, py];
					for (int i = 0; i < 4; i++)
					{
						Cell n = c1.neighbors[i];
						// A cell on the image border has no neighbour on that side.
						if (n == null) continue;
						// Only floor cells are queued, but every neighbour, walls and doors
						// included, is marked done and tagged with the room. A door between two
						// rooms is tagged by both fills and so carries both bits.
						if (!n.done && n.floor)
							inqueue.Add(new PointF(n.X, n.Y));
						n.done = true;

						n.broom_id[room_index] = true;
						if (!n.rooms.Contains(rg1))
							n.rooms.Add(rg1);
					}
				}

				room_index++;
			}

			// add floors and walls to each room
			fill_rooms_gen(rooms);
		}
		private void fill_rooms_gen(Dictionary<ulong, RoomGen> rooms)
		{
			for (int i = 0; i < h; i++)
			{
				for (int j = 0; j < w; j++)
				{
					Cell c = this[j, i];
					if (c.floor)
					{
						foreach (RoomGen rg in c.rooms)
							rg.floors.Add(new PathPoint(j, i));
					}
					else if (c.any_door)
					{
						foreach (RoomGen rg in rooms.Values)
						{
							// A door joins each room whose bits overlap its own and counts as
							// floor of that room.
							if (rg.broom_id.and(c.broom_id))
							{
								rg.doors.Add(c);
								rg.floors.Add(new PathPoint(j, i));
							}
						}
					}
					else if (c.wall)
					{
						// Walls that no fill reached take the bits of their four neighbours.
						// Because the scan goes in row order, a neighbour above or to the left may
						// already carry bits gained this way.
						if (!c.done)
						{
							// mark if inside
							for (int k = 0; k < 4; k++)
							{
								if (c.neighbors[k] != null)
									c.broom_id.do_or(c.neighbors[k].broom_id);
							}
						}
						foreach (RoomGen rg in rooms.Values)
						{
							if (rg.broom_id.and(c.broom_id))
								c.rooms.Add(rg);
						}
					}
				}
			}
			foreach (RoomGen rg in rooms.Values)
				gen.rooms.Add(rg);
		}

		/// <summary>
		/// The layout is fully set by the image, so fill reports success and the set_ overrides
		/// below do nothing.
		/// </summary>
		public override bool fill()
		{
			return true;
		}

		public override void set_deco1()
		{
		}

		public override void set_doors(Cell c)
		{
		}

		public override void set_floors(Cell c)
		{
		}

		public override void set_largedeco()
		{
		}

		public override void set_lights()
		{
		}

		public override void set_npc()
		{
		}

		public override void set_stairs()
		{
		}

		public override void set_walls(Cell c)
		{
		}
	}
}
