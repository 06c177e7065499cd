/*
 * A Control that owns an optional Sprite built from a sprite model. set_image creates the sprite
 * on the first model, reinitialises the same sprite for later models, and drops it on null. update
 * copies the control's size, layer and tx/ty position into the sprite before updating it and the
 * base control. draw adds the sprite after the base control's own drawing. The animation and
 * colour helpers forward to the sprite and do nothing while there is none.
 */
using Microsoft.Xna.Framework;

namespace welleren.troll.gui
{
    public class Image : Control
    {
        /// <summary>
        /// Truncates the sprite's WW to int, and gives 0 without a sprite.
        /// </summary>
        public int ImageWidth
        {
            get
            {
                if (sprite != null)
                    return (int)sprite.WW;
                return 0;
            }
        }
        public int ImageHeight
        {
            get
            {
                if (sprite != null)
                    return (int)sprite.WH;
                return 0;
            }
        }
        public Sprite sprite = null;

        public Image() { }

        public Image(SpriteModel model){
            set_image(model);
        }
        public Image(string modelname)
        {
            set_image(modelname);
        }

        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
            if (sprite != null)
            {
                sb.add(sprite);
            }
        }
        public void set_image(SpriteModel model)
        {
            if (model != null)
            {
                if (sprite == null)
                {
                    sprite = new Sprite(model);
                    sprite.linked_ui_scale = true;
                    sprite.scroll_linked = false;
                }
                else sprite.init(model);
            }
            else sprite = null;
        }
        public void set_image(string modelname)
        {
            // Any null result from Sprite.get_m clears the image through the overload above.
            set_image(Sprite.get_m(modelname));
        }
        public void set_default_animation(string name)
        {
            if (sprite != null)
                sprite.set_default_animation(name, false);
        }
        public void set_animation(string name, bool force=false, bool repeat = false, bool keep_at_end = true, int finish_code=0)
        {
            if (sprite != null)
                sprite.set_animation(name, force, repeat, keep_at_end, finish_code);
        }
        public void set_color(Color color)
        {
            if (sprite != null)
                sprite.set_color(color);
        }
        public override void update()
        {
            if (sprite != null)
            {
                // A control with zero width and height keeps the sprite's own size. Otherwise the
                // control's w and h are forced onto it.
                if (w != 0 || h != 0) sprite.set_wh(w, h);
                sprite.LayerID = layer_id;
                sprite.set_world_xy(tx, ty);
                sprite.update_all();
            }
            base.update();
        }
    }
}
