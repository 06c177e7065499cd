using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using welleren.troll;
using System.Collections.Generic;

namespace welleren.soulsrescue.roguelike.light
{
    /// <summary>
    /// Screen-sized light map; lights, sprites and emitters are drawn into a render target, then
    /// shown with a special final blend.
    /// </summary>
    class LightSystem : Sprite
    {
        RenderTarget rt = null;
        
        // list for static lights
        List<Light> lights = new List<Light>(); // static and no animated lights
        
        // list for dynamic lights - which need to be updated (with rbuffer)
        List<Sprite> sprites = new List<Sprite>(); // sprites include normal sprites and animated ones
        List<Emitter> emitters = new List<Emitter>(); // emitters (including particles)

        // ambient color for lights
        public Color ambient = Color.White;

        SpriteBuffer sb = null; // for fast rendering

        /// <summary>
        /// The last constructed system overwrites the shared instance.
        /// </summary>
        public static LightSystem instance = null;

        /******************************************************************************/
        public LightSystem()
        {
            instance = this;

            // set up light render target - same size as window but internal only and using special shaders
            rt = new RenderTarget(Troll.param.WindowsWidth, Troll.param.WindowsHeight, Troll.shader_2DBasic);
            rt.light_mode = true;

            // init the internal buffer for demo
            sb = new SpriteBuffer(2000);
            sb.set_projection(rt.projection); // use the same projection (it's an internal projection)
            sb.set_shader(Troll.shader_2DBasic); // only one shader
            sb.set_blendstate(Troll.blend_light_add); // the final blend even lights can be a problem
            // ATTENTION: it always a bad idea to change blend state during scene rendering
            // to avoid any problems and write buffer with the same state

            // now we can init the display (depends from the window size)
            TrollTexture tex = new TrollTexture(rt.Texture);
            // from an alpha char we can use it as sprite model (can be auto managed using xml)

            SpriteModel model = new SpriteModel(tex, 0, 0, Troll.param.WindowsWidth, Troll.param.WindowsHeight);

            init(model); // init the basic sprite from the sprite model

            // build a sprite to build the light system in the render target
            // this sprite will be rendered AFTER the render target has been populated with the lights
            // this is why the light sprite will render "everything" :-)  
            set_color(Color.FromNonPremultiplied(new Vector4(fade_value,fade_value,fade_value,1))); // that's using our light_mode (it's the alpha channel multiplier)
            ambient = Color.FromNonPremultiplied(new Vector4(0,0,0,1));
            
            LayerID = 9;

            // iOS, Mac, Linux have some problem with "FinalBlendState" so we must use another even specific one
            // using this field will insure a solution whenever you are... 
            Blend = Troll.blend_light_final;
            
            // just test
            float v = (127.0f/255f);
            set_color(Color.FromNonPremultiplied(new Vector4(v,v,v,1)));

            // Not scroll linked, so the light map stays fixed to the screen.
            scroll_linked = false;
        }

        float flash_coundown = 0;
        
        /******************************************************************************/
        // if this object is inside a scene, always call this method from the scene...
        public override void update()
        {
            // Counts the flash down to zero without letting it go negative.
            if(flash_coundown > 0)
            {
                flash_coundown -= Time.elapsedf;
                if(flash_coundown <= 0) flash_coundown = 0;
            }

            sb.begin(); // no blendstate (use the defined blend state in spritebuffer

            // Only active lights are updated and added; sprites are added without being updated.
            draw_lights();
            draw_sprites();

            sb.end(); // send data

            // During a flash the target is cleared to white and the sprite tinted white, so the
            // whole view lights up.
            if(flash_coundown > 0)
            {
                rt.clear_color = Color.White;
                set_color(Color.White);
            }
            else
            {
                rt.clear_color = ambient; // must match the ambient light

                // Outside a flash the tint goes back to mid grey every frame.
                float v = (127.0f/255f);
                set_color(Color.FromNonPremultiplied(new Vector4(v,v,v,1)));
            }

            rt.begin(); // now populate the light sprite (render target)

            sb.draw(); // render the lights (already opitimized with the spritebuffer..

            // Emitters are drawn straight into the target after the batched sprites, so they
            // appear on top of them.
            foreach(Emitter e in emitters) e.draw_opaque(rt.projection); // draw emitter (particles effects)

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
            lights.Clear();
            sprites.Clear();
            emitters.Clear();
        }

        /******************************************************************************/
        public void set_lights(List<Light> lights)
        {
            // Uses the caller's list itself, so later changes to either list affect both.
            this.lights = lights;
        }

        /******************************************************************************/
        public void add_light(Light light)
        {
            lights.Add(light);
        }

        /******************************************************************************/
        public void add_lights(List<Light> lights)
        {
            this.lights.AddRange(lights);
        }

        public void add_emitter(Emitter emitter)
        {
            emitters.Add(emitter);
        }

        /******************************************************************************/
        public void add_sprite(Sprite sprite)
        {
            sprites.Add(sprite);
        }

        /******************************************************************************/
        void draw_lights()
        {
            foreach(Light s in lights)
            {
                if(s.active)
                {
                    s.update();

                    sb.add(s);
                }
            }
        }

        /******************************************************************************/
        void draw_sprites()
        {
            foreach(Sprite s in sprites)
            {
                sb.add(s);
            }
        }

        // fade
        const float fade_max = 0.53f;
        
        float fade_value = 0.53f;
        float fade_dir = 0;
        float fade_speed = 0;
        int fade_param = 0;

        public delegate void d_fade_finish(int param);
        public event d_fade_finish on_fade_finish = null;

        /******************************************************************************/
        public void fade_in(float fade_speed, int fade_param)
        {
            fade_dir = 1;
            this.fade_speed = fade_speed;
            this.fade_param = fade_param;
        }
        
        /******************************************************************************/
        public void fade_out(float fade_speed, int fade_param)
        {
            fade_dir = 2;
            this.fade_speed = fade_speed;
            this.fade_param = fade_param;
        }

        /******************************************************************************/
        // optional - but we can call that before destroying
        public override void release()
        {
            rt.release();
            rt = null;
            sb.release();
        }

        /******************************************************************************/
        public void flash(float length)
        {
            flash_coundown = length;
        }
    }
}
