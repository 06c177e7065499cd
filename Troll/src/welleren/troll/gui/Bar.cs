/*
 * Vertical fill gauge built from three sprites: a black backing, a colored fill, and a border
 * drawn last on top. The fill keeps its bottom edge fixed and shrinks downward from the top as the
 * ratio falls.
 */
using welleren.troll;
using Microsoft.Xna.Framework;

namespace welleren.troll.gui
{
    public class Bar : Control
    {
        Sprite bar_back;
        Sprite bar_border;
        Sprite black = null;
        /// <summary>
        /// The fill starts at full height until set_ratio is called.
        /// </summary>
        float ratio = 0.5f;
        float full = 0f;
        float wh = 0f;

        public Bar(Color color_border, Color color_back)
        {
            bar_back = new Sprite(Sprite.get_m("gui.bar_back"));
            black = new Sprite(Sprite.get_m("gui.bar_back"));
            bar_border = new Sprite(Sprite.get_m("gui.bar_border"));
            black.linked_ui_scale = true;
            bar_back.linked_ui_scale = true;
            bar_border.linked_ui_scale = true;
            black.scroll_linked = false;
            bar_back.scroll_linked = false;
            bar_border.scroll_linked = false;
            black.set_color(Color.Black);

            bar_border.set_color(color_border);
            bar_back.set_color(color_back);

            full = bar_back.WH;
            wh = full;
        }
        /// <summary>
        /// The fill height is full * r, and the fill is moved down by the lost height. Example:
        /// full 100 and r 0.3 give height 30 placed at ty + 70. r is used as given, with no
        /// clamping.
        /// </summary>
        public void set_ratio(float r)
        {
            ratio = r;

            wh = full * ratio;
            bar_back.set_wh(bar_back.WW,wh);
            bar_back.set_world_xy(tx,ty +(full-wh));
            
            bar_back.update_all();
        }
        /// <summary>
        /// Maps value into 0..1 over the range; for example, 25 in 0..50 gives 0.5. max must differ
        /// from min.
        /// </summary>
        public void set_ratio(float value, float min, float max)
        {
            set_ratio( (value-min) / (max-min));
        }

        protected override void moved()
        {
            black.set_world_xy(tx,ty);
            black.update_all();
            // Same bottom anchoring as set_ratio, so moving the bar keeps its current fill level.
            bar_back.set_world_xy(tx,ty+(full-wh));
            bar_back.update_all();
            bar_border.set_world_xy(tx,ty);
            bar_border.update_all();
        }
        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
            
            sb.add(black);
            sb.add(bar_back);
            sb.add(bar_border);
        }
    }
}
