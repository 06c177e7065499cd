/*
 * Fire variant of the wall trap with a nine-turn cooldown. Each launch plays a fireball sound with
 * randomised arguments, and a hit on the player removes a tenth of maximum life.
 */
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.traps
{
    class TrapWall_Fire : TrapWall
    {
        public TrapWall_Fire(SpriteModel sm, Cell from)
            : base(sm, from)
        {
            from.add_sprite(this, 5, 0, true);
            turn_to_relaunch = 9;
        }

        protected override void create_new_emitter()
        {
            emitter = new EmitterMissile(PMissileFire.init_particle_func, true, 999);
            base.create_new_emitter();
            
        }

        protected override void start()
        {
            SoundLibrary.play("fireball", Time.rnd(25) / 100f + .75f, 0, Time.rnd(50) / 100f - .25f);
            base.start();
        }

        public override void effect(TurnEntity entity)
        {
            if (!(entity is Player)) return;
            Attribut a = entity["life"];
            // The damage is truncated: with 57 maximum life, a hit removes 5.
            int dmg = (int)(a.Max * .1f);           
            a.add(-dmg);
            entity.check_life();
            // The hit animation plays only if the player is still alive after check_life.
            if (entity["life"].Value > 0)
                entity.Sprite.set_animation("hit");
            
            (entity as Player).been_attacked(null, -1);
            base.effect(entity);
        }
    }
}
