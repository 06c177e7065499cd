/*
 * Builds a full-screen death screen. A black backdrop covers the whole UI, with the title image
 * near the top and a small scene made of background, moon, landscape and an animated raven. A
 * return hint sits at the bottom. The window draws no border, background or title of its own, so
 * every visible part comes from its child images and the label. action hides this window and opens
 * the window registered as "menu" as a dialog.
 */
using welleren.troll.gui;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.gui
{
    /// <summary>
    /// Full-screen death screen; any input goes back to the main menu.
    /// </summary>
    class WinDeath : Window
    {
        private Image ibackground = null;
        private Image iTitle = null;
        private Image iBack = null;
        private Image iLand = null;
        private Image iMoon = null;
        private Image iRaven = null;
        private Image iCloud = null;
        private Label lReturn = null;

        public WinDeath()
            : base(true)
        {
            Title = "";
            Name = "windeath";
            Location = new PointF(0, 0);
            // These first Title, Location and Size values are overwritten a few lines below.
            Size = new SizeF(384, 48);
            Title = "Menu";
            Location = new PointF(0, 0);
            Size = new SizeF(Troll.UIWidth, Troll.UIHeight);
            
            border = false;
            background = false;
            ShowTitle = false;
            CloseButton = false;

            // A white image tinted black and sized to the whole UI is the backdrop, since the
            // window's own background is turned off.
            ibackground = new Image("gui.white");
            ibackground.set_color(Microsoft.Xna.Framework.Color.FromNonPremultiplied(0, 0, 0, 255));
            ibackground.Size = new SizeF(Troll.UIWidth, Troll.UIHeight);
            add_child(ibackground);

            iTitle = new Image("menu.coc_title");
            iTitle.Size = new SizeF(320, 104);
            iTitle.Location = new PointF(160, 16);
            add_child(iTitle);

            // Also set on the base window; its meaning lies in Window.
            mode = 4;

            // The label sits 10 units above the bottom edge; w already equals UIWidth here because
            // Size was set to the full UI above.
            lReturn = new Label("Any key to return to main menu", 0, Troll.UIHeight - 10, (int)w - 2, 8, 2);
            add_child(lReturn);

            iBack = new Image("death.background");
            iBack.Size = new SizeF(128, 32);
            iBack.Location = new PointF(256, 160);
            add_child(iBack);

            iMoon = new Image("death.moon");
            iMoon.Size = new SizeF(16, 16);
            // Moon and raven are placed relative to iBack: with iBack at 256, 160 the moon lands
            // at 352, 159 and the raven at 314, 168.
            iMoon.Location = new PointF(iBack.X + 96, iBack.Y - 1);
            add_child(iMoon);

            iLand = new Image("death.landscape");
            iLand.Size = new SizeF(128, 32);
            iLand.Location = new PointF(256, 160);
            add_child(iLand);

            iRaven = new Image("death.raven");
            iRaven.Size = new SizeF(16, 16);
            iRaven.Location = new PointF(iBack.X + 58, iBack.Y + 8);
            iRaven.set_default_animation("idle");
            add_child(iRaven);            
        }

        /// <summary>
        /// actionid is not read, so every action takes the same path back to the menu.
        /// </summary>
        public override void action(int actionid)
        {
            hide();
            // The main menu window must be registered as "menu", or w is null here.
            Window w = Gui.instance["menu"] as Window;
            w.show_dialog();
        }

    }
}
