/*
 * Cure effect: green-dominant particles sit at fixed X offsets of up to 8 either side of the
 * emitter. They climb from a start height of -8..7 and fade as they go.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class PCure : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new PCure(emitter, i);
		}
		
		float x = 0f;
		float y = 0f;
		float angle2 = 0f;
		
		public PCure(Emitter emitter, int vertex_id)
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
			g = emitter.rnd.Next(75) / 100f + 0.25f;
			// Red and blue are each under half of green, so every particle keeps a green shade.
			r = g * (emitter.rnd.Next(50) / 100f);
			b = g * (emitter.rnd.Next(50) / 100f);
			a = 1f;
			
			angle2 = emitter.rnd.Next(10000) / 1000f;
			x = (float)Math.Cos(angle2) * 8;
			y = -8;
			y += emitter.rnd.Next(16);
			speed = (float)emitter.rnd.Next(300) / 100 + 0.5f;
		}
		
		public override void update()
		{
			angle2 += Time.elapsedf * 10;
			size = (float)Math.Cos(angle2) * 2;
			
			// Y falls by 16*speed per unit, moving the particle upward relative to the emitter.
			y -= Time.elapsedf * 16 * speed;
			if (y > 12 && emitter.state == 0)
				init();
				
			position.X = emitter.position.X + x;
			position.Y = emitter.position.Y + y;
			
			// Below y 16, alpha drops by 2 per unit; when it reaches zero, life is cleared.
			if (y < 16)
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
