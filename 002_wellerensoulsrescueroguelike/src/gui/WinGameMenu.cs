namespace welleren.soulsrescue.roguelike.gui
using Frame = welleren.troll.gui.Frame;
{
using Frame = welleren.troll.gui.Frame;
    using welleren.troll;
using Frame = welleren.troll.gui.Frame;
    using welleren.troll.gui;
using Frame = welleren.troll.gui.Frame;
    using welleren.soulsrescue.roguelike.life;
using Frame = welleren.troll.gui.Frame;
    using welleren.soulsrescue.roguelike.item;
using Frame = welleren.troll.gui.Frame;
    using welleren.soulsrescue.roguelike.zone;
using Frame = welleren.troll.gui.Frame;
    using Microsoft.Xna.Framework;
using Frame = welleren.troll.gui.Frame;
    using System;
using Frame = welleren.troll.gui.Frame;
    using System.Collections.Generic;
using Frame = welleren.troll.gui.Frame;
    using System.IO;
using Frame = welleren.troll.gui.Frame;
    using System.Text;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
    class WinGameMenu : Window
using Frame = welleren.troll.gui.Frame;
    {
using Frame = welleren.troll.gui.Frame;
        Image ibackground = null;
using Frame = welleren.troll.gui.Frame;
        Image iTitle = null;
using Frame = welleren.troll.gui.Frame;
        Image iChicas = null;
using Frame = welleren.troll.gui.Frame;
        Frame frCredit = null;
using Frame = welleren.troll.gui.Frame;
        Frame frOption = null;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        Image iCursor = null;
using Frame = welleren.troll.gui.Frame;
        bool credit_mode = false;
using Frame = welleren.troll.gui.Frame;
        bool option_mode = false;
using Frame = welleren.troll.gui.Frame;
        float credit_countdown = 0f;
using Frame = welleren.troll.gui.Frame;
        float chicas_countdown = 8f;
using Frame = welleren.troll.gui.Frame;
        string[] s_menu = new string[] { "START NEW GAME", "CONTINUE", "OPTIONS", "CREDITS", "EXIT" };
using Frame = welleren.troll.gui.Frame;
        string[] s_menu_key = new string[] { "lstart", "lcontinue", "loptions", "lcredits", "lexit" };
using Frame = welleren.troll.gui.Frame;
        /// <summary>
using Frame = welleren.troll.gui.Frame;
        /// Codes are matched in L_mousedown, not the row index: 0 starts a new game, 1000
using Frame = welleren.troll.gui.Frame;
        /// continues, 4 opens options, 3 opens credits and 2 exits. Reordering s_menu means
using Frame = welleren.troll.gui.Frame;
        /// reordering this array and s_menu_key together.
using Frame = welleren.troll.gui.Frame;
        /// </summary>
using Frame = welleren.troll.gui.Frame;
        int[] s_menu_code = new int[] { 0, 1000, 4, 3, 2 };
using Frame = welleren.troll.gui.Frame;
        Dictionary<string, Label> labels = new Dictionary<string, Label>();
using Frame = welleren.troll.gui.Frame;
        int cursor_id = 0;
using Frame = welleren.troll.gui.Frame;
        Button[] button = new Button[5];
using Frame = welleren.troll.gui.Frame;
        bool first = true;
using Frame = welleren.troll.gui.Frame;
        Image iwarning=null;
using Frame = welleren.troll.gui.Frame;
        Image iwarningback=null;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        public WinGameMenu() : base(false)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            Name = "menu";
using Frame = welleren.troll.gui.Frame;
            mode = 1;
using Frame = welleren.troll.gui.Frame;
            Title = "Menu";
using Frame = welleren.troll.gui.Frame;
            Location = new PointF(0f, 0f);
using Frame = welleren.troll.gui.Frame;
            Size = new SizeF((float)Troll.UIWidth, (float)Troll.UIHeight);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            border = false;
using Frame = welleren.troll.gui.Frame;
            background = false;
using Frame = welleren.troll.gui.Frame;
            ShowTitle = false;
using Frame = welleren.troll.gui.Frame;
            CloseButton = false;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            ibackground = new Image("gui.white");
using Frame = welleren.troll.gui.Frame;
            ibackground.set_color(Color.FromNonPremultiplied(0, 0, 0, 255));
using Frame = welleren.troll.gui.Frame;
            ibackground.Size = new SizeF(Troll.UIWidth, Troll.UIHeight);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            add_child(ibackground);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            iTitle = new Image("menu.coc_title");
using Frame = welleren.troll.gui.Frame;
            iTitle.Size = new SizeF(320f, 104f);
using Frame = welleren.troll.gui.Frame;
            iTitle.Location = new PointF(Troll.UIWidth / 2 -160, Troll.UIHeight *0.045f);
using Frame = welleren.troll.gui.Frame;
            add_child(iTitle);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            iChicas = new Image("menu.menu_chicas");
using Frame = welleren.troll.gui.Frame;
            iChicas.set_default_animation("idle");
using Frame = welleren.troll.gui.Frame;
            iChicas.Location = new PointF(Troll.UIWidth*0.1f, Troll.UIHeight* 0.53f);
using Frame = welleren.troll.gui.Frame;
            iChicas.Size = new SizeF(144, 96);
using Frame = welleren.troll.gui.Frame;
            add_child(iChicas);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            iCursor = new Image("menu.menu_cursor");
using Frame = welleren.troll.gui.Frame;
            iCursor.Location = new PointF(Troll.UIWidth * 0.625f-32, 196);
using Frame = welleren.troll.gui.Frame;
            iCursor.Size = new SizeF(32, 32);
using Frame = welleren.troll.gui.Frame;
            add_child(iCursor);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            for (int i = 0; i < s_menu.Length; i++)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                // Rows are 24 units apart from 45% of the UI height, and the label height is 24,
using Frame = welleren.troll.gui.Frame;
                // so rows touch without overlapping.
using Frame = welleren.troll.gui.Frame;
                int v = (int)(Troll.UIHeight * 0.45f + i * 24);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                Label l = new Label(s_menu[i], (int)(Troll.UIWidth * 0.625f), v, 240, 24, 10);
using Frame = welleren.troll.gui.Frame;
                l.ForeColor = Color.FromNonPremultiplied(100, 100,100, 255);
using Frame = welleren.troll.gui.Frame;
                l.gotover += L_gotover;
using Frame = welleren.troll.gui.Frame;
                // The tag holds the row index and is what keyboard navigation matches on, while
using Frame = welleren.troll.gui.Frame;
                // id1 holds the action code.
using Frame = welleren.troll.gui.Frame;
                l.tag = i;
using Frame = welleren.troll.gui.Frame;
                l.id1 = s_menu_code[i];
using Frame = welleren.troll.gui.Frame;
                l.mousedown += L_mousedown;
using Frame = welleren.troll.gui.Frame;
                add_child(l);
using Frame = welleren.troll.gui.Frame;
                labels.Add(s_menu_key[i], l);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                // An empty caption hides its row, and cursor_up and cursor_down skip rows that are
using Frame = welleren.troll.gui.Frame;
                // not visible.
using Frame = welleren.troll.gui.Frame;
                if (s_menu[i].Length == 0)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    l.Visible = false;
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                // The credit and option frames are added after the menu labels and before the
using Frame = welleren.troll.gui.Frame;
                // warning images, so the warning covers everything until the first action
using Frame = welleren.troll.gui.Frame;
                // dismisses it.
using Frame = welleren.troll.gui.Frame;
                create_credit_frame() ;
using Frame = welleren.troll.gui.Frame;
                create_option_frame();
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            iwarningback = new Image("gui.white");
using Frame = welleren.troll.gui.Frame;
            iwarningback.Size= new SizeF(Troll.UIWidth, Troll.UIHeight);
using Frame = welleren.troll.gui.Frame;
            iwarningback.Location = new PointF(0, 0);
using Frame = welleren.troll.gui.Frame;
            iwarningback.set_color(Color.Black);
using Frame = welleren.troll.gui.Frame;
            add_child(iwarningback);
using Frame = welleren.troll.gui.Frame;
            iwarning = new Image("warning.warning");
using Frame = welleren.troll.gui.Frame;
            iwarning.Size = new SizeF(512, 256);
using Frame = welleren.troll.gui.Frame;
            iwarning.Location = new PointF(Troll.UIWidth/2-256, Troll.UIHeight/2-128);
using Frame = welleren.troll.gui.Frame;
            add_child(iwarning);
using Frame = welleren.troll.gui.Frame;
            // This highlights "START NEW GAME" before show_dialog picks the row that fits the
using Frame = welleren.troll.gui.Frame;
            // current game state.
using Frame = welleren.troll.gui.Frame;
            set_cursor(labels["lstart"]);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // A "debug" anywhere on the command line skips the warning screen, and the first
using Frame = welleren.troll.gui.Frame;
            // action then goes straight to the menu.
using Frame = welleren.troll.gui.Frame;
            if (Environment.CommandLine.Contains("debug"))
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                first = false;
using Frame = welleren.troll.gui.Frame;
                iwarning.Visible = false;
using Frame = welleren.troll.gui.Frame;
                iwarningback.Visible = false;
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void create_credit_frame()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            frCredit = new Frame();
using Frame = welleren.troll.gui.Frame;
            frCredit.Location = new PointF(0f, 112);
using Frame = welleren.troll.gui.Frame;
            frCredit.Size = new SizeF((float)Troll.UIWidth, (float)Troll.UIHeight-112);
using Frame = welleren.troll.gui.Frame;
            frCredit.BackColor = Color.Black;
using Frame = welleren.troll.gui.Frame;
            frCredit.border = false;
using Frame = welleren.troll.gui.Frame;
            add_child(frCredit);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            Label c;
using Frame = welleren.troll.gui.Frame;
            int y = 0;
using Frame = welleren.troll.gui.Frame;
            c = new Label("CREDITS", 0, 0, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            y = 32;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Code - Pixels", 0, y, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;
            c.ForeColor = c.dark_text_color;
using Frame = welleren.troll.gui.Frame;
            c = new Label("the WelleRen Family", 0, y + 12, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;
            y += 40;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Sound", 0, y, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;
            c.ForeColor = c.dark_text_color;
using Frame = welleren.troll.gui.Frame;
            c = new Label("http://opengameart.org", 0, y + 12, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;
            y += 12;
using Frame = welleren.troll.gui.Frame;
            c = new Label("http://www.soundsnap.com", 0, y+12, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;
            y += 40;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Music", 0, y, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;
            c.ForeColor = c.dark_text_color;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Alex Carter => https://composer.example", 0, y+12, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            y += 40;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Tools / Frameworks", 0, y, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;
            c.ForeColor = c.dark_text_color;
using Frame = welleren.troll.gui.Frame;
            Image p2 = new Image("credit.fna_logo");
using Frame = welleren.troll.gui.Frame;
            p2.Location = new PointF(Troll.UIWidth / 2 - 24, y + 16);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(p2);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            c = new Label("Uses FNA => https://fna-xna.github.io", 0, y + 12 + 18, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frCredit.add_child(c);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            frCredit.Visible = false;
using Frame = welleren.troll.gui.Frame;
            // Every child of the credit frame bypasses input, so a click anywhere lands on the
using Frame = welleren.troll.gui.Frame;
            // frame and its mousedown handler.
using Frame = welleren.troll.gui.Frame;
            foreach (Control o in frCredit.children)
using Frame = welleren.troll.gui.Frame;
                o.BypassAll = true;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            frCredit.mousedown += FrCredit_mousedown;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void create_option_frame()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // The choice tables must be filled before the value labels below call get_option_text.
using Frame = welleren.troll.gui.Frame;
            get_choices();
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            frOption = new Frame();
using Frame = welleren.troll.gui.Frame;
            frOption.Location = new PointF(0f, 112);
using Frame = welleren.troll.gui.Frame;
            frOption.Size = new SizeF((float)Troll.UIWidth, (float)Troll.UIHeight - 112);
using Frame = welleren.troll.gui.Frame;
            frOption.BackColor = Color.Black;
using Frame = welleren.troll.gui.Frame;
            frOption.border = false;
using Frame = welleren.troll.gui.Frame;
            add_child(frOption);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            Label c;
using Frame = welleren.troll.gui.Frame;
            int y = 0;
using Frame = welleren.troll.gui.Frame;
            c = new Label("OPTIONS", 0, 0, Troll.UIWidth, 16, 11);
using Frame = welleren.troll.gui.Frame;
            frOption.add_child(c);
using Frame = welleren.troll.gui.Frame;
            y += 32;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Fullscreen:", 0, y, Troll.UIWidth/2, 16, 12);
using Frame = welleren.troll.gui.Frame;
            frOption.add_child(c);
using Frame = welleren.troll.gui.Frame;
            loptions_text[0] = c;
using Frame = welleren.troll.gui.Frame;
            y += 16;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Window size (window mode):", 0, y, Troll.UIWidth / 2, 16, 12);
using Frame = welleren.troll.gui.Frame;
            frOption.add_child(c);
using Frame = welleren.troll.gui.Frame;
            loptions_text[1] = c;
using Frame = welleren.troll.gui.Frame;
            y += 24;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Sound volume:", 0, y, Troll.UIWidth / 2, 16, 12);
using Frame = welleren.troll.gui.Frame;
            frOption.add_child(c);
using Frame = welleren.troll.gui.Frame;
            loptions_text[2] = c;
using Frame = welleren.troll.gui.Frame;
            y += 16;
using Frame = welleren.troll.gui.Frame;
            c = new Label("Music volume:", 0, y, Troll.UIWidth / 2, 16, 12);
using Frame = welleren.troll.gui.Frame;
            frOption.add_child(c);
using Frame = welleren.troll.gui.Frame;
            loptions_text[3] = c;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            frOption.Visible = false;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // These offsets match the y values of the four option captions above: 32, then
using Frame = welleren.troll.gui.Frame;
            // 32+16=48, then 48+24=72, then 72+16=88.
using Frame = welleren.troll.gui.Frame;
            int[] yy = new int[] { 32, 48, 72, 88 };
using Frame = welleren.troll.gui.Frame;
            for(int i=0; i< yy.Length; i++)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                // Each button's tag is the option index, which Bplus_mousedown and
using Frame = welleren.troll.gui.Frame;
                // Bminus_mousedown use to pick the option row.
using Frame = welleren.troll.gui.Frame;
                ButtonImage to = new ButtonImage(Troll.UIWidth / 2 + 8, yy[i]+4, Sprite.get_m("gui.smallbutton_left"));
using Frame = welleren.troll.gui.Frame;
                to.mousedown += Bminus_mousedown;
using Frame = welleren.troll.gui.Frame;
                to.tag = i;
using Frame = welleren.troll.gui.Frame;
                bminus[i] = to;
using Frame = welleren.troll.gui.Frame;
                frOption.add_child(to);
using Frame = welleren.troll.gui.Frame;
                ButtonImage to2 = new ButtonImage(Troll.UIWidth / 2 +12+8, yy[i] + 4, Sprite.get_m("gui.smallbutton_right"));
using Frame = welleren.troll.gui.Frame;
                to2.tag = i;
using Frame = welleren.troll.gui.Frame;
                to2.mousedown += Bplus_mousedown;
using Frame = welleren.troll.gui.Frame;
                bplus[i] = to2;
using Frame = welleren.troll.gui.Frame;
                frOption.add_child(to2);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                // The value label sits 8 units to the right of the right arrow button.
using Frame = welleren.troll.gui.Frame;
                Label f = new Label(get_option_text(i), (int)to2.R + 8, yy[i], 128, 16, 10);
using Frame = welleren.troll.gui.Frame;
                frOption.add_child(f);
using Frame = welleren.troll.gui.Frame;
                loptions[i] = f;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            Button b = new Button("[E]Apply", Troll.UIWidth/2-84, (int)frOption.H-48, 80, 16);
using Frame = welleren.troll.gui.Frame;
            b.click += Bapply_click;
using Frame = welleren.troll.gui.Frame;
            Button b2 = new Button("[ESC]Cancel", Troll.UIWidth / 2+4, (int)frOption.H-48, 80, 16);
using Frame = welleren.troll.gui.Frame;
            b2.click += Bcancel_click;
using Frame = welleren.troll.gui.Frame;
            frOption.add_child(b);
using Frame = welleren.troll.gui.Frame;
            frOption.add_child(b2);
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void Bapply_click(Control control, int button)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            save_option();
using Frame = welleren.troll.gui.Frame;
            // The window size comes from the chosen index in both tables, so "1280x720" gives 1280
using Frame = welleren.troll.gui.Frame;
            // and 720, and "full sized" passes 0 and 0.
using Frame = welleren.troll.gui.Frame;
            TrollGame.instance.set_screen(options_idx[0]==1, options_choice_v1[1][options_idx[1]], options_choice_v2[1][options_idx[1]]);
using Frame = welleren.troll.gui.Frame;
            // Both volumes come from index-equal tables, so step 7 passes the value 7.
using Frame = welleren.troll.gui.Frame;
            SoundLibrary.set_volume(options_choice_v1[2][options_idx[2]], options_choice_v1[3][options_idx[3]]);
using Frame = welleren.troll.gui.Frame;
            set_options(false);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // Resetting the GUI rebuilds its windows, so the menu is fetched again by name before
using Frame = welleren.troll.gui.Frame;
            // it is shown.
using Frame = welleren.troll.gui.Frame;
            base.gui.reset();
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            GuiGame gg = (GuiGame)gui;
using Frame = welleren.troll.gui.Frame;
            Control c = gui["menu"];
using Frame = welleren.troll.gui.Frame;
            ((Window)c).show_dialog();
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // With a floor in play, the eight shortcut items are copied out before start_game
using Frame = welleren.troll.gui.Frame;
            // replaces the shortcut window, and they are put back into the new window afterwards.
using Frame = welleren.troll.gui.Frame;
            if (Dungeon.instance!=null && Dungeon.instance.CurrentFloor != null)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                WinShortcut bckshort = (WinShortcut)gui["winshortcut"];
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                Item[] itb = new Item[8];
using Frame = welleren.troll.gui.Frame;
                for (int k = 0; k < 8; k++)
using Frame = welleren.troll.gui.Frame;
                    itb[k] = bckshort.get_item(k);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                gg.next_shortcut = new WinShortcut();
using Frame = welleren.troll.gui.Frame;
                gg.start_game();
using Frame = welleren.troll.gui.Frame;
                Player.instance.update_scrolling();
using Frame = welleren.troll.gui.Frame;
                WinShortcut bsh = ((WinShortcut)gui["winshortcut"]);
using Frame = welleren.troll.gui.Frame;
                for (int k = 0; k < 8; k++)
using Frame = welleren.troll.gui.Frame;
                    bsh.set_item(k, itb[k]);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                bsh.update_equipped();
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            SceneGame.instance.recalcul_projection();
using Frame = welleren.troll.gui.Frame;
            SceneGame.instance.reset_light();
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void Bplus_mousedown(Control control, int x, int y, int button)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            int id = (int)((ButtonImage)control).tag;
using Frame = welleren.troll.gui.Frame;
            int v = options_idx[id];
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            v++;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // Stepping past the last choice wraps around to the first.
using Frame = welleren.troll.gui.Frame;
            if (v>= options_choice[id].Length)
using Frame = welleren.troll.gui.Frame;
                v = 0;
using Frame = welleren.troll.gui.Frame;
            options_idx[id] = v;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            loptions[id].Text = get_option_text(id);
using Frame = welleren.troll.gui.Frame;
            // Adding 1000 tells select_option to jump straight to this row rather than move by a
using Frame = welleren.troll.gui.Frame;
            // step.
using Frame = welleren.troll.gui.Frame;
            select_option(id+1000);
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void Bminus_mousedown(Control control, int x, int y, int button)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            int id = (int)((ButtonImage)control).tag;
using Frame = welleren.troll.gui.Frame;
            int v = options_idx[id];
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            v--;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // Stepping below the first choice wraps around to the last.
using Frame = welleren.troll.gui.Frame;
            if (v < 0)
using Frame = welleren.troll.gui.Frame;
                v = options_choice[id].Length-1;
using Frame = welleren.troll.gui.Frame;
            options_idx[id] = v;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            loptions[id].Text = get_option_text(id);
using Frame = welleren.troll.gui.Frame;
            select_option(id + 1000);
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void Bcancel_click(Control control, int button)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // Cancel reloads the saved file, so any changes not applied are dropped and the labels
using Frame = welleren.troll.gui.Frame;
            // show the saved values again.
using Frame = welleren.troll.gui.Frame;
            load_option();
using Frame = welleren.troll.gui.Frame;
            set_options(false);
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private string get_option_text(int id)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // This throws if options_idx[id] is outside the choice table. Indexes read from the
using Frame = welleren.troll.gui.Frame;
            // settings file are not range checked.
using Frame = welleren.troll.gui.Frame;
            return options_choice[id][options_idx[id]];
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        /// <summary>
using Frame = welleren.troll.gui.Frame;
        /// The arrays have ten slots, but only indexes 0 to 3 are filled. Loops over loptions skip
using Frame = welleren.troll.gui.Frame;
        /// the null slots.
using Frame = welleren.troll.gui.Frame;
        /// </summary>
using Frame = welleren.troll.gui.Frame;
        int[] options_value = new int[10];
using Frame = welleren.troll.gui.Frame;
        string[][] options_choice = new string[10][];
using Frame = welleren.troll.gui.Frame;
        int[][] options_choice_v1 = new int[10][];
using Frame = welleren.troll.gui.Frame;
        int[][] options_choice_v2 = new int[10][];
using Frame = welleren.troll.gui.Frame;
        int[] options_idx = new int[10];
using Frame = welleren.troll.gui.Frame;
        Label[] loptions = new Label[10];
using Frame = welleren.troll.gui.Frame;
        Label[] loptions_text = new Label[10];
using Frame = welleren.troll.gui.Frame;
        ButtonImage[] bminus = new ButtonImage[10];
using Frame = welleren.troll.gui.Frame;
        ButtonImage[] bplus = new ButtonImage[10];
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void get_choices()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            options_choice[0] = new string[2];
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[0] = new int[2];
using Frame = welleren.troll.gui.Frame;
            options_choice[0][0] = "windowed";
using Frame = welleren.troll.gui.Frame;
            options_choice[0][1] = "fullscreen";
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[0][0] = 0;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[0][1] = 1;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // The three tables for window size run in parallel: label, width and height. They must
using Frame = welleren.troll.gui.Frame;
            // keep the same length and order.
using Frame = welleren.troll.gui.Frame;
            options_choice[1] = new string[9];
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1] = new int[9];
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1] = new int[9];
using Frame = welleren.troll.gui.Frame;
            options_choice[1][0] = "full sized";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][1] = "640x360";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][2] = "640x400";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][3] = "1280x720";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][4] = "1280x800";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][5] = "1920x1080";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][6] = "1920x1200";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][7] = "2560x1440";
