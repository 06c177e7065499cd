/*
 * Ice variant of the wall trap with a nine-turn cooldown. Each new emitter plays the arrow sound,
 * and a hit on the player builds a BuffIce for it and plays the arrow hit sound.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.traps
{
    class TrapWall_Ice : TrapWall
    {
        public TrapWall_Ice(SpriteModel sm, Cell from)
            : base(sm, from)
        {
            from.add_sprite(this, 5, 0, true);
            turn_to_relaunch = 9;
        }

        protected override void create_new_emitter()
        {
            emitter = new EmitterMissile(PMissileIce.init_particle_func, true, 64);
            base.create_new_emitter();
            SoundLibrary.play("arrow");
        }

        public override void effect(TurnEntity entity)
        {
            // Entities other than the player are left unaffected.
            if (!(entity is Player)) return;
            BuffIce b = new BuffIce(entity);
            SoundLibrary.play("arrow_touch");
            base.effect(entity);
        }
    }
}
