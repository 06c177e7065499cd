/*
 * Blood droplet particle: each one rises from the emitter's base position while swaying sideways,
 * in a random red shade. It fades over its last 30 units of life and restarts through init when
 * life runs out.
 */
using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class BloodParticle : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new BloodParticle(emitter, i);
		}
		
		float angle2 = 0f;
		float bx = 0f;
		float before_show = 0f;
			
		public BloodParticle(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{}
		
		public override void reset()
		{
			before_show = 0;
			init();
		}
		public override void init()
		{
			position = position_base;
			// The sway centre sits 1 or 0 to the left of the base X.
			bx = position.X + emitter.rnd.Next(2) - 1;
			max_life = emitter.rnd.Next(150) + 70;
			life = max_life;
			speed = ((float)emitter.rnd.Next(700) / 100f) + 4f;
			angle2 = emitter.rnd.Next(360);
			if (before_show == 0f)
				before_show = (float)emitter.rnd.Next(500) / 100;
			size = 1f;
			r = ((float)emitter.rnd.Next(50) / 100) + 0.5f;
			g = 0f;
			b = 0f;
			a = 1f;
		}
		
		public override void update_ui()
		{
			angle += Time.elapsedf * 10 * speed;
			angle2 += Time.elapsedf * 10 * 10;
			angle2 %= 360f;
			position.Y -= speed * Time.elapsedf;
			// The modulo keeps angle2 in [0, 360), so the table index runs from 0 to 3590 in steps
			// of 10.
			position.X = bx + Particle.cos[(int)angle2 * 10];
			// With max_life 70..219 and speed 4..10.99 draining life, a drop lasts roughly 6.4 to
			// 55 time units.
			life -= Time.elapsedf * speed;
			if (life < 0)
				init();
			else
				if (life < 30)
				{
					a -= Time.elapsedf * 4;
					if (a < 0) a = 0;
				}
			base.update_ui();
		}
    }
}
