using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using welleren.troll;
using System.Collections.Generic;

namespace welleren.soulsrescue.roguelike.light
{
    /// <summary>
    /// Draws fog sprites into a 1024 by 1024 render target each update and shows that target as one
    /// additive sprite.
    /// </summary>
    class FogSystem : SpriteScaled
    {
        RenderTarget rt = null;
        
        // list for fog sprites
        List<Sprite> fogs = new List<Sprite>();
        // ambient color for lights
        public Color ambient = Color.Black;

        SpriteBuffer sb = null; // for fast rendering

        /******************************************************************************/
        public FogSystem()
        {
            // set up render target - internal only and using special shaders
            rt = new RenderTarget(1024, 1024, Troll.shader_2DBasic);
            // light_mode marks this target for the light rendering path.
            rt.light_mode = true;

            // init the internal buffer
            sb = new SpriteBuffer(4096);
            // The buffer shares the target's projection so sprites land in the target's
            // coordinates.
            sb.set_projection(rt.projection); // use the same projection (it's an internal projection)
            sb.set_shader(Troll.shader_2DBasic); // only one shader
            // One blend state for the whole buffer; changing it mid-scene gives rendering
            // problems.
            sb.set_blendstate(Troll.blend_light_add); // the final blend even lights can be a problem
            // ATTENTION: it always a bad idea to change blend state during scene rendering
            // to avoid any problems and write buffer with the same state

            // now we can init the display
            TrollTexture tex = new TrollTexture(rt.Texture);
            // from an alpha char we can use it as sprite model (can be auto managed using xml)

            SpriteModel model = new SpriteModel(tex, 0, 0, 1024, 1024);

            init(model); // init the basic sprite from the sprite model

            // build a sprite to build the light system in the render target
            // this sprite will be rendered AFTER the render target has been populated with the lights
            // this is why the light sprite will render "everything" :-)  
            set_color(Color.Black); // that's using our light_mode (it's the alpha channel multiplier)
            // The ambient colour is opaque black and is used as the target's clear colour.
            ambient = Color.FromNonPremultiplied(new Vector4(0,0,0,1));
            
            LayerID = 9;

            // iOS, Mac, Linux have some problem with "FinalBlendState" so we must use another even specific one
            // using this field will insure a solution whenever you are... 
            Blend = BlendState.Additive;
            
            // just test
            float v = (127.0f/255f);
            // This grey replaces the black set a few lines above; it is the value actually used.
            set_color(Color.FromNonPremultiplied(new Vector4(v,v,v,1)));

            // fog animation sprite model
            TrollTexture texfog = new TrollTexture("fog", Troll.path_res + "fog.png");
            SpriteModel modelfog = new SpriteModel(texfog, 0, 0, 1024, 1024);
            // sfog exists only in this list after clear_lights, which adds it back; before that
            // call the fog list is empty.
            sfog = new Sprite(modelfog);
            sfog.Alpha = 127;
        }
        
        float fog_value = 0;
        Sprite sfog = null;

        /******************************************************************************/
        // if this object is inside a scene, always call this method from the scene...
        public override void update()
        {
            fog_value += Time.elapsedf;
            double v = Math.Cos(fog_value);

            // Fog alpha oscillates from 95 to 159 with a period of about 2 pi seconds.
            sfog.Alpha = (byte) (127+32*v);

            // Fog sprites are batched first, then drawn into the target between rt.begin and
            // rt.end; that order must stay.
            sb.begin(); // no blendstate (use the defined blend state in spritebuffer

            draw_fogs();

            sb.end(); // send data

            // The clear colour is set before rt.begin so the target starts from the ambient
            // colour.
            rt.clear_color = ambient; // must match the ambient light

            rt.begin(); // now populate the light sprite (by the render target)

            sb.draw(); // render the lights (already opitimized with the spritebuffer..

            rt.end(); // no more changes

            base.update();

            // IMPORTANT: if this object is in a scene it cause to this error of update
            update_screen_position(); // ensure updating postion calculation - if you forget this (or even move the update
            // just before the rendering (bad coding god doesn't like forgetting) you can see some residual position
            //drawing using this state
        }

        /******************************************************************************/
        public void clear_lights()
        {
            // Clearing keeps the animated fog sprite in the list.
            fogs.Clear();
            fogs.Add(sfog);
        }

        /******************************************************************************/
        public void add_fog(Sprite fog)
        {
            fogs.Add(fog);
        }

        /******************************************************************************/
        public void add_fogs(List<Sprite> fogs)
        {
            this.fogs.AddRange(fogs);
        }

        /******************************************************************************/
        void draw_fogs()
        {
            foreach(Sprite s in fogs)
            {
                // Each sprite is updated here before batching, so it must not also be updated
                // elsewhere.
                s.update();
                sb.add(s);
            }
        }

        /******************************************************************************/
        // optional - but we can call that before destroying
        public override void release()
        {
            // The target is released and nulled; calling update after this fails.
            rt.release();
            rt = null;
        }
    }
}