using Frame = welleren.troll.gui.Frame;
            options_choice[1][8] = "2560x1600";
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][0] = 0;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][1] = 640;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][2] = 640;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][3] = 1280;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][4] = 1280;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][5] = 1920;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][6] = 1920;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][7] = 2560;
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[1][8] = 2560;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][0] = 0;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][1] = 360;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][2] = 400;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][3] = 720;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][4] = 800;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][5] = 1080;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][6] = 1200;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][7] = 1440;
using Frame = welleren.troll.gui.Frame;
            options_choice_v2[1][8] = 1600;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            options_choice[2] = new string[11];
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[2] = new int[11];
using Frame = welleren.troll.gui.Frame;
            options_choice[3] = new string[11];
using Frame = welleren.troll.gui.Frame;
            options_choice_v1[3] = new int[11];
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // Both volumes use eleven steps, 0 to 10, and the value equals the label.
using Frame = welleren.troll.gui.Frame;
            for(int i=0; i<11; i++)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                options_choice[2][i] = i.ToString();
using Frame = welleren.troll.gui.Frame;
                options_choice_v1[2][i] = i;
using Frame = welleren.troll.gui.Frame;
                options_choice[3][i] = i.ToString();
using Frame = welleren.troll.gui.Frame;
                options_choice_v1[3][i] = i;
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void FrCredit_mousedown(Control control, int x, int y, int button)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // A click on the credits only closes them once they have been open for more than one
using Frame = welleren.troll.gui.Frame;
            // second, so the click that opened them cannot close them at once.
