/*
 * Trap detection ring: particles orbit the emitter slowly backwards while the ring's radius pulses
 * between 8 and 12. Each particle is a random blend of red and blue. They fade out once the
 * emitter is in state 1.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class PDetectTrap : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new PDetectTrap(emitter, i);
		}
		
		float x = 0f;
		float y = 0f;
		float angle2 = 0f;
		float angle3 = 0f;
		float base_rayon = 12f;
		float rayon = 12f;
		float tick_counter = 0f;
			
		public PDetectTrap(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{}
		
		public override void reset()
		{
			init();
			life = Time.rnd(100) + 1;
		}
		public override void init()
		{
			position = position_base;
			
			life = 100;
			max_life = 100;

			speed = (float)emitter.rnd.Next(200) / 100 + 1;
			size = (float)Time.rnd(500) / 1000 + 0.1f;
			b = (float)emitter.rnd.Next(50) / 100f + 0.5f;
			r = (float)emitter.rnd.Next(50) / 100f + 0.5f;
			g = (float)emitter.rnd.Next(25) / 100f;
			a = 1f;
			
			angle2 = emitter.rnd.Next(10000) / 1000f;
			// The orbit angle starts at the same random value as the size phase, spreading the
			// particles around the ring.
			angle3 = angle2;
			speed = (float)emitter.rnd.Next(300) / 100 + 0.5f;
		}
		
		public override void update()
		{
			angle2 += Time.elapsedf;
			// The orbit turns at -0.25 radians per unit, one lap in about 25 units.
			angle3 += Time.elapsedf * -0.25f;
			
			tick_counter += Time.elapsedf * 2;
			
			size = (float)Math.Cos(angle2) * 2;
			// 2*cos + 12 - 2 gives 10 ± 2. tick_counter starts at 0 and init never resets it.
			rayon = (((float)Math.Cos(tick_counter)) * 2) + base_rayon - 2;
			x = (float)Math.Cos(angle3) * rayon;
			y = (float)Math.Sin(angle3) * rayon;
			
			position.X = emitter.position.X + x;
			position.Y = emitter.position.Y + y;
			
			if (emitter.state == 1)
			{
				a -= Time.elapsedf * 2;
				if (a <= 0f)
				{
					life = 0;
					a = 0f;
				}
			}
			
			base.update();
		}
    }
}
