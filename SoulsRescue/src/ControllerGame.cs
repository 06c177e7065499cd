/*
 * Turns keyboard, gamepad and mouse input into game actions and GUI events for the roguelike. init
 * binds keys and gamepad elements to USERINPUT codes. action_down runs the actions that work on
 * any screen, then routes the code to one handler chosen by the GUI's Mode. update polls held
 * movement every frame and spaces moves apart with a shared countdown. Mouse events are rescaled
 * and offered to the GUI first, reaching the scene only on the game screen. check_keyboard_text
 * reads raw key state to echo typed characters into the log, using old_key_state and the
 * per-character timers shared with check_key.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.gui;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.zone;
namespace welleren.soulsrescue.roguelike
{
    /// <summary>
    /// Holds input state across frames: the previous keyboard snapshot, per-character repeat timers
    /// and the movement countdown.
    /// </summary>
    class ControllerGame : Controller
    {
        /// <summary>
        /// Starts as a default state in which every key reads as up, so the first
        /// check_keyboard_text call treats any held key as a fresh press; only check_keyboard_text
        /// replaces it.
        /// </summary>
        KeyboardState old_key_state = new KeyboardState();
        /// <summary>
        /// While true, action_down drops every action, including screenshots and the other generic
        /// ones, before any routing.
        /// </summary>
        public bool no_action = false;
        /// <summary>
        /// Last echo time per character code, used to throttle repeats of a held key in check_key.
        /// </summary>
        DateTime[] key_interval = new DateTime[256];
        /// <summary>
        /// Seconds left before held movement is polled again; zero or below means the next update
        /// may move.
        /// </summary>
        float action_countdown = 0f;

        /// <summary>
        /// These values are compared with Gui.instance.Mode, so they must match the numbers the GUI
        /// uses for its screens.
        /// </summary>
        const int MODE_GAME = 0;
        const int MODE_MENU = 1;
        const int MODE_INVENTORY = 2;
        const int MODE_CRAFT = 3;
        const int MODE_DEATH = 4;

        /// <summary>
        /// Passed to WinInventory.show_dialog to choose what the inventory opens with: the bag for
        /// the inventory key, recipes for the recipe key.
        /// </summary>
        const int INVENTORY_BAG = 1;
        const int INVENTORY_RECIPE = 2;

        public ControllerGame()
        {
            // Starting every timer at construction means a key already held then waits 200 ms
            // before repeating.
            for (int i = 0; i < key_interval.Length; i++) key_interval[i] = DateTime.Now;
        }
        /// <summary>
        /// Several physical inputs share one action, so W, Up, NumPad8 and the left stick up all
        /// raise MOVE_N. base.init runs only after every binding here has been registered.
        /// </summary>
        public override void init()
        {
            // menu
            bind(Keys.Escape, USERINPUT.MENU_SHOW);
            bind(Keys.F1, USERINPUT.HELP);
            bind(Keys.F2, USERINPUT.BUG);
            bind(Keys.F3, USERINPUT.DEBUG);
            bind(Keys.F4, USERINPUT.MAP_ALL);
            bind(Keys.F5, USERINPUT.ZOOM);
            bind(Keys.F6, USERINPUT.ZOOM_MINUS);
            bind(Keys.F7, USERINPUT.ZOOM_PLUS);
            bind(Keys.F8, USERINPUT.SCREENSHOT);
            bind(Keys.F9, USERINPUT.SCREENSHOT_MAP);
            bind(Keys.F12, USERINPUT.BATTLE_MODE);

            // move
            bind(Keys.Up, USERINPUT.MOVE_N);
            bind(Keys.Right, USERINPUT.MOVE_E);
            bind(Keys.Down, USERINPUT.MOVE_S);
            bind(Keys.Left, USERINPUT.MOVE_W);
            bind(Keys.W, USERINPUT.MOVE_N);
            bind(Keys.D, USERINPUT.MOVE_E);
            bind(Keys.S, USERINPUT.MOVE_S);
            bind(Keys.A, USERINPUT.MOVE_W);
            bind(Keys.NumPad8, USERINPUT.MOVE_N);
            bind(Keys.NumPad6, USERINPUT.MOVE_E);
            bind(Keys.NumPad2, USERINPUT.MOVE_S);
            bind(Keys.NumPad4, USERINPUT.MOVE_W);
            bind(Keys.NumPad7, USERINPUT.MOVE_NW);
            bind(Keys.NumPad9, USERINPUT.MOVE_NE);
            bind(Keys.NumPad3, USERINPUT.MOVE_SE);
            bind(Keys.NumPad1, USERINPUT.MOVE_SW);
            bind(Keys.NumPad5, USERINPUT.NEXT_TURN);

            // world
            bind(Keys.E, USERINPUT.INTERACT);
            bind(Keys.Enter, USERINPUT.INTERACT);
            bind(Keys.Space, USERINPUT.NEXT_TURN);
            bind(Keys.L, USERINPUT.LOOT_ALL);
            bind(Keys.R, USERINPUT.LOOT_ALL);
            bind(Keys.G, USERINPUT.LOOT_ALL);
            bind(Keys.F, USERINPUT.ATTACK_RANGE);
            bind(Keys.U, USERINPUT.STAIRS_DW);
            // U is bound to both stair directions, and Z to both waits; which one fires is left to
            // the bindings and the player's position.
            bind(Keys.U, USERINPUT.STAIRS_UP);
            bind(Keys.I, USERINPUT.INVENTORY_SHOW);
            bind(Keys.C, USERINPUT.CRAFT_SHOW);
            bind(Keys.Z, USERINPUT.WAIT);
            bind(Keys.Z, USERINPUT.WAIT_LONG);
            bind(Keys.P, USERINPUT.RECIPE_SHOW);
            bind(Keys.Q, USERINPUT.PORTRAIT_SHOW);
            bind(Keys.Tab, USERINPUT.SELECT_MONSTER);
            bind(Keys.B, USERINPUT.FULLSCREEN);

            // gamepad
            bind(GamePadElement.button_x, USERINPUT.RECIPE_SHOW);
            bind(GamePadElement.button_b, USERINPUT.MENU_SHOW);
            bind(GamePadElement.button_y, USERINPUT.INVENTORY_SHOW);
            bind(GamePadElement.button_a, USERINPUT.INTERACT);
            bind(GamePadElement.lstick_up, USERINPUT.MOVE_N);
            bind(GamePadElement.lstick_click, USERINPUT.NEXT_TURN);
            bind(GamePadElement.lstick_right, USERINPUT.MOVE_E);
            bind(GamePadElement.lstick_down, USERINPUT.MOVE_S);
            bind(GamePadElement.lstick_left, USERINPUT.MOVE_W);
            bind(GamePadElement.button_lshoulder, USERINPUT.WAIT_LONG);
            bind(GamePadElement.button_rshoulder, USERINPUT.STAIRS_UP);
            bind(GamePadElement.cross_left, USERINPUT.CAMERA_SHIFT);
            bind(GamePadElement.cross_right, USERINPUT.CAMERA);
            bind(GamePadElement.cross_up, USERINPUT.ENTER);
            bind(GamePadElement.cross_down, USERINPUT.SHORTCUT_USE);
            bind(GamePadElement.ltrigger, USERINPUT.SELECT_MONSTER);
            bind(GamePadElement.rtrigger, USERINPUT.SELECT_MONSTER);
            bind(GamePadElement.button_start, USERINPUT.MENU_SHOW);

            // generic keys
            bind(Keys.D1, USERINPUT.SHORTCUT_1);
            bind(Keys.D2, USERINPUT.SHORTCUT_2);
            bind(Keys.D3, USERINPUT.SHORTCUT_3);
            bind(Keys.D4, USERINPUT.SHORTCUT_4);
            bind(Keys.D5, USERINPUT.SHORTCUT_5);
            bind(Keys.D6, USERINPUT.SHORTCUT_6);
            bind(Keys.D7, USERINPUT.SHORTCUT_7);
            bind(Keys.D8, USERINPUT.SHORTCUT_8);

            base.init();
        }
        /// <summary>
        /// The mouse position goes to the GUI before the active-window check, so hover stays
        /// current even when the game window is not focused. The early return below also skips
        /// show_help and base.update.
        /// </summary>
        public override void update()
        {
            if (welleren.troll.gui.Gui.instance != null)
                welleren.troll.gui.Gui.instance.set_mouse_xy(this.MouseX / Troll.uiscale, this.MouseY / Troll.uiscale);

            if (!TrollGame.instance.IsActive) return;
            // Held movement repeats once per countdown: each move sets it to 0.2 s and it is
            // drained by elapsed time until it reaches zero.
            if (this.action_countdown <= 0f)
            {
                // Movement is polled only when a player exists and its select_mode is 0, the same
                // condition action_down requires before sending game actions.
                if (Player.instance != null && Player.instance.select_mode == 0)
                {
                    // The player's NoAction flag blocks movement here, and game_mode checks it for
                    // shortcuts as well.
                    if (Gui.instance.Mode == MODE_GAME && !Player.instance.NoAction)
                    {
                        int deltax = 0, deltay = 0;
                        // Later checks override earlier ones: E/W overwrite only deltax, so N+E
                        // gives (1,-1), while a held numpad diagonal replaces both axes.
                        if (this.is_action_down((int)USERINPUT.MOVE_N)) deltay = -1;
                        if (this.is_action_down((int)USERINPUT.MOVE_S)) deltay = +1;
                        if (this.is_action_down((int)USERINPUT.MOVE_E)) deltax = +1;
                        if (this.is_action_down((int)USERINPUT.MOVE_W)) deltax = -1;
                        if (this.is_action_down((int)USERINPUT.MOVE_NW)) { deltax = -1; deltay = -1; }
                        if (this.is_action_down((int)USERINPUT.MOVE_NE)) { deltax = +1; deltay = -1; }
                        if (this.is_action_down((int)USERINPUT.MOVE_SE)) { deltax = +1; deltay = +1; }
                        if (this.is_action_down((int)USERINPUT.MOVE_SW)) { deltax = -1; deltay = +1; }

                        // Only a non-zero delta starts a move and the 0.2 s countdown, so idle
                        // frames never block the next key press.
                        if (deltax != 0 || deltay != 0)
                        {
                            Player.instance.ask_to_move(deltax, deltay);
                            // At about 16.7 ms per frame, 0.2 s takes roughly twelve frames to
                            // drain. The frame that reaches zero only subtracts, so the next frame
                            // polls again and a held key moves about five times a second.
                            action_countdown = 0.2f;
                        }
                    }
                }
            }
            else action_countdown -= Time.elapsedf;

            (welleren.troll.gui.Gui.instance as GuiGame).show_help(this.is_action_down((int)USERINPUT.HELP));
            // The base update runs after movement polling and the help overlay, on every active
            // frame, whether or not the countdown blocked movement.
            base.update();
         }

        /// <summary>
        /// Receives one action code. The no_action flag stops everything, including generic
        /// actions. On the game screen Player.instance is read only when Mode is MODE_GAME, because
        /// the &amp;&amp; short-circuits.
        /// </summary>
        public override void action_down(int action_code)
        {
            if (this.no_action) return;
            generic_action(action_code);
            // generic_action runs for every screen first; then exactly one screen handler gets the
            // action, and game actions are skipped while a target is being selected.
            if (Gui.instance.Mode == MODE_GAME && Player.instance.select_mode == 0) game_mode(action_code);
            else if (Gui.instance.Mode == MODE_MENU) menu_mode(action_code);
            else if (Gui.instance.Mode == MODE_INVENTORY) inventory_mode(action_code);
            else if (Gui.instance.Mode == MODE_CRAFT) craft_mode(action_code);
            else if (Gui.instance.Mode == MODE_DEATH) death_mode(action_code);
        }
        /// <summary>
        /// Handles actions that must work on any screen. The debug-only branches test whether
        /// "debug" occurs anywhere in the command line as a substring, so any argument or path
        /// containing it enables them.
        /// </summary>
        void generic_action(int action_code)
        {
            welleren.troll.gui.Control win;
            switch (action_code)
            {
                case (int)USERINPUT.SCREENSHOT:
                    SceneGame.instance.screenshot();
                    Log.print("screenshot done"); 
                    break;
                case (int)USERINPUT.SCREENSHOT_MAP:
                    SceneGame.instance.screenshot_map();
                    break;
                case (int)USERINPUT.BUG:
                    // With "debug" on the command line this key toggles lighting instead of
                    // opening the browser.
                    if (Environment.CommandLine.Contains("debug")) SceneGame.instance.no_light = !SceneGame.instance.no_light;
                    else
                    {
                        bool res = false;
                        try { res = Troll.OpenLink("https://forum.example/t/alpha-state"); }
                        catch { }
                        // OpenLink failure and any exception it throws are both reported the same
                        // way in the log, with the error sound.
                        if (!res) { Log.print("Sorry, can't open your browser!", true); Log.print("Visit http://link.example/report to report any problem."); }
                    }
                    break;
                case (int)USERINPUT.DEBUG:
                    // The debug window is looked up by name and its visibility toggled, so
                    // pressing the key again hides it.
                    win = Gui.instance["windebug"];
                    (win as welleren.troll.gui.Window).switch_visibility();
                    break;
                case (int)USERINPUT.MAP_ALL:
                    // Without "debug" on the command line this key does nothing at all.
                    if (Environment.CommandLine.Contains("debug")) Dungeon.show_all_map = !Dungeon.show_all_map;
                    break;
                case (int)USERINPUT.ZOOM:
                    // Zoom switches classic view and direct movement together, keeping the two
                    // flags in step.
                    Dungeon.classic = !Dungeon.classic;
                    Dungeon.directmove = !Dungeon.directmove;
                    break;
                case (int)USERINPUT.FULLSCREEN:
                    TrollGame.instance.switch_fullscreen();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the shortcut block is gated by Mode and NoAction. The switch below runs whenever
        /// action_down routes here, so menus, inventory and crafting still open while the player
        /// cannot act.
        /// </summary>
        void game_mode(int action_code)
        {
            if (Gui.instance.Mode == MODE_GAME && !Player.instance.NoAction)
            {
                // Shortcut actions are assumed to be contiguous in USERINPUT, so
                // SHORTCUT_1..SHORTCUT_8 map to slots 0..7.
                if (action_code >= (int)USERINPUT.SHORTCUT_1 && action_code <= (int)USERINPUT.SHORTCUT_8)
                {
                    var win = Gui.instance["winshortcut"] as WinShortcut;
                    // The slot index is the distance from SHORTCUT_1: for example, SHORTCUT_3
                    // reads slot 2 of the shortcut window, and that type is passed to
                    // use_shortcut.
                    var type = win.get_type(action_code - (int)USERINPUT.SHORTCUT_1);
                    Player.instance.use_shortcut(type);
                    // The shortcut window is refreshed by check_qty after the player uses the
                    // item.
                    win.check_qty();
                }
            }
            switch (action_code)
            {
                case (int)USERINPUT.MENU_SHOW:
                    var menu = Gui.instance["menu"];
                    (menu as welleren.troll.gui.Window).show_dialog();
                    break;
                case (int)USERINPUT.BATTLE_MODE:
                    // Without "debug" on the command line this key does nothing.
                    if (Environment.CommandLine.Contains("debug")) Dungeon.instance.kill_em_all(false);
                    break;
                case (int)USERINPUT.ZOOM_MINUS:
                    // In debug runs the zoom keys move between dungeon levels instead. Otherwise
                    // the scale steps by one, and update_scrolling follows each scale change, as
                    // it does in scroll_wheel.
                    if (Environment.CommandLine.Contains("debug")) Dungeon.instance.go_up();
                    else
                    {
                        Troll.set_scale(Troll.scale - 1);
                        Player.instance.update_scrolling();
                    }
                    break;
                case (int)USERINPUT.ZOOM_PLUS:
                    if (Environment.CommandLine.Contains("debug")) Dungeon.instance.go_down();
                    else
                    {
                        Troll.set_scale(Troll.scale + 1);
                        Player.instance.update_scrolling();
                    }
                    break;
                case (int)USERINPUT.INTERACT:
                    var wcell = Gui.instance["cellitems"] as WinCellItems;
                    // loot_one reports whether it took an item from the current cell. Only when it
                    // returns false does the same key interact with the surroundings, so a cell
                    // with items is emptied one item per press before any interaction.
                    bool loot_one = wcell.loot_one();
                    if (!loot_one) Player.instance.interact_by_actionkey();
                    break;
                case (int)USERINPUT.NEXT_TURN:
                    Player.instance.next_turn();
                    break;
                case (int)USERINPUT.LOOT_ALL:
                    var wcell2 = Gui.instance["cellitems"] as WinCellItems;
                    wcell2.loot_all();
                    break;
                case (int)USERINPUT.INVENTORY_SHOW:
                    // Opens the inventory on the bag and hides the hero window; RECIPE_SHOW below
                    // mirrors this with the recipe page and the recipes window.
                    var winv = Gui.instance["inventory"];
                    (winv as WinInventory).show_dialog(INVENTORY_BAG);
                    var whero = Gui.instance["hero"];
                    (whero as welleren.soulsrescue.roguelike.gui.WinHero).hide();
                    break;
                case (int)USERINPUT.CRAFT_SHOW:
                    var wcraft = Gui.instance["craft"];
                    (wcraft as welleren.troll.gui.Window).show_dialog();
                    break;
                case (int)USERINPUT.SELECT_MONSTER:
                    // The base class's shift flag reverses the cycling direction: +1 without
                    // Shift, -1 with it.
                    if (!shift) Player.instance.select_one_monster(1);
                    else Player.instance.select_one_monster(-1);
                    break;
                case (int)USERINPUT.ATTACK_RANGE:
                    Player.instance.ask_to_rangedattack();
                    break;
                case (int)USERINPUT.RECIPE_SHOW:

                    var winv2 = Gui.instance["inventory"];
                    (winv2 as WinInventory).show_dialog(INVENTORY_RECIPE);
                    var wrecipe2 = Gui.instance["recipes"];
                    (wrecipe2 as WinRecipe2).hide();
                    break;
                case (int)USERINPUT.CAMERA:
                    var wsh = Gui.instance["winshortcut"] as WinShortcut;
                    // Wheel direction is passed both as the step and as the search direction of
                    // the selected shortcut slot.
                    wsh.set_selected(wsh.get_selected_idx(1) + 1, 1);
                    break;
                case (int)USERINPUT.CAMERA_SHIFT:
                    var wsh2 = Gui.instance["winshortcut"] as WinShortcut;
                    // Mirrors CAMERA in the other direction: if get_selected_idx(-1) returns 4,
                    // slot 3 is selected, searching downward.
                    wsh2.set_selected(wsh2.get_selected_idx(-1) - 1, -1);
                    break;
                case (int)USERINPUT.ENTER:
                case (int)USERINPUT.SHORTCUT_USE:
                    var wsh3 = Gui.instance["winshortcut"] as WinShortcut;
                    // ENTER and SHORTCUT_USE both fall through to this case, which uses whichever
                    // slot CAMERA or CAMERA_SHIFT last selected.
                    wsh3.use_selected();
                    break;
            }
        }
        /// <summary>
        /// The game menu takes precedence over the portrait window; if neither is visible, the
        /// action is dropped.
        /// </summary>
        void menu_mode(int action_code)
        {
            var menu = Gui.instance["menu"];
            var portrait = Gui.instance["winportrait"];
            if (menu.Visible) (menu as WinGameMenu).action(action_code);
            else if (portrait.Visible) (portrait as WinPortrait).action(action_code);
        }

        /// <summary>
        /// The switch handles window switching, and the inventory window then gets the same action
        /// code too, unless the switch has just hidden it.
        /// </summary>
        void inventory_mode(int action_code)
        {
            switch (action_code)
            {
                case (int)USERINPUT.SELECT_MONSTER:
                    var whero = Gui.instance["hero"] as welleren.troll.gui.Window;
                    var wrecipe = Gui.instance["recipes"] as welleren.troll.gui.Window;
                    var winv = Gui.instance["inventory"] as welleren.troll.gui.Window;

                    // Cycles focus: from the inventory to recipes, else the hero window; from
                    // either back to the inventory.
                    if (welleren.troll.gui.Window.WinFocused == winv)
                    {
                        // When the inventory has focus and both other windows are visible, recipes
                        // win; if neither is visible, focus stays put.
                        if (wrecipe.Visible) wrecipe.win_focus(true);
                        else if (whero.Visible) whero.win_focus(true);
                    }
                    else
                    {
                        winv.win_focus(true);
                    }
                    break;
                case (int)USERINPUT.INVENTORY_SHOW:
                    var whero2 = Gui.instance["hero"] ;
                    // Inventory key swaps hero for recipes when the hero window is open, and
                    // closes the inventory otherwise.
                    if(whero2.Visible)
                    {
                        (whero2 as welleren.troll.gui.Window).hide();
                        var wcraft = Gui.instance["recipes"] ;
                        (wcraft as welleren.troll.gui.Window).show_dialog();
                    }
                    else (Gui.instance["inventory"] as welleren.troll.gui.Window).hide();

                    break;
                // Mirrors INVENTORY_SHOW: open recipes give way to the hero window, and otherwise
                // the whole inventory closes.
                case (int)USERINPUT.RECIPE_SHOW:
                    var wcontrol = Gui.instance["recipes"]  ;
                    if (wcontrol.Visible)
                    {
                        (wcontrol as welleren.troll.gui.Window).hide();
                        var wherocont = Gui.instance["hero"] ;
                        (wherocont as welleren.troll.gui.Window).show_dialog();
                    }
                    else (Gui.instance["inventory"] as welleren.troll.gui.Window).hide();
                    break;
            }
            // Whatever the switch did, the inventory window still gets the action while it stays
            // visible.
            if(Gui.instance["inventory"].Visible)
                (Gui.instance["inventory"] as welleren.troll.gui.Window).action(action_code);
        }
        /// <summary>
        /// Crafting reacts to three actions only. The inventory key swaps crafting for the
        /// inventory, and the menu and craft keys both just close crafting, so Escape closes it
        /// here instead of opening the menu.
        /// </summary>
        void craft_mode(int action_code)
        {
            switch (action_code)
            {
                case (int)USERINPUT.INVENTORY_SHOW:
                    var wcraft = Gui.instance["craft"];
                    (wcraft as welleren.troll.gui.Window).hide();
                    var winv = Gui.instance["inventory"];
                    (winv as welleren.troll.gui.Window).show_dialog();
                    break;
                case (int)USERINPUT.MENU_SHOW:
                case (int)USERINPUT.CRAFT_SHOW:
                    var wcraft2 = Gui.instance["craft"];
                    (wcraft2 as welleren.troll.gui.Window).hide();
                    break;

            }
        }
        void death_mode(int action_code)
        {
            // Actions reach the death window only while it is visible; otherwise they are ignored.
            var wdeath = Gui.instance["windeath"];
            if (wdeath.Visible) (wdeath as WinDeath).action(action_code);
        }
        /// <summary>
        /// The second if is the body of the first, so zooming needs both an unconsumed wheel event
        /// and the game screen. Coordinates are divided by uiscale as for other GUI events.
        /// </summary>
        public override void scroll_wheel(int x, int y, int scroll)
        {
            if (!TrollGame.instance.IsActive) return;
            // The wheel zooms the map only when no GUI control consumed it; scrolling up zooms
            // out.
            if(!Gui.instance.mouse_wheel(x / Troll.uiscale, y / Troll.uiscale, scroll))
            if (Gui.instance.Mode == MODE_GAME)
            {
                // Any positive scroll lowers the scale by one. Zero or negative raises it, so a
                // zero delta zooms in.
                if (scroll > 0) Troll.set_scale(Troll.scale - 1);
                else Troll.set_scale(Troll.scale + 1);
                Player.instance.update_scrolling();
            }
        }
        /// <summary>
        /// With uiscale 2 and scale 3, a click at (600,300) reaches the GUI as (300,150) and, if
        /// unconsumed on the game screen, the scene as (200,100). While select_mode is non-zero the
        /// click is dropped entirely.
        /// </summary>
        public override void mouse_down(int x, int y, int buttons)
        {
            if (!TrollGame.instance.IsActive) return;
            // A null player still lets clicks reach the GUI, so menus work before a game starts.
            if (Player.instance == null || Player.instance.select_mode == 0)
            {
                // Mouse coordinates are divided by the UI scale for the GUI and by the map scale
                // for the scene, since they zoom separately.
                if (!Gui.instance.mouse_down(x / Troll.uiscale, y / Troll.uiscale, buttons))
                    if (Gui.instance.Mode == MODE_GAME) SceneGame.instance.mouse_down(x / Troll.scale, y / Troll.scale, buttons);
            }
        }
        /// <summary>
        /// Unlike the other mouse handlers, this one has no active-window check, so the GUI sees
        /// movement even when the game is not focused; it guards only against a missing GUI.
        /// </summary>
        public override void mouse_move(int x, int y, int buttons)
        {
            if (Gui.instance != null)
                Gui.instance.mouse_move(x / Troll.uiscale, y / Troll.uiscale, buttons);
        }
        /// <summary>
        /// Releases go only to the GUI; unlike mouse_down, there is no scene fallback.
        /// </summary>
        public override void mouse_up(int x, int y, int buttons)
        {
            if (!TrollGame.instance.IsActive) return;
            if(Player.instance == null || Player.instance.select_mode == 0)
                Gui.instance.mouse_up(x / Troll.uiscale, y / Troll.uiscale, buttons);
        }

        /// <summary>
        /// Echoes typed text into the log straight from keyboard state, apart from the action
        /// bindings. The else-if chain yields at most one character per call, in priority order:
        /// space, letters, digits, then punctuation.
        /// </summary>
        public void check_keyboard_text()
        {
            KeyboardState state = Keyboard.GetState();
            bool shift = false;
            // Shift starts false, so toggling it once makes it true whenever either Shift key is
            // down.
            if (state.IsKeyDown(Keys.LeftShift) || state.IsKeyDown(Keys.RightShift)) shift = !shift;
            // Letters are echoed lower case by adding 32 to the key code, e.g. Keys.A (65) becomes
            // 'a' (97); with either Shift held the offset is 0 and the capital is kept.
            int offset = 'a' - 'A';
            if (shift) offset = 0;


            // le texto
            char c = (char)0;
            // espace
            if (check_key(state, (int)Keys.Space, 0, ref c)) { }
            // alpha
            else if (check_keys(state, (int)Keys.A, (int)Keys.Z, offset, ref c)) { }  // les lettres
            else if (check_keys(state, (int)Keys.D0, (int)Keys.D9, 0, ref c)) { }   // les chiffres
            else if (check_keys(state, (int)Keys.OemSemicolon, (int)Keys.OemTilde, 0, ref c)) { }   // ponctuation

            // A character of 0 means nothing matched this call, so nothing is logged.
            if (c != (char)0) Log.print(c.ToString());
            // Must run after every check_key call of this frame, since check_key compares against
            // the previous frame's state to detect a fresh press.
            old_key_state = state;
        }

        /// <summary>
        /// Scans key codes from start to end inclusive and stops at the first hit, so when two keys
        /// of one range are held only the lower code is echoed.
        /// </summary>
        bool check_keys(KeyboardState state, int start, int end, int offset, ref char c)
        {
            for (int i = start; i <= end; i++)
            {
                bool res = check_key(state, i, offset, ref c);
                if (res)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The key is read at code i, but its timer slot and character use idx, so 'a' (97) and 'A'
        /// (65) keep separate timers. Holding A without Shift: press at 0 ms echoes 'a' and stamps
        /// slot 97; at 150 ms nothing; at 210 ms 'a' again and the stamp resets.
        /// </summary>
        bool check_key(KeyboardState state, int i, int offset, ref char c)
        {
            int idx = i + offset;
            // A fresh press needs the key down now and up in old_key_state, which only
            // check_keyboard_text updates.
            if (state.IsKeyDown((Keys)i) && old_key_state.IsKeyUp((Keys)i))
            {
                c = set_char(idx);
                this.key_interval[idx] = DateTime.Now;
                return true;
            }
            else if (state.IsKeyDown((Keys)i))
            {
                // A held key echoes at most once every 200 ms per slot, measured from the last
                // echo or from construction.
                if ((DateTime.Now - this.key_interval[idx]).TotalMilliseconds < 200) return false;
                else
                {
                    this.key_interval[idx] = DateTime.Now;
                    c = set_char(idx);
                    return true;
                }
            }
            else return false;
        }

        /// <summary>
        /// The punctuation codes from Keys.OemSemicolon to Keys.OemTilde are far from their
        /// characters, so each one has its own case. idx already includes the letter offset, so
        /// lower-case codes such as 97 fall to default.
        /// </summary>
        char set_char(int idx)
        {
            switch ((Keys)idx)
            {
                case Keys.OemComma: return ',';
                case Keys.OemPeriod: return '.';
                case Keys.OemQuestion: return '?';
                case Keys.OemSemicolon: return ';';
                case Keys.OemPlus: return '+';
                case Keys.OemMinus: return '-';
                case Keys.OemTilde: return '~';
                // Other keys map straight to their code, which matches the character for letters
                // and digits (Keys.D0 is 48, '0').
                default: return (char)idx;
            }
        }
    }
}
