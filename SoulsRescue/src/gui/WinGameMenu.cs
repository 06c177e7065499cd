/*
 * Runs the game's main menu as a full-screen window: a black layer with a title, an animated
 * figure, five menu labels with a red-highlight cursor, and two overlay frames for credits and
 * options. A warning image covers everything until the first action. Input comes either as mouse
 * events on labels and buttons or as action codes. action() routes those codes by state: the
 * warning first, then options mode, then credits mode, then plain menu navigation. Options are
 * held as indices into per-option choice tables, read from and written to settings.sr. They are
 * only applied to the screen and sound when Apply is pressed.
 */
namespace welleren.soulsrescue.roguelike.gui
{
    using welleren.troll;
    using welleren.troll.gui;
    using welleren.soulsrescue.roguelike.life;
    using welleren.soulsrescue.roguelike.item;
    using welleren.soulsrescue.roguelike.zone;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Frame = welleren.troll.gui.Frame;

    /// <summary>
    /// Menu window; cursor_id, the label tags and the choice indices are the shared state that
    /// mouse handlers and action() both update.
    /// </summary>
    class WinGameMenu : Window
    {
        Image ibackground = null;
        Image iTitle = null;
        Image iChicas = null;
        Frame frCredit = null;
        Frame frOption = null;

        Image iCursor = null;
        bool credit_mode = false;
        bool option_mode = false;
        float credit_countdown = 0f;
        /// <summary>
        /// Seconds until the figure's next "drink" animation; it starts at 8 and update() resets it
        /// from Time.rnd(7000)/1000 + 3, so a roll of 2500 gives 5.5 s.
        /// </summary>
        float chicas_countdown = 8f;
        /// <summary>
        /// The next three arrays are parallel by index: display text, dictionary key, and the
        /// action code stored in each label's id1 for L_mousedown. For example, index 1 is
        /// "CONTINUE", key "lcontinue", code 1000. The index itself becomes the label tag and
        /// cursor_id.
        /// </summary>
        string[] s_menu = new string[] { "START NEW GAME", "CONTINUE", "OPTIONS", "CREDITS", "EXIT" };
        string[] s_menu_key = new string[] { "lstart", "lcontinue", "loptions", "lcredits", "lexit" };
        int[] s_menu_code = new int[] { 0, 1000, 4, 3, 2 };
        Dictionary<string, Label> labels = new Dictionary<string, Label>();
        int cursor_id = 0;
        Button[] button = new Button[5];
        /// <summary>
        /// True while the warning overlay is up; the first action only clears it.
        /// </summary>
        bool first = true;
        Image iwarning=null;
        Image iwarningback=null;

