/*
 * Shield effect: particles orbit the emitter on a circle of radius 12, pulsing in size, and fade
 * out after the emitter enters state 1.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class PShield : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new PShield(emitter, i);
		}
		
		float x = 0f;
		float y = 0f;
		float angle2 = 0f;
		
		public PShield(Emitter emitter, int vertex_id)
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
			b = emitter.rnd.Next(75) / 100f + 0.25f;
			// Red and green are a part of blue, so each particle is a shade of blue.
			r = b * (emitter.rnd.Next(50) / 100f);
			g = b * (emitter.rnd.Next(50) / 100f);
			a = 1f;
			
			angle2 = emitter.rnd.Next(10000) / 1000f;
			speed = (float)emitter.rnd.Next(300) / 100 + 0.5f;
		}
		
		public override void update()
		{
			// Ten radians per unit is about 1.6 laps per unit. Each particle starts at a random
			// angle from 0 to 9.999.
			angle2 += Time.elapsedf * 10;
			x = (float)Math.Cos(angle2) * 12;
			y = (float)Math.Sin(angle2) * 12;
			// Size follows cos(angle2), so it swings between -1 and 1 during each lap.
			size = (float)Math.Cos(angle2);
				
			position.X = emitter.position.X + x;
			position.Y = emitter.position.Y + y;
			
			if (emitter.state == 1)
			{
				a -= Time.elapsedf * 2;
				// Once alpha reaches 0, life is zeroed.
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
