/*
 * Draws a borderless overlay of twenty 8 px text rows near the top-right corner. Row 0 shows the
 * frame rate. While a game is running with a player and a dungeon, row 1 shows the player's
 * position and each attribute's name and value fills rows from index 3 onward, leaving row 2
 * blank.
 */
using welleren.troll.gui;
using welleren.troll;
using Microsoft.Xna.Framework;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;

namespace welleren.soulsrescue.roguelike.gui
{
    class WinDebug : Window
    {
        Label[] labels = new Label[20];

        public WinDebug() : base(true)
        {
            Title = "";
            mode_system = false;
            Name = "windebug";
            // Placed 100 px left of the right edge so that it ends clear of the corner.
            Location = new PointF(Troll.UIWidth - 128 - 100, 0);
            Size = new SizeF(128, 160);
            border = false;
            background = false;
            TitleBackground = false;
            CloseButton = false;
            BypassAll = true;

            for (int i = 0; i < labels.Length; i++)
            {
                Label label = labels[i] = new Label();
                label.Location = new PointF(2, 2 + i * 8);
                label.Size = new SizeF(W - 4, 8);
                label.Text = "";
                label.ForeColor = Color.White;
                label.Align = Label.LEFT;
                label.BypassAll = true;
                add_child(label);
            }
        }

        public override void update()
        {
            labels[0].Text = "FPS: " + Time.fps;

            Player player = Player.instance;
            // Outside a game, or without a player or dungeon, rows 1 and up keep whatever text
            // they last had.
            if (SceneGame.instance.ingame && player != null && Dungeon.instance != null)
            {
                labels[1].Text = "x:" + player.CX + " y:" + player.CY;

                int c = 3;
                foreach (string key in player.attributs.Keys)
                {
                    labels[c++].Text = key + ": " + player.attributs[key].Value;
                }
            }

            base.update();
        }

    }
}
