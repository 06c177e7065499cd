// Scene: one screen of the game, updated and rendered each frame by the SceneManager.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll
{
    /// <summary>
    /// rendering() clears with BackgroundColor in begin_draw, then draws, then ends; subclasses
    /// override the three steps.
    /// </summary>
    public class Scene
    {
        private bool visible = true;
        public bool Visible { get { return visible; } set { visible = value; } }

        private Color background_color = Color.Black;
        public virtual Color BackgroundColor { get { return background_color; } set { background_color = value; } }

        //screenshot asked, taken at the end of the next rendering
        private bool screenshot_asked = false;

        public Scene()
        {

        }

        public virtual void update()
        {

        }

        public void rendering()
        {
            begin_draw();
            draw();
            end_draw();

            if (screenshot_asked)
            {
                screenshot_asked = false;
                save_screenshot();
            }
        }

        public virtual void begin_draw()
        {
            Troll.device.Clear(BackgroundColor);
        }

        public virtual void draw()
        {

        }

        public virtual void end_draw()
        {

        }

        public virtual void release()
        {

        }

        /// <summary>
        /// The back buffer only holds the frame right after rendering, so the PNG is written at the
        /// end of the next rendering().
        /// </summary>
        public void screenshot()
        {
            screenshot_asked = true;
        }

        private void save_screenshot()
        {
            int w = Troll.device.PresentationParameters.BackBufferWidth;
            int h = Troll.device.PresentationParameters.BackBufferHeight;
            Color[] data = new Color[w * h];
            Troll.device.GetBackBufferData(data);

            Texture2D tex = new Texture2D(Troll.device, w, h);
            tex.SetData(data);

            if (!Directory.Exists("screenshots/"))
                Directory.CreateDirectory("screenshots/");

            TrollTexture.savePNG("screenshots/screen_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png", tex);
            tex.Dispose();
        }
    }
}
