/*
 * Candle smoke particle: after a one-time random delay it rises and sways around a jittered X,
 * with red 1, green 0.25..0.99 and blue 0.125. It darkens, then fades, before init restarts it.
 */
using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class LargeCandleSmoke : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new LargeCandleSmoke(emitter, i);
		}
		
		float angle2 = 0f;
		float bx = 0f;
		float before_show = 0f;
			
		public LargeCandleSmoke(Emitter emitter, int vertex_id)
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
			bx = position.X + emitter.rnd.Next(8) - 4;
			life = 100;
			max_life = 100;
			speed = ((float)emitter.rnd.Next(400) / 100f) + 4f;
			angle2 = emitter.rnd.Next(360);
			// The delay is only drawn while before_show is 0, which reset sets. Update parks it at
			// -1 once it expires, so later init calls start moving at once.
			if (before_show == 0f)
				before_show = (float)emitter.rnd.Next(500) / 100;
			size = 1f;
			r = 1f;
			g = ((float)emitter.rnd.Next(75) / 100f) + 0.25f;
			b = 0.125f;
			a = 0.5f;
		}
		
		public override void update()
		{
			// While the delay runs, the particle holds its base position and life does not change.
			if (before_show > 0)
			{
				before_show -= Time.elapsedf;
				if (before_show <= 0.0f)
					before_show = -1f;
			}
			else
			{
				angle += Time.elapsedf * 10 * speed;
				angle2 += Time.elapsedf * 10 * 10;
				angle2 %= 360f;
				position.Y -= speed * Time.elapsedf;
				position.X = bx + Particle.cos[(int)angle2 * 10];
				// From life 100 at 3*speed (12..23.97) per unit, a puff lasts about 4.2 to 8.3
				// units.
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
			}
			base.update();
		}
    }
}
