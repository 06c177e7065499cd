/*
 * Builds a generated dungeon floor with a crypt look. The constructor sets the void colour, seven
 * monster types and a numbered name. fill runs the dungeon generator and then dresses each cell as
 * a door, wall or floor through the overridden setters. It then places stairs, large decorations,
 * room lamps, wall-side decorations, NPCs, wall and floor traps and the set_classic step, in a
 * fixed order. The placement steps all read gen.rooms, so gen must be assigned and generate must
 * succeed before any of them run; a false result from fill sends the floor back to be generated
 * again.
 */
using System;
using System.Collections.Generic;
using welleren.troll;
using Microsoft.Xna.Framework;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.zone.traps;
using welleren.soulsrescue.roguelike.life.particles;

namespace welleren.soulsrescue.roguelike.zone
{
	class FloorCrypt : MapBase
	{
		public FloorCrypt(int w, int h, int id) : base("zone01", w, h, id)
		{
			void_background_color = Color.FromNonPremultiplied(148, 218, 255, 255);

			// monsters
			monster_types[0] = typeof(MRat);
			monster_types[1] = typeof(MBlob);
			monster_types[2] = typeof(MOldMummy);
			monster_types[3] = typeof(MTemplar);
			monster_types[4] = typeof(MPriest);
			monster_types[5] = typeof(MEye);
			monster_types[6] = typeof(MTemplarMaster);


			// The id cycles the suffix through 1 to 5 for non-negative ids: id 7 gives 7 % 5 + 1 =
			// 3, so the name is "Crypt 3".
			name = "Crypt " + (id % 5 + 1);
		}

		public override bool fill()
		{
			gen = new GeneratorDungeon(cells, cells1d, w, h);

			bool result = generate(0);

			if (result == false)
				return false; //regenerate floor

			// Called only after generation succeeds, and before any cell is dressed.
			load_library();

			//fill walls, floors and doors
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					var cl = cells[y][x];

					// Doors are tested first, so a cell flagged as both a door and a wall or floor
					// gets only the door dressing.
					if (cl.any_door)
					{
						set_doors(cl);
					}
					else if (cl.wall)
					{
						set_walls(cl);

				}
					else if (cl.floor)
					{
						set_floors(cl);
					}
				}

			//some of doors are located over rooms, so we need to fill rooms again
			foreach (var r in gen.rooms)
				r.set_floor_cells(this);

			// Runs after the room floors are refilled and before every placement step below.
			check_doors_and_rooms();

			set_stairs();
			set_largedeco();
			set_lights();
			set_deco1();
			set_npc();
			set_trapswall();
			set_trapsfloor();
			set_classic();

			return true;
		}

		public override void set_walls(Cell c)
		{
			Sprite s = null;

			// Uses the first wall model when the neighbour at index 2 is a wall or door, and a
			// random model from the wall list otherwise.
			if (c.neighbors[2] != null && (c.neighbors[2].wall || c.neighbors[2].any_door))

				s = c.add_sprite(sl_wall[0].model, 5, 1, 0, false);
			
			else s = c.add_sprite(sl_wall.get_rm(), 5, 1, 0, false);

			// Raises the wall sprite by one 16-pixel cell.
			s.WY -= 16;

			//lights
			if (Time.rnd100() > 80)
			{
				// A wall lamp is added only when Time.rnd100() is above 80; after the two shifts
				// the lamp sprite sits 18 pixels up.
				s = c.add_sprite(sl_walllight.get_rm(), 6, 0, 0, false);
				s.WY -= 14;

				s.WY -= 4;

				var l = c.add_light(32, Color.White);
				l.Mode = Light.light_mode.additive;
				// The light sits at the cell centre, one cell up: cell (3, 5) gives (3*16+8,
				// 5*16+8-16) = (56, 72).
				l.set_pos(c.X * 16 + 8, c.Y * 16 + 8 - 16);
				l.Alpha = 255;

				var emitter_cont = Time.rnd(3);
				// A zero from Time.rnd(3) skips the fly emitter; otherwise an emitter with that
				// count is reset and drawn on layer 7.
				if (emitter_cont > 0)
				{
					Emitter e = new Emitter(emitter_cont,Flies1.init_particle_func,(int)Time.TPS/7, 3);
					e.set_world_xy(c.X*16+8, c.Y*16+8-14);//put emitter over wall light
					e.reset();
					c.add_sprite(e,7,0,false);
				}
			}

		}

		public override void set_doors(Cell c)
		{
			c.add_sprite(sl_floor.get_rm(), 0, 0, 0, false);
			set_shadow(c);

			//door
			c.door = new interactive.Door(c,this);
		}

		public override void set_floors(Cell c)
		{
			c.add_sprite(sl_floor.get_rm(), 0, 0, 0, false);

			set_shadow(c);

			// floor decoration
			if (Time.rnd100() > 90)
			{
				// A floor gets a random decoration only when Time.rnd100() exceeds 90. The
				// decoration is raised 4 pixels, and entries whose info1 is 1 also get an additive
				// orange light of size 64.
				var sre = sl_deco.get_r();
				var q = c.add_sprite(sre.model, 2, 0, 0, false);
				q.WY -= 4;

				if (sre.info1 == 1)
				{//light
					var l = c.add_light(64, Color.FromNonPremultiplied(255, 127, 31, 255));
					l.Mode = Light.light_mode.additive;
					l.Alpha = 255;
				}
			}
		}

