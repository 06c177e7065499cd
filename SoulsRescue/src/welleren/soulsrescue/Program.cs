using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using welleren.troll;
using welleren.soulsrescue.roguelike;

namespace welleren.soulsrescue {
partial class Program {
    static TrollGame game = null;
    static bool fullscreen = false;
    static int win_w = 0;
    static int win_h = 0;
    static int sound_volume = 10;
    static int music_volume = 10;

    /// <summary>
    /// Settings are read before any window parameter is set, so a saved size or fullscreen flag
    /// wins over the desktop mode; a zero size means the setting was absent or chose index 0, which
    /// falls back to the desktop resolution.
    /// </summary>
    static void Main(string[] args) {
        if (Directory.Exists("res/")) Troll.path_res = "res/";
        TrollGame.Param param = new TrollGame.Param();
        // MonoGame reads the display mode through the game's window, so the game is made first;
        // it reads param only when it runs.
        game = new TrollGame(param);
        DisplayMode desktop_mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
        //default show best config for window
        load_option();
        if (win_w == 0) win_w = desktop_mode.Width;
        if (win_h == 0) win_h = desktop_mode.Height;
        // Fullscreen always uses the desktop mode and ignores the saved window size.
        if (fullscreen) {
            param.FullScreen     = fullscreen;
            param.WindowsWidth  = desktop_mode.Width;
            param.WindowsHeight = desktop_mode.Height;
        } else {
            param.WindowsWidth = win_w;
            param.WindowsHeight = win_h;
        }
        SoundLibrary.set_volume(sound_volume, music_volume);
        // Integer division gives a whole pixel scale over a 640-wide base: 1280 gives 2, 1920
        // gives 3, and any width under 640 gives 1.
        Troll.scale = Math.Max(1, param.WindowsWidth / 640);
        Troll.min_scale = 1;
        Troll.uiscale = Math.Max(1, param.WindowsWidth / 640);
        // Sprite bounds are in unscaled pixels, so a 1920x1080 window at scale 3 gives 640x360.
        Sprite.Sprite_Right_Bound = param.WindowsWidth / Troll.scale;
        Sprite.Sprite_Bottom_Bound = param.WindowsHeight / Troll.scale;
        param.Title = "SoulsRescue";
        param.VSync = true;
        // The tick count seeds the whole run and is printed so a run can be repeated by hand.
        int seed = System.Environment.TickCount;
        Troll.main_seed = seed;
        Console.WriteLine("seed : " + seed);
        // Time is set up before the game runs, since the sprite library draws random picks from
        // it.
        Time.init();
        game.on_initialize += game_on_initialize;
        game.Run();
        Console.WriteLine(System.Environment.TickCount);
    }

    /// <summary>
    /// Runs once the graphics device exists: the 2D shader and the scale come first, since the
    /// scene, its sprite buffer and the GUI are built with them.
    /// </summary>
    internal static void game_on_initialize() {
        Troll.shader_2DBasic = new Shader("2DBasic", "2DBasic.mgfx");
        Troll.set_scale(Troll.param.WindowsWidth / 640 + 1);
        SceneGame scene = new SceneGame();
        TrollGame.instance.SceneManager.add_scene(scene);
        TrollGame.instance.SceneManager.set_scene(scene, 0);
    }
    
    /// <summary>
    /// Reads key:value lines from settings.sr, or writes a default file when none exists. Unknown
    /// keys such as version are skipped; a line with no colon or a non-number value throws, and the
    /// catch drops the whole file, leaving the defaults.
    /// </summary>
    static void load_option() {
        string filename = "settings.sr";
        Dictionary<string, int> pns = new Dictionary<string, int>();
        pns.Add("fullscreen"  , 0);
        pns.Add("window-size" , 1);
        pns.Add("sound-volume", 2);
        pns.Add("music-volume", 3);
        int[] values = new int[10];
        // Window sizes by window-size index; index 0 is 0x0, which means use the desktop size. An
        // index above 8 or below 0 keeps the default size.
        int[] wwind  = { 0,  640,  640, 1280, 1280, 1920, 1920, 2560, 2560 }; 
        int[] hwind  = { 0,  360,  400,  720,  800, 1080, 1200, 1440, 1600 }; 
        bool succes = false;
        if (File.Exists(filename)) {
            try {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)) {
                    StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8);
                    while (!sr.EndOfStream) {
                        string extract = sr.ReadLine();
                        string[] var = extract.Split(':');
                        if (pns.ContainsKey(var[0])) {
                            int value = Convert.ToInt32(var[1]);
                            int ind   = pns[var[0]];
                            values[ind] = value;
                        }
                    }
                    // Only a fully parsed file applies its values; a freshly written default file
                    // is not reread, so the first run keeps the field defaults.
                    succes = true;
                }
            } catch { }
        } else {
            //create setting file
            try {
                using (FileStream fs = new FileStream("settings.sr", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite)) {
                    StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                    sw.AutoFlush = true;
                    sw.WriteLine("version:alpha5");
                    sw.WriteLine("fullscreen:"+0);
                    sw.WriteLine("window-size:"+0);
                    sw.WriteLine("sound-volume:"+10);
                    sw.WriteLine("music-volume:"+10);
                }
            } catch { }
        }
        if (succes) {
            // Only exactly 1 turns fullscreen on; any other value leaves it off.
            if (values[0] == 1) fullscreen = true;
            if (values[1] >= 0 && values[1] < wwind.Length) {
                win_w = wwind[values[1]];
                win_h = hwind[values[1]];
            }
            // Volumes are stored on a 0 to 10 scale; set_volume divides them by 10.
            sound_volume = values[2];
            music_volume = values[3];
        }
    }
} }
