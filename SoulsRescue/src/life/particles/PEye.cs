/*
 * A particle placed on a 43-by-43 grid around its emitter, with cells 12 pixels apart, that grows
 * and then shrinks. Each particle swells until its size passes 16, then shrinks twice as fast
 * while its alpha drops, and dies at size 0. While the emitter's state is 0, alpha follows the
 * distance from the grid centre, which gives a round fade; in state 1 all particles fade out.
 */
using welleren;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;
using System;


namespace welleren.soulsrescue.roguelike.life.particles
{
	class PEye : Particle
	{
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i=0 ; i<p.Length ; ++i)
				p[i]						= new PEye(emitter, i);
		}
		
		float x								= 0;
		float y								= 0;
		float angle2						= 0;
		float rayon							= 0;
		int sens							= 0;
		float[] color_r						= new float[4] {0.75f, 1.0f, 1.0f, 1.0f};
		float[] color_g						= new float[4] {0.00f, 0.125f, 0.25f, 0.5f};
		float[] color_b						= new float[4] {0.75f, 1.0f, 1.0f, 1.0f};
		float[] color_a						= new float[4] {1.00f, 1.0f, 1.0f, 1.0f};
		
		int									w						= 21;
						
		public PEye(Emitter emitter, int vertex_id) : base(emitter, vertex_id)
		{			
		}
		
		public override void reset()
		{
			init();
			life							= Time.rnd(100)+1;
		}
		public override void init()
		{
			position						= position_base;
			
			life							= 100;
			max_life						= 100;
			
			speed							= emitter.rnd.Next(200)/100f + 1f;
			size							= 0;
			
			int random						= emitter.rnd.Next(1000);
			
			r								= random / 1000f;
			// Green stays at most half the scale of red, so colours lie between red and orange;
			// random/2 is 0 when random is below 2, and Next(0) returns 0.
			g								= (emitter.rnd.Next(random/2)/1000f);
			b								= 0;
			a								= emitter.rnd.Next(500)/1000f + 0.5f ;
			
			rayon							= emitter.rnd.Next(128);
			angle2							= (emitter.rnd.Next(10000)/1000f);
			speed							= emitter.rnd.Next(128)/100f + 20f;
			// Next(w*2+1) gives 0 to 42, the grid cell of this particle on each axis.
			x								= emitter.rnd.Next(w*2+1);
			y								= emitter.rnd.Next(w*2+1);
		}
		
		public override void update()
		{
			// sens is 0 while the particle grows, so it only rotates during the shrink phase.
			angle							+= Time.elapsedf*sens * 45;
			
			if (sens==0)
			{
				size						+= Time.elapsedf*60;
				if (size>16)
					sens					= 1;
			}
			else
			{
				size						-= Time.elapsedf*120;
				a							-= Time.elapsedf*128;
				if (size<=0)
				{
					this.life				= 0;
					size					= 0;
				}
			}
			
			// Grid cell 21 lands on the emitter, and cells 0 and 42 lie 252 pixels to either side.
			position.X						= emitter.position.X + x*12 - w*12;
			position.Y						= emitter.position.Y + y*12 - w*12;
			
			if (emitter.state==0)
			{
				double d					= System.Math.Sqrt( (w-x)*(w-x) + (w-y)*(w-y) );
				
				// w/2 uses integer division, giving 10 for w = 21. Example: at the centre d = 0
				// gives an alpha of 31/21, about 1.48; a corner at d ≈ 29.7 gives about 0.06, and
				// alpha reaches 0 at d = 31.
				if (w/2>4)
					a						= (float)(w-(d-w/2))/w;
			}
			
			// State 1 fades every particle by 2 per elapsed unit, whatever phase it is in.
			if (emitter.state==1)
			{
				a							-= Time.elapsedf*2;
				if (a<=0)
				{
					this.life				= 0;
					a						= 0;
				}					
			}
				
            
			base.update();
		}
	}
}
