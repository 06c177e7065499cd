/*
 * Static settings shared across the engine: tile constants, seed, scales, resource path, graphics
 * device, window parameters, blend states and basic shaders. set_scale clamps a world scale and
 * recomputes the sizes that depend on it, and OpenLink hands an address to the system's opener.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace welleren.troll
{
	public class Troll
	{
		public const int	TSZ = 16;
		public const int	TSZh = 8;

		public static int			main_seed = 0;

		public static int			scale = 1;

		public static int			min_scale = 1;
		public static int			uiscale = 1;

		public static int			UIWidth = 0;
		public static int			UIHeight = 0;

		public static string		path_res = "../res/";

		public static GraphicsDevice		device = null;
		public static TrollGame.Param		param = null;
		public static BlendState blend_light_final = null;
		public static BlendState blend_light_add = null;

		public static Shader		shader_2DBasic = null;
		public static Shader		shader_2DBasicColor = null;

		public static Color			debug_text_color = Color.FromNonPremultiplied(255, 255, 255, 250);

		/// <summary>
		/// Needs Troll.param to be set, which the TrollGame constructor does. Clamps s to between
		/// min_scale and 10. For example, a 1280 by 720 window at s = 3 gives integer bounds of 426
		/// and 240 and float sizes of 426.67 by 240. UI sizes divide by uiscale instead.
		/// </summary>
		public static void set_scale(int s)
		{
			if (s < Troll.min_scale) s = Troll.min_scale;
			if (s > 10) s = 10;
			Troll.scale = s;
			Sprite.Sprite_Right_Bound = Troll.param.WindowsWidth / Troll.scale;
			Sprite.Sprite_Bottom_Bound = Troll.param.WindowsHeight / Troll.scale;

			Troll.param.ScaledWidth = (float)Troll.param.WindowsWidth / (float)Troll.scale;
			Troll.param.ScaledHeight = (float)Troll.param.WindowsHeight / (float)Troll.scale;
			Troll.param.HalfScaledWidth = (float)Troll.param.WindowsWidth / (float)Troll.scale * 0.5f;
			Troll.param.HalfScaledHeight = (float)Troll.param.WindowsHeight / (float)Troll.scale * 0.5f;

			Troll.param.UIWidth = Troll.param.WindowsWidth / Troll.uiscale;
			Troll.param.UIHeight = Troll.param.WindowsHeight / Troll.uiscale;
			Troll.UIWidth = Troll.param.UIWidth;
			Troll.UIHeight = Troll.param.UIHeight;
		}		

        public static bool OpenLink(string address)
		{
			try
			{
				// 4 is PlatformID.Unix; 128 is the value older Mono runtimes reported for Unix.
				int os_platform = (int)Environment.OSVersion.Platform;
				if (os_platform == 4 || os_platform == 128) // nux or Unix
				{
					// Tries a chain of launchers through the shell; each "||" falls back to the
					// next. The address goes in as the shell's $1, not as command text.
					string command = "gnome-open \"$1\" || open \"$1\" || firefox \"$1\" || mozilla-firefox \"$1\" || konqueror \"$1\"";
					System.Diagnostics.Process process = System.Diagnostics.Process.Start("/bin/sh", new string[] { "-c", command, "sh", address });
					// After 250 ms, a launcher that is still running counts as success, as does an
					// exit code of 0.
					System.Threading.Thread.Sleep(250);
					return (!process.HasExited || process.ExitCode == 0);
				}
				else
				{
					System.Diagnostics.Process.Start(address);
					return true;
				}
			}
			catch (Exception)
			{
				// Any failure to start the process, such as a missing shell, returns false.
				return false;
			}
		}
	}
}