		public override void set_lights()
		{
			var list = SpriteLibrary.get_list(sprite_name, "light0");
			var l_color = Color.FromNonPremultiplied(255, 127, 31, 255);

			//for each room set a light
			foreach (var r in gen.rooms)
			{
				// Rooms with fewer than 12 floor entries get no lamp, and of the rest, those
				// drawing above 75 are skipped.
				if (r.floors.Count < 12)
					continue;

				if (Time.rnd100() > 75)
					continue;

				List<Cell> wall_nearby = new List<Cell>();

				// Collects non-door floor cells that have a wall to the north or, failing that, to
				// the west; because of the else, each cell is added at most once.
				foreach (var pp in r.floors)
				{
					var c = this[pp.x, pp.y];
					if (c.floor == false)
						continue;
					if (c.any_door)
						continue;

					//check on wall
					if (c.neighbors[(int)MapDir.NORTH] != null && c.neighbors[(int)MapDir.NORTH].wall)
						wall_nearby.Add(this[pp.x, pp.y]);
					else
						if (c.neighbors[(int)MapDir.WEST] != null && c.neighbors[(int)MapDir.WEST].wall)
							wall_nearby.Add(this[pp.x, pp.y]);
				}

				if (wall_nearby.Count == 0)
					continue;

				//set a light
				PathPoint p = new PathPoint();
				p.x = -1;
				p.y = -1;

				// A random candidate takes the lamp, which is flipped when there is a west wall,
				// so a cell walled both north and west is flipped too.
				var cell = wall_nearby[Time.rnd(wall_nearby.Count)];

				var s = new SpriteScaled(list.get_rm());
				if (cell.neighbors[(int)MapDir.WEST] != null && cell.neighbors[(int)MapDir.WEST].wall)
					s.FlipH = true;
				cell.add_sprite(s, 5, 0, true, 0, false);
				s.WY -= 20;
				s.set_animation("on", true, true, true);

				var l = cell.add_light(32, l_color);
				l.Mode = Light.light_mode.additive;
			}
		}

		public override void set_deco1()
		{
			var sl = SpriteLibrary.get_list(sprite_name, "deco1");

			//for each room set a deco
			foreach (var r in gen.rooms)
			{//cell list for checking
				List<Cell> lst = new List<Cell>();
				foreach (var pp in r.floors)
					lst.Add(this[pp.x, pp.y]);
				
				// get_wayaround_cell returns -1 coordinates when the room offers no usable cell,
				// and that room is then skipped.
				var p = get_wayaround_cell(lst, lst.Count);

				if (p.x == -1 || p.y == -1)
					continue;
				var c = this[(int)p.x, (int)p.y];

				//set random sprite
				var sre = sl.get_r();

				Sprite s = null;
				// info2 picks the kind: 0 places a plain sprite, 1 a Shelf that switches to state
				// 1 when Time.rnd100() exceeds 50, and any other value places nothing, leaving s
				// null.
				if (sre.info2 == 0)
					s = c.add_sprite(sre.model, 2, 1, 0, false);
				else
					if (sre.info2 == 1)
					{//shelf with animation
						var ss = new interactive.Shelf(sre.model,c,id);
						s = c.add_sprite(ss, 2, 0, true, 0, false);
						if (Time.rnd100() > 50)
							ss.change_state(1);
					}

				if(s != null)
				{
					if (Time.rnd100() > 50)
						s.FlipH = true;

					s.WY -= 4;
				}
			}
		}

		public override void set_largedeco()
		{
			var list = SpriteLibrary.get_list(sprite_name, "decolarge0");
			
			foreach (var r in gen.rooms)
			{
				if (Time.rnd100() > 50)
					continue;

				var sm = list.get_rm();
				// The footprint is measured in whole cells and truncated: a 40x24 sprite covers 2
				// by 1 cells, with a random room floor cell as its top-left.
				int w = (int)sm.W / 16;
				int h = (int)sm.H / 16;

				List<Cell> list_cells = new List<Cell>();
				foreach (var pp in r.floors)
					list_cells.Add(this[pp.x, pp.y]);

				Cell c = list_cells[Time.rnd(list_cells.Count)];

				// A wall or an earlier large decoration anywhere in the footprint rejects the
				// room. The inner break only leaves the current row, so the outer check stops the
				// remaining rows.
				bool cell_ok = true;
				for (int yy = c.Y; yy < c.Y + h; yy++)
				{
					for (int xx = c.X; xx < c.X + w; xx++)
						if (this[xx, yy].wall)
						{
							cell_ok = false;
							break;
						}
						else
							if (this[xx, yy].large_deco)
							{
								cell_ok = false;
								break;
							}
					if (cell_ok == false)
						break;
				}

				if (cell_ok == false)
					continue;

				var sp = c.add_sprite(sm, 1, 0, 0, false);
				if (Time.rnd100() > 50)
					sp.FlipH = true;

				//set large deco flag on cell (of 0 and 3rd layers)
				for (int yy = c.Y; yy < c.Y + h; yy++)
					for (int xx = c.X; xx < c.X + w; xx++)
						this[xx, yy].large_deco = true;
			}
		}

		/// <summary>
		/// Fire wall trap built from a random trapswall0 model on the given cell.
		/// </summary>
		public override void set_trapwall(Cell c)
		{
			var t = new TrapWall_Fire(trapswall0.get_rm(), c);
		}
	}
}
