/*
 * Blind effect: particles sit on a 21 by 21 grid around the emitter, spinning and pulsing in size.
 * While the emitter is in state 0, alpha falls off toward the grid's edge. In state 1 the
 * particles fade to zero.
 */
using System;

using Microsoft.Xna.Framework;

using welleren.troll;

namespace welleren.soulsrescue.roguelike.life.particles
{
    class PBlind : Particle
    {
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i = 0; i < p.Length; ++i) p[i] = new PBlind(emitter, i);
		}
		
		float x = 0f;
		float y = 0f;
		float angle2 = 0f;
		float rayon = 0f;
		int sens = 0;
		float[] color_r = new float[] { 0.75f, 1f,    1f, 1f };
		float[] color_g = new float[] { 0f, 0.125f, 0.25f , 0.5f };
		float[] color_b = new float[] { 0.75f, 1f,    1f, 1f };
		float[] color_a = new float[] { 1f,    1f,    1f, 1f };
			
		public PBlind(Emitter emitter, int vertex_id)
			: base(emitter, vertex_id)
		{}
		
		public override void reset()
		{
			init();
			// A random life spreads the particles out after a reset.
			life = Time.rnd(100) + 1;
		}
		public override void init()
		{
			position = position_base;
			
			life = 100;
			max_life = 100;

			// Overwritten below, so the final speed is 20 to 21.27.
			speed = (float)emitter.rnd.Next(200) / 100 + 1;
			size = 8f;
			
			r = g = b = 0f;
			a = 1f;
			
			rayon = emitter.rnd.Next(128);
			angle2 = emitter.rnd.Next(10000) / 1000f;
			speed = emitter.rnd.Next(128) / 100f + 20f;
			if (emitter.rnd.Next(2) == 0)
				sens = -1;
			else
				sens = +1;
			// Grid index 0..20; update maps it to an offset of -120..+120 around the emitter.
			x = emitter.rnd.Next(21);
			y = emitter.rnd.Next(21);
		}
		
		public override void update()
		{
			
			angle += Time.elapsedf * sens * 45;
			angle2 += Time.elapsedf * sens;
			// Size swings between -16 and 16 as angle2 turns.
			size = (float)Math.Cos(angle2) * 16f;
			
			position.X = emitter.position.X + x * 12 - 120;
			position.Y = emitter.position.Y + y * 12 - 120;
			
			if (emitter.state == 0)
			{
				// This is the distance in grid cells from the centre cell (10, 10); within 4
				// cells, alpha keeps the value init gave it.
				double abs = Math.Sqrt((10 - x) * (10 - x) + (10 - y) * (10 - y));
				// Example: x = 0, y = 10 gives distance 10 and alpha (10 - 6) / 10 = 0.4.
				if (abs > 4)
					a = ((float)(10 - (abs - 4))) / 10f;
			}
			
			if (emitter.state == 1)
			{
				// Fading by 2 per unit clears an opaque particle in half a unit, after which life
				// is zeroed.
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