using Frame = welleren.troll.gui.Frame;
            if (credit_countdown > 1f)
using Frame = welleren.troll.gui.Frame;
                set_credit(false);
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void L_mousedown(Control control, int x, int y, int button)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // Clicks on menu rows are ignored while the credits or the options are open.
using Frame = welleren.troll.gui.Frame;
            if (credit_mode)
using Frame = welleren.troll.gui.Frame;
                return;
using Frame = welleren.troll.gui.Frame;
            if (option_mode)
using Frame = welleren.troll.gui.Frame;
                return;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            switch (control.id1)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                case 0:
using Frame = welleren.troll.gui.Frame;
                    SceneGame.instance.ingame = false;
using Frame = welleren.troll.gui.Frame;
                    hide();
using Frame = welleren.troll.gui.Frame;
                    ((WinPortrait)gui["winportrait"]).show_dialog();
using Frame = welleren.troll.gui.Frame;
                    break;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                case 4:
using Frame = welleren.troll.gui.Frame;
                    set_options(true);
using Frame = welleren.troll.gui.Frame;
                    break;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                case 3:
using Frame = welleren.troll.gui.Frame;
                    set_credit(true);
using Frame = welleren.troll.gui.Frame;
                    break;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                case 1000: // CONTINUE
using Frame = welleren.troll.gui.Frame;
                    SceneGame.instance.ingame = true;
