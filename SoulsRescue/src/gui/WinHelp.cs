/*
 * Builds a full-screen window that shows the keyboard help image on a black backdrop. The backdrop
 * takes the window's size, and the help image is centred on top of it. The window has no border,
 * background, title background or close button, and it sets BypassAll.
 */
using welleren.troll.gui;
using Microsoft.Xna.Framework;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.gui
{
    /// <summary>
    /// Full-screen black page showing the keyboard help image.
    /// </summary>
    class WinHelp : Window
    {
        Image iback, ihelp;
        public WinHelp()
            : base(true)
        {
            Title = "";
            Name = "winhelp";
            Location = new PointF(0, 0);
            Size = new SizeF(Troll.UIWidth, Troll.UIHeight);
            border = false;
            background = false;
            TitleBackground = false;
            CloseButton = false;
            BypassAll = true;

            iback = new Image("gui.white");
            iback.Location = new PointF(0, 0);
            iback.set_color(Color.Black);
            // Copies the window size assigned above, so this line must stay after the Size
            // assignment.
            iback.Size = Size;
            add_child(iback);

            ihelp = new Image("help_keyboard.help_keyboard");
            // Centres the 640 by 360 image; a 640 by 360 UI puts it at 0, 0.
            ihelp.Location = new PointF(Troll.UIWidth/2-320, Troll.UIHeight/2-180);
            ihelp.Size = new SizeF(640, 360);
            add_child(ihelp);
        }
    }
}
