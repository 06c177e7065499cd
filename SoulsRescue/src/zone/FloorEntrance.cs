/*
 * Builds the fixed starting floor from a bitmap's pixel data. fill first loads the wall, lamp,
 * floor and deco sprite lists into fields, so the overridden setters only work once fill has run.
 * It then walks every non-null cell and dresses it by its flags. At full alpha, it reads the pixel
 * colour to place a tomb or the down stair, and it spawns neutral rats at three fixed cells.
 * Lamps, the door and room check and set_classic follow the cell pass, while the stair, NPC and
 * decoration steps are left empty.
 */
using welleren.troll;
using Microsoft.Xna.Framework;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.light;

namespace welleren.soulsrescue.roguelike.zone
{
	/// <summary>
	/// You grave entrance floor
	/// </summary>
	class FloorEntrance : FloorBitmap
	{
		/// <summary>
		/// Null until fill assigns them; set_walls, set_floors and set_doors read these lists.
		/// </summary>
		SpriteLibrary.SpritesList wall0 = null;
		SpriteLibrary.SpritesList walllight0 = null;
		SpriteLibrary.SpritesList floor0 = null;
		SpriteLibrary.SpritesList deco0 = null;

		//sprite library names for item "panel03"
		string[] panel_name = new string[8] { "items.panel_ice", "items.panel_tropical", "items.panel_crypt", "items.panel_void", "", "","","" };

		public FloorEntrance(int id, TrollTexture bitmap) : base("zone01",bitmap.get_data(),bitmap.XNA.Width,bitmap.XNA.Height, id)
		{
			name = "Your grave";
		}

		public override bool fill()
		{
			wall0 = SpriteLibrary.get_list(sprite_name, "wall0");
			walllight0 = SpriteLibrary.get_list(sprite_name, "walllight0");
			floor0 = SpriteLibrary.get_list(sprite_name, "floor0");
			deco0 = SpriteLibrary.get_list(sprite_name, "deco0");

			var stairup = SpriteLibrary.get(sprite_name, "stairup0").model;
			var stairdown = SpriteLibrary.get(sprite_name, "stairdown0").model;

			int r=0,g=0,b=0,a=0;

			for (int yy = 0; yy < h; yy++)
				for (int xx = 0; xx < w; xx++)
				{
					var c = cells[yy][xx];
					if (c == null)
						continue;

					// r, g, b and a are overwritten for each cell before the colour tests below.
					get_rgba(xx, yy, ref r, ref g, ref b, ref a);

					

					if (c.any_door)
					{
						set_doors(c);
					}
					else
					if (c.wall)
					{
						set_walls(c);
					}
					else
					if (c.floor)
					{
						set_floors(c);
					}

					//objects
					if (a == 255)
					{
						if (r == 255 && g == 0 && b == 0)
						{//player start
						}
						else
						if (r == 255 && g == 0 && b == 255)
						{//stair up

						}
						else
						if (r == 0 && g == 255 && b == 255)
						{//tomb
							// Cyan marks a tomb: the sprite sits one cell up, and the cell to the
							// north is set to dontpass 1.
							var t = c.add_sprite(SpriteName + ".tomb",5,1);
							c.neighbors[(int)MapDir.NORTH].dontpass = 1;
							t.set_default_animation("idle");
							t.WY -= 16;

							c.add_light(64, Color.LightBlue);

						}
						else
						if (r == 255 && g == 255 && b == 255)
						{//stair down
							// White marks the down stair, and this is the only place it is set,
							// because set_stairs does nothing on this floor.
							var stair = new interactive.Stair(stairdown, false, c);
							c.add_sprite(stair, 2, 0, true);
							c.block_wayaround = true;
							this.stair_down_x = c.X;
							this.stair_down_y = c.Y;
							c.any_stair_down = true;

							c.add_light(64, Color.Orange);
						}
						else
						if (r == 0 && g == 0 && b > 0&&b<255)
						{//panels
						}
					}

					//test to call bad guys to fight
					if ((xx == 26 && yy == 16) ||
						(xx == 26 && yy == 33) ||
						(xx == 28 && yy == 35))
					{
						// Rats are spawned at three fixed cells, (26,16), (26,33) and (28,35).
						var m = new MRat();
						add_entity(m, c);
						m.Evil = false;//neutral
					}
				}

			set_lights();
			
			check_doors_and_rooms();

			set_classic();

			return true;
		}