using Frame = welleren.troll.gui.Frame;
                    hide();
using Frame = welleren.troll.gui.Frame;
                    break;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                case 2://exit
using Frame = welleren.troll.gui.Frame;
                    TrollGame.instance.exit();
using Frame = welleren.troll.gui.Frame;
                    break;
using Frame = welleren.troll.gui.Frame;
                // Code 1 has no action.
using Frame = welleren.troll.gui.Frame;
                case 1:
using Frame = welleren.troll.gui.Frame;
                    break;
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void L_gotover(Control control)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            int c = (int)control.tag;
using Frame = welleren.troll.gui.Frame;
            cursor_id = c;
using Frame = welleren.troll.gui.Frame;
            set_cursor(control);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void set_cursor(Control control)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // The cursor sits 4 units above the row, so its 32-unit height stays centred on the
using Frame = welleren.troll.gui.Frame;
            // 24-unit row.
using Frame = welleren.troll.gui.Frame;
            iCursor.Y = control.Y-4;
using Frame = welleren.troll.gui.Frame;
            foreach (Label b in labels.Values)
using Frame = welleren.troll.gui.Frame;
                b.ForeColor = Color.FromNonPremultiplied(100, 100, 100, 255);
using Frame = welleren.troll.gui.Frame;
            control.ForeColor = Color.Red;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void set_cursor(int id)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            cursor_id = id;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            foreach (Label b in labels.Values)
