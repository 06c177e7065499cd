/*
 * Full-screen soul selection screen with eight portrait slots in a 4 by 2 grid, of which only the
 * first five are selectable, plus a progress bar for dungeon building. Hovering a portrait, or the
 * action ids 500 to 503, moves a single highlight tracked by select_id. A click or action 550
 * calls create_dungeon, which locks input through loading and asks SceneGame for a floor count.
 * update then builds one floor per call and advances the bar, and after the last floor it starts
 * the game with the chosen index and hides the screen. show_dialog clears loading so that a
 * reopened screen accepts input again.
 */
#region Using Directives

using System;

using Microsoft.Xna.Framework;

using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.troll;
using welleren.troll.gui;

using GameControl = welleren.troll.gui.Control;

#endregion

namespace welleren.soulsrescue.roguelike.gui
{
    class WinPortrait : Window
    {
        #region Declaration

        Image ibackground = null;
        Image iTitle = null;
        Image iPercentBack = null;
        Label lPercent = null;
        Image iPercent = null;
        Label lTitle = null;
        Label lReturn = null;

        /// <summary>
        /// Parallel arrays indexed by slot 0..7. The slot number is also stored in each image's
        /// tag, so the handlers can find the matching head and name.
        /// </summary>
        Image[] portrait = new Image[8];
        Image[] portrait_head = new Image[8];
        Label[] lname = new Label[8];

        string[] p_sprite = new string[]
        {
            "gui.portrait00",
            "gui.portrait01",
            "gui.portrait02",
            "gui.portrait00",
            "gui.portrait01",
            "gui.portrait02",
            "gui.portrait00",
            "gui.portrait01"
        };

        string[] p_head = new string[]
        {
            "gui.lemmy",
            "gui.thewitch",
            "gui.magda",
            "gui.torgn",
            "gui.lara",
            "",
            "",
            ""
        };

        string[] p_name = new string[]
        {
            "Lemmy",
            "The Witch",
            "Magdalena",
            "Torgn",
            "Lara",
            "",
            "",
            ""
        };

        /// <summary>
        /// Slots marked false are drawn dark, labelled "N/A" and get no mouse handlers.
        /// WinPortrait_gotover also refuses them, so they can never become select_id.
        /// </summary>
        bool[] p_available = new bool[]
        {
            true,
            true,
            true,
            true,
            true,
            false,
            false,
            false
        };

        float[,] char_att = new float[,]
        {
            {6f, 5f, 4f, 6f, 4f, 6f},
            {4f, 5f, 7f, 4f, 6f, 4f},
            {6f, 6f, 5f, 6f, 4f, 4f},
            {6f, 4f, 4f, 5f, 5f, 7f},
            {4f, 7f, 5f, 6f, 5f, 4f}
        };

        /// <summary>
        /// select_id is the highlighted slot. The constructor sets it to 0, and after that it only
        /// takes tag values, so it stays within 0..7.
        /// </summary>
        int select_id = -1;
        /// <summary>
        /// A floor_count above 0 means a build is running, and it is set back to -1 when the game
        /// starts. floor_id is the last floor created and starts from -1.
        /// </summary>
        int floor_count = -1;
        int floor_id = -1;
        int final_selected = -1;
        bool loading = false;

        /// <summary>
        /// Time left before update clears Gui.break_mouse_event. It runs down only once per
        /// instance.
        /// </summary>
        float countdown_break_mouse_event = 0.1f;
        #endregion

