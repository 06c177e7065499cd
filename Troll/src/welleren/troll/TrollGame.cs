using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace welleren.troll
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class TrollGame : Game
	{
		public static TrollGame instance = null;

		/// <summary>
		/// Window and view settings shared with Troll.param; defaults to a 640x480 windowed,
		/// vsync'd game.
		/// </summary>
		public class Param
		{ 
			public int WindowsWidth { get; set; }
			public int WindowsHeight { get; set; }

			private int ui_width = 0;
			public int UIWidth { get { return this.ui_width; } set { this.ui_width = value; } }

			private int ui_height = 0;
			public int UIHeight { get { return this.ui_height; } set { this.ui_height = value; } }

			public float ScaledWidth { get; set; }
			public float ScaledHeight { get; set; }
			public float HalfScaledWidth { get; set; }
			public float HalfScaledHeight { get; set; }

			public bool FullScreen { get; set; }
			public string Title { get; set; }
			public bool VSync { get; set; }

			public Param()
			{
				WindowsWidth = 640;
				WindowsHeight = 480;

				ScaledWidth = WindowsWidth;
				ScaledHeight = WindowsHeight;

				// The view defaults to half the window size.
				ScaledWidth = WindowsWidth/2;
				ScaledHeight = WindowsHeight/2;

				FullScreen = false;
				VSync = true;

				Title = "Troll Project";
			}
		};		

		GraphicsDeviceManager			graphics = null;
		GraphicsDevice					device = null;

		Param							param = new Param();

		public GraphicsDevice Device { get { return this.device; } }
		public GraphicsDeviceManager DeviceManager { get { return this.graphics; } }

		InputController					input_controler = null;
		SceneManager					scene_manager = null;

		public InputController InputController { get { return this.input_controler; } }
		public SceneManager SceneManager { get { return this.scene_manager; } }
		
		public delegate void d_initialize();
		public event d_initialize on_initialize = null;

		public TrollGame(Param param)
		{
			this.param = param;

			// GraphicsDeviceManager must be created in the constructor, before Initialize runs.
			graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
			
			this.init_blend();

			// Troll.param and instance must be set before Troll.set_scale or Controller are used.
			Troll.param = param;
			TrollGame.instance = this;
		}


		/// <summary>
		/// Two blend modes: alpha blended light add, and a multiplicative final pass combining
		/// source and destination colours.
		/// </summary>
		private void init_blend()
		{
			Troll.blend_light_add = new BlendState();
			Troll.blend_light_add.ColorSourceBlend = Blend.SourceAlpha;
			Troll.blend_light_add.ColorDestinationBlend = Blend.InverseSourceAlpha;
			Troll.blend_light_add.ColorBlendFunction = BlendFunction.Add;
			Troll.blend_light_add.AlphaSourceBlend = Blend.One;
			Troll.blend_light_add.AlphaDestinationBlend = Blend.InverseSourceAlpha;
			Troll.blend_light_add.AlphaBlendFunction = BlendFunction.Add;

			Troll.blend_light_final = new BlendState();
			Troll.blend_light_final.ColorBlendFunction = BlendFunction.Add;
			Troll.blend_light_final.AlphaBlendFunction = BlendFunction.Add;
			Troll.blend_light_final.ColorSourceBlend = Blend.DestinationColor;
			Troll.blend_light_final.ColorDestinationBlend = Blend.SourceColor;
			Troll.blend_light_final.AlphaSourceBlend = Blend.DestinationAlpha;
			Troll.blend_light_final.AlphaDestinationBlend = Blend.SourceAlpha;
		}

		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			// Preferences take effect only at ApplyChanges below.
			graphics.PreferredBackBufferWidth = param.WindowsWidth;
			graphics.PreferredBackBufferHeight = param.WindowsHeight;
			graphics.IsFullScreen = param.FullScreen;

			this.Window.Title = param.Title;

			// init vsync
			this.IsFixedTimeStep = param.VSync;
			// The same flag drives both fixed time step and vsync.
			graphics.SynchronizeWithVerticalRetrace = param.VSync;
			
			DepthStencilState depthStencilState = new DepthStencilState();
			depthStencilState.DepthBufferEnable = true;
			depthStencilState.DepthBufferWriteEnable = true;

			// Troll.device must be set before any texture or shader is made, including in
			// on_initialize.
			this.device = graphics.GraphicsDevice;
			Troll.device = this.device;			
			
			this.device.DepthStencilState = depthStencilState;
			this.graphics.PreferredDepthStencilFormat = DepthFormat.Depth24;				
			
			graphics.ApplyChanges();

			this.scene_manager = new SceneManager();
			this.input_controler = new InputController();

			// Scene and input managers exist by now, so handlers can bind keys and load resources.
			if (this.on_initialize != null) this.on_initialize();

			base.Initialize();
		}

		public void switch_fullscreen()
		{
			graphics.IsFullScreen = !graphics.IsFullScreen;

			// Fullscreen uses the desktop resolution; windowed mode restores the param size.
			if (graphics.IsFullScreen)
			{
				DisplayMode displayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
				graphics.PreferredBackBufferWidth = displayMode.Width;
				graphics.PreferredBackBufferHeight = displayMode.Height;
			}
			else
			{
				graphics.PreferredBackBufferWidth = param.WindowsWidth;
				graphics.PreferredBackBufferHeight = param.WindowsHeight;
			}

			graphics.ApplyChanges();
		}

		public void set_screen(bool fullscreen, int w, int h)
		{
			graphics.IsFullScreen = fullscreen;

			DisplayMode displayMode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
			if (graphics.IsFullScreen)
			{
				w = displayMode.Width;
				h = displayMode.Height;
				graphics.PreferredBackBufferWidth = displayMode.Width;
				graphics.PreferredBackBufferHeight = displayMode.Height;
			}
			else
			{
				// A width or height of 0 means the desktop size.
				if (w == 0) w = displayMode.Width;
				if (h == 0) h = displayMode.Height;

				graphics.PreferredBackBufferWidth = w;
				graphics.PreferredBackBufferHeight = h;
			}			

			param.WindowsWidth = w;
			param.WindowsHeight = h;

			// Integer division, at least 1: windows narrower than 640 get scale 1.
			Troll.scale = System.Math.Max(1, param.WindowsWidth/640);
			Troll.min_scale = 1;
			Troll.uiscale = System.Math.Max(1, param.WindowsWidth/640);
			Sprite.Sprite_Right_Bound = param.WindowsWidth / Troll.scale;
			Sprite.Sprite_Bottom_Bound = param.WindowsHeight / Troll.scale;

			graphics.ApplyChanges();

			// Final scale is one more than width/640, e.g. 1280 wide gives 3.
			Troll.set_scale(param.WindowsWidth/640+1);
		}


		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			// Input is polled before scenes update so scenes see this frame's input.
			if (this.input_controler != null) this.input_controler.update();
            if (this.scene_manager != null) this.scene_manager.update();
			base.Update(gameTime);
			// Time updates after the scene, so scenes read the previous frame's elapsed time.
			Time.update(gameTime);
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			if (this.scene_manager != null)
			{				
				this.scene_manager.draw();
			}
			base.Draw(gameTime);
		}

		public void exit()
		{
			// MonoGame ends the run at the end of this tick and then unloads (release); disposing
			// here would pull the platform from under the rest of the tick.
			this.Exit();
		}

		public void release()
		{
			// The null check makes repeated calls no-ops.
			if (this.scene_manager != null)
			{
				this.scene_manager.release();
				Shader.release_all();
				TrollTexture.release_all();
				this.scene_manager = null;
			}
		}

		protected override void UnloadContent()
		{			
			base.UnloadContent();			
			this.release();
		}

		public static void screenshot()
		{
		}
	}
}