using Frame = welleren.troll.gui.Frame;
                if ((int)b.tag == id)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    set_cursor(b);
using Frame = welleren.troll.gui.Frame;
                    break;
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;
        private void cursor_down()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            bool ok = false;
using Frame = welleren.troll.gui.Frame;
            int nid = cursor_id + 1;
using Frame = welleren.troll.gui.Frame;
            while (!ok)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                foreach (Label b in labels.Values)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    // Only visible rows can take the cursor, which is how a hidden CONTINUE row is
using Frame = welleren.troll.gui.Frame;
                    // skipped.
using Frame = welleren.troll.gui.Frame;
                    if ((int)b.tag == nid && b.Visible)
using Frame = welleren.troll.gui.Frame;
                    {
using Frame = welleren.troll.gui.Frame;
                        ok = true;
using Frame = welleren.troll.gui.Frame;
                        cursor_id = nid;
using Frame = welleren.troll.gui.Frame;
                        set_cursor(b);
using Frame = welleren.troll.gui.Frame;
                    }
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
                if (!ok)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    nid++;
using Frame = welleren.troll.gui.Frame;
                    // This wraps from the last row to the first. If no row were visible, the loop
using Frame = welleren.troll.gui.Frame;
                    // would never end.
using Frame = welleren.troll.gui.Frame;
                    if (nid >= labels.Count)