		public override void set_deco1()
		{
			//nothing here
		}

		public override void set_doors(Cell c)
		{
			//floor with doors
			c.add_sprite(floor0.get_rm(), 0, 0, 0, false);
			set_shadow(c);

			//door
			c.door = new interactive.Door(c,this);
		}

		public override void set_floors(Cell c)
		{
			c.add_sprite(floor0.get_rm(), 0, 0, 0, false);

			set_shadow(c);

			//small deco
			if (Time.rnd100() > 90)
			{
				// Same decoration as the crypt floor: raised 4 pixels, with an orange light when
				// info1 is 1.
				var sre = deco0.get_r();
				var q = c.add_sprite(sre.model,2, 0, 0, false);
				q.WY -= 4;

				if (sre.info1 == 1)
				{//light
					var l = c.add_light(64, Color.FromNonPremultiplied(255, 127, 31, 255));
					l.Mode = Light.light_mode.additive;
					l.Alpha = 255;
				}
			}
		}

		public override void set_largedeco()
		{
			//nothing here
		}

		public override void set_lights()
		{
			var list = SpriteLibrary.get_list(sprite_name, "light0");
			var color = Color.FromNonPremultiplied(255, 127, 31, 255);

			// Only the first cells_inuse_count entries of cells_inuse are scanned. Each one
			// flagged any_light gets a lamp 20 pixels up, flipped when its west neighbour is a
			// wall.
			for (int i = 0; i < cells_inuse_count; i++)
			{
				var c = cells_inuse[i];
				if (c.any_light)
				{//wall light
					var s = new SpriteScaled(list.get_rm());
					if (c.neighbors[(int)MapDir.WEST] != null && c.neighbors[(int)MapDir.WEST].wall)
						s.FlipH = true;
					c.add_sprite(s, 5, 0, true, 0, false);
					s.WY -= 20;
					s.set_animation("on", true, true, true);
					//set light
					var l = c.add_light(32, color);
					l.Mode = Light.light_mode.additive;
				}
			}
		}

		public override void set_npc()
		{
			//no npc here
		}

		public override void set_stairs()
		{
			//no stairs here
		}

		public override void set_walls(Cell c)
		{
			Sprite s = null;

			// Same dressing as the crypt walls, but taken from the fields loaded in fill: the
			// first model when the index-2 neighbour is a wall or door, a random one otherwise,
			// raised 16 pixels.
			if (c.neighbors[2] != null && (c.neighbors[2].wall || c.neighbors[2].any_door))
				s = c.add_sprite(wall0[0].model, 5, 1, 0, false);
			else s = c.add_sprite(wall0.get_rm(), 5, 1, 0, false);

			s.WY -= 16;

			//lights
			if (Time.rnd100() > 80)
			{
				// Lamps appear only when Time.rnd100() exceeds 80. They are drawn 18 pixels up,
				// with a white light one cell above the centre.
				s = c.add_sprite(walllight0.get_rm(), 6, 0, 0, false);
				s.WY -= 14;

				s.WY -= 4;

				var l = c.add_light(32, Color.White);
				l.Mode = Light.light_mode.additive;
				l.set_pos(c.X * 16 + 8, c.Y * 16 + 8 - 16);
				l.Alpha = 255;

				// A zero from Time.rnd(3) leaves out the fly emitter.
				var emitter_cont = Time.rnd(3);
				if (emitter_cont > 0)
				{
					welleren.troll.Emitter e = new welleren.troll.Emitter(emitter_cont, welleren.soulsrescue.roguelike.life.particles.Flies1.init_particle_func, (int)Time.TPS / 7, 3);
					e.set_world_xy(c.X * 16 + 8, c.Y * 16 + 8 - 14);//put emitter over wall light
					e.reset();
					c.add_sprite(e, 7, 0, false);
				}
			}
		}
	}
}
