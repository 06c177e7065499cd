/*
 * Clickable labeled control: pressing any mouse button over it arms it, and releasing while still
 * over it raises click with the button code. Leaving the control disarms it, so dragging off and
 * back cancels the click. Each draw picks border, back and text colors from per-state arrays, then
 * prints the text inside the margins, one pixel lower while pressed.
 */
using Microsoft.Xna.Framework;

namespace welleren.troll.gui
{
    public class Button : Control
    {
        public event d_event_mousebutton click = null;

        protected Image image = null;

        /// <summary>
        /// These color arrays are indexed by ButtonState and created per instance, so
        /// set_color_mode changes only this button.
        /// </summary>
        protected Color[] bordercolor = new Color[] { Color.FromNonPremultiplied(174, 142, 106,255),
                                                      Color.FromNonPremultiplied(174, 142, 106,255),
                                                      Color.FromNonPremultiplied(10, 10, 10,255)};
        public Color[] backcolor = new Color[] { Color.LightGray, Color.LightGray, Color.White };
        protected Color[] textcolor = new Color[] { Color.FromNonPremultiplied(254, 222, 186,255), Color.FromNonPremultiplied(224, 192, 156,255), Color.FromNonPremultiplied(134, 102, 66,255) };
        Color select_color = Color.FromNonPremultiplied(0,0,150,255);
        bool selected = false;
        int text_align = 11;
        string text = "";

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }
        public int TextAlign
        {
            get { return text_align; }
            set { text_align = value; }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        protected bool pressed = false;

        public Button()
        {
            init();
        }
        public Button(string text, int x, int y, int w, int h)
        {
            init();
            Rect = new RectangleF(x, y, w, h);
            Text = text;
            ForeColor = Color.White;
        }
        private void init()
        {
            FrameType = 1;
            background = true;
            border = true;
        }
        public override void on_lostover()
        {
            pressed = false;
            base.on_lostover();
        }
        public override void on_mousedown(int mx, int my, int buttons)
        {
            base.on_mousedown(mx, my, buttons);
            // Any nonzero button code arms the button; 0 is ignored.
            if (buttons > 0) pressed = true;
        }
        public override void on_mouseup(int mx, int my, int buttons)
        {
            base.on_mouseup(mx, my, buttons);
            // A zero code neither clicks nor disarms.
            if (buttons > 0)
            {
                if (pressed && mouse_over && click!=null) click(this,buttons);
                pressed = false;
            }
        }
        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
            // Disabled wins over every other state. Only back and border change, so the text keeps
            // its last color.
            if(!enabled){
                BackColor = Color.Gray;
                BorderColor = Color.Transparent;
            }
            else{
                // Precedence is selected, then pressed while over, then over, then normal.
                // Selected uses its own border color but takes the SELECTED entries of the back
                // and text arrays.
                if (selected)
                {
                    BorderColor = select_color;
                    BackColor = backcolor[(int)ButtonState.SELECTED];
                    ForeColor = textcolor[(int)ButtonState.SELECTED];
                }
                else if(pressed && mouse_over){
                    BorderColor = bordercolor[(int)ButtonState.PRESSED];
                    BackColor = backcolor[(int)ButtonState.PRESSED];
                    ForeColor = textcolor[(int)ButtonState.PRESSED];
                }
                else if(mouse_over){
                    BorderColor = bordercolor[(int)ButtonState.OVER];
                    BackColor = backcolor[(int)ButtonState.OVER];
                    ForeColor = textcolor[(int)ButtonState.OVER];
                }
                else{
                    BorderColor = bordercolor[(int)ButtonState.NORMAL];
                    BackColor = backcolor[(int)ButtonState.NORMAL];
                    ForeColor = textcolor[(int)ButtonState.NORMAL];
                }
            }

            if (pressed)
            {
                Font.layer_id = layer_id;
                // The text box is the control's rectangle less all four margins; pressing shifts
                // only its top, by one pixel.
                Font.set(tx + margin_left, ty + margin_top+1, w - margin_left - margin_right, h - margin_top - margin_bottom, text_align, fore_color);
            }
            else
            {
                Font.layer_id = layer_id;
                Font.set(tx + margin_left, ty + margin_top, w - margin_left - margin_right, h - margin_top - margin_bottom, text_align, fore_color);
            }
            Font.print(text);
        }

        public void set_image(SpriteModel model)
        {
            if (model != null)
            {
                if (image == null)
                {
                    // Created once and reused on later calls, inset 4 pixels on each side. Its
                    // size is set only if the button already has a positive width and height.
                    image = new Image();
                    image.Location = new PointF(4, 4);
                    if (w > 0 && h > 0) image.Size = new SizeF(w - 8, h - 8);
                    add_child(image);
                    image.bypass_mousedown = true;
                    image.bypass_mousemove = true;
                    image.bypass_mouseup = true;
                }
                image.set_image(model);
            }
            else
            {
                // A null model removes and drops the image; with no image present it does nothing.
                if (image != null)
                    rmv_child(image);
                image = null;
            }
        }

        public void set_color_mode(int mode)
        {
            switch (mode)
            {
                case 1:
                    // Mode 1 makes the normal, over and pressed backgrounds white and their
                    // borders fully opaque; any other mode changes nothing.
                    backcolor[(int)ButtonState.NORMAL] = Color.FromNonPremultiplied(255,255,255,255);
                    backcolor[(int)ButtonState.OVER] = backcolor[(int)ButtonState.NORMAL];
                    backcolor[(int)ButtonState.PRESSED] = backcolor[(int)ButtonState.NORMAL];
                    bordercolor[(int)ButtonState.NORMAL].A = 255;
                    bordercolor[(int)ButtonState.OVER].A = 255;
                    bordercolor[(int)ButtonState.PRESSED].A = 255;
                break;
            }
        }
    }
}
