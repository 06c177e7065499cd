/*
 * A borderless strip with no background at location 0,0, holding six stacked text labels. Each
 * frame, update writes the info text of the first interactive object in the player's current cell
 * into the first label. The first two labels are cleared every frame, so the text vanishes once
 * the player leaves that cell or no floor is loaded.
 */
using System.Collections.Generic;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.life;
using Microsoft.Xna.Framework;

namespace welleren.soulsrescue.roguelike.gui
{
    class WinInfo : Window
    {
        Label[] labels = new Label[6];
        public WinInfo()
            : base(true)
        {
            Title = "";
            Name = "wininfo";
            Location = new PointF(0, 0);
            Size = new SizeF(384, 48);
            border = false;
            background = false;
            TitleBackground = false;
            CloseButton = false;
            BypassAll = true;

            for (int i = 0; i < labels.Length; i++)
            {
                Label l = labels[i] = new Label();
                // Labels are 8 px tall and stacked at y 2, 10, ... 42, which fits the 48 px window
                // height.
                l.Location = new PointF(2, 2 + (i*8));
                l.Size = new SizeF(W - 4, 8);
                l.Text = "";
                l.ForeColor = Color.White;
                l.Align = Label.LEFT;
                l.BypassAll = true;
                add_child(l);
            }
        }

        public override void update()
        {
            labels[0].Text = "";
            labels[1].Text = "";
            if (zone.Dungeon.instance != null && zone.Dungeon.instance.CurrentFloor != null)
            {
                Player pl = Player.instance;
                int px = pl.CX;
                int py = pl.CY;
                // The dungeon is indexed by the player's cell coordinates; a null cell or an empty
                // interactive list leaves the label blank.
                zone.Cell cell = zone.Dungeon.instance[px, py];
                if (cell != null)
                {
                    List<Interactive> itr = cell.get_interactive();
                    if (itr != null && itr.Count > 0)
                        labels[0].Text = itr[0].info;
                }
            }
            
            base.update();
        }
    }
}
