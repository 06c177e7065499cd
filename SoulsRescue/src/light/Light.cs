/*
 * Draws a round light sprite whose size or transparency can pulse over time, picked by an integer
 * mode. set_pos stores the light's center in wcx and wcy and puts the sprite's top-left corner one
 * radius up and left of it, so the sprite stays centered; update reuses that stored center after
 * each radius change. Modes 1 and 2 pulse the radius, mode 3 pulses alpha, mode 10 fades alpha
 * slowly, and mode 0 only runs the base update. The light system updates each active light before
 * adding it to its buffer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.light
{
    class Light : SpriteScaled
    {
        // Named modes: a steady light, added by the light system like every light.
        public static class light_mode { public const int additive = 0; }

        /// <summary>
        /// Current radius; wherever it changes the sprite is resized to twice it, so it is the
        /// half-width of the square sprite.
        /// </summary>
        protected float rayon = 0;

        /// <summary>
        /// Radius the pulsing modes scale from; rayon is recomputed from it each frame in modes 1
        /// and 2.
        /// </summary>
        protected float base_rayon = 0;
        /// <summary>
        /// Light center in world coordinates, kept apart from the sprite's top-left position so
        /// resizing doesn't shift the light.
        /// </summary>
        protected float wcx = 0;
        protected float wcy = 0;

        protected int mode = 0;
        protected float pulse_phase = 0;
        protected float reroll_countdown = 0;
        protected float value1 = 0;
        protected float alphav = 0;

        public bool active;

        public float BaseRayon
        {
            get { return base_rayon; }
            set {base_rayon = value; }
        }
        public int Mode
        {
            get {return mode;}
            set
            {
                mode = value;
                // Setting mode 10 through this property seeds value1, the fade phase, with a value
                // within ±0.001; the constructors assign the field directly and leave that phase
                // at 0.
                if(mode == 10)
                {
                    value1 = (float)(Math.Cos(Time.rnd(1000)))/1000f;
                }
            }
        }

        /******************************************************************************/
        public Light(int rayon, int mode)
        {
            active = true;

            this.mode = mode;
            base_rayon = rayon;
            this.rayon = rayon;

            init(Sprite.get_m("ls.light_big"));
            set_wh(rayon*2, rayon*2);

            // Only modes 1 and 2 use reroll_countdown in update; this constructor also seeds it for mode
            // 3.
            if(mode == 1 || mode == 2 || mode == 3)
            {
                // The countdown is decreased by Time.elapsedf in update, so it is measured in the
                // same units.
                reroll_countdown = Time.rnd(200)/100f;
            }

            LayerID = 20;
        }

        /******************************************************************************/
        public Light(int rayon, int mode, SpriteModel model)
        {
            active = true;

            this.mode = mode;
            base_rayon = rayon;
            this.rayon = rayon;

            init(model);
            set_wh(rayon*2, rayon*2);

            if(mode == 1 || mode == 2)
            {
                reroll_countdown = Time.rnd(200)/100f;
            }

            LayerID = 20;
        }

        /******************************************************************************/
        public override void update()
        {
            // Modes 1 to 9 share the pulse phase and re-placement; only 1 to 3 change radius or
            // alpha, and only 1 and 2 run the countdown.
            if(mode > 0 && mode < 10)
            {
                if(mode < 3)
                {
                    reroll_countdown -= Time.elapsedf;
                    if(reroll_countdown <= 0)
                    {
                        value1 = Time.rnd(600)/100f+2.0f;
                        reroll_countdown = Time.rnd(200)/100f;
                    }
                }

                pulse_phase += Time.elapsedf*2;

                // v runs from 0 to 1 with a period of about pi seconds because pulse_phase advances
                // twice as fast as time.
                float v = (float)(Math.Cos(pulse_phase) + 1.0f)*0.5f;

                // Example with base_rayon 40: mode 1 swings the radius from 30 (v = 0) to 50 (v =
                // 1); mode 2 from 36 to 40.
                if(mode == 1) rayon = v*base_rayon*0.5f + base_rayon*0.75f;
                else if(mode == 2) rayon = v*base_rayon*0.1f + base_rayon*0.9f;
                else if(mode == 3)
                {
                    // Alpha runs from 100 to 255 as v goes from 0 to 1, then the changed color is
                    // pushed to the vertices.
                    int val = ((int)(v*155))+100;
                    if(val > 255) val = 255;
                    src_color.A = (byte)val;
                    _set_vertices_color();
                }

                // Re-center on the stored center, since the radius may have just changed.
                set_world_xy(wcx-rayon, wcy-rayon);
                set_wh(rayon*2, rayon*2);
            }
            else if(mode == 10)
            {
                value1 += Time.elapsedf;
                alphav = (float)(Math.Cos(value1) + 1.0f)*0.5f;
                // Alpha ranges from 175 to 255 as alphav goes from 0 to 1.
                Alpha = (byte) (175+80*alphav);
            }

            base.update();

            update_screen_position();
        }

        /******************************************************************************/
        public void set_pos(float x, float y)
        {
            wcx = x;
            wcy = y;
            // Only the position moves here; the size keeps the current radius until the next
            // update.
            set_world_xy(x-rayon, y-rayon);
        }
    }
}
