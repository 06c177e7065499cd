// Menu, options, settings and the view keys: each job as the player reaches it, through the game's controller.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;
using Action = System.Action;
using Xunit;
using Frame = welleren.troll.gui.Frame;

namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class MenuTests
    {
        GameFixture g;
        public MenuTests(GameFixture g)
        {
            this.g = g;
            g.ensure_game();
        }

        static Window menu { get { return (Window)Gui.instance["menu"]; } }
        static Label row(string text) { return menu.children.OfType<Label>().First(l => l.Text == text); }
        // The credits and the options are the two frames of the menu, told apart by their title.
        static Frame frame(string title) { return menu.children.OfType<Frame>().First(f => f.children.OfType<Label>().Any(l => l.Text == title)); }
        static bool lit(Label l) { return l.ForeColor == Color.Red; }
        static string settings() { return File.ReadAllText("settings.sr"); }

        // The alpha warning is the menu's last child; any action only hides it.
        void dismiss_warning()
        {
            if (menu.Visible && menu.children[menu.children.Count - 1].Visible) g.press(USERINPUT.MOVE_S);
        }

        // From the game to the menu row given, by keys.
        void menu_row(string text)
        {
            g.press(USERINPUT.MENU_SHOW);
            Assert.True(lit(row("CONTINUE")));
            string[] rows = { "START NEW GAME", "CONTINUE", "OPTIONS", "CREDITS" };
            int d = Array.IndexOf(rows, text) - 1;
            for (int i = 0; i < Math.Abs(d); i++) g.press(d > 0 ? USERINPUT.MOVE_S : USERINPUT.MOVE_N);
            Assert.True(lit(row(text)));
        }

        void step_to_free_cell()
        {
            int x = Player.instance.CX, y = Player.instance.CY;
            int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
            int d = 0;
            while (Dungeon.instance[x + dx[d], y + dy[d]].PlayerDontPass) d++;
            Player.instance.ask_to_move(dx[d], dy[d]);
            g.settle();
            Assert.Equal((x + dx[d], y + dy[d]), (Player.instance.CX, Player.instance.CY));
        }

        [Fact]
        public void settings_file_is_read_a_default_one_written_and_a_bad_line_keeps_the_defaults()
        {
            Type program = typeof(Program);
            MethodInfo load = program.GetMethod("load_option", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, object> field = n => program.GetField(n, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Action defaults = () =>
            {
                foreach (var (n, v) in new (string, object)[] { ("fullscreen", false), ("win_w", 0), ("win_h", 0), ("sound_volume", 10), ("music_volume", 10) })
                    program.GetField(n, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, v);
            };
            string saved = settings();
            try
            {
                defaults();
                File.WriteAllText("settings.sr", "version:alpha5\nfullscreen:1\nwindow-size:3\nsound-volume:4\nmusic-volume:6\n");
                load.Invoke(null, null);
                Assert.Equal((true, 1280, 720, 4, 6), ((bool)field("fullscreen"), (int)field("win_w"), (int)field("win_h"), (int)field("sound_volume"), (int)field("music_volume")));

                // No file: a default one is written (desktop size), and this run keeps the defaults.
                defaults();
                File.Delete("settings.sr");
                load.Invoke(null, null);
                Assert.Contains("window-size:0", settings());
                Assert.Equal((false, 0, 10), ((bool)field("fullscreen"), (int)field("win_w"), (int)field("sound_volume")));

                // A line that does not parse drops the whole file, even the good lines before it.
                File.WriteAllText("settings.sr", "window-size:2\nsound-volume:x\n");
                load.Invoke(null, null);
                Assert.Equal((0, 0, 10), ((int)field("win_w"), (int)field("win_h"), (int)field("sound_volume")));

                // A window size past the list keeps the default size; the other lines still count.
                File.WriteAllText("settings.sr", "window-size:12\nsound-volume:4\n");
                load.Invoke(null, null);
                Assert.Equal((0, 0, 4), ((int)field("win_w"), (int)field("win_h"), (int)field("sound_volume")));
            }
            finally
            {
                File.WriteAllText("settings.sr", saved);
                defaults();
            }
        }

        [Fact]
        public void menu_rows_answer_keys_and_mouse_and_credits_close_on_a_key_or_a_late_click()
        {
            // In game, Esc opens the menu on CONTINUE; the arrows wrap over the rows.
            g.press(USERINPUT.MENU_SHOW);
            Assert.True(lit(row("CONTINUE")));
            g.press(USERINPUT.MOVE_N);
            g.press(USERINPUT.MOVE_N);
            Assert.True(lit(row("EXIT")));
            g.press(USERINPUT.MOVE_S);
            Assert.True(lit(row("START NEW GAME")));

            // The mouse over a row moves the cursor there; E then takes that row.
            g.frames(10);
            Label credits = row("CREDITS");
            SceneGame.instance.Controller.mouse_move((int)(credits.X + 8) * Troll.uiscale, (int)(credits.Y + 8) * Troll.uiscale, 0);
            Assert.True(lit(credits));
            g.press(USERINPUT.INTERACT);
            Frame fr = frame("CREDITS");
            Assert.True(fr.Visible);
            g.press(USERINPUT.MOVE_S);
            Assert.False(fr.Visible);
            Assert.True(menu.Visible);

            // A click on the row opens them too; a click on them closes them only after a second.
            Gui.instance.mouse_down((int)credits.X + 8, (int)credits.Y + 8, 1);
            Gui.instance.mouse_up((int)credits.X + 8, (int)credits.Y + 8, 1);
            Assert.True(fr.Visible);
            g.frames(2);
            Gui.instance.mouse_down(20, (int)fr.Y + 20, 1);
            Assert.True(fr.Visible);
            float t = 0;
            while (t < 1.1f) { g.frames(1); t += Time.elapsedf; }
            Gui.instance.mouse_down(20, (int)fr.Y + 20, 1);
            Gui.instance.mouse_up(20, (int)fr.Y + 20, 1);
            Assert.False(fr.Visible);
            Assert.True(menu.Visible);

            // Esc goes back to the game.
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(menu.Visible);
            Assert.Equal(0, Gui.instance.Mode);
        }

        [Fact]
        public void a_new_game_goes_through_the_soul_choice_and_builds_one_floor_a_frame()
        {
            menu_row("START NEW GAME");
            g.press(USERINPUT.INTERACT);
            Window portraits = (Window)Gui.instance["winportrait"];
            Assert.True(portraits.Visible);
            Assert.False(SceneGame.instance.ingame);

            // Esc on the souls goes back to the menu.
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(portraits.Visible);
            Assert.True(menu.Visible);
            g.press(USERINPUT.MOVE_N);
            g.press(USERINPUT.INTERACT);

            // Right picks The Witch; the floors are then built one an update behind the bar,
            // so the first frame holds only the first ones.
            g.press(USERINPUT.MOVE_E, 0);
            g.press(USERINPUT.INTERACT, 0);
            Assert.Empty(Dungeon.instance.floors);
            g.frames(1);
            Assert.False(SceneGame.instance.ingame);
            Assert.InRange(Dungeon.instance.floors.Count, 1, 14);
            for (int i = 0; i < 300 && !SceneGame.instance.ingame; i++) g.frames(1);
            Assert.True(SceneGame.instance.ingame);
            Assert.Equal(15, Dungeon.instance.floors.Count);
            Assert.Equal(5, Dungeon.instance.floors.Count(f => f != null));
            Assert.False(portraits.Visible);
            Assert.Equal(0, Gui.instance.Mode);

            g.frames(3);
            Assert.Equal("The Witch", Player.instance.Name);
            Assert.Equal("Your grave", Dungeon.instance.CurrentFloor.name);
            // The Witch and Lara get the dagger and the bow; the others the blade and the crossbow.
            Assert.Same(ItemType.get("wps1_02_Q2"), Player.instance.EquippedWeapon.ItemType);
            Assert.Same(ItemType.get("rwps0_02_Q2"), Player.instance.EquippedRanged.ItemType);
            Assert.NotNull(Gui.instance["minimap"]);
            step_to_free_cell();
        }

        [Fact]
        public void continue_resumes_the_same_run()
        {
            step_to_free_cell();
            Player p = Player.instance;
            var floor = Dungeon.instance.CurrentFloor;
            int x = p.CX, y = p.CY, turn = TurnManager.instance.TurnCounter;
            g.press(USERINPUT.MENU_SHOW);
            Assert.True(row("CONTINUE").Visible);
            Assert.True(lit(row("CONTINUE")));
            g.press(USERINPUT.INTERACT);
            Assert.False(menu.Visible);
            Assert.Equal(0, Gui.instance.Mode);
            Assert.Same(p, Player.instance);
            Assert.Same(floor, Dungeon.instance.CurrentFloor);
            Assert.Equal((x, y, turn), (p.CX, p.CY, TurnManager.instance.TurnCounter));
            step_to_free_cell();
        }

        [Fact]
        public void options_apply_saves_resizes_and_rebuilds_the_gui_and_the_game_still_answers()
        {
            Item potion = ((WinShortcut)Gui.instance["winshortcut"]).get_item(0);
            Gui old_gui = Gui.instance;
            object old_light = typeof(SceneGame).GetField("light_system", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SceneGame.instance);
            menu_row("OPTIONS");
            g.press(USERINPUT.INTERACT);
            Frame fr = frame("OPTIONS");
            Assert.True(fr.Visible);

            // Row 1 window size: right goes 640x360 -> 640x400; row 2 sound: left 10 -> 9;
            // the music's right button wraps 10 -> 0.
            g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_E);
            Assert.Contains(fr.children.OfType<Label>(), l => l.Text == "640x400");
            g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_W);
            ButtonImage music_plus = fr.children.OfType<ButtonImage>().Where(b => (int)b.tag == 3).OrderBy(b => b.X).Last();
            Gui.instance.mouse_down((int)(fr.X + music_plus.X) + 2, (int)(fr.Y + music_plus.Y) + 2, 1);
            Gui.instance.mouse_up((int)(fr.X + music_plus.X) + 2, (int)(fr.Y + music_plus.Y) + 2, 1);
            g.press(USERINPUT.INTERACT);

            string s = settings();
            Assert.Contains("window-size:2", s);
            Assert.Contains("sound-volume:9", s);
            Assert.Contains("music-volume:0", s);
            Assert.Equal((640, 400), (Troll.param.WindowsWidth, Troll.param.WindowsHeight));
            Assert.Equal(400, TrollGame.instance.GraphicsDevice.PresentationParameters.BackBufferHeight);
            // The old light map is freed at once: left to the finalizer it would block the next
            // GC wait of start_game / start_new_game.
            Assert.Null(old_light.GetType().GetField("rt", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(old_light));

            // A new GUI: its menu is up (with the warning), Esc returns to the game and its HUD.
            Assert.NotSame(old_gui, Gui.instance);
            Assert.True(menu.Visible);
            Assert.Equal(1, Gui.instance.Mode);
            dismiss_warning();
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(menu.Visible);
            Assert.Equal(0, Gui.instance.Mode);
            Assert.Same(potion, ((WinShortcut)Gui.instance["winshortcut"]).get_item(0));
            Assert.True(Gui.instance["cellitems"].Visible);
            step_to_free_cell();

            // Cancel drops the change and keeps the file; then back to 640x360 (a second Apply,
            // whose start_game waits for the finalizers).
            menu_row("OPTIONS");
            g.press(USERINPUT.INTERACT);
            fr = frame("OPTIONS");
            g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_E);
            Assert.Contains(fr.children.OfType<Label>(), l => l.Text == "1280x720");
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(fr.Visible);
            Assert.Equal(s, settings());
            Assert.Equal((640, 400), (Troll.param.WindowsWidth, Troll.param.WindowsHeight));
            g.press(USERINPUT.INTERACT);
            Assert.True(fr.Visible);
            Assert.Contains(fr.children.OfType<Label>(), l => l.Text == "640x400");
            g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_W);
            g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_E);
            g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_W);
            g.press(USERINPUT.INTERACT);
            Assert.Contains("window-size:1", settings());
            Assert.Contains("music-volume:10", settings());
            Assert.Equal((640, 360), (Troll.param.WindowsWidth, Troll.param.WindowsHeight));
            dismiss_warning();
            g.press(USERINPUT.MENU_SHOW);
            Assert.Equal(0, Gui.instance.Mode);
            step_to_free_cell();

            // A window narrower than 640 gets scale 1.
            TrollGame.instance.set_screen(false, 600, 360);
            Assert.Equal((1, 1), (Troll.scale, Troll.uiscale));
            TrollGame.instance.set_screen(false, 640, 360);
            Assert.Equal((640, 360), (Troll.param.WindowsWidth, Troll.param.WindowsHeight));
        }

        [Fact]
        public void escape_shows_the_menu_and_returns_only_while_the_player_lives()
        {
            g.press(USERINPUT.MENU_SHOW);
            Assert.True(menu.Visible);
            Assert.Equal(1, Gui.instance.Mode);
            Assert.False(Gui.instance["cellitems"].Visible);
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(menu.Visible);
            Assert.True(Gui.instance["cellitems"].Visible);

            // With no life left, Esc keeps the menu (no frame runs while life is 0).
            double life = Player.instance["life"].Value;
            g.press(USERINPUT.MENU_SHOW, 0);
            Player.instance["life"].set(0);
            g.press(USERINPUT.MENU_SHOW, 0);
            Assert.True(menu.Visible);
            Player.instance["life"].set(life);
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(menu.Visible);
            Assert.Equal(0, Gui.instance.Mode);
        }

        [Fact]
        public void b_switches_fullscreen_and_back()
        {
            g.press(USERINPUT.FULLSCREEN);
            Assert.True(TrollGame.instance.GraphicsDevice.PresentationParameters.IsFullScreen);
            g.press(USERINPUT.FULLSCREEN);
            Assert.False(TrollGame.instance.GraphicsDevice.PresentationParameters.IsFullScreen);
            Assert.Equal(Troll.param.WindowsWidth, TrollGame.instance.GraphicsDevice.PresentationParameters.BackBufferWidth);
        }

        [Fact]
        public void zoom_keys_and_wheel_rescale_around_the_player_and_stop_at_scale_one_and_f5_toggles_classic()
        {
            int s0 = Troll.scale;
            Action centred = () =>
            {
                Assert.Equal(Troll.param.WindowsWidth / (float)Troll.scale * 0.5f, Troll.param.HalfScaledWidth);
                Assert.Equal(-Player.instance.WX + Troll.param.HalfScaledWidth - 8, Scrolling.scrolls[0].X);
            };
            g.press(USERINPUT.ZOOM_PLUS);
            Assert.Equal(s0 + 1, Troll.scale);
            centred();
            // The wheel: down zooms in, up zooms out.
            SceneGame.instance.Controller.scroll_wheel(100, 100, 120);
            Assert.Equal(s0, Troll.scale);
            centred();
            // Zooming out stops at 1: a scale of 0 would divide the next click by zero.
            for (int i = 0; i < s0 + 2; i++) g.press(USERINPUT.ZOOM_MINUS);
            Assert.Equal(1, Troll.scale);
            centred();
            SceneGame.instance.Controller.mouse_down(300, 200, 2);
            g.settle();
            while (Troll.scale < s0) g.press(USERINPUT.ZOOM_PLUS);
            centred();

            // F5: the classic tile view and instant moves, drawn on the entrance floor; F5 again.
            g.press(USERINPUT.ZOOM);
            Assert.True(Dungeon.classic && Dungeon.directmove);
            step_to_free_cell();
            g.press(USERINPUT.ZOOM);
            Assert.False(Dungeon.classic || Dungeon.directmove);
        }

        [Fact]
        public void help_bug_key_and_debug_overlay()
        {
            // Held F1 shows the keyboard help over the life bar.
            GuiGame gui = (GuiGame)Gui.instance;
            gui.show_help(true);
            Assert.True(Gui.instance["winhelp"].Visible);
            gui.show_help(false);
            Assert.False(Gui.instance["winhelp"].Visible);

            // F2 without "debug": the browser chain fails here, fast, and the log says so.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            g.press(USERINPUT.BUG);
            Assert.True(watch.Elapsed.TotalSeconds < 5);
            var last = Log.get_last(2);
            Assert.Equal("Sorry, can't open your browser!", last[0].text[0]);
            Assert.Contains("report", last[1].text[0]);

            // F3: fps, position and attributes, on and off.
            g.press(USERINPUT.DEBUG);
            Assert.True(Gui.instance["windebug"].Visible);
            g.frames(2);
            g.press(USERINPUT.DEBUG);
            Assert.False(Gui.instance["windebug"].Visible);

            // F3 twice over the menu: the menu still answers its keys.
            menu_row("CONTINUE");
            g.press(USERINPUT.DEBUG);
            g.press(USERINPUT.DEBUG);
            g.press(USERINPUT.MOVE_S);
            Assert.True(lit(row("OPTIONS")));
            Assert.Equal(1, Gui.instance.Mode);
        }

        [Fact]
        public void debug_keys_jump_floors_and_kill_all_but_the_boss()
        {
            // What F7, F12 and F6 call with "debug" on the command line.
            Dungeon.instance.go_down();
            Assert.Equal(1, Dungeon.instance.CurrentFloor.ID);
            Assert.Equal((Dungeon.instance.CurrentFloor.StartX, Dungeon.instance.CurrentFloor.StartY), (Player.instance.CX, Player.instance.CY));
            float xp = Player.instance["xp"].fValue;
            Dungeon.instance.kill_em_all(false);
            var monsters = Dungeon.instance.CurrentFloor.entities.OfType<Monster>().ToList();
            Assert.All(monsters.Where(m => m.Category < 7), m => Assert.True(m["life"].Value <= 0));
            Assert.Contains(monsters, m => m.Category == 7 && m["life"].Value > 0);
            Assert.True(Player.instance["xp"].fValue > xp);
            g.frames(2);

            // F4: the whole map, and no damage while it is shown.
            Dungeon.show_all_map = true;
            double life = Player.instance["life"].Value;
            Player.instance.been_attacked(monsters.First(m => m.Category == 7));
            Assert.Equal(life, Player.instance["life"].Value);
            Dungeon.show_all_map = false;

            Dungeon.instance.go_up();
            Assert.Equal("Your grave", Dungeon.instance.CurrentFloor.name);
            Assert.Equal((Dungeon.instance.CurrentFloor.StairDownX, Dungeon.instance.CurrentFloor.StairDownY), (Player.instance.CX, Player.instance.CY));

            // A fresh run for the tests after this one.
            g.press(USERINPUT.MENU_SHOW);
            g.press(USERINPUT.MOVE_N);
            g.new_game();
            Assert.True(SceneGame.instance.ingame);
        }

        [Fact]
        public void f8_writes_a_screen_png_and_f9_one_png_per_floor()
        {
            Directory.CreateDirectory("screenshots");
            foreach (string f in Directory.GetFiles("screenshots")) File.Delete(f);
            g.press(USERINPUT.SCREENSHOT);
            string shot = Directory.GetFiles("screenshots", "screen_*.png").Single();
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));

            g.press(USERINPUT.SCREENSHOT_MAP);
            Assert.Equal(Dungeon.instance.floors.Count(f => f != null), Directory.GetFiles("screenshots", "map_*.png").Length);
            foreach (string f in Directory.GetFiles("screenshots")) File.Delete(f);
        }
    }
}