        public WinPortrait()
            : base(true)
        {
            Title = "";
            Name = "winportrait";
            mode = 1;
            Location = new PointF(0, 0);
            Size = new SizeF(6 * 64, 48);
            Title = "Menu";
            this.Location = new PointF(0, 0);
            // These later Location and Size assignments replace the earlier ones, so the window
            // covers the whole UI.
            this.Size = new SizeF(Troll.UIWidth, Troll.UIHeight);
            border = false;
            background = false;
            ShowTitle = false;
            CloseButton = false;

            ibackground = new Image("gui.white");
            ibackground.set_color(Color.FromNonPremultiplied(0, 0, 0, 255));
            ibackground.Size = new SizeF(Troll.UIWidth, Troll.UIHeight);
            add_child(ibackground);
            iTitle = new Image("menu.coc_title");
            iTitle.Size = new SizeF(320, 104);
            iTitle.Location = new PointF(Troll.UIWidth / 2 - iTitle.W / 2, 16);
            add_child(iTitle);

            lTitle = new Label("Click to choose your Soul", 0, (int)(Troll.UIHeight * 0.266f), (int)w, 32, 11);
            add_child(lTitle);
            lReturn = new Label("[ESC] return to main menu", 0, Troll.UIHeight - 10, (int)w - 2, 8, 2);
            add_child(lReturn);

            iPercentBack = new Image(Sprite.get_m("general.white"));
            iPercentBack.Location = new PointF(Troll.UIWidth / 2 - 128 - 1, Troll.UIHeight - 48 - 1);
            iPercentBack.Size = new SizeF(256 + 2, 4 + 2);
            iPercentBack.Visible = false;
            iPercentBack.set_color(Color.Gray);
            add_child(iPercentBack);
            iPercent = new Image(Sprite.get_m("general.white"));
            iPercent.Location = new PointF(Troll.UIWidth / 2 - 128, Troll.UIHeight - 48);
            iPercent.Size = new SizeF(0, 4);
            iPercent.Visible = false;
            iPercent.set_color(Color.Blue);
            add_child(iPercent);
            lPercent = new Label("0 %", (int)iPercentBack.R + 2, (int)iPercent.Y - 2, 32, 8, 10);
            add_child(lPercent);
            lPercent.Visible = false;

            for (int t = 0; t < 8; t++)
            {
                int top = (int)(Troll.UIHeight * 0.355f);
                // left centres the four 80-pixel columns (320 wide), and the added 16 centres each
                // 48-pixel portrait in its column. For example, slot 5 is column 1, row 1, so it
                // lands at left + 80, top + 80.
                int left = (Troll.UIWidth / 2 - 160) + 16;

                portrait[t] = new Image(p_sprite[t]);
                portrait[t].Location = new PointF((t % 4) * 80 + left, top + (t / 4) * 80);
                portrait[t].Size = new SizeF(48, 48);
                portrait[t].tag = t;
                add_child(portrait[t]);

                portrait_head[t] = new Image(p_head[t]);
                portrait_head[t].Location = new PointF((t % 4) * 80 + left + 8, top + (t / 4) * 80 + 9);
                portrait_head[t].Size = new SizeF(32, 32);
                portrait_head[t].tag = t;
                portrait_head[t].BypassAll = true;
                add_child(portrait_head[t]);

                lname[t] = new Label(p_name[t], (int)portrait[t].X - 16, (int)portrait[t].Y + 48, 80, 16, 11);
                add_child(lname[t]);

                if (!p_available[t])
                {
                    portrait[t].set_color(Color.FromNonPremultiplied(50, 50, 50, 255));
                    portrait_head[t].set_color(Color.FromNonPremultiplied(50, 50, 50, 255));
                    lname[t].ForeColor = Color.FromNonPremultiplied(50, 50, 50, 255);
                    lname[t].Text = "N/A";
                }
                else
                {
                    portrait[t].set_color(Color.FromNonPremultiplied(100, 100, 100, 255));
                    portrait_head[t].set_color(Color.FromNonPremultiplied(100, 100, 100, 255));
                    portrait[t].gotover += WinPortrait_gotover;
                    portrait[t].mousedown += WinPortrait_mousedown;
                    lname[t].ForeColor = lname[t].dark_text_color;
                }

                // Highlights slot 0 at construction, so the action ids always have a valid
                // select_id to move from.
                if (t == 0)
                    WinPortrait_gotover(portrait[0]);
            }

            mode = 1;
        }

        void WinPortrait_mousedown(GameControl control, int x, int y, int button)
        {
            // Ignored while a dungeon is being built. Otherwise a second click would call
            // create_dungeon again and reset floor_id mid-build.
            if (loading)
                return;

            Image i = (Image)control;
            int t = (int)i.tag;

            create_dungeon(t);
        }

        /// <summary>
        /// Returns a slot to its resting look. It is only called from WinPortrait_gotover for the
        /// previously highlighted slot and is not bound to any mouse event.
        /// </summary>
        void WinPortrait_lostover(GameControl control)
        {
            if (loading)
                return;

            Image i = (Image)control;
            int t = (int)i.tag;

            i.set_color(Color.FromNonPremultiplied(100, 100, 100, 255));
            portrait_head[t].set_color(Color.FromNonPremultiplied(100, 100, 100, 255));
            lname[t].ForeColor = lname[t].dark_text_color;
        }