        public WinGameMenu() : base(false)
        {
            Name = "menu";
            mode = 1;
            Title = "Menu";
            Location = new PointF(0f, 0f);
            Size = new SizeF(Troll.UIWidth, Troll.UIHeight);

            border = false;
            background = false;
            ShowTitle = false;
            CloseButton = false;

            ibackground = new Image("gui.white");
            ibackground.set_color(Color.FromNonPremultiplied(0, 0, 0, 255));
            ibackground.Size = new SizeF(Troll.UIWidth, Troll.UIHeight);

            add_child(ibackground);


            iTitle = new Image("menu.coc_title");
            iTitle.Size = new SizeF(320f, 104f);
            // Centres the 320-wide title: with UIWidth 640 the x is 320 - 160 = 160.
            iTitle.Location = new PointF(Troll.UIWidth / 2 -160, Troll.UIHeight *0.045f);
            add_child(iTitle);

            iChicas = new Image("menu.menu_chicas");
            iChicas.set_default_animation("idle");
            iChicas.Location = new PointF(Troll.UIWidth*0.1f, Troll.UIHeight* 0.53f);
            iChicas.Size = new SizeF(144, 96);
            add_child(iChicas);

            

            iCursor = new Image("menu.menu_cursor");
            // Sits 32 px left of the labels' x (UIWidth * 0.625); only the X here matters, since
            // set_cursor overwrites Y.
            iCursor.Location = new PointF(Troll.UIWidth * 0.625f-32, 196);
            iCursor.Size = new SizeF(32, 32);
            add_child(iCursor);

            for (int i = 0; i < s_menu.Length; i++)
            {
                // Rows are 24 px apart from 45% of the UI height; with UIHeight 360 they land at
                // 162, 186, 210, 234 and 258.
                int v = (int)(Troll.UIHeight * 0.45f + i * 24);

                Label l = new Label(s_menu[i], (int)(Troll.UIWidth * 0.625f), v, 240, 24, 10);
                l.ForeColor = Color.FromNonPremultiplied(100, 100,100, 255);
                l.gotover += L_gotover;
                // tag is the row index used by cursor navigation; id1 is the action code switched
                // on when clicked.
                l.tag = i;
                l.id1 = s_menu_code[i];
                l.mousedown += L_mousedown;
                add_child(l);
                labels.Add(s_menu_key[i], l);

                // Empty entries are hidden so cursor_up and cursor_down skip them.
                if (s_menu[i].Length == 0)
                {
                    l.Visible = false;
                }
            }

                create_credit_frame() ;
                create_option_frame();

            // A full-screen black backdrop plus a centred 512x256 warning image, both hidden by
            // the first action or by a "debug" command line.
            iwarningback = new Image("gui.white");
            iwarningback.Size= new SizeF(Troll.UIWidth, Troll.UIHeight);
            iwarningback.Location = new PointF(0, 0);
            iwarningback.set_color(Color.Black);
            add_child(iwarningback);
            iwarning = new Image("warning.warning");
            iwarning.Size = new SizeF(512, 256);
            iwarning.Location = new PointF(Troll.UIWidth/2-256, Troll.UIHeight/2-128);
            add_child(iwarning);
            set_cursor(labels["lstart"]);

            // Any command line containing "debug" skips the warning, so the first action goes
            // straight to the menu.
            if (Environment.CommandLine.Contains("debug"))
            {
                first = false;
                iwarning.Visible = false;
                iwarningback.Visible = false;
            }
        }


        /// <summary>
        /// Builds the hidden credits frame below the title area (from y 112). Headings are in dark
        /// text with entries 12 px under them. Every child gets BypassAll, and the frame's own
        /// mousedown closes it.
        /// </summary>
        private void create_credit_frame()
        {
            frCredit = new Frame();
            frCredit.Location = new PointF(0f, 112);
            frCredit.Size = new SizeF(Troll.UIWidth, Troll.UIHeight-112);
            frCredit.BackColor = Color.Black;
            frCredit.border = false;
            add_child(frCredit);

            Label c;
            int y = 0;
            c = new Label("CREDITS", 0, 0, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);

            y = 32;
            c = new Label("Code - Pixels", 0, y, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);
            c.ForeColor = c.dark_text_color;
            c = new Label("the WelleRen Family", 0, y + 12, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);
            y += 40;
            c = new Label("Sound", 0, y, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);
            c.ForeColor = c.dark_text_color;
            c = new Label("http://opengameart.org", 0, y + 12, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);
            // The second sound entry shifts y by 12 so it sits one line under the first.
            y += 12;
            c = new Label("http://www.soundsnap.com", 0, y+12, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);
            y += 40;
            c = new Label("Music", 0, y, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);
            c.ForeColor = c.dark_text_color;
            c = new Label("Alex Carter => https://composer.example", 0, y+12, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);

            y += 40;
            c = new Label("Tools / Frameworks", 0, y, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);
            c.ForeColor = c.dark_text_color;
            Image logo = new Image("credit.fna_logo");
            logo.Location = new PointF(Troll.UIWidth / 2 - 24, y + 16);
            frCredit.add_child(logo);

            c = new Label("Uses FNA => https://fna-xna.github.io", 0, y + 12 + 18, Troll.UIWidth, 16, 11);
            frCredit.add_child(c);



            frCredit.Visible = false;
            foreach (Control o in frCredit.children)
                o.BypassAll = true;

            frCredit.mousedown += FrCredit_mousedown;

        }

