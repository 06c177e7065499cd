/*
 * Draws a lightning bolt as a chain of particles that light up one after another along a fixed
 * zig-zag, then strikes a second time from a slightly shifted origin. Each particle gets a place
 * pos on the bolt from its index. The countdown makes particles with a higher pos appear first, so
 * the bolt grows from its top end. Each particle flashes to full alpha, fades, and re-initialises
 * once for the second strike. After that strike its life stays at 0, which is how EmitterLightning
 * detects the end.
 */
using Microsoft.Xna.Framework;
using welleren.troll;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class PLightning : Particle
	{
		// VARIABLES //

		private float angle2 = 0.0f;
		private float radius = 0.0f;
		private float base_radius = 0.0f;
		private int sens = 0;
		private Vector3 start_pos = Vector3.Zero;
		private int state = 0;

		private float[] color_r = new float[] { 0.0f, 0.0f, 0.25f, 0.45f, };
		private float[] color_g = new float[] { 0.0f, 0.0f, 0.25f, 0.45f, };
		private float[] color_b = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, };
		private float[] color_a = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, };

		private float pos = 0.0f;
		private float start_countdown = 0.0f;

		private bool first_life = true;

		private int times_done = 0;

		// CONSTRUCTOR //

		public PLightning(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{
		}

		// METHODS //

		public override void reset()
		{
			init();

			// init sets speed to 20; reset overrides it to 10, so the first strike's countdown
			// runs at half the speed of the second one.
			speed = 10.0f;
		}
		public override void init()
		{
			if (emitter.state == 1)
				state = 1;

			// pos = index / 6, wrapped to [0, 100). The countdown is 100 - pos, so index 600 (pos
			// 0) waits longest and index 594 (pos 99) almost none.
			pos = vertex_id / 6.0f;
			pos %= 100;
			start_countdown = 100.0f - pos;

			life = 100;
			base.max_life = 100;

			speed = 20.0f;
			sens = 0;

			start_pos = position_base;

			size = (Time.rnd(100) / 1000f) + 0.3f;

			r = 1.0f;
			g = 1.0f;
			b = 1.0f;
			a = 0.0f;

			calcul_pos();
		}
		public override void update()
		{
			if (sens == 0 && start_countdown > 0.0f)
			{
				// At speed 10 the countdown drops 640 per second, so a full 100 takes about 0.16
				// s. At the second strike's speed of 20 it takes about 0.08 s.
				start_countdown -= Time.elapsedf * 64 * speed;
			}

			// Alpha climbs at 128 per second, so it reaches full in under 8 ms. sens 1 then fades
			// it at 4 per second, about 0.25 s.
			if (sens == 0 && start_countdown <= 0.0f)
			{
				a += Time.elapsedf * 128.0f;
				if (a >= 1.0f)
				{
					a = 1.0f;
					sens = 1;
				}
			}

			if (sens == 1)
			{
				a -= Time.elapsedf * 4.0f;
				if (a <= 0)
				{
					life = 0;
				}
			}

			// Between strikes the particle keeps life at 0.1 so it still counts as alive. After
			// the second strike, life is left at 0.
			if (life <= 0)
			{
				life = 0.1f;
				a = r = g = b = 0.0f;
				position.X = -100000.0f;

				if (times_done < 1)
				{
					times_done++;
					init();
				}
				else
				{
					life = 0;
				}
			}

			// Invisible particles are moved far off-screen rather than drawn at zero alpha.
			if (a <= 0.0f)
				position.X = -100000.0f;
			else
				calcul_pos();

			base.update();
		}

		/// <summary>
		/// The bolt is three straight pieces, halved by ratio. From the origin at pos 100, it runs
		/// to (-4, +16) at pos 70, then to (0, +14) at pos 60, then to (-8, +46) at pos 0. All are
		/// offsets from the origin (12, -14) of the first strike.
		/// </summary>
		private void calcul_pos()
		{
			position = position_base;

			float ratio = 0.5f;

			if (times_done == 0)
			{
				position.X = position_base.X + 12.0f;
				position.Y = position_base.Y - 14.0f;

				if (pos > 70.0f)
				{
					float div = pos - 70.0f;
					div /= 30.0f;
					div = 1.0f - div;

					position.X -= div * 8.0f * ratio;
					position.Y += div * 32.0f * ratio;
				}
				else if (pos > 60.0f)
				{
					float div = pos - 60.0f;
					div /= 10.0f;
					div = 1.0f - div;

					position.X -= 8.0f * ratio;
					position.Y += 32.0f * ratio;

					position.X += div * 8.0f * ratio;
					position.Y -= div * 4.0f * ratio;
				}
				else
				{
					float div = pos;
					div /= 60.0f;
					div = 1.0f - div;
					div *= 2.0f;

					position.X -= 8.0f * ratio;
					position.Y += 32.0f * ratio;

					position.X += 8.0f * ratio;
					position.Y -= 4.0f * ratio;

					position.X -= div * 8.0f * ratio;
					position.Y += div * 32.0f * ratio;
				}
			}
			else if (times_done == 1)
			{
				// The second strike uses the same shape from the origin (8, -16).
				position.X = position_base.X + 8.0f;
				position.Y = position_base.Y - (6.0f + 10.0f);

				if (pos > 70.0f)
				{
					float div = pos - 70.0f;
					div /= 30.0f;
					div = 1.0f - div;

					position.X -= div * 8.0f * ratio;
					position.Y += div * 32.0f * ratio;
				}
				else if (pos > 60.0f)
				{
					float div = pos - 60.0f;
					div /= 10.0f;
					div = 1.0f - div;

					position.X -= 8.0f * ratio;
					position.Y += 32.0f * ratio;

					position.X += div * 8.0f * ratio;
					position.Y -= div * 4.0f * ratio;
				}
				else
				{
					float div = pos;
					div /= 60.0f;
					div = 1.0f - div;
					div *= 2.0f;

					position.X -= 8.0f * ratio;
					position.Y += 32.0f * ratio;

					position.X += 8.0f * ratio;
					position.Y -= 4.0f * ratio;

					position.X -= div * 8.0f * ratio;
					position.Y += div * 32.0f * ratio;
				}
			}
		}

		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; i++) p[i] = new PLightning(emitter, i);
		}
	}
}
