/*
 * Places a teleport mark on the caster's current cell: builds a MarkTP for that cell, switches it
 * on, hands cell and mark to the player's spell_set_mark, then plays a sound.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using welleren.troll;

using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.zone.interactive;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;

namespace welleren.soulsrescue.roguelike.spell
{
    class SpellMark : Spell
    {
        public TurnEntity from = null;

        public SpellMark()
        {
            direct_cast = true;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;

            Cell cell = Dungeon.instance.CurrentFloor[from.CX, from.CY];

            MarkTP m = new MarkTP(cell);
            m.On();
            // The mark is stored on the player instance, whichever entity cast the spell.
            Player.instance.spell_set_mark(cell, m);

            SoundLibrary.play("tp2", 1.0f, 0, 0);
        }
    }
}