        /// <summary>
        /// Builds the hidden options panel. get_choices must run first because the value labels
        /// take their text from get_option_text. Caption labels go into loptions_text and value
        /// labels into loptions, both indexed by option id 0-3.
        /// </summary>
        private void create_option_frame()
        {
            get_choices();

            frOption = new Frame();
            frOption.Location = new PointF(0f, 112);
            frOption.Size = new SizeF(Troll.UIWidth, Troll.UIHeight - 112);
            frOption.BackColor = Color.Black;
            frOption.border = false;
            add_child(frOption);

            Label c;
            int y = 0;
            c = new Label("OPTIONS", 0, 0, Troll.UIWidth, 16, 11);
            frOption.add_child(c);
            y += 32;
            c = new Label("Fullscreen:", 0, y, Troll.UIWidth/2, 16, 12);
            frOption.add_child(c);
            loptions_text[0] = c;
            y += 16;
            c = new Label("Window size (window mode):", 0, y, Troll.UIWidth / 2, 16, 12);
            frOption.add_child(c);
            loptions_text[1] = c;
            y += 24;
            c = new Label("Sound volume:", 0, y, Troll.UIWidth / 2, 16, 12);
            frOption.add_child(c);
            loptions_text[2] = c;
            y += 16;
            c = new Label("Music volume:", 0, y, Troll.UIWidth / 2, 16, 12);
            frOption.add_child(c);
            loptions_text[3] = c;

            frOption.Visible = false;


            // These y values must match the caption rows above (32, 48, 72, 88); row i pairs
            // caption loptions_text[i], minus/plus buttons tagged i and value label loptions[i].
            int[] yy = new int[] { 32, 48, 72, 88 };
            for(int i=0; i< yy.Length; i++)
            {
                ButtonImage minus = new ButtonImage(Troll.UIWidth / 2 + 8, yy[i]+4, Sprite.get_m("gui.smallbutton_left"));
                minus.mousedown += Bminus_mousedown;
                minus.tag = i;
                bminus[i] = minus;
                frOption.add_child(minus);
                // The plus button is 12 px right of minus, and the value label starts 8 px past
                // plus's right edge (plus.R).
                ButtonImage plus = new ButtonImage(Troll.UIWidth / 2 +12+8, yy[i] + 4, Sprite.get_m("gui.smallbutton_right"));
                plus.tag = i;
                plus.mousedown += Bplus_mousedown;
                bplus[i] = plus;
                frOption.add_child(plus);


                Label f = new Label(get_option_text(i), (int)plus.R + 8, yy[i], 128, 16, 10);
                frOption.add_child(f);
                loptions[i] = f;


            }



            // Action 550 triggers Apply and 9999 triggers Cancel while options mode is on.
            Button b = new Button("[E]Apply", Troll.UIWidth/2-84, (int)frOption.H-48, 80, 16);
            b.click += Bapply_click;
            Button b2 = new Button("[ESC]Cancel", Troll.UIWidth / 2+4, (int)frOption.H-48, 80, 16);
            b2.click += Bcancel_click;
            frOption.add_child(b);
            frOption.add_child(b2);
        }