using Frame = welleren.troll.gui.Frame;
                        nid = 0;
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void cursor_up()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            bool ok = false;
using Frame = welleren.troll.gui.Frame;
            int nid = cursor_id - 1;
using Frame = welleren.troll.gui.Frame;
            while (!ok)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                foreach (Label b in labels.Values)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    if ((int)b.tag == nid && b.Visible)
using Frame = welleren.troll.gui.Frame;
                    {
using Frame = welleren.troll.gui.Frame;
                        ok = true;
using Frame = welleren.troll.gui.Frame;
                        cursor_id = nid;
using Frame = welleren.troll.gui.Frame;
                        set_cursor(b);
using Frame = welleren.troll.gui.Frame;
                    }
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
                if (!ok)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    nid--;
using Frame = welleren.troll.gui.Frame;
                    // This wraps from the first row to the last. If no row were visible, the loop
using Frame = welleren.troll.gui.Frame;
                    // would never end.
using Frame = welleren.troll.gui.Frame;
                    if (nid < 0)
using Frame = welleren.troll.gui.Frame;
                        nid = labels.Count - 1;
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        public override void update()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            if (credit_mode)
using Frame = welleren.troll.gui.Frame;
                credit_countdown += Time.elapsedf;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            chicas_countdown -= Time.elapsedf;