        void WinPortrait_gotover(GameControl control)
        {
            if (loading)
                return;

            Image i = (Image)control;
            int t = (int)i.tag;

            // Hovering the current slot again does nothing. An unavailable target leaves the
            // highlight where it was, so from slot 4, action 501 aims at slot 5 and nothing
            // changes.
            if (select_id == t)
                return;

            if (!p_available[t])
                return;

            i.set_color(Color.White);
            portrait_head[t].set_color(Color.White);

            lname[t].ForeColor = lname[t].default_text_color;

            // The old slot is dimmed after the new one is lit, and select_id is assigned last so
            // this lookup still uses the old index.
            if (select_id > -1)
                WinPortrait_lostover(portrait[select_id]);

            select_id = t;
        }

        public override void update()
        {
            base.update();

            if (countdown_break_mouse_event > 0)
            {
                countdown_break_mouse_event -= Time.elapsedf;
                if (countdown_break_mouse_event <= 0)
                    Gui.break_mouse_event = false;
            }

            // One floor is created per update call, so the bar redraws between floors. With
            // floor_count 5, floor_id goes 0 to 4 and the bar shows 0, 20, 40, 60 and 80 percent;
            // on floor 4 the game starts and the screen hides.
            if (floor_count > 0)
            {
                iPercentBack.Visible = true;
                iPercent.Visible = true;
                lPercent.Visible = true;

                floor_id++;
                SceneGame.instance.create_floor(floor_id);
                iPercent.Size = new SizeF(256 * (floor_id / (float)floor_count), 4);
                lPercent.Text = ((int)((floor_id / (float)floor_count) * 100)).ToString() + " %";

                if (floor_id == floor_count - 1)
                {
                    SceneGame.instance.start_new_game(final_selected);
                    // Setting floor_count to -1 stops floor creation on later updates. loading
                    // stays true until show_dialog runs.
                    floor_count = -1;

                    iPercentBack.Visible = false;
                    iPercent.Visible = false;
                    lPercent.Visible = false;
                    hide();
                    Gui.instance.Mode = 0;

                    // Turns sound back on after create_dungeon silenced it for the build.
                    Interactive.play_sound = true;
                }
            }
        }

        public override void show_dialog()
        {
            loading = false;
            base.show_dialog();
        }

        public override void action(int actionid)
        {
            if (loading)
                return;

            switch (actionid)
            {
                case 9999:
                    hide();
                    ((Window)gui["menu"]).show_dialog();
                    break;
                case 500:
                case 502:
                    // Actions 500 and 502 both switch rows: slots 0..3 move down by 4 and slots
                    // 4..7 move up by 4, so slot 0 becomes 4 and 4 becomes 0.
                    if (select_id < 4)
                        WinPortrait_gotover(portrait[select_id + 4]);
                    else
                        WinPortrait_gotover(portrait[select_id - 4]);
                    break;
                case 501:
                    // Action 501 steps forward and 503 steps back, wrapping between 7 and 0. The
                    // move is dropped when the target slot is unavailable.
                    if (select_id < 7)
                        WinPortrait_gotover(portrait[select_id + 1]);
                    else
                        WinPortrait_gotover(portrait[0]);
                    break;
                case 503:
                    if (select_id > 0)
                        WinPortrait_gotover(portrait[select_id - 1]);
                    else
                        WinPortrait_gotover(portrait[7]);
                    break;
                case 550:
                    if (select_id > -1)
                        WinPortrait_mousedown(portrait[select_id], 0, 0, 0);
                    break;
            }
        }

        public void update_percent(float percent)
        {
            // Writes the value to the console and shows it unformatted in the title label,
            // replacing the prompt text.
            System.Console.WriteLine("percent " + percent);

            lTitle.Text = percent.ToString();
        }

        void create_dungeon(int id)
        {
            // loading is set before SceneGame.create_dungeon runs, so the input handlers are
            // already locked. floor_id is reset to -1 so that the first update creates floor 0.
            Interactive.play_sound = false;
            loading = true;
            final_selected = id;
            floor_id = -1;
            floor_count = SceneGame.instance.create_dungeon();
        }

    }
}