        /// <summary>
        /// Saves indices to settings.sr, then applies them. Fullscreen is on when option 0's index
        /// is 1. Window width and height come from the size table's v1/v2 ("full sized" gives 0x0),
        /// and volumes 0-10 come from options 2 and 3. The panel is then closed and the GUI reset.
        /// Also reached from action 550 with a null control.
        /// </summary>
        private void Bapply_click(Control control, int button)
        {
            save_option();
            TrollGame.instance.set_screen(options_idx[0]==1, options_choice_v1[1][options_idx[1]], options_choice_v2[1][options_idx[1]]);
            SoundLibrary.set_volume(options_choice_v1[2][options_idx[2]], options_choice_v1[3][options_idx[3]]);
            set_options(false);


            // After the reset the menu is looked up by name from Gui.instance and shown again.
            base.gui.reset();

            GuiGame gg = (GuiGame)Gui.instance;
            Control c = gg["menu"];
            ((Window)c).show_dialog();

            // With a floor loaded the game view is rebuilt; the eight shortcut items are read from
            // the current shortcut window before start_game runs with a fresh WinShortcut, then
            // copied into the shortcut window found afterwards.
            if (Dungeon.instance!=null && Dungeon.instance.CurrentFloor != null)
            {
                WinShortcut bckshort = (WinShortcut)gui["winshortcut"];

                Item[] itb = new Item[8];
                for (int k = 0; k < 8; k++)
                    itb[k] = bckshort.get_item(k);

                gg.next_shortcut = new WinShortcut();
                gg.start_game();
                Player.instance.update_scrolling();
                WinShortcut bsh = ((WinShortcut)gg["winshortcut"]);
                for (int k = 0; k < 8; k++)
                    bsh.set_item(k, itb[k]);

                bsh.update_equipped();
            }
            // Projection and lighting are recalculated after the screen change whether or not a
            // game is running.
            SceneGame.instance.recalcul_projection();
            SceneGame.instance.reset_light();
        }

        /// <summary>
        /// Steps the option's index forward, wrapping past the last choice to 0 (window size 8
        /// becomes 0). It refreshes the value label and highlights that row through the id + 1000
        /// form of select_option. Action 501 calls it with bplus[option_selected].
        /// </summary>
        private void Bplus_mousedown(Control control, int x, int y, int button)
        {
            int id = (int)((ButtonImage)control).tag;
            int v = options_idx[id];

            v++;

            if (v>= options_choice[id].Length)
                v = 0;
            options_idx[id] = v;

            loptions[id].Text = get_option_text(id);
            select_option(id+1000);
        }


        /// <summary>
        /// Steps the option's index back, wrapping below 0 to the last choice; a volume of 0
        /// becomes 10 and window size 0 becomes 8.
        /// </summary>
        private void Bminus_mousedown(Control control, int x, int y, int button)
        {
            int id = (int)((ButtonImage)control).tag;
            int v = options_idx[id];

            v--;

            if (v < 0)
                v = options_choice[id].Length-1;
            options_idx[id] = v;

            loptions[id].Text = get_option_text(id);
            select_option(id + 1000);
        }

        /// <summary>
        /// Restores the indices from settings.sr, dropping unapplied edits, then closes the panel
        /// without touching screen or sound.
        /// </summary>
        private void Bcancel_click(Control control, int button)
        {
            load_option();
            set_options(false);
        }

        private string get_option_text(int id)
        {
            return options_choice[id][options_idx[id]];
        }


        /// <summary>
        /// Tables indexed by option id: options_choice holds display strings, options_choice_v1 the
        /// main value, options_choice_v2 a second value (only the height for window size), and
        /// options_idx the chosen index per option. Arrays are sized 10 but only ids 0-3 are
        /// filled.
        /// </summary>
        int[] options_value = new int[10];
        string[][] options_choice = new string[10][];
        int[][] options_choice_v1 = new int[10][];
        int[][] options_choice_v2 = new int[10][];
        int[] options_idx = new int[10];
        Label[] loptions = new Label[10];
        Label[] loptions_text = new Label[10];
        ButtonImage[] bminus = new ButtonImage[10];
        ButtonImage[] bplus = new ButtonImage[10];

