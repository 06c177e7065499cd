/*
 * Builds and runs the in-game HUD. The constructor creates the lasting windows, ten buff slots, a
 * green XP bar, the game cursor and the font. ask_start_game only records the chosen soul and
 * raises a flag; the next update call then runs start_game, which rebuilds every per-game window
 * and the portrait. After that, each update feeds the player's life to BarLife, hides or shows the
 * HUD when Mode changes, and in mode 0 refreshes the buff slots and the XP bar width. Nothing in
 * update runs until start_game has created barlife.
 */
using System;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.item;

namespace welleren.soulsrescue.roguelike.gui
{
    class GuiGame: Gui
    {
        /// <summary>
        /// Hides the base CursorItem and passes straight through to the game cursor's Item.
        /// </summary>
        public new Item CursorItem 
        { 
            get { return cursor.Item; } 
            set { cursor.Item = value; }
        }

        WinNpcAttack win_npcattack = null;
        WinShortcut win_shortcuts = null;
        WinGameMenu win_gamemenu = null;
        WinInventory win_inventory = null;
        WinCraft win_craft = null;
        WinUI win_ui = null;
        WinCellItems win_cellitems = null;
        WinDebug win_debug = null;
        WinInfo win_info = null;
        WinHelp win_help = null;
        WinPortrait win_portrait = null;
        WinDeath win_death = null;

        public WinMiniMap win_minimap = null;

        public WinShortcut next_shortcut = null;

        GameCursor cursor = null;

        Image ixp = null;

        Image portrait = null;
        Image portrait_head = null;
        /// <summary>
        /// start_game indexes this array with id_soul, so the soul id must be 0 to 4.
        /// </summary>
        string[] head = new string[] { "gui.lemmy", "gui.thewitch", "gui.magda", "gui.torgn", "gui.lara" };
        /// <summary>
        /// Index 0 must stay idle, because the animation handler falls back to index 0.
        /// </summary>
        string[] head_anim = new string[]{ "idle", "eye_closed", "eye_turn", "eye_blink"};

        private BuffImage [] buffimage = new BuffImage[10];

        public GuiGame()
        {
            // Registers this GUI as the shared instance before any window is built.
            Gui.instance = this;

            win_debug = new WinDebug();
            win_debug.Visible = false;
            add_control(win_debug);

            win_info = new WinInfo();
            win_info.Visible = true;
            add_control(win_info);

            win_gamemenu = new WinGameMenu();
            win_gamemenu.Visible = false;
            add_control(win_gamemenu);

            win_portrait = new WinPortrait();
            win_portrait.Visible = false;
            add_control(win_portrait);

            win_death = new WinDeath();
            win_death.Visible = false;
            add_control(win_death);

            win_help = new WinHelp();
            win_help.Visible = false;
            add_control(win_help);


            for (int i = 0; i < buffimage.Length; i++)
            {
                var img = (buffimage[i] = new BuffImage());
                // The slots stack upward, 10 pixels apart. Example: slot 3 sits at Y UIHeight -
                // 120.
                img.Location = new PointF(20, Troll.UIHeight - 90 - i * 10);
                img.Visible = false;
                add_control(img);
            }

            ixp = new Image("gui.white");
            ixp.Location = new PointF(0, 0);
            ixp.set_color(Microsoft.Xna.Framework.Color.Green);
            // The size stays zero until update in mode 0 gives the bar width UIWidth × RatioXP and
            // height 2.
            ixp.Size = new SizeF(0, 0);
            ixp.Visible = false;
            add_control(ixp);

            cursor = new GameCursor();

            add_control(cursor);

            font = new BitmapFont("font", Troll.path_res + "fonts8.png", sb, 8, 8);
            font.linked_ui_scale = true; 
            font.layer_id = 1;
        }

        int id_soul = 0;

        public void ask_start_game(int id_soul)
        {
            this.id_soul = id_soul;
            // The rebuild is deferred to the end of the next update.
            ask_to_start_game = true;
        }

        public void start_game()
        {
            // Each per-game control is removed before its replacement is added, so repeated starts
            // leave only one copy of each.
            if (win_minimap != null) rmv_control(win_minimap);
            win_minimap = new WinMiniMap(true);
            add_control(win_minimap);

            if (win_npcattack != null) rmv_control(win_npcattack);
            win_npcattack = new WinNpcAttack();
            add_control(win_npcattack);
            win_npcattack.clear();

            // Built before the bag: its own bag and recipes register the names "inventory",
            // "recipes" and "hero", which the game's bag below takes back.
            if (win_craft != null) rmv_control(win_craft);
            win_craft = new WinCraft();
            add_control(win_craft);

            if (win_inventory != null) 
            {
                rmv_control(win_inventory);
                // The old bag also drops its children.
                win_inventory.remove_children();
            }
            win_inventory = new WinInventory(true);
           
            win_inventory.Visible = false;
            add_control(win_inventory);
            win_inventory.set_winchildren();

            if (win_ui != null) rmv_control(win_ui);
            win_ui = new WinUI();
            win_ui.Visible = true;
            add_control(win_ui);

            if (win_cellitems != null) rmv_control(win_cellitems);
            win_cellitems = new WinCellItems();
            win_cellitems.Visible = true;
            add_control(win_cellitems);

            if (barlife != null) rmv_control(barlife);
            barlife = new BarLife(life.particles.BloodParticle.init_particle_func);
            add_control(barlife);

            if(portrait != null) rmv_control(portrait);
            // Three portrait frames cycle by soul. Example: id_soul 4 gives 4 % 3 = 1, padded to
            // gui.portrait01.
            portrait = new Image("gui.portrait" + (id_soul % 3).ToString().PadLeft(2, '0'));
            portrait.Location = new PointF(-2, Troll.param.UIHeight - 85);

            add_control(portrait);

            if (portrait_head != null)
            {
                rmv_control(portrait_head);
                // Unsubscribes from the old head's animation event before the head is replaced.
                portrait_head.sprite.AnimationController.on_animation_finished -= new AnimationController.d_on_animatin_finished(AnimationController_on_animation_finished);
            }
            portrait_head = new Image(head[id_soul]);
            portrait_head.Location = new PointF(6, Troll.param.UIHeight - 85 + 9);

            portrait_head.set_default_animation("idle");
            portrait_head.set_animation("idle", false, false, true);
            portrait_head.sprite.AnimationController.on_animation_finished += new AnimationController.d_on_animatin_finished(AnimationController_on_animation_finished);

            add_control(portrait_head);

            if (win_shortcuts != null) rmv_control(win_shortcuts);

            // A prepared next_shortcut is used once and then cleared; otherwise a fresh bar is
            // built.
            if (next_shortcut != null) win_shortcuts = next_shortcut;
            else win_shortcuts = new WinShortcut();
            next_shortcut = null;

            add_control(win_shortcuts);
            add_control_by_name(win_shortcuts.Name, win_shortcuts);

            // Removing and re-adding the help window puts it after every control added above.
            rmv_control(win_help);
            add_control(win_help);
            add_control_by_name(win_help.Name, win_help);

            // Forces a full collection and waits for finalizers once the windows above have been
            // replaced.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            ask_to_start_game = false;
        }

