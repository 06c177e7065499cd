/*
 * Static clock and random source. update measures the frame delta in seconds and counts frames to
 * publish fps once per second, while the rnd helpers draw from one Random seeded with
 * Troll.main_seed. init must run first, since it creates both the Stopwatch and the Random. The
 * GameTime overload, the one TrollGame.Update calls, leaves tick_counter and last_tick unchanged.
 */
using System;
using System.Diagnostics;

using Microsoft.Xna.Framework;


namespace welleren.troll
{
    public class Time
    {
        private static Stopwatch sw = null;
        private static long last_tick = 0;
        public static double elapsed = 0;
		public static float elapsedf = 0;

		public static Random random = null;

		public const float TPS = 50; // logic ticks per second

		public static int fps = 0;
		private static int fps_counter = 0;
		private static long fps_tick = 0;
		private static int old_fps = 0;

		public static void init()
		{
			Time.random = new Random(Troll.main_seed);
			Time.sw = new Stopwatch();
			Time.sw.Start();
		}

		public static double tick_counter = 0;

		public static int rnd100()
		{
			return Time.random.Next(100);
		}

		public static byte rndbyte()
		{ 
			return (byte)Time.random.Next(256);
		}

		public static int rnd(int max)
		{
			return Time.random.Next(max);
		}

		public static int rnd_c(int max)
		{
			// Centers the range: max = 10 gives values from -5 to 4.
			return Time.random.Next(max)-max/2;
		}

		public static void update()
		{
			long tick = Time.sw.ElapsedTicks;			
			long etick = tick - Time.last_tick;
			Time.elapsed = (double)etick / (double)Stopwatch.Frequency;
			Time.elapsedf = (float)Time.elapsed;
			Time.tick_counter += Time.elapsed;

			Time.last_tick = tick;
			Time.fps_counter++;
			// Once a full second of ticks has passed, fps takes the frame count since the last
			// window and a new window starts.
			if (tick - Time.fps_tick >= Stopwatch.Frequency)
			{
				Time.fps = Time.fps_counter;
				Time.fps_counter = 0;
				Time.fps_tick = tick;
			}
		}

		public static void update(Microsoft.Xna.Framework.GameTime gameTime)
		{
			Time.elapsed = (double)gameTime.ElapsedGameTime.Ticks / TimeSpan.TicksPerSecond;
			Time.elapsedf = (float)Time.elapsed;

			Time.fps_counter++;
			if (gameTime.TotalGameTime.Ticks - Time.fps_tick >= TimeSpan.TicksPerSecond)
			{
				Time.fps = Time.fps_counter;
				Time.fps_counter = 0;
				Time.fps_tick = gameTime.TotalGameTime.Ticks;
			}
		}        
    }
}
