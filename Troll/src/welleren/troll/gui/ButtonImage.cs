/*
 * Image control that acts as a hover button: it is sized to its image's own dimensions and
 * switches between the "off" and "on" animations as the pointer leaves or enters.
 */
namespace welleren.troll.gui
{
    public class ButtonImage : Image
    {
        public ButtonImage(int x,int y,SpriteModel model)
        {
            set_image(model);
            Location = new PointF(x, y);
            Size = new SizeF(ImageWidth, ImageHeight);
            set_animation("off", true, false, true, 0);
            gotover += new d_event_basic(ButtonImage_gotover);
            lostover += new d_event_basic(ButtonImage_lostover);
        }

        void ButtonImage_lostover(Control control)
        {
            set_animation("off", true, false, true, 0);
        }

        void ButtonImage_gotover(Control control)
        {
            set_animation("on", true, false, true, 0);
        }
    }
}
