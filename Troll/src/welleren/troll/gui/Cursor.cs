/*
 * A 16 by 16 image control showing the gui.mouse_cursor sprite model in its idle animation, tinted
 * brown, with BypassAll set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace welleren.troll.gui
{
    public class Cursor : Image
    {
        public Cursor()
        {
            BypassAll = true;
            Size = new SizeF(16,16);
            set_image("gui.mouse_cursor");
            set_default_animation("idle");
            ForeColor = Color.FromNonPremultiplied(134, 102, 66, 255);
        }
    }
}
