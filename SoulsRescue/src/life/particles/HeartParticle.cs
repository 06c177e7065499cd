/*
 * Animates particles along a heart-shaped curve that swells outward from the emitter and then
 * collapses while fading. init picks a random parameter t on a parametric heart curve and stores
 * the unit point in bx and by. update scales that point by a growing radius and adds the emitter's
 * position each frame. The animation runs in two phases: growth for half a second, then a fast
 * shrink and fade.
 */
using System;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class HeartParticle : Particle
	{
		// VARIABLES //

		private float t = 0.0f;
		private float rayon = 1.0f;

		private float bx = 0.0f;
		private float by = 0.0f;

		private int state = 0;

		// CONSTRUCTOR //

		public HeartParticle(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{
		}

		// METHODS //

		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; i++)
				p[i] = new HeartParticle(emitter, i);
		}
		public override void reset()
		{
			init();
		}
		public override void init()
		{
			position = position_base;
			bx = position.X + emitter.rnd.Next(2) - 1;

			max_life = 1.0f;
			life = max_life;

			speed = 2.0f;

			// t is in [0, 6.499], roughly one full turn of the curve.
			t = (emitter.rnd.Next(6500) / 1000.0f);

			size = (emitter.rnd.Next(200) / 100.0f) + 0.5f;

			r = (emitter.rnd.Next(75) / 100.0f) + 0.25f;
			g = 0.0f;
			b = r * emitter.rnd.Next(50) / 100.0f;

			a = 1.0f;

			rayon = (emitter.rnd.Next(200) / 100.0f);

			// Example: t = π/2 gives npy = 3.9 and npx = 0 + 1.2 + 0 - 0.2 = 1.0. After the
			// offsets, bx = 3.9 and by = 1.3.
			double npx = Math.Sin(t);
			double npy = 3.9d * npx * npx * npx;
			     npx = 3.0d * Math.Cos(t) - 1.2d * Math.Cos(2 * t) - 0.6d * Math.Cos(3 * t) - 0.2d * Math.Cos(4 * t);

			// The +4/-4 on npy cancel, and the npx offsets add a net 0.3.
			npy += 4;
			npx -= 3;

			npy -= 4;
			npx += 3.3d;

			bx = (float)npy;
			by = (float)npx;
		}
		public override void update()
		{
			// Phase 0 grows the radius by 10 per second (5 × speed 2) while life drains at 2 per
			// second, so it lasts 0.5 s. Phase 1 sets speed to -10, so the radius shrinks by 100
			// per second and alpha falls from 1 to 0 in 0.1 s.
			if (state == 0)
			{
				rayon += Time.elapsedf * 5.0f * speed;

				life -= Time.elapsedf * speed;
				if (life <= 0)
				{
					state = 1;
					speed = -10.0f;

					life = 1.0f;
				}
			}
			else if (state == 1)
			{
				rayon += Time.elapsedf * 10.0f * speed;

				life -= Time.elapsedf * 10.0f;
				a = life;

				if (a > 1.0f)
					a = 1.0f;
				if (a < 0.0f)
					a = 0.0f;
			}

			float x = bx * rayon;
			// by is negated, so positive values of the curve point up on screen.
			float y = by * -rayon;

			x += emitter.position.X;
			y += emitter.position.Y;

			position.X = x;
			position.Y = y;

			base.update();
		}
	}
}
