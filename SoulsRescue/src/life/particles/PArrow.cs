/*
 * Sparkles that circle just above an arrow's position while the emitter flies and go dark once it
 * lands. Each particle orbits start_pos on a small circle whose radius pulses with its angle, 8
 * pixels above the base. It burns its life quickly, fades toward black below half life and
 * re-initialises at a new random angle. A particle farther than max_distance - 8 from the
 * emitter's launch point is killed. A particle re-initialised after the emitter reaches state 1
 * stays dark.
 */
using System;
using Microsoft.Xna.Framework;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
	internal class PArrow : Particle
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

		public PArrow(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{
		}

		// METHODS //

		public override void reset()
		{
			init();
			// Life starts at Time.rnd(100) + 1, so the particles do not all re-initialise on the
			// same frame.
			life = Time.rnd(100) + 1;
			state = 0;
		}
		public override void init()
		{
			if (emitter.state == 1)
				state = 1;

			position = position_base;
			radius = 1.5f;

			// An integer 0–359 is passed straight to Math.Cos and Math.Sin, which take radians, so
			// the angle is effectively random.
			angle2 = emitter.rnd.Next(360);

			position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
			position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius - 8.0f;

			base_radius = radius;

			life = 100;
			base.max_life = 100;

			speed = (emitter.rnd.Next(200) / 100.0f) + 1.0f;
			// Next(2) gives 0 or 1, which maps to -1 or +1: the orbit direction.
			sens = (int)((emitter.rnd.Next(2) - 0.5f) * 2.0f);

			start_pos = position_base;

			size = (Time.rnd(1000) / 1000f) + 0.25f;

			int i = Time.rnd(color_a.Length);
			r = 1.0f;
			g = 1.0f;
			b = 1.0f;
			a = 1.0f;

			if (state == 1)
			{
				position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
				position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius - 8.0f;
				speed = (emitter.rnd.Next(100)) + 50;
			}

			// Particles that would start past the range are born dead, so the trail stops at the
			// impact point.
			double dist = (emitter.start_x - position.X) * (emitter.start_x - position.X) + (emitter.start_y - position.Y) * (emitter.start_y - position.Y);
			dist = Math.Sqrt(dist);

			if (dist >= emitter.max_distance - 8.0f)
				life = 0.0f;
		}
		public override void update()
		{
			// Particles keep orbiting while the emitter flies, and after impact until their
			// current life runs out.
			if (state == 0 && (emitter.state == 0 || life > 0.0f))
			{
				angle2 += Time.elapsedf * speed * sens;

				// The radius swings between 0 and base_radius as (cos + 1) / 2 goes from 0 to 1.
				radius = ((float)Math.Cos(angle2) + 1.0f) * 0.5f * base_radius;
				position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
				position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius - 8.0f;

				double dist = (emitter.start_x - position.X) * (emitter.start_x - position.X) + (emitter.start_y - position.Y) * (emitter.start_y - position.Y);
				dist = Math.Sqrt(dist);

				if (dist >= emitter.max_distance - 8.0f)
					life = 0.0f;

				// Life drains at speed × 512 per second: at speed 2 a full life of 100 lasts about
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
				// Dark particles drain at 64 per second until their life runs out, and then they
				// stay hidden.
				life -= Time.elapsedf * 64;
				a = 0.0f;
				r = 0.0f;
				g = 0.0f;
				b = 0.0f;
			}

			if (life <= 0)
				a = 0.0f;

			base.update();
		}

		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; i++) p[i] = new PArrow(emitter, i);
		}
	}
}