        void AnimationController_on_animation_finished(int code)
        {
            // Picks a random head animation, but forces idle when Time.rnd100() is above 50.
            int rnd = Time.rnd(head_anim.Length);
            if (Time.rnd100() > 50) rnd = 0;
            portrait_head.set_animation(head_anim[rnd]);
        }
        BarLife barlife = null;
        bool ask_to_start_game = false;
        public void update()
        {
            if (barlife != null)
            {
                // Pushed every frame; BarLife clamps the ratio.
                barlife.set_value(life.Player.instance["life"].fValue, life.Player.instance["life"].fMax);


                // Visibility is set only when Mode changes, so show_help's hiding of the life bar
                // is not undone every frame.
                if (Mode != old_mode)
                {
                    win_shortcuts.set_mode(Mode);

                    // Modes 1 and 4 hide the whole HUD; any other mode shows it again.
                    if (Mode == 1 || Mode == 4)
                    {
                        win_ui.Visible = false;
                        barlife.Visible = false;
                        portrait.Visible = false;
                        portrait_head.Visible = false;
                        win_cellitems.Visible = false;
                        win_shortcuts.Visible = false;
                        win_npcattack.Visible = false;
                        win_minimap.Visible = false;
                        ixp.Visible = false;
                        for (int i = 0; i < buffimage.Length; i++) buffimage[i].Visible = false;
                    }
                    else
                    {
                        win_ui.Visible = true;
                        barlife.Visible = true;
                        portrait.Visible = true;
                        portrait_head.Visible = true;
                        win_cellitems.Visible = true;
                        win_shortcuts.Visible = true;
                        win_npcattack.Visible = true;
                        win_minimap.Visible = true;
                        ixp.Visible = true;
                        // A buff slot comes back only if it still holds a buff.
                        for (int i = 0; i < buffimage.Length; i++) if (buffimage[i].Activ) buffimage[i].Visible = true;
                    }
                    old_mode = Mode;
                }
                
                if (Mode == 0)
                {
                    life.Player p = life.Player.instance;

                    int id = 0;

                    // Every slot is emptied and refilled from the player's buffs each frame. Buffs
                    // with State above 0 are skipped, and at most ten are shown.
                    foreach (var o in buffimage) o.set_buff(null);

                    foreach (spell.Buff buff in p.buffs)
                    {
                        if (buff.State > 0) continue;
                        buffimage[id].set_buff(buff);
                        buffimage[id].Visible = true;
                        id++;
                        if (id == buffimage.Length) { break; }
                    }
                    // Example: UIWidth 320 and RatioXP 0.5 give a bar 160 wide.
                    ixp.Size = new SizeF((int)(Troll.UIWidth * p.RatioXP), 2);
                    ixp.Visible = true;
                }
            }
            // Runs last, so a start requested this frame rebuilds the HUD after the current
            // controls have been updated.
            if (ask_to_start_game) start_game();
        }

        public override bool mouse_down(int mx, int my, int buttons)
        {
            // Plays the click animation on every press, then lets the base GUI route the press.
            cursor.set_animation("click", true, false, false);
            return base.mouse_down(mx, my, buttons);
        }

        public override void set_mouse_xy(int x, int y)
        {
            // Only moves the game cursor; the base method is not called.
            cursor.X = x;
            cursor.Y = y;
        }

        public void show_help(bool v)
        {
            if (v)
            {
                // The early returns keep the life bar's visibility in step with the help window
                // when the same state is asked for twice.
                if(win_help.Visible) return;
                win_help.show_dialog();
                if(barlife != null) barlife.Visible = false;
            }
            else
            {
                if(!win_help.Visible) return;
                win_help.hide();
                if(barlife != null) barlife.Visible = true;
            }
        }

        public override void reset()
        {
            // The scene resets its GUI before the base reset runs.
            SceneGame.instance.reset_gui();
            base.reset();
        }

        /// <summary>
        /// Starts at 0, so the first update in mode 0 changes no visibility.
        /// </summary>
        int old_mode = 0;
    }
}
