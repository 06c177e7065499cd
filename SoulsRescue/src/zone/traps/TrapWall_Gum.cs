/*
 * Wall trap that launches a gum missile, playing one sound on launch and another on a hit. Its
 * effect blinds only the player it touches and then runs the base trap effect.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.soulsrescue.roguelike.spell;

namespace welleren.soulsrescue.roguelike.zone.traps {
	class TrapWall_Gum : TrapWall {
		
		public TrapWall_Gum(SpriteModel sm, Cell from) : base(sm, from) {
			from.add_sprite(this, 5, 0, true, 0, false);
			this.turn_to_relaunch = 9;
		}
		
		protected override void create_new_emitter() {
			this.emitter = new EmitterMissile(PMissileGum.init_particle_func, true, 64.0f);
			base.create_new_emitter();
			SoundLibrary.play("arrow", 1.0f, 0.0f, 0.0f);
		}
		
		public override void effect(TurnEntity entity) {
			// Entities other than the player get no blindness, no sound and no base effect.
			if(!(entity is Player)) {
				return;
			}
			BuffBlind b = new BuffBlind(entity);
			SoundLibrary.play("arrow_touch", 1.0f, 0.0f, 0.0f);
			base.effect(entity);
		}
	}
	
}
