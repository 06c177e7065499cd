/*
 * Builds a generated dungeon floor from the zone04 sprites, with seven monster types and
 * monster_count set to 80. fill follows the crypt floor's flow: generate, load_library, dress each
 * cell as a door, wall or floor, refill the room floors, check doors and rooms, then run the
 * placement steps in order. It ends after the floor traps and has no set_classic step. The setters
 * differ: any wall may carry a coloured lamp, floors below a non-floor cell get a dark wall strip,
 * and larger rooms may get a switchable lamp placed through get_wayaround_cell.
 */
using System;
using System.Collections.Generic;
using welleren.troll;
using Microsoft.Xna.Framework;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.zone.traps;

namespace welleren.soulsrescue.roguelike.zone
{
	class FloorTropical : MapBase
	{
		public FloorTropical(int w, int h, int id)
			: base("zone04", w, h, id)
		{
			void_background_color = Color.FromNonPremultiplied(148, 218, 255, 255);

           

			// monsters
			monster_types[0] = typeof(MSnake);
            monster_types[1] = typeof(MJaguar);
			monster_types[2] = typeof(MLizard);
			monster_types[3] = typeof(MLizardWarrior);
			monster_types[4] = typeof(MLizardSorcerer);
			monster_types[5] = typeof(MTroll);
            monster_types[6] = typeof(MAmphisbaena);



			// id 12 gives 12 % 5 + 1 = 3, so the name is "Tropical 3".
			name = "Tropical " + (id % 5 + 1);

			monster_count = 80;
		}

		public override bool fill()
		{
			gen = new GeneratorDungeon(cells, cells1d, w, h);

			// A false result returns at once, so no sprites are placed on a floor that will be
			// generated again.
			bool result = generate(0);

			if (result == false)
				return false; //regenerate floor

			load_library();

			//fill walls, floors and doors
			for (int yy = 0; yy < h; yy++)
				for (int xx = 0; xx < w; xx++)
				{
					var c = cells[yy][xx];

					// Door is tested before wall and floor, so door cells never get wall or floor
					// dressing from this pass.
					if (c.any_door)
					{//doors
						set_doors(c);
					}
					else 
						if (c.wall)
					{//walls
							set_walls(c);
					}
						else
							if (c.floor)
					{//floors
							set_floors(c);
					}
				}
			
			//some of doors are located over rooms, so we need to fill rooms again
			foreach (var r in gen.rooms)
				r.set_floor_cells(this);

			check_doors_and_rooms();

			set_stairs();
			set_largedeco();
			set_lights();
			set_deco1();
			set_npc();
			set_trapswall();
			set_trapsfloor();

			return true;
		}

