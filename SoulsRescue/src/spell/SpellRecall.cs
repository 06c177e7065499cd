/*
 * Hands recall entirely to the player instance's spell_recall, ignoring both the caster and the
 * target arguments.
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
    class SpellRecall : Spell
    {
        public TurnEntity from = null;

        public SpellRecall()
        {
            direct_cast = true;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            // The caster isn't passed on, so the recall applies to the player whoever casts.
            Player.instance.spell_recall();
        }
    }
}
