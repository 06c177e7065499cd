// The game started as Program.Main starts it, in this process, run one frame at a time; the
// tests press keys through the game's controller, as the input controller does.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.life;
using Xunit;

namespace SoulsRescue.Tests
{
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    public class GameFixture
    {
        public TrollGame game;

        public GameFixture()
        {
            // A working folder of its own: res/ of the game, and a settings.sr for a 640x360 window.
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "SoulsRescue.slnx"))) root = Path.GetDirectoryName(root);
            string work = Path.Combine(Path.GetTempPath(), "soulsrescue-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(work);
            if (!Directory.Exists(Path.Combine(work, "res")))
                Directory.CreateSymbolicLink(Path.Combine(work, "res"), Path.Combine(root, "SoulsRescue", "res"));
            File.WriteAllText(Path.Combine(work, "settings.sr"), "fullscreen:0\nwindow-size:1\nsound-volume:10\nmusic-volume:10\n");
            Directory.SetCurrentDirectory(work);

            // Main's steps, with Run() replaced by single frames.
            Troll.path_res = "res/";
            TrollGame.Param param = new TrollGame.Param();
            game = new TrollGame(param);
            param.WindowsWidth = 640;
            param.WindowsHeight = 360;
            SoundLibrary.set_volume(10, 10);
            Troll.scale = param.WindowsWidth / 640;
            Troll.min_scale = 1;
            Troll.uiscale = param.WindowsWidth / 640;
            Sprite.Sprite_Right_Bound = param.WindowsWidth / Troll.scale;
            Sprite.Sprite_Bottom_Bound = param.WindowsHeight / Troll.scale;
            Time.init();
            game.on_initialize += Program.game_on_initialize;
            frames(2);
        }

        // A private field of one of the game's objects (windows keep their controls to themselves).
        public static T field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public void frames(int n)
        {
            for (int i = 0; i < n; i++) game.RunOneFrame();
        }

        // A key press as the input controller hands it on.
        public void press(int action_code, int frames_after = 2)
        {
            SceneGame.instance.Controller.action_down(action_code);
            frames(frames_after);
        }

        // From the main menu with START NEW GAME under the cursor: the first soul, then frames
        // until the floors are built and the game view is up.
        public void new_game()
        {
            press(USERINPUT.INTERACT);
            press(USERINPUT.INTERACT);
            for (int i = 0; i < 600 && !SceneGame.instance.ingame; i++) frames(1);
            frames(5);
        }

        // A new game for each test that needs one, so that none sees what another left.
        public void ensure_game()
        {
            // The warning of a fresh start is dismissed by any key; else the menu, and up to
            // START NEW GAME.
            if (Player.instance == null) press(USERINPUT.MOVE_S);
            else
            {
                if (Gui.instance.Mode != 1) press(USERINPUT.MENU_SHOW);
                FieldInfo cursor = typeof(WinGameMenu).GetField("cursor_id", BindingFlags.NonPublic | BindingFlags.Instance);
                for (int i = 0; i < 5 && (int)cursor.GetValue(Gui.instance["menu"]) != 0; i++) press(USERINPUT.MOVE_N);
            }
            new_game();
        }

        // Frames until the player can act again.
        public void settle()
        {
            for (int i = 0; i < 300 && Player.instance.NoAction; i++) frames(1);
        }
    }
}
