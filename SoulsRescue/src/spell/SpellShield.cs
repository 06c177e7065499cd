/*
 * Shields the caster by creating a BuffShield for it and playing a sound; the caster is also kept
 * in the from field.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using welleren.troll;

using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.zone.interactive;
using welleren.soulsrescue.roguelike.zone.traps;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;

namespace welleren.soulsrescue.roguelike.spell
{
    class SpellShield : Spell
    {
        public TurnEntity from = null;

        public SpellShield()
        {
            direct_cast = true;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;

            // The buff isn't stored, so any lasting effect has to come from BuffShield itself.
            new BuffShield(from);
            SoundLibrary.play("magic07", 1.0f, 0, 0);
        }
    }
}