using Frame = welleren.troll.gui.Frame;
            if (chicas_countdown <= 0f)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                // The next drink animation comes after a random delay, starting from 3 seconds and
using Frame = welleren.troll.gui.Frame;
                // adding up to 7 more, as Time.rnd(7000) gives a count of milliseconds.
using Frame = welleren.troll.gui.Frame;
                chicas_countdown = Time.rnd(7000) / 1000f + 3;
using Frame = welleren.troll.gui.Frame;
                iChicas.set_animation("drink", true);
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            base.update();
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        public override void show_dialog()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            base.show_dialog();
using Frame = welleren.troll.gui.Frame;
            // CONTINUE is shown, and selected, only when a dungeon floor is loaded.
using Frame = welleren.troll.gui.Frame;
            if (Dungeon.instance != null && Dungeon.instance.CurrentFloor != null)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                labels["lcontinue"].Visible = true;
using Frame = welleren.troll.gui.Frame;
                set_cursor(1);
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            else
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                labels["lcontinue"].Visible = false;
using Frame = welleren.troll.gui.Frame;
                set_cursor(0);
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        public override void action(int actionid)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // While the warning is up, any action only dismisses it and does nothing else.
using Frame = welleren.troll.gui.Frame;
            if (first)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                iwarningback.Visible = false;
using Frame = welleren.troll.gui.Frame;
                iwarning.Visible = false;
using Frame = welleren.troll.gui.Frame;
                first = false;
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            else if (option_mode)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                switch (actionid)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    // In the options screen, 9999 cancels, 550 applies, 500 and 502 move between
using Frame = welleren.troll.gui.Frame;
                    // option rows, and 501 and 503 change the selected value.
using Frame = welleren.troll.gui.Frame;
                    case 9999:
using Frame = welleren.troll.gui.Frame;
                        Bcancel_click(null,0);
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 550:
using Frame = welleren.troll.gui.Frame;
                        Bapply_click(null, 0);
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 500:
using Frame = welleren.troll.gui.Frame;
                        select_option(-1);
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 502:
using Frame = welleren.troll.gui.Frame;
                        select_option(1);
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 501:
using Frame = welleren.troll.gui.Frame;
                        Bplus_mousedown(bplus[option_selected], 0,0,0);
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 503:
using Frame = welleren.troll.gui.Frame;
                        Bminus_mousedown(bminus[option_selected], 0, 0, 0);
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            else if (credit_mode)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                // Any action closes the credits, with no delay.
using Frame = welleren.troll.gui.Frame;
                set_credit(false);
using Frame = welleren.troll.gui.Frame;
                
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            else
using Frame = welleren.troll.gui.Frame;
                switch (actionid)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                    case 9999:
using Frame = welleren.troll.gui.Frame;
                        // Escape returns to the game only when a living player exists.
using Frame = welleren.troll.gui.Frame;
                        if (Player.instance != null && Player.instance["life"].Value > 0d)
using Frame = welleren.troll.gui.Frame;
                            hide();
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 500:
using Frame = welleren.troll.gui.Frame;
                        cursor_up();
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 502:
using Frame = welleren.troll.gui.Frame;
                        cursor_down();
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                    case 550:
using Frame = welleren.troll.gui.Frame;
                        foreach (Label b in labels.Values)
using Frame = welleren.troll.gui.Frame;
                        {
using Frame = welleren.troll.gui.Frame;
                            if ((int)b.tag == cursor_id)
using Frame = welleren.troll.gui.Frame;
                            {
using Frame = welleren.troll.gui.Frame;
                                L_mousedown(b, 0, 0, 0);
using Frame = welleren.troll.gui.Frame;
                                break;
using Frame = welleren.troll.gui.Frame;
                            }
using Frame = welleren.troll.gui.Frame;
                        }
using Frame = welleren.troll.gui.Frame;
                        break;
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void set_credit(bool v)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            // Restarting the countdown keeps the one-second delay on the click that closes the
using Frame = welleren.troll.gui.Frame;
            // credits.
using Frame = welleren.troll.gui.Frame;
            credit_countdown = 0f;
using Frame = welleren.troll.gui.Frame;
            credit_mode = v;
using Frame = welleren.troll.gui.Frame;
            frCredit.Visible = v;
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void set_options(bool v)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            if (v)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                // Opening the options reloads the saved file and selects the first row.
using Frame = welleren.troll.gui.Frame;
                load_option();
using Frame = welleren.troll.gui.Frame;
                select_option(999);
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            option_mode = v;
using Frame = welleren.troll.gui.Frame;
            frOption.Visible = v;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void save_option()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            try
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                // FileMode.Create cuts the file short, so every save writes all the lines again.
using Frame = welleren.troll.gui.Frame;
                // The version line is not read by load_option.
