/*
 * Poison missile particle with two modes held in state. In mode 0 it swirls on a small cardioid
 * around the spot where init placed it, draining life fast and re-initialising. Mode 1 is chosen
 * by init whenever the emitter is in state 1. In that mode the particle rises from near the
 * emitter, swaying, fades in and out, and ends at life 0.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class PMissilePoison : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new PMissilePoison(emitter, i);
		}
		
		float angle2 = 0f;
		float radius = 0f;
		float base_radius = 0f;
		int sens = 0;
		Vector3 start_pos = new Vector3();
		int state = 0;
		float[] color_r = new float[] { 0f, 0f, 0.25f, 0.45f };
		float[] color_b = new float[] { 0f, 0f, 0.25f, 0.45f };
		float[] color_g = new float[] { 1f,    1f,    1f, 1f };
		float[] color_a = new float[] { 1f,    1f,    1f, 1f };
			
		public PMissilePoison(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{}
		
		public override void reset()
		{
			state = 0;
			init();
			life = Time.rnd(100) + 1;
		}
		public override void init()
		{
			// Only init moves a particle into mode 1, and reset sets it back to 0 first.
			if (emitter.state == 1)
				state = 1;
				
			position = position_base;
			radius = (float)emitter.rnd.Next(100) / 100 + 1;
			angle2 = emitter.rnd.Next(360);
			base_radius = radius;
			
			life = 100;
			max_life = 100;

			speed = (float)emitter.rnd.Next(200) / 100 + 1;
			sens = (int)(((float)emitter.rnd.Next(2) - 0.5f) * 2);
			start_pos = position_base;
			size = (float)Time.rnd(500) / 1000 + 0.5f;
			
            // Green is 1 in every entry and red equals blue at 0, 0.25 or 0.45, so each particle
            // is a green tint.
            int index = Time.rnd(color_a.Length);
			r = color_r[index];
			g = color_g[index];
			b = color_b[index];
			a = color_a[index];
			
			if (state == 1)
			{
				// Rising speed is 16..47 and the start X is within -8..7 of the base. Y starts 16
				// above the base plus 0..9.9, with the particle nearly transparent.
				speed = (float)emitter.rnd.Next(32) + 16;
				position.X += (float)emitter.rnd.Next(16) - 8;
				position.Y -= 16;
				position.Y += emitter.rnd.Next(100) / 10;
				a = 0.1f;
			}
			
		}
		
		public override void update()
		{
			// A mode 0 particle whose life has run out after the emitter left state 0 also takes
			// the rising branch.
			if (state == 0 && (emitter.state == 0 || life >0))
			{
				
				angle2 += Time.elapsedf * speed * sens;
				radius = (((float)Math.Cos(angle2) + 1f) * 0.5f) * base_radius;
				position.X = start_pos.X + (float)Math.Cos(angle2) * radius;
				position.Y = start_pos.Y + (float)Math.Sin(angle2) * radius;
				// With speed 1..2.99, a life of 100 lasts about 0.33 to 1 unit.
				life -= Time.elapsedf * speed * 100;
				if (life < 0)
					init();
				else
					if (life < 50)
					{
						r -= Time.elapsedf * 2;
						g -= Time.elapsedf * 2;
						b -= Time.elapsedf * 2;
						if (r < 0) r = 0;
						if (g < 0) g = 0;
						if (b < 0) b = 0;
					}
			}
			else
			{
				angle2 += Time.elapsedf * 2;
				// Life drains at 384 per unit, about 0.26 units for 100. Above 75 the particle
				// fades in, and below 25 it fades out.
				life -= Time.elapsedf * 32 * 12;
				position.X = emitter.position.X + (float)Math.Cos(angle2) * 8;
				position.Y -= Time.elapsedf * speed;
				if (life > 75)
				{
					a += Time.elapsedf * 8;
					if (a > 1) a = 1;
				}
				else
					if (life < 25)
					{
						a -= Time.elapsedf * 8;
						if (a < 0)
						{
							life = 0;
							a = 0;
						}
					}
					else
						a = 1;
						
				// Invisible particles are parked at X -100000.
				if (a <= 0)
					position.X = -100000;
			}
			if (life == 0)
				a = 0;
			base.update();
		}
    }
}
