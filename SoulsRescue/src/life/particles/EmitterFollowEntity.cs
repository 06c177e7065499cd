/*
 * A particle emitter that moves with a turn entity: before each base update it places itself at
 * the entity's world position plus a centring offset and the sprite's local offset.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.life;


namespace welleren.soulsrescue.roguelike.life.particles
{
	class EmitterFollowEntity : Emitter
	{
		TurnEntity				entity				= null;
		int						offset_x			= 0;
		int						offset_y			= 0;
		
		public EmitterFollowEntity(int count, Emitter.d_init_particle init_particle_func, int layer_id, int vcount=3) : base(count, init_particle_func, layer_id, vcount)
		{
		}
		
		public override void update_all()
		{
			// With no entity or no sprite, the emitter stays where it was last placed.
			if (this.entity!=null && this.entity.Sprite!=null)
			{
				this.position.X		= this.entity.WX + this.offset_x;
				this.position.Y		= this.entity.WY + this.offset_y;
				this.position		+= this.entity.Sprite.local_offset;
			}
			
			base.update_all();
		}
		
		public void set_follow(TurnEntity entity, int offset_x, int offset_y)
		{
			this.entity			= entity;
			// The offsets are half the sprite's width and height, so particles centre on the
			// sprite; entity must be non-null here because its Sprite is read.
			this.offset_x		= (int) entity.Sprite.WW/2;
			this.offset_y		= (int) entity.Sprite.WH/2;
		}
	}
}
