/*
 * Rising lava or acid bubbles around a fixed point. Each particle sweeps back and forth
 * horizontally around position_base and rises through yoffset while growing. Once it climbs past
 * -16 it fades out and starts again. emitter.type 0 gives red-to-yellow tones; any other type
 * gives green ones.
 */
using System;
using welleren.troll;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class PLava : Particle
	{
		// VARIABLES //

		private float angle2 = 0.0f;
		private float radius = 0.0f;
		private float base_radius = 0.0f;
		private int sens = 0;
		private float yoffset = 0.0f;

		// CONSTRUCTOR //

		public PLava(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{
		}

		// METHODS //

		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; i++)
				p[i] = new PLava(emitter, i);
		}
		public override void reset()
		{
			init();
		}
		public override void init()
		{
			position = position_base;
			// base_radius is 4 to 7 pixels: the half-width of the horizontal sweep.
			radius = emitter.rnd.Next(4) + 4;
			base_radius = radius;

			life = 100;
			base.max_life = 100;

			speed = (emitter.rnd.Next(200) / 100.0f) + 1.0f;
			angle2 = emitter.rnd.Next(360);

			sens = (int)((emitter.rnd.Next(2) - 0.5f) * 2.0f);

			size = 0.75f;
			if (emitter.type == 0)
			{
				r = 1.0f;
				g = (emitter.rnd.Next(80) / 100.0f);
				b = (emitter.rnd.Next(30) / 100.0f);
				a = 0.5f;
			}
			else
			{
				r = (emitter.rnd.Next(30) / 100.0f);
				g = 1.0f;
				b = (emitter.rnd.Next(30) / 100.0f);
				a = 0.5f;
			}

			// The unary minus applies before the division, so yoffset starts between -11.9 (Next
			// gives 159) and 4.0 (Next gives 0).
			yoffset = -emitter.rnd.Next(160) / 10.0f + 4.0f;
		}
		public override void update()
		{
			angle += Time.elapsedf * 30.0f * speed;
			angle2 += Time.elapsedf * speed * sens;

			// The vertical swing is a quarter of the horizontal one at most, which flattens the
			// orbit.
			radius = (float)Math.Cos(angle2) * 0.5f * base_radius;

			position.X = position_base.X + (float)Math.Cos(angle2) * base_radius;
			position.Y = position_base.Y + (float)Math.Sin(angle2) * radius + yoffset;

			yoffset -= Time.elapsedf * speed * 8.0f;
			// Above the -16 line, alpha drops by 1 per second from its starting 0.5, so the fade
			// takes half a second before init restarts the particle.
			if (yoffset < -16.0f)
			{
				a -= Time.elapsedf;
				if (a < 0.0f)
				{
					a = 0.0f;
					life = 0.0f;
				}
			}

			size += Time.elapsedf * 1.0f;

			if (life <= 0)
				init();

			base.update();
		}
	}
}
