/*
 * A radius-1 white light that rises at a random speed while swaying sideways, and jumps to a
 * random spot with a new speed once it has risen above y = -32.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.light
{
    class LightPixies : Light
    {
        float speed = 0;
        float counter = 0;

        /******************************************************************************/
        public LightPixies() : base(1, 0, Sprite.get_m("general.white"))
        {
            set_color(Color.White);
            speed = Time.rnd(32+1)+8;
        }

        /******************************************************************************/
        public override void update()
        {
            counter += Time.elapsedf*5;
            // Sideways step is the cosine of a quarter of counter times a quarter of speed, scaled
            // by frame time; counter grows 5 per time unit, so the sway period is about 8π/5 time
            // units.
            float dx = wcx + (float)(Math.Cos(counter*0.25f))*speed*0.25f*Time.elapsedf;
            set_pos(dx, wcy-Time.elapsedf*speed);

            if(wcy < -32)
            {
                // Reset to a random spot in a 512 by 512 area and restart the sway from zero.
                wcx = Time.rnd(512);
                wcy = Time.rnd(512);
                set_pos(wcx, wcy);
                speed = (Time.rnd(32))+8;
                counter = 0;
            }

            base.update();
        }
    }
}