        /// <summary>
        /// Fills the choice tables. Option 0 has two choices whose value equals their index. Option
        /// 1 has nine window sizes, with index 0 "full sized" mapped to 0x0. Options 2 and 3 are
        /// volumes 0-10.
        /// </summary>
        private void get_choices()
        {

            options_choice[0] = new string[2];
            options_choice_v1[0] = new int[2];
            options_choice[0][0] = "windowed";
            options_choice[0][1] = "fullscreen";
            options_choice_v1[0][0] = 0;
            options_choice_v1[0][1] = 1;


            options_choice[1] = new string[9];
            options_choice_v1[1] = new int[9];
            options_choice_v2[1] = new int[9];
            options_choice[1][0] = "full sized";
            options_choice[1][1] = "640x360";
            options_choice[1][2] = "640x400";
            options_choice[1][3] = "1280x720";
            options_choice[1][4] = "1280x800";
            options_choice[1][5] = "1920x1080";
            options_choice[1][6] = "1920x1200";
            options_choice[1][7] = "2560x1440";
            options_choice[1][8] = "2560x1600";
            options_choice_v1[1][0] = 0;
            options_choice_v1[1][1] = 640;
            options_choice_v1[1][2] = 640;
            options_choice_v1[1][3] = 1280;
            options_choice_v1[1][4] = 1280;
            options_choice_v1[1][5] = 1920;
            options_choice_v1[1][6] = 1920;
            options_choice_v1[1][7] = 2560;
            options_choice_v1[1][8] = 2560;
            options_choice_v2[1][0] = 0;
            options_choice_v2[1][1] = 360;
            options_choice_v2[1][2] = 400;
            options_choice_v2[1][3] = 720;
            options_choice_v2[1][4] = 800;
            options_choice_v2[1][5] = 1080;
            options_choice_v2[1][6] = 1200;
            options_choice_v2[1][7] = 1440;
            options_choice_v2[1][8] = 1600;

            options_choice[2] = new string[11];
            options_choice_v1[2] = new int[11];
            options_choice[3] = new string[11];
            options_choice_v1[3] = new int[11];

            // Volume text, value and index are all the same number, so index 5 shows "5" and sets
            // volume 5.
            for(int i=0; i<11; i++)
            {
                options_choice[2][i] = i.ToString();
                options_choice_v1[2][i] = i;
                options_choice[3][i] = i.ToString();
                options_choice_v1[3][i] = i;
            }


        }

        /// <summary>
        /// Clicks in the first second after opening are ignored; credit_countdown only grows in
        /// update() while credits are shown.
        /// </summary>
        private void FrCredit_mousedown(Control control, int x, int y, int button)
        {
            if (credit_countdown > 1f)
                set_credit(false);
        }

        /// <summary>
        /// Ignored while credits or options are open. Otherwise it switches on the label's id1. 0
        /// starts a new game by clearing ingame, hiding the menu and showing the portrait window. 4
        /// opens options and 3 opens credits. 1000 resumes the game by setting ingame and hiding. 2
        /// exits. Also reached from action 550 for the label under the cursor.
        /// </summary>
        private void L_mousedown(Control control, int x, int y, int button)
        {
            if (credit_mode)
                return;
            if (option_mode)
                return;

            switch (control.id1)
            {
                case 0:
                    SceneGame.instance.ingame = false;
                    hide();
                    ((WinPortrait)gui["winportrait"]).show_dialog();
                    break;

                case 4:
                    set_options(true);
                    break;

                case 3:
                    set_credit(true);
                    break;

                case 1000: // CONTINUE
                    SceneGame.instance.ingame = true;
                    hide();
                    break;

                case 2://exit
                    TrollGame.instance.exit();
                    break;
                case 1:
                    break;
            }
        }

        /// <summary>
        /// Hovering moves the keyboard cursor to that row, so mouse and keys share cursor_id.
        /// </summary>
        private void L_gotover(Control control)
        {


            int c = (int)control.tag;
            cursor_id = c;
            set_cursor(control);

        }

        /// <summary>
        /// Puts the cursor image 4 px above the label's top, greys every menu label, then marks
        /// this one red.
        /// </summary>
        private void set_cursor(Control control)
        {
            iCursor.Y = control.Y-4;
            foreach (Label b in labels.Values)
                b.ForeColor = Color.FromNonPremultiplied(100, 100, 100, 255);
            control.ForeColor = Color.Red;

        }

