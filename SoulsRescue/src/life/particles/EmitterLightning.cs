/*
 * Draws a lightning strike on a dungeon cell and tells a listener when it has finished. start
 * attaches the emitter to the cell, centres it on that cell plus an offset and resets the
 * particles. When enlighted is true it also adds a white light there. It then triggers a screen
 * flash and arms a second one. Each update_all while launched counts the live particles and dims
 * the light in step with them. When none remain it raises on_targettouched once and calls stop,
 * which flags the emitter for removal and takes the light off the cell.
 */
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.zone;
using welleren.troll;
using Microsoft.Xna.Framework;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class EmitterLightning : Emitter
	{
		// VARIABLES //

		private Cell from = null;

		private Light[] light = new Light[4];

		private bool launched = false;

		protected float speed = 256.0f;

		public TurnEntity target = null;
		private bool target_touched = false;

		private bool enlighted = false;

		/// <summary>
		/// Seconds left before the second flash; zero means no flash is pending.
		/// </summary>
		private float flash_countdown = 0;

		// EVENTS //

		public delegate void d_target_touched(TurnEntity entity, Cell from);
		public event d_target_touched on_targettouched = null;

		// CONSTRUCTOR //

		public EmitterLightning(d_init_particle init_func, bool enlighted)
			: base(1000, init_func, 5, 4)
		{
			bs = Microsoft.Xna.Framework.Graphics.BlendState.Opaque;

			this.enlighted = enlighted;
		}

		// METHODS //

		public void start(float offset_x, float offset_y, Cell from, TurnEntity target, int layer_id = 5)
		{
			from.add_sprite(this, layer_id, 0, true, 0, false);
			offset_sort += 8;

			// Cells are 16 pixels wide, so X * 16 + 8 is the cell centre: cell (3, 2) with no
			// offset lands at (56, 40).
			set_world_xy((from.X * 16 + 8 + offset_x), (from.Y * 16 + 8 + offset_y));
			base.reset();

			this.from = from;
			this.target = target;

			if (enlighted)
			{
				light[0] = new Light(16, 0);
				light[0].set_color(Color.White);
				from.add_light(light[0], false);
			}

			launched = true;

			LightSystem.instance.flash(0.1f);
			// The strike flashes twice: once now and once 0.3 seconds later, counted down in
			// update_all.
			flash_countdown = 0.3f;
		}
		public void stop()
		{
			remove_me = true;
			from.rmv_light(light[0]);
		}
		public override void update_all()
		{
			if (state == 0)
			{
				if (launched == true)
				{
					if (flash_countdown > 0)
					{
						flash_countdown -= Time.elapsedf;
						if (flash_countdown <= 0)
						{
							// Clamping to zero stops the countdown here, so the second flash fires
							// only once.
							flash_countdown = 0;
							LightSystem.instance.flash(0.1f);
						}
					}

					// The strike is over only when every particle's life has run out; PLightning
					// particles keep a small positive life between their two strikes.
					int particles_remained = 0;
					for (int i = 0; i < count; i++)
					{
						if (particles[i].life > 0.0f)
							particles_remained++;
					}

					if (particles_remained == 0)
					{
						// The bolt has landed: the caster is told once.
						if (!target_touched && on_targettouched != null) on_targettouched(target, from);
						target_touched = true;
						stop();
					}
					else
					{
						// The light fades with the share of live particles: with half of them
						// alive, Alpha becomes (byte)127.5 = 127.
						float alpha_pct = (float)particles_remained / (float)count;
						if (light[0] != null)
							light[0].Alpha = (byte)(255.0f * alpha_pct);
					}
				}
			}

			// The emitter is handed to the light system on every update while enlighted, whatever
			// the state.
			if (enlighted)
				LightSystem.instance.add_emitter(this);

			base.update_all();
		}
	}
}
