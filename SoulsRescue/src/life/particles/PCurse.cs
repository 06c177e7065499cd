/*
 * A particle that rises and sways above its emitter: x swings within ±8 pixels following
 * cos(angle2), while y climbs at 16*speed per elapsed unit. Once it passes -12 it restarts if the
 * emitter's state is 0, and otherwise fades out and dies.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.life;


namespace welleren.soulsrescue.roguelike.life.particles
{
	class PCurse : Particle
	{
		public static void init_particle_func(Emitter emitter, Particle[] p)
		{
			for (int i=0 ; i<p.Length ; ++i)
				p[i]						= new PCurse(emitter, i);
		}
		
		float x								= 0;
		float y								= 0;
		float angle2						= 0;
		
		public PCurse(Emitter emitter, int vertex_id) : base(emitter, vertex_id)
		{			
		}
		
		public override void reset()
		{
			init();
			// The random life replaces the 100 set by init, so reset particles do not all share
			// one lifetime.
			life							= Time.rnd(100)+1;
		}
		public override void init()
		{
			position						= position_base;
			
			life							= 100;
			max_life						= 100;
			g								= 0;
			// Red is random, blue is full and green is 0, so colours range between blue and
			// magenta.
			r								= (emitter.rnd.Next(1000)/1000.0f);
			b								= 1;
			a								= 1;
			angle2							= (emitter.rnd.Next(10000)/1000.0f);
			size							= (float)(System.Math.Cos(angle2));
						
			x								= (float)(System.Math.Cos(angle2))*8;
			// Next(12) gives 0 to 11, so particles start 2 to 13 pixels below the emitter's
			// position.
			y								= (emitter.rnd.Next(12)+2);
			
			speed							= 1;
		}
		
		public override void update()
		{
			angle2							+= Time.elapsedf*2;
			size							= (float)(System.Math.Cos(angle2))*1;
			y								-= Time.elapsedf*16*speed;
			x								= (float)(System.Math.Cos(angle2))*8;
						
			if (y<-12)
			{
				if (emitter.state==0)
				{
					init();
				}
				else
				{
					// Alpha drops by 2 per elapsed unit, and the particle is killed once it
					// reaches 0.
					a						-= Time.elapsedf*2;
					if (a<=0)
					{
						this.life			= 0;
						a					= 0;
					}
				}
			}
			
			position.X						= emitter.position.X + x;
			position.Y						= emitter.position.Y + y;
            
			base.update();
		}
	}
}