        /// <summary>
        /// Finds the label whose tag equals id; if none matches, only cursor_id changes.
        /// </summary>
        private void set_cursor(int id)
        {
            cursor_id = id;

            foreach (Label b in labels.Values)
                if ((int)b.tag == id)
                {
                    set_cursor(b);
                    break;
                }
        }
        /// <summary>
        /// Searches forward from cursor_id + 1, wrapping to 0 at labels.Count and skipping hidden
        /// labels. From START (0) with CONTINUE hidden, tag 1 is skipped and OPTIONS (2) is chosen.
        /// </summary>
        private void cursor_down()
        {
            bool ok = false;
            int nid = cursor_id + 1;
            while (!ok)
            {
                foreach (Label b in labels.Values)
                {
                    if ((int)b.tag == nid && b.Visible)
                    {
                        ok = true;
                        cursor_id = nid;
                        set_cursor(b);
                    }
                }
                if (!ok)
                {
                    nid++;
                    if (nid >= labels.Count)
                        nid = 0;
                }


            }
        }

        /// <summary>
        /// Searches backward from cursor_id - 1, wrapping to the last tag; from START (0) it lands
        /// on EXIT (4).
        /// </summary>
        private void cursor_up()
        {
            bool ok = false;
            int nid = cursor_id - 1;
            while (!ok)
            {
                foreach (Label b in labels.Values)
                {
                    if ((int)b.tag == nid && b.Visible)
                    {
                        ok = true;
                        cursor_id = nid;
                        set_cursor(b);
                    }
                }
                if (!ok)
                {
                    nid--;
                    if (nid < 0)
                        nid = labels.Count - 1;
                }
            }
        }

        /// <summary>
        /// Advances the credits timer only in credits mode and plays the figure's drink animation
        /// whenever its countdown runs out.
        /// </summary>
        public override void update()
        {
            if (credit_mode)
                credit_countdown += Time.elapsedf;


            chicas_countdown -= Time.elapsedf;
            if (chicas_countdown <= 0f)
            {
                chicas_countdown = Time.rnd(7000) / 1000f + 3;
                iChicas.set_animation("drink", true);
            }
            base.update();
        }


        /// <summary>
        /// CONTINUE is shown only when a dungeon floor is loaded, and the cursor starts on it;
        /// otherwise it is hidden and the cursor starts on START.
        /// </summary>
        public override void show_dialog()
        {
            base.show_dialog();
            if (Dungeon.instance != null && Dungeon.instance.CurrentFloor != null)
            {
                labels["lcontinue"].Visible = true;
                set_cursor(1);
            }
            else
            {
                labels["lcontinue"].Visible = false;
                set_cursor(0);
            }



        }

        /// <summary>
        /// Codes handled here: 500 up, 502 down, 501 increase, 503 decrease, 550 confirm, 9999
        /// cancel. The first action of any kind only dismisses the warning. In credits mode any
        /// action closes the credits, with no one-second wait.
        /// </summary>
        public override void action(int actionid)
        {
            if (first)
            {
                iwarningback.Visible = false;
                iwarning.Visible = false;
                first = false;
            }
            else if (option_mode)
            {
                switch (actionid)
                {
                    case 9999:
                        Bcancel_click(null,0);
                        break;
                    case 550:
                        Bapply_click(null, 0);
                        break;
                    case 500:
                        select_option(-1);
                        break;
                    case 502:
                        select_option(1);
                        break;
                    case 501:
                        // option_selected picks which row's button the key acts on.
                        Bplus_mousedown(bplus[option_selected], 0,0,0);
                        break;
                    case 503:
                        Bminus_mousedown(bminus[option_selected], 0, 0, 0);
                        break;

                }
            }
            else if (credit_mode)
            {
                set_credit(false);
                
            }
            else
                switch (actionid)
                {

                    case 9999:
                        // Escape leaves the menu only when a player exists with life above zero.
                        if (Player.instance != null && Player.instance["life"].Value > 0d)
                            hide();
                        break;
                    case 500:
                        cursor_up();
                        break;
                    case 502:
                        cursor_down();
                        break;
                    case 550:
                        // Confirm finds the label whose tag equals cursor_id and treats it as a
                        // click.
                        foreach (Label b in labels.Values)
                        {
                            if ((int)b.tag == cursor_id)
                            {
                                L_mousedown(b, 0, 0, 0);
                                break;
                            }
                        }
                        break;
                }
        }