using Frame = welleren.troll.gui.Frame;
                using (FileStream fileStream = new FileStream("settings.sr", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    StreamWriter s = new StreamWriter(fileStream, Encoding.UTF8);
using Frame = welleren.troll.gui.Frame;
                    s.AutoFlush = true;
using Frame = welleren.troll.gui.Frame;
                    s.WriteLine("version:alpha5");
using Frame = welleren.troll.gui.Frame;
                    // Choice indexes are stored, not the values, so any change to the order of the
using Frame = welleren.troll.gui.Frame;
                    // choice tables changes what a saved file means.
using Frame = welleren.troll.gui.Frame;
                    s.WriteLine("fullscreen:" + options_idx[0]);
using Frame = welleren.troll.gui.Frame;
                    s.WriteLine("window-size:" + options_idx[1]);
using Frame = welleren.troll.gui.Frame;
                    s.WriteLine("sound-volume:" + options_idx[2]);
using Frame = welleren.troll.gui.Frame;
                    s.WriteLine("music-volume:" + options_idx[3]);
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            catch
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        private void load_option()
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;
            string fullPath = "settings.sr";
using Frame = welleren.troll.gui.Frame;
            Dictionary<string, int> conv = new Dictionary<string, int>();
using Frame = welleren.troll.gui.Frame;
            conv.Add("fullscreen", 0);
using Frame = welleren.troll.gui.Frame;
            conv.Add("window-size", 1);
using Frame = welleren.troll.gui.Frame;
            conv.Add("sound-volume", 2);
using Frame = welleren.troll.gui.Frame;
            conv.Add("music-volume", 3);
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            if (File.Exists(fullPath))
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                try
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    // Any failure while reading, such as a line without a colon or a value that is
using Frame = welleren.troll.gui.Frame;
                    // not a number, ends the read early. Options read before the failure keep
using Frame = welleren.troll.gui.Frame;
                    // their new values.
using Frame = welleren.troll.gui.Frame;
                    using (FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
using Frame = welleren.troll.gui.Frame;
                    {
using Frame = welleren.troll.gui.Frame;
                        StreamReader s = new StreamReader(fileStream, Encoding.UTF8);
using Frame = welleren.troll.gui.Frame;
                        while (!s.EndOfStream)
using Frame = welleren.troll.gui.Frame;
                        {
using Frame = welleren.troll.gui.Frame;
                            string b = s.ReadLine();
using Frame = welleren.troll.gui.Frame;
                            string[] ss = b.Split(new char[] { ':' });
using Frame = welleren.troll.gui.Frame;
                            if (conv.ContainsKey(ss[0]))
using Frame = welleren.troll.gui.Frame;
                            {
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                                int nv = Convert.ToInt32(ss[1]);
using Frame = welleren.troll.gui.Frame;
                                int id1 = conv[ss[0]];
using Frame = welleren.troll.gui.Frame;
                                options_idx[id1] = nv;
using Frame = welleren.troll.gui.Frame;
                                // Options that are missing from the file keep their current index.
using Frame = welleren.troll.gui.Frame;
                                loptions[id1].Text = get_option_text(id1);
using Frame = welleren.troll.gui.Frame;
                            }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                        }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                    }
using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;
                catch { }
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;
        int option_selected = 0;
using Frame = welleren.troll.gui.Frame;
        private void select_option(int step)
using Frame = welleren.troll.gui.Frame;
        {
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            // The step codes are: 999 resets to row 0, 1000 and above pick row step % 1000
using Frame = welleren.troll.gui.Frame;
            // directly, and anything else moves by the step and wraps across the four rows.
using Frame = welleren.troll.gui.Frame;
            if (step == 999)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                option_selected = 0;
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            else if (step >= 1000)
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                option_selected = step % 1000;
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;
            else
using Frame = welleren.troll.gui.Frame;
            {
using Frame = welleren.troll.gui.Frame;
                option_selected += step;
using Frame = welleren.troll.gui.Frame;
                if (option_selected >= 4)
using Frame = welleren.troll.gui.Frame;
                    option_selected = 0;
using Frame = welleren.troll.gui.Frame;
                else if (option_selected < 0)
using Frame = welleren.troll.gui.Frame;
                    option_selected = 3;
using Frame = welleren.troll.gui.Frame;
            }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            for (int i = 0; i < loptions.Length; i++)
using Frame = welleren.troll.gui.Frame;
                if (loptions[i] != null)
using Frame = welleren.troll.gui.Frame;
                {
using Frame = welleren.troll.gui.Frame;
                    loptions[i].ForeColor = loptions[i].default_text_color;
using Frame = welleren.troll.gui.Frame;
                    loptions_text[i].ForeColor = loptions[i].default_text_color;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
                }
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
            loptions[option_selected].ForeColor = Color.White;
using Frame = welleren.troll.gui.Frame;
            loptions_text[option_selected].ForeColor = Color.White;
using Frame = welleren.troll.gui.Frame;

using Frame = welleren.troll.gui.Frame;
        }
using Frame = welleren.troll.gui.Frame;
    }
using Frame = welleren.troll.gui.Frame;
}
using Frame = welleren.troll.gui.Frame;
