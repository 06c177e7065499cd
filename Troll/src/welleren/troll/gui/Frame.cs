/*
 * A Control preset to draw a brown border over a white background at alpha 224 of 255.
 */
using Microsoft.Xna.Framework;

namespace welleren.troll.gui
{
    public class Frame : Control
    {
        public Frame()
        {
            border = true;
            background = true;
            BackColor = Color.FromNonPremultiplied(255, 255, 255, 224);
            BorderColor = Color.FromNonPremultiplied(102, 83, 62, 255);
        }
    }
}
