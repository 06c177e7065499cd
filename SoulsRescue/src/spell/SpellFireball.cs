/*
 * Fires a missile emitter from the caster's cell toward a living target and resolves the hit when
 * the emitter raises its touch event. The missile's range is max_distance, 256 unless given. On
 * contact the damage from Calcul.fireball is applied, the player's turn advances if the player
 * cast it, and finished is called, so the cast only completes on contact.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using welleren.troll;

using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;

namespace welleren.soulsrescue.roguelike.spell
{
    class SpellFireball : Spell
    {
        public TurnEntity from = null;

        /******************************************************************************/
        float max_distance = 256;
        public SpellFireball(float max_distance = 256)
        {
            this.max_distance = max_distance;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;

            // Casting at no target or an already dead one does nothing.
            if(final_select == null || final_select["life"].Value <= 0) return;

            Emitter.d_init_particle func = PMissileFire.init_particle_func;
            EmitterMissile em = new EmitterMissile(func, true, max_distance);

            // The vector is normalized to a unit heading before it goes to the emitter.
            Vector2 dir = new Vector2(final_select.WX-from.WX, final_select.WY-from.WY);
            dir.Normalize();

            em.start(dir.X, dir.Y, Dungeon.instance[from.CX, from.CY], final_select);
            
            em.on_targettouched += Emitter_on_targettouched;

            // Pitch is 0.75 plus Time.rnd(25)/100, so a roll of 10 gives 0.85.
            SoundLibrary.play("fireball", 1.0f + (Time.rnd(25)/100f) - 0.25f, 0, Time.rnd(50)/100f - 0.25f);
        }

        /******************************************************************************/
        void Emitter_on_targettouched(TurnEntity entity, Cell cell_from)
        {
            // only targetting if player or monster attack
            if(this.from is Monster && !(entity is Player)) entity = null;
            
            // When a monster casts, any touched entity other than the player was set to null
            // above, so it takes no damage, yet the turn and finish steps below still run.
            if(entity != null)
            {
                float damage = 0;

                damage = Calcul.fireball(from, entity);
                
                entity.been_attacked(from, damage, true, false);
            }

            if(this.from is Player ) (this.from as Player).next_turn();

            finished();
        }
    }
}
