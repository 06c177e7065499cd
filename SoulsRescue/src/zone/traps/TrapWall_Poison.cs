/*
 * Poison variant of the wall trap with a nine-turn cooldown. Each new emitter plays the arrow
 * sound, and a hit on the player builds a BuffPoison with arguments 5 and 0.1 and plays the arrow
 * hit sound.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;


namespace welleren.soulsrescue.roguelike.zone.traps
{
    class TrapWall_Poison : TrapWall
    {
        public TrapWall_Poison(SpriteModel sm, Cell from)
            : base(sm, from)
        {
            from.add_sprite(this, 5, 0, true);
            turn_to_relaunch = 9;
        }

        protected override void create_new_emitter()
        {
            emitter = new EmitterMissile(PMissilePoison.init_particle_func, true, 64);
            base.create_new_emitter();
            SoundLibrary.play("arrow");
        }

        public override void effect(TurnEntity entity)
        {
            // Non-player targets are ignored; the base handler has already removed the block event
            // before this runs.
            if (!(entity is Player)) return;
            BuffPoison b = new BuffPoison(entity, 5, .1f);
            SoundLibrary.play("arrow_touch");
            base.effect(entity);
        }
    }
}
