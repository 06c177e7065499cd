/*
 * Drops a lightning emitter on the target's cell and ends the player's turn when the emitter
 * reports contact. No damage or other effect is applied in this class; the handler only advances
 * the turn, and only when the player cast it.
 */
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
    class SpellLightning : Spell
    {
        public TurnEntity from = null;

        public SpellLightning()
        {
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;

            Emitter.d_init_particle func = PLightning.init_particle_func;
            // final_select is dereferenced without a check, so this spell needs a target.
            EmitterLightning em = new EmitterLightning(func, true);

            // emitter start position is dependant from the damage type animation
            em.start(-4, -32, Dungeon.instance[final_select.CX, final_select.CY], final_select, 5);
            
            // The player's turn advances only from this handler, so it stays open until the
            // emitter touches.
            em.on_targettouched += Emitter_on_targettouched;
        }

        /******************************************************************************/
        void Emitter_on_targettouched(TurnEntity entity, Cell from)
        {
            // only targetting if player attack
            if(this.from is Player ) (this.from as Player).next_turn();
        }
    }
}
