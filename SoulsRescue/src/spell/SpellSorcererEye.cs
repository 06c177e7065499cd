/*
 * Creates a BuffSorcererEye on the caster and plays a sound; the buff object isn't kept and the
 * target argument is ignored, so whatever the spell does lies in BuffSorcererEye itself.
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
    class SpellSorcererEye : Spell
    {
        public TurnEntity from = null;

        public SpellSorcererEye()
        {
            direct_cast = true;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            new BuffSorcererEye(from);
            SoundLibrary.play("magic00", 1.0f, 0, 0);
        }
    }
}
