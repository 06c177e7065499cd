/*
 * Ice missile particles that swirl in a small pulsing cloud around the missile in flight and blow
 * outward on impact. Each particle orbits start_pos with a radius between 1 and 2 pixels. It
 * darkens while its life is between 20 and 50 and re-initialises when the life runs out. A
 * particle re-initialised after the emitter reaches state 1 switches to a burst: it flies out
 * along its angle and then back in. It fades out and is moved off-screen once transparent. Its
 * colours come from a random RGBA table row.
 */
using System;
using Microsoft.Xna.Framework;
using welleren.troll;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class PMissileIce : Particle
	{
		// VARIABLES //

		private float angle2 = 0.0f;
		private float radius = 0.0f;
		private float base_radius = 0.0f;
		private int sens = 0;
		private Vector3 start_pos = Vector3.Zero;
		private int state = 0;

		private float[] color_r = new float[] { 0.0f, 0.0f, 0.25f, 0.25f, };
		private float[] color_g = new float[] { 0.0f, 0.5f, 0.75f, 0.25f, };
		private float[] color_b = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, };
		private float[] color_a = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, };

		private bool first_life = true;

		// CONSTRUCTOR //

		public PMissileIce(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{
		}

		// METHODS //

		public override void reset()
		{
			init();
			// A random starting life of Time.rnd(100) + 1 staggers the particles, and state 0 puts
			// each back in flight mode.
			life = Time.rnd(100) + 1;
			state = 0;
		}
		public override void init()
		{
			if (emitter.state == 1)
				state = 1;

			position = position_base;
			radius = (emitter.rnd.Next(100) / 100.0f) + 1.0f;

			angle2 = emitter.rnd.Next(360);

			base_radius = radius;

			life = 100;
			base.max_life = 100;

			speed = (emitter.rnd.Next(200) / 100.0f) + 1.0f;
			sens = (int)((emitter.rnd.Next(2) - 0.5f) * 2.0f);

			start_pos = position_base;

			size = (Time.rnd(1750) / 1000f) + 0.5f;

			// A single random index picks matching entries from all four colour arrays.
			int i = Time.rnd(color_a.Length);
			r = color_r[i];
			g = color_g[i];
			b = color_b[i];
			a = color_a[i];
		}
		public override void update()
		{
			if (state == 0 && (emitter.state == 0 || life > 0.0f))
			{
				angle2 += Time.elapsedf * speed * sens;

				radius = ((float)Math.Cos(angle2) + 1.0f) * 0.5f * base_radius;
				position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
				position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius;

				// At speed 1 a full life lasts 1 s; at speed 2 it lasts 0.5 s.
				life -= Time.elapsedf * speed * 100;
				if (life < 0)
					init();
				else if (life >= 20 && life < 50)
				{
					base.r -= Time.elapsedf * 2.0f;
					base.g -= Time.elapsedf * 2.0f;
					base.b -= Time.elapsedf * 2.0f;
					if (r < 0.0f) r = 0.0f;
					if (g < 0.0f) g = 0.0f;
					if (b < 0.0f) b = 0.0f;
				}
			}
			else
			{
				// With 512 life drained per second in the burst, the outward phase from 100 to 50
				// lasts about 0.1 s at 48 px/s before the particle turns back.
				if (life > 50)
					radius += Time.elapsedf * 48;
				else
					radius -= Time.elapsedf * 48;

				life -= Time.elapsedf * 512;
				position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
				position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius;

				if (life < 30)
				{
					// Alpha falls by 20 per second below life 30; once it passes zero, the
					// particle is pinned dead at life 0.
					base.a -= Time.elapsedf * 20;
					if (a < 0)
					{
						life = 0;
						a = 0;
					}
				}

				// A particle with no alpha is moved far off-screen instead of being drawn.
				if (a <= 0)
					position.X = -100000;
			}

			if (life == 0)
				a = 0.0f;

			base.update();
		}

		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; i++) p[i] = new PMissileIce(emitter, i);
		}
	}
}
