/*
 * Draws a 2D scene into an offscreen render target of w×h pixels, then draws that target stretched
 * over the window rectangle taken from Troll.param. begin_draw opens the target before the base
 * scene begins. end_draw closes the target and draws it with the scene projection before the base
 * scene ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace welleren.troll
{
    public class Scene2DLowRes : Scene2D
    {
        public override Color BackgroundColor {
            get { return base.BackgroundColor; }
            set 
            { 
                base.BackgroundColor = value; 
                // Keeps the target's clear colour in step with the scene background.
                rt.clear_color = value;
            }
        }

        protected RenderTarget rt = null;

        public Scene2DLowRes(int w, int h){
            rt = new RenderTarget(w, h, Troll.shader_2DBasic);
            rt.clear_color = Color.Black;

            rt.set_dest(0, 0, Troll.param.WindowsWidth, Troll.param.WindowsHeight);
            sb.set_projection(rt.projection);            
        }

        public override void begin_draw()
        {
            rt.begin();
            base.begin_draw();
        }

        public override void end_draw()
        {
            rt.end();
            
            rt.draw(projection);

            base.end_draw();
        }

        public override void release()
        {
            rt.release();
            base.release();
        }
    }
}
