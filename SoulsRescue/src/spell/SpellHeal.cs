/*
 * Heals the caster at once and shows heart particles that follow it. The amount is 45% of the
 * player's maximum life plus ten times the caster's int value, truncated to whole points: with a
 * max life of 100 and int 2.5 that is 45 + 25 = 70.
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
    class SpellHeal : Spell
    {
        public TurnEntity from = null;

        public SpellHeal()
        {
            direct_cast = true;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;

            int spell_power = (int)((float)(Player.instance["life"].Max)*0.45f);
            // spell power calc from entity intelligence
            spell_power += (int)((from["int"].fValue)*10);

            from["life"].add(spell_power);

            Cell c = Dungeon.instance.CurrentFloor[from.CX, from.CY];
            EmitterFollowEntity e = new EmitterFollowEntity(250, HeartParticle.init_particle_func, 6, 4);
            e.blend = BlendState.Additive;
            e.set_world_xy(c.X*16+8, c.Y*16+8);
            // The emitter removes itself when done, so the spell keeps no reference to it.
            e.RemoveWhenFinished = true;
            // Offset 8, 8 matches the cell-center offset used for the start position.
            e.set_follow(from, 8, 8);
            e.reset();
            c.add_sprite(e, 6, 0, false, 0);

            SoundLibrary.play("heartbeat", 1.0f, 0, 0);
        }
    }
}