        /// <summary>
        /// Resets the one-second click guard both when opening and closing.
        /// </summary>
        private void set_credit(bool v)
        {
            credit_countdown = 0f;
            credit_mode = v;
            frCredit.Visible = v;
        }

        /// <summary>
        /// Opening reloads the saved indices so the panel shows the file's state, and highlights
        /// the first row (999).
        /// </summary>
        private void set_options(bool v)
        {
            if (v)
            {
                load_option();
                select_option(999);
            }
            option_mode = v;
            frOption.Visible = v;

        }

        /// <summary>
        /// Writes a header line and then one "name:index" line per option, storing choice indices
        /// rather than sizes or volumes, so the file depends on the order of the choice tables.
        /// FileMode.Create replaces any existing file. Any I/O error is swallowed.
        /// </summary>
        private void save_option()
        {
            try
            {
                using (FileStream fileStream = new FileStream("settings.sr", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    StreamWriter s = new StreamWriter(fileStream, Encoding.UTF8);
                    // AutoFlush pushes each line to the stream, since the writer itself is never
                    // disposed.
                    s.AutoFlush = true;
                    s.WriteLine("version:alpha5");
                    s.WriteLine("fullscreen:" + options_idx[0]);
                    s.WriteLine("window-size:" + options_idx[1]);
                    s.WriteLine("sound-volume:" + options_idx[2]);
                    s.WriteLine("music-volume:" + options_idx[3]);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads settings.sr line by line and splits each line on ':'. Only the four known names
        /// are used, so the header line is skipped. A line like "window-size:3" sets options_idx[1]
        /// = 3 and the label to "1280x720". With no file the indices stay as they are. On an error,
        /// reading stops and lines already read are kept.
        /// </summary>
        private void load_option()
        {
            string fullPath = "settings.sr";
            Dictionary<string, int> conv = new Dictionary<string, int>();
            conv.Add("fullscreen", 0);
            conv.Add("window-size", 1);
            conv.Add("sound-volume", 2);
            conv.Add("music-volume", 3);

            if (File.Exists(fullPath))
            {
                try
                {
                    using (FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        StreamReader s = new StreamReader(fileStream, Encoding.UTF8);
                        while (!s.EndOfStream)
                        {
                            string line = s.ReadLine();
                            string[] ss = line.Split(new char[] { ':' });
                            if (conv.ContainsKey(ss[0]))
                            {

                                int nv = Convert.ToInt32(ss[1]);
                                int id1 = conv[ss[0]];
                                options_idx[id1] = nv;
                                loptions[id1].Text = get_option_text(id1);
                            }

                        }

                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Highlighted row in the options panel, 0-3.
        /// </summary>
        int option_selected = 0;
        /// <summary>
        /// step encodes the request: 999 resets to row 0, values of 1000 and up select row step -
        /// 1000, and anything else moves relative with wrap inside rows 0-3, so -1 from row 0 gives
        /// row 3. All filled rows are then reset to the default colour and the selected row is
        /// drawn white.
        /// </summary>
        private void select_option(int step)
        {

            if (step == 999)
            {
                option_selected = 0;
            }
            else if (step >= 1000)
            {
                option_selected = step % 1000;
            }
            else
            {
                option_selected += step;
                if (option_selected >= 4)
                    option_selected = 0;
                else if (option_selected < 0)
                    option_selected = 3;
            }

            for (int i = 0; i < loptions.Length; i++)
                if (loptions[i] != null)
                {
                    loptions[i].ForeColor = loptions[i].default_text_color;
                    loptions_text[i].ForeColor = loptions[i].default_text_color;

                }

            loptions[option_selected].ForeColor = Color.White;
            loptions_text[option_selected].ForeColor = Color.White;

        }
    }
}
