/*
 * Two particle kinds with the same motion. Each particle circles 6 units around a point 8 below
 * the base and rises by up to 25 units as its life climbs from 0 to 100. It then wraps back to 0,
 * with size growing from 0.2 to 1.2. MarkTPParticle is pure red; TeleporterParticle uses red 0.72,
 * green 0.2 and blue 1. Alpha ramps in over the first 10 units of life and out over the last 10,
 * so the wrap happens while the particle is almost invisible.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class MarkTPParticle : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new MarkTPParticle(emitter, i);
		}
		
		float angle2 = 0f;
		float radius = 0f;
		float base_radius = 0f;
		int sens = 0;
		float alpha_descr = 0f;
		float alpha_incr = 0f;
			
		public MarkTPParticle(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{}
		
		public override void reset()
		{
			init();
		}
		public override void init()
		{
			position = position_base;
			
			radius = 6;
			base_radius = radius;
			max_life = 100;
			alpha_descr = max_life - 10;
			alpha_incr = 10;
			// A random starting life staggers the particles along the rise, so the column does not
			// pulse as one.
			life = emitter.rnd.Next((int)max_life);
			speed = 4;
			
			angle2 = emitter.rnd.Next(360);
			sens = 1;
			position.X = position_base.X + Particle.cos[(int)(angle2 * 10)] * radius;
			position.Y = position_base.Y + Particle.sin[(int)(angle2 * 10)] * radius + 8;
			position.Y -= life;
			size = (life / 100f) + 0.2f;
			r = 1f;
			g = 0f;
			b = 0f;
			a = 1f;
		}
		
		public override void update()
		{
			angle2 += Time.elapsedf * speed * sens;
			position.X = position_base.X + (float)Math.Cos(angle2) * radius;
			position.Y = position_base.Y + (float)Math.Sin(angle2) * radius + 8;
			position.Y -= life * 0.25f;
			// Life grows by 4 per unit, so one cycle from 0 to 100 takes 25 units.
			life += Time.elapsedf * speed;
			if (life >= max_life)
				life = 0;
			size = (life / 100f) + 0.2f;
			if (life < alpha_incr)
			{
				// Example: life 5 gives alpha 5 / 10 = 0.5 while fading in.
				a = life / alpha_incr;
			}
			else if (life > alpha_descr)
			{
				// Example: life 95 gives dist 5 and alpha 1 - 5/10 = 0.5.
				float dist =  (life - alpha_descr);
				a = 1f - (dist / (max_life - alpha_descr));
			}
			else
			{
				a = 1f;
			}
			
			base.update();
		}
    }
	
	class TeleporterParticle : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new TeleporterParticle(emitter, i);
		}
		
		float angle2 = 0f;
		float radius = 0f;
		float base_radius = 0f;
		int sens = 0;
		float alpha_descr = 0f;
		float alpha_incr = 0f;
			
		public TeleporterParticle(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{}
		
		public override void reset()
		{
			init();
		}
		public override void init()
		{
			position = position_base;
			
			radius = 6;
			base_radius = radius;
			max_life = 100;
			alpha_descr = max_life - 10;
			alpha_incr = 10;
			// As in MarkTPParticle, a random start spreads the particles along the rise.
			life = emitter.rnd.Next((int)max_life);
			speed = 4;
			
			angle2 = emitter.rnd.Next(360);
			sens = 1;
			position.X = position_base.X + Particle.cos[(int)(angle2 * 10)] * radius;
			position.Y = position_base.Y + Particle.sin[(int)(angle2 * 10)] * radius + 8;
			position.Y -= life;
			size = (life / 100f) + 0.2f;
			r = 1f - 0.28f;
			g = 0.2f;
			b = 1f;
			a = 1f;
		}
		
		public override void update()
		{
			angle2 += Time.elapsedf * speed * sens;
			position.X = position_base.X + (float)Math.Cos(angle2) * radius;
			position.Y = position_base.Y + (float)Math.Sin(angle2) * radius + 8;
			position.Y -= life * 0.25f;
			// The same cycle as MarkTPParticle: 25 units from 0 to 100, then back to 0.
			life += Time.elapsedf * speed;
			if (life >= max_life)
				life = 0;
			size = (life / 100f) + 0.2f;
			if (life < alpha_incr)
			{
				a = life / alpha_incr;
			}
			else if (life > alpha_descr)
			{
				float dist =  (life - alpha_descr);
				a = 1f - (dist / (max_life - alpha_descr));
			}
			else
			{
				a = 1f;
			}
			
			base.update();
		}
    }
}
