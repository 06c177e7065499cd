/*
 * Flame particles for a fire missile. During flight each particle orbits start_pos on a pulsing
 * circle 8 pixels above it and burns out fast, darkening below half life, then re-initialises. A
 * particle re-initialised after the emitter reaches state 1 switches to a burst: it scatters
 * sideways, rises and fades quickly. Colours come from a small random table of RGBA rows.
 */
using System;
using Microsoft.Xna.Framework;
using welleren.troll;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class PMissileFire : Particle
	{
		// VARIABLES //

		private float angle2 = 0.0f;
		private float radius = 0.0f;
		private float base_radius = 3.0f;
		private int sens = 0;
		private Vector3 start_pos = Vector3.Zero;
		private int state = 0;

		private float[] color_b = new float[] { 0.0f, 0.0f, 0.25f, 0.25f, };
		private float[] color_g = new float[] { 0.0f, 0.5f, 0.75f, 0.25f, };
		private float[] color_r = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, };
		private float[] color_a = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, };

		// CONSTRUCTOR //

		public PMissileFire(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{
		}

		// METHODS //

		public override void reset()
		{
			init();
			// Life starts at Time.rnd(100) + 1 so the particles re-initialise at staggered times;
			// state 0 puts every particle back in flight mode.
			life = Time.rnd(100) + 1;
			state = 0;
		}
		public override void init()
		{
			if (emitter.state == 1)
				state = 1;

			position = position_base;
			radius = 3.0f;

			angle2 = emitter.rnd.Next(360);

			base_radius = radius;

			life = 100;
			base.max_life = 100;

			speed = (emitter.rnd.Next(200) / 100.0f) + 1.0f;
			sens = (int)((emitter.rnd.Next(2) - 0.5f) * 2.0f);

			start_pos = position_base;

			size = (Time.rnd(1750) / 1000f) + 0.5f;

			// One random row index is used for all four colour arrays, so each particle takes a
			// matching RGBA set.
			int i = Time.rnd(color_a.Length);
			r = color_r[i];
			g = color_g[i];
			b = color_b[i];
			a = color_a[i];

			// The radius is (cos + 1) / 2 × 3, so it ranges from 0 to 3 pixels depending on the
			// starting angle.
			radius = ((float)Math.Cos(angle2) + 1.0f) * 0.5f * base_radius;

			position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
			position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius - 8.0f;

			// In a burst, X is moved by a whole-pixel offset from -4 to +3 and speed becomes
			// 50–149, which in the else branch is the upward speed in pixels per second.
			if (state == 1)
			{
				position.X = position_base.X + emitter.rnd.Next(8) - 4.0f;
				speed = (emitter.rnd.Next(100)) + 50;
			}
		}
		public override void update()
		{
			// Orbiting continues while the emitter flies, and after impact until the current life
			// runs out.
			if (state == 0 && (emitter.state == 0 || life > 0.0f))
			{
				angle2 += Time.elapsedf * speed * sens;

				radius = ((float)Math.Cos(angle2) + 1.0f) * 0.5f * base_radius;
				position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
				position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius - 8.0f;

				// At speed 2, 1024 life drains per second, so a flight cycle of 100 lasts about
				// 0.1 s.
				life -= Time.elapsedf * speed * 512;
				if (life < 0)
					init();
				else if (life < 50)
				{
					r -= Time.elapsedf * 2.0f;
					g -= Time.elapsedf * 2.0f;
					b -= Time.elapsedf * 2.0f;
					if (r < 0.0f) r = 0.0f;
					if (g < 0.0f) g = 0.0f;
					if (b < 0.0f) b = 0.0f;
				}
			}
			else
			{
				life -= Time.elapsedf * 64;

				// Burst particles rise at their speed and lose colour at 10 per second, reaching
				// black within 0.1 s.
				position.Y -= Time.elapsedf * speed;
				r -= Time.elapsedf * 10.0f;
				g -= Time.elapsedf * 10.0f;
				b -= Time.elapsedf * 10.0f;
				if (r < 0.0f) r = 0.0f;
				if (g < 0.0f) g = 0.0f;
				if (b < 0.0f) b = 0.0f;
			}

			if (life <= 0)
				a = 0.0f;

			base.update();
		}

		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; i++) p[i] = new PMissileFire(emitter, i);
		}
	}
}
