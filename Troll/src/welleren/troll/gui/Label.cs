/*
 * A Control that prints its text inside its rectangle, inset by the four margins and aligned by
 * align. With shadow set, a black copy is first printed one pixel right and down.
 */
using Microsoft.Xna.Framework;

namespace welleren.troll.gui
{
    public class Label : Control
    {
        public string Text { get { return text; } set { text = value; } }
        public int Align { get { return align; } set { align = value; } }
        public const int LEFT = 0; // Align value for left

        private string text = "";
        private int align = 0;

        public bool shadow = false;
        public Color default_text_color = Color.FromNonPremultiplied(174, 142, 106, 255);
        public Color dark_text_color = Color.FromNonPremultiplied(124, 92, 56, 255);

        public Label()
        {
            init();
        }
        /// <summary>
        /// Unlike the parameterless constructor, this skips init, so FrameType is not set to Label.
        /// It does set ForeColor to default_text_color.
        /// </summary>
        public Label(string text, int x, int y, int w, int h, int align)
        {
            this.text = text;
            Rect = new RectangleF(x, y, w, h);
            this.align = align;
            ForeColor = default_text_color;
        }
        private void init()
        {
            FrameType = FrameTypes.Label;
        }
        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
            Font.layer_id = layer_id;
            if (shadow)
            {
                // The shadow prints before the main text so the text lands on top. For example, tx
                // 10 with margin_left 4 puts the shadow at x 15 and the text at x 14.
                Font.set(tx + margin_left + 1, ty + margin_top + 1, w - margin_left - margin_right, h - margin_top - margin_bottom, align, Color.Black);
                Font.print(text);
            }
            Font.set(tx + margin_left, ty + margin_top, w - margin_left - margin_right, h - margin_top - margin_bottom, align, fore_color);
            Font.print(text);
        }
    }
}
