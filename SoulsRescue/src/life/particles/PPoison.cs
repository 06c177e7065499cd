/*
 * Poison effect: green-dominant particles at fixed X offsets of up to 8 from the emitter drip
 * downward. While the emitter is in state 0, each restarts from its start height once past y 12.
 * In state 1 they stop restarting and fade out.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class PPoison : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new PPoison(emitter, i);
		}
		
		float x = 0f;
		float y = 0f;
		float angle2 = 0f;
			
		public PPoison(Emitter emitter, int vertex_id)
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
			
			// Y grows by 16*speed per unit, with speed 0.5..3.49, about 8 to 56 per unit time.
			y += Time.elapsedf * 16 * speed;
			// Start heights run -8..7, so a particle restarts after about 5 to 20 units of travel.
			if (y > 12 && emitter.state == 0)
				init();
				
			position.X = emitter.position.X + x;
			position.Y = emitter.position.Y + y;
			
			if (emitter.state == 1)
			{
				// Half a unit takes alpha from 1 to 0, after which life is zeroed.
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
