/*
 * Reveals traps around the caster: scans a square of cells centered on the caster's cell, clipped
 * to the floor, and for each not yet detected cell holding a TrapWall, TrapDeadly or TrapFloor
 * attaches a particle emitter and a white light, then flags the cell as detected. The flag makes a
 * later cast skip cells already shown, so only new finds are counted; if there are none a message
 * is logged. The sound plays whether or not anything was found.
 */
using System.Collections.Generic;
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
    class SpellDetectTrap : Spell
    {
        public TurnEntity from = null;

        List<Emitter> traps = new List<Emitter>();

        public SpellDetectTrap()
        {
            direct_cast = true;
        }

        /******************************************************************************/
        public override void cast(TurnEntity from, TurnEntity final_select)
        {
            this.from = from;

            // Bounds are inclusive, so the square is 21 by 21 cells; with the caster at CX 3 the
            // left edge clips from -7 to 0 and the right stays at 13.
            int x1 = from.CX-10;
            int x2 = x1 + 20;
            int y1 = from.CY - 10;
            int y2 = y1 + 20;

            if(x1 < 0) x1 = 0;
            if(y1 < 0) y1 = 0;
            if(x2 >= Dungeon.instance.w) x2 = Dungeon.instance.w-1;
            if(y2 >= Dungeon.instance.h) y2 = Dungeon.instance.h-1;

            int count_new_trap = 0;

            for(int y=y1; y <= y2; y++)
            {
                for(int x=x1; x <= x2; x++)
                {
                    Cell c = Dungeon.instance.CurrentFloor[x, y];

                    if(c.trap_detected) continue;

                    bool good = false;
                    if(     c.contains_type(typeof(zone.traps.TrapWall)  )    ) good = true;
                    else if(c.contains_type(typeof(zone.interactive.TrapDeadly)) ) good = true;
                    else if(c.contains_type(typeof(zone.interactive.TrapFloor)) ) good = true;

                    // ajouter sprite anim indiquant le piège + lumière
                    if(good)
                    {
                        Emitter e = new Emitter(50, PDetectTrap.init_particle_func, 6, 4);
                        e.blend = BlendState.Additive;
                        c.add_sprite(e, 6, 0, true, 0, false);
                        // Cell index times 16 plus 8 gives the world position of the cell's
                        // center, e.g. cell 2 becomes 40.
                        e.set_world_xy(c.X*16+8, c.Y*16+8);
                        e.reset();
                        traps.Add(e);
                        c.add_light(24, Color.White);
                        c.trap_detected = true;

                        count_new_trap++;
                    }
                }
            }

            if(count_new_trap == 0)
            {
                Log.print("No new trap detected!", true);
            }

            SoundLibrary.play("magic01", 1.0f, 0, 0);
        }
    }
}
