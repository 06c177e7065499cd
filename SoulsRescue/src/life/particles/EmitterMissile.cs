/*
 * Moves a projectile particle effect from a cell in a fixed direction until it hits a blocking
 * cell or reaches its range. It then reports what it hit and lingers on that target until its
 * particles die out. start places and fires in one call. place plus launch split that into
 * attaching the emitter to a cell first and firing later. State 0 is flight and state 1 is impact.
 * The particle classes read state, start_x, start_y and max_distance to change how they behave.
 * stop freezes this logic so that only the base update still runs, and it raises on_stopped.
 */
using System;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.zone;
using welleren.troll;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class EmitterMissile : Emitter
	{
		// VARIABLES //

		private Cell from = null;

		private Light[] light = new Light[4];

		private bool launched = false;

		protected float speed = 256.0f;

		public TurnEntity target = null;
		private bool target_touched = false;

		private bool enlighted = false;

		private bool dontremove_emitter = false;
		/// <summary>
		/// Set by stop; from then on update_all skips all flight and impact logic and only runs the
		/// base update.
		/// </summary>
		private bool nomore_update = false;

		// EVENTS //

		public delegate void d_target_touched(TurnEntity entity, Cell from);
		public event d_target_touched on_targettouched = null;

		public delegate void d_stopped();
		public event d_stopped on_stopped = null;

		// CONSTRUCTOR //

		public EmitterMissile(d_init_particle init_func, bool enlighted, float max_distance = 64.0f)
			: base(100, init_func, 5, 4)
		{
			// The flight ends once the straight-line distance from the launch point reaches this
			// many pixels; 64 is four cells.
			this.max_distance = max_distance;
			bs = BlendState.Additive;
			this.enlighted = enlighted;
		}

		// METHODS //

		public void start(float dx, float dy, Cell from, TurnEntity target)
		{
			from.add_sprite(this, 5, 0, true, 0, false);
			offset_sort += 8;

			// The launch point is the cell centre, kept in start_x and start_y for the range check
			// here and in the particles.
			set_world_xy((from.X * 16 + 8), (from.Y * 16 + 8));
			start_x = position.X;
			start_y = position.Y;
			base.reset();

			this.from = from;
			this.target = target;

			if (enlighted)
			{
				light[0] = new Light(16, 0);
				light[0].set_color(Microsoft.Xna.Framework.Color.White);
				from.add_light(light[0], false);
			}

			this.dx = dx;
			this.dy = dy;

			launched = true;
		}
		/// <summary>
		/// Attaches the emitter to a cell without firing; launch later takes its starting point
		/// from this cell.
		/// </summary>
		public void place(Cell from)
		{
			this.from = from;
			from.add_sprite(this, 5, 0, true, 0, false);

			launched = false;
		}
		public void launch(float dx, float dy, TurnEntity target)
		{
			// Clearing remove_me, nomore_update and state lets an emitter that has already stopped
			// fire again from the same cell.
			remove_me = false;
			nomore_update = false;

			state = 0;

			offset_sort += 8;

			set_world_xy((from.X * 16 + 8), (from.Y * 16 + 8));
			start_x = position.X;
			start_y = position.Y;
			base.reset();

			this.target = null;

			if (enlighted)
			{
				light[0] = new Light(16, 0);
				light[0].set_color(Microsoft.Xna.Framework.Color.White);
				from.add_light(light[0], false);
			}

			this.dx = dx;
			this.dy = dy;

			launched = true;
		}
		public void stop()
		{
			nomore_update = true;

			if(dontremove_emitter == false)
				remove_me = true;
			from.rmv_light(light[0]);

			if (on_stopped != null)
				on_stopped();
		}
		public override void update_all()
		{
			// After stop, the particles keep updating but nothing moves, tests for collision or
			// raises events.
			if(nomore_update)
			{
				base.update_all();
				return;
			}

			if (state == 0)
			{
				if (launched == true)
				{
					// dx and dy give the direction, scaled by speed in pixels per second: with dx
					// = 1 at 256 px/s, a 1/60 s frame moves about 4.3 pixels.
					set_world_xy(position.X + dx * Time.elapsedf * speed, position.Y + dy * Time.elapsedf * speed);
					if (light[0] != null)
						light[0].set_pos(position.X, position.Y);
					// The tested cell lies half a cell behind the head along the direction.
					// Example: X = 120 with dx = 1 gives (120 - 8) / 16 = cell 7.
					int x = (int)((position.X - dx * 8.0f) / 16.0f);
					int y = (int)((position.Y - dy * 8.0f) / 16.0f);

					Dungeon dungeon = Dungeon.instance;
					bool monster_dontpass = false;
					Cell cell = dungeon[x, y];
					monster_dontpass = cell.MonsterDontPass;

					float dist = (position.X - start_x) * (position.X - start_x) + (position.Y - start_y) * (position.Y - start_y);
					dist = (float)Math.Sqrt(dist);

					// && binds before ||, so the flight ends either on a blocking cell other than
					// the starting one or once the range is reached. Example: from (56, 56) to
					// (120, 56) the distance is 64, which meets the default range.
					if (monster_dontpass && cell != from || dist >= max_distance)
					{
						launched = false;
						state = 1;

						TurnEntity entity = null;
						if (cell.Entity != null)
							entity = cell.Entity;

						// The listener gets whatever entity stands in the stopping cell, or null
						// if there is none, along with that cell.
						if (on_targettouched != null)
							on_targettouched(entity, dungeon[x, y]);
						
						target = entity;
						target_touched = true;
					}
				}
			}
			else if (state == 1)
			{
 				// During impact the effect is moved to layer 6.
 				LayerID = 6;

				// While the hit entity still has a sprite, the effect and its light track the
				// centre of that entity each frame.
				if (target != null && target.Sprite != null && target_touched == true)
				{
					set_world_xy(target.WX + 8, target.WY + 8, false);
					if (light[0] != null)
						light[0].set_pos(target.WX + 8, target.WY + 8);
				}

				int particles_remained = 0;
				for (int i = 0; i < count; i++)
				{
					if (particles[i].life > 0.0f)
						particles_remained++;
				}

				// The impact lasts until every particle's life has run out; the light then goes
				// through stop.
				if (particles_remained == 0)
				{
					stop();
				}
				else
				{
					// Same fade as the lightning: the light's alpha is 255 times the share of live
					// particles.
					float alpha_pct = (float)particles_remained / (float)count;
					if (light[0] != null)
						light[0].Alpha = (byte)(255.0f * alpha_pct);
				}
			}

			if (enlighted)
				LightSystem.instance.add_emitter(this);

			base.update_all();
		}
		public override void remove_from_cell()
		{
			base.remove_from_cell();
		}
		public void remove()
		{
			remove_me = true;
		}
	}
}
