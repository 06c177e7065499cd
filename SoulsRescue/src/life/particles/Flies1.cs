/*
 * Fly particle that loops around its base position on a heart-shaped path, then darkens and fades
 * before init restarts it.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class Flies1 : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new Flies1(emitter, i);
		}
		
		float angle2 = 0f;
		float radius = 0f;
		float base_radius = 0f;
		int sens = 0;
			
		public Flies1(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{}
		
		public override void reset()
		{
			init();
		}
		public override void init()
		{
			position = position_base;
			
			radius = emitter.rnd.Next(4) + 4;
			base_radius = radius;
			life = 100;
			max_life = 100;
			speed = (float)emitter.rnd.Next(200) / 100 + 1;
			angle2 = emitter.rnd.Next(360);
			// Next(2) gives 0 or 1, so sens is (0-0.5)*2 = -1 or (1-0.5)*2 = +1, the direction of
			// travel.
			sens = (int)(((float)emitter.rnd.Next(2) - 0.5f) * 2);
			size = 1f;
			r = 0.85f;
			g = 0.75f;
			b = 1f;
            a = 0.5f;
		}
		
		public override void update()
		{
			angle += Time.elapsedf * 30 * speed;
			angle2 += Time.elapsedf * speed * sens;
			// The radius is (cos+1)/2 of base_radius and shrinks to zero at angle pi, which traces
			// the cardioid loop.
			radius = (((float)Math.Cos(angle2) + 1f) * 0.5f) * base_radius;
			position.X = position_base.X + (float)Math.Cos(angle2) * radius;
			position.Y = position_base.Y + (float)Math.Sin(angle2) * radius;
			// Life drops 3*speed per unit from 100. Between 50 and 20 the colour darkens, and
			// below 20 alpha fades.
			life -= Time.elapsedf * speed * 3;
			if (life < 0)
				init();
			else
				if (life < 20)
				{
					a -= Time.elapsedf;
					if (a < 0) a = 0;
				}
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
			base.update();
		}
    }
}
