/*
 * Lights up the caster by creating a BuffLight for it and playing a sound; the buff object isn't
 * kept, so any lasting effect has to come from BuffLight itself.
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
    class SpellLight : Spell
    {
        public TurnEntity from = null;

        public SpellLight()
        {
            direct_cast = true;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            new BuffLight(from);
            SoundLibrary.play("magic02", 1.0f, 0, 0);
        }
    }
}