		public override void set_walls(Cell c)
		{
			welleren.troll.Sprite s;

            // Every wall takes a random model; unlike the crypt, no neighbour decides the look.
            s = c.add_sprite(sl_wall.get_rm(), 5, 1, 0, false);
			
			s.WY -= 16;

			//lights

            if (Time.rnd100() > 50)
			{

				// When Time.rnd100() exceeds 50, a random lamp entry is added, and its info1 picks
				// the light colour.
				var info = sl_walllight.get_r();
				s = c.add_sprite(info.model, 6, 0, 0, false);
				s.WY -= 14;

				s.WY -= 4;

				

				//light
                if (info.info1 == 0)
                {
                    // info1 0 gives pink and 1 gives blue, and both move the lamp back down 4
                    // pixels so it ends 14 up. Any other value gives green and keeps the full 18.
                    var l = c.add_light(32, Color.Pink);
                    l.Mode = Light.light_mode.additive;
                    l.set_pos(c.X * 16 + 8, c.Y * 16 + 8 - 16);
                    l.Alpha = 255;
                    s.WY += 4; //fix position for light
                }
                else
                    if (info.info1 == 1)
                    {
                        var l = c.add_light(32, Color.Blue);
                        l.Mode = Light.light_mode.additive;
                        l.set_pos(c.X * 16 + 8, c.Y * 16 + 8 - 16);
                        l.Alpha = 255;
                        s.WY += 4; //fix position for light
                    }
                    else
                    {
                        var l = c.add_light(32, Color.Green);
                        l.Mode = Light.light_mode.additive;
                        l.set_pos(c.X * 16 + 8, c.Y * 16 + 8 - 16);
                        l.Alpha = 255;
                    }
				// A zero from Time.rnd(3) skips the flies; otherwise an emitter with that count is
				// reset and drawn on layer 7 at the lamp.
				var emitter_cont = Time.rnd(3);
				if (emitter_cont > 0)
				{
					welleren.troll.Emitter e = new welleren.troll.Emitter(emitter_cont, Flies1.init_particle_func, (int)Time.TPS / 7, 3);
					e.set_world_xy(c.X * 16 + 8, c.Y * 16 + 8 - 14);//put emitter over wall light
					e.reset();
					c.add_sprite(e, 7, 0, false);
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
			// A floor whose northern neighbour exists and is not floor gets two sprites, drawn
			// before the floor sprite. One is a strip of the first wall model, 2 pixels up. The
			// other is a dark shadow sized 16x16 and pushed 14 pixels down.
			if (c.neighbors[(int)MapDir.NORTH] != null && c.neighbors[(int)MapDir.NORTH].floor == false)
			{//dark area
				var q = new welleren.troll.SpriteScaled(sl_wall[0].model);
				c.add_sprite(q, 0, 0, true);
				q.WY -= 2;
				//shadow
				q = new welleren.troll.SpriteScaled(Sprite.get_m(SpriteName + ".dark_wall_shadow"));
				c.add_sprite(q, 0, 0, true);
				q.WY += 14;
				q.set_wh(16, 16);
			}

			c.add_sprite(sl_floor.get_rm(), 0, 0, 0, false);

			set_shadow(c);

			// floor decoration
			if (Time.rnd100() > 90)
			{
				// Decorations appear when Time.rnd100() exceeds 90 and are raised 4 pixels, but
				// entries with info1 0 are put back to their unshifted place.
				var sre = sl_deco.get_r();
				var q = c.add_sprite(sre.model,2, 0, 0, false);
				q.WY -= 4;

				if (sre.info1 == 0)
					q.WY += 4; //size 32x32
			}
		}

		public override void set_lights()
		{
			var list = SpriteLibrary.get_list(sprite_name, "light0");
			var l_color = Color.FromNonPremultiplied(220, 255, 220, 255);

			//for each room set a light
			foreach (var r in gen.rooms)
			{
				// Rooms below 12 floor entries are skipped, and of the rest, those drawing above
				// 75 are skipped too.
				if (r.floors.Count < 12)
					continue;

				if (Time.rnd100() > 75)
					continue;

				List<Cell> lst = new List<Cell>();
				foreach (var pp in r.floors)
					lst.Add(this[pp.x, pp.y]);

				// The lamp cell comes from get_wayaround_cell, and -1 coordinates mean the room
				// has none to offer.
				var p = get_wayaround_cell(lst, lst.Count);

				if (p.x == -1 || p.y == -1)
					continue;
				var c = this[(int)p.x, (int)p.y];

				// An interactive light in a pale green colour, switched on only when Time.rnd100()
				// exceeds 50, and raised 4 pixels.
				var s = new interactive.InteractiveLight(list.get_rm(),c,l_color,false,128);
				if (Time.rnd100() > 50)
				{
					s.On();
				}
				c.add_sprite(s, 2, 0, true);
				s.WY -= 4;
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
				
				// Rooms with no usable cell return -1 and are skipped.
				var p = get_wayaround_cell(lst, lst.Count);

				if (p.x == -1 || p.y == -1)
					continue;
				var c = this[(int)p.x, (int)p.y];

				//set random sprite
				var sre = sl.get_r();

				Sprite s = null;
				// info2 0 places a plain sprite, 1 a Shelf that may start in state 1, and other
				// values place nothing, so s stays null.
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
				// The footprint is measured in cells and truncated: a 48x20 sprite covers 3 by 1.
				int w = (int)sm.W / 16;
				int h = (int)sm.H / 16;

				List<Cell> list_cells = new List<Cell>();
				foreach (var pp in r.floors)
					list_cells.Add(this[pp.x, pp.y]);

				Cell c = list_cells[Time.rnd(list_cells.Count)];

				// The random cell is the footprint's top-left corner; a wall or an earlier large
				// decoration anywhere under the footprint drops this room.
				bool cell_ok = true;
				for (int yy = c.Y; yy < c.Y + h; yy++)
				{

					for (int xx = c.X; xx < c.X + w; xx++)
					{//check walls

						if (this[xx, yy].wall)
						{
							cell_ok = false;
							break;
						}
							//check already putted
						if (this[xx, yy].large_deco)
							{
								cell_ok = false;
								break;
							}
					}

					if (cell_ok == false)
						break;
				}

				if (cell_ok == false)
					continue;
				
				var sp = c.add_sprite(sm,1,0,0,false);
				if(Time.rnd100()>50)
					sp.FlipH = true;

				//set large deco flag on cell (of 0 and 3rd layers)
				for (int yy = c.Y; yy < c.Y + h; yy++)
					for (int xx = c.X; xx < c.X + w; xx++)
						this[xx,yy].large_deco = true;
			}
		}

		public override void set_trapwall(Cell c)
		{
			// Poison wall trap built from a random trapswall0 model on the given cell.
			var t = new TrapWall_Poison(trapswall0.get_rm(), c);
		}
	}
}
