/*
 * Shoots a poison missile from the caster's cell toward the target, with a fixed range of 64. When
 * the emitter reports contact and the player cast it, the player's turn advances and a BuffPoison
 * is put on the entity touched; the impact sound plays for every caster, but a monster's cast
 * applies no poison here.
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
    class SpellPoison : Spell
    {
        public TurnEntity from = null;

        public SpellPoison()
        {
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;

            Emitter.d_init_particle func = PMissilePoison.init_particle_func;
            EmitterMissile em = new EmitterMissile(func, true, 64.0f);

            // final_select is used without a null check, so casting needs a target; the vector is
            // normalized to a unit heading.
            Vector2 dir = new Vector2(final_select.WX-from.WX, final_select.WY-from.WY);
            dir.Normalize();

            // emitter start position is dependant from the damage type animation
            em.start(dir.X, dir.Y, Dungeon.instance[from.CX, from.CY], final_select);
            
            em.on_targettouched += Emitter_on_targettouched;

            SoundLibrary.play("arrow", 1.0f, 0, 0);
        }

        /******************************************************************************/
        void Emitter_on_targettouched(TurnEntity entity, Cell from)
        {
            // only targetting if player attack
            if(this.from is Player )
            {
                (this.from as Player).next_turn();

                // entity may be null when the missile reaches no one; the turn has still advanced.
                if(entity != null)
                {
                    new BuffPoison(entity, 5, 0.10f);
                }
            }

            SoundLibrary.play("arrow_touch", 1.0f, 0, 0);
        }
    }
}
