/*
 * Runs the game scene: the constructor loads sprite sheets, the font, sound and the light and fog
 * maps, builds the HUD and opens the menu. start_new_game then fills the player's kit and sets
 * ingame, and update draws the dungeon each frame from then on. Floor changes and teleports go
 * through two steps: change_mode pauses the player and starts a fade-out tagged with a number, and
 * Gui_on_fade_finish acts on that number when the fade ends. A death request is only flagged
 * during play, and stop_game runs after the frame has been drawn.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.light;
using System.Reflection;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike
{
	class SceneGame : Scene2D
	{
		/// <summary>
		/// Set to the last SceneGame constructed, so other code can reach the scene through it.
		/// </summary>
		public static SceneGame instance = null;
		/* __ ALL FIELDS __ */
		private GuiGame gui = null;
		private ControllerGame controller = null;
		private Dungeon dungeon = null;

		public ControllerGame Controller { get { return controller; } }

		private BitmapFont font = null;
		private LightSystem light_system = null;
		private FogSystem fog_system = null;
		private Player player = null;
		/// <summary>
		/// Checked at the end of update: setting it ends the game after the frame in progress has
		/// been drawn.
		/// </summary>
		public bool ask_to_die = false;
		public Classic classic = null;
		/// <summary>
		/// When true, update skips the whole light pass (lights, light update and its sprite-batch
		/// entry), leaving only sprites and fog.
		/// </summary>
		public bool no_light = false;

		public TurnManager TurnManager
		{
			get { return turn_manager; }
		}
		private TurnManager turn_manager = null;

		/// <summary>
		/// Together with a non-null Dungeon.instance, this gates the per-frame dungeon work in
		/// update.
		/// </summary>
		public bool ingame = false;

		/* __ ALL METHODS __ */
		public SceneGame()
		: base()
		{
			instance = this;
			// The scale grows in steps of 640 pixels of window width, e.g. a width of 1280 gives
			// 1280 / 640 + 1 = 3.
			Troll.scale = Troll.param.WindowsWidth / 640 + 1;

			controller = new ControllerGame();
			controller.init_and_clear();

			// Each sheet is constructed with a file and a short name; the instance isn't kept
			// here.
			new SpriteSheet("credit.sheet", "credit");
			new SpriteSheet("warning.sheet", "warning");
			new SpriteSheet("help_keyboard.sheet", "help_keyboard");
			new SpriteSheet("light_and_shadow.sheet", "ls");
			new SpriteSheet("monsters_ice.sheet", "monsters_ice");
			new SpriteSheet("monsters_tropical.sheet", "monsters_tropical");
			new SpriteSheet("monsters_crypt.sheet", "monsters_crypt");
			new SpriteSheet("monsters_void.sheet", "monsters_void");
			new SpriteSheet("gui.sheet", "gui");
			new SpriteSheet("menu.sheet", "menu");
			new SpriteSheet("zone01.sheet", "zone01");
			new SpriteSheet("zone03.sheet", "zone03");
			new SpriteSheet("zone04.sheet", "zone04");
			new SpriteSheet("zone05.sheet", "zone05");
			new SpriteSheet("general.sheet", "general");
			new SpriteSheet("items.sheet", "items");
			new SpriteSheet("character.sheet", "character");
			new SpriteSheet("death.sheet", "death");
			new SpriteSheet("classic.sheet", "classic");
			// Glyphs are 8 by 8 pixels, drawn through the scene's sprite batch.
			font = new BitmapFont("font", Troll.path_res + "fonts8.png", sb, 8, 8);

			SpriteLibrary.init(null);
			SoundLibrary.init1();

			// Each new scene starts in the non-classic view without direct moves.
			Dungeon.classic = false;
			Dungeon.directmove = false;

			classic = new Classic();

			// Must come before the menu lookup at the end, which reads from this gui.
			reset_gui();

			Assembly a = Assembly.GetExecutingAssembly();
			// The version is the ProductVersion of the running assembly's file.
			FileVersionInfo info = FileVersionInfo.GetVersionInfo(a.Location);
			string version = info.ProductVersion;

			Log.print("Souls Rescue - █|c|ff0000█Alpha " + version, false);

			light_system = new LightSystem();
			light_system.ambient = Color.FromNonPremultiplied(40, 40, 40, 255);
			fog_system = new FogSystem();

			sb.set_layer_sort(5, true);

			// The menu window comes from the HUD that reset_gui created and opens once setup is
			// done.
			Window win_menu = (Window)gui["menu"];
			win_menu.show_dialog();
		}

		private void set_ambient(Color color)
		{
			this.BackgroundColor = Color.Black;
		}

		/// <summary>
		/// One frame: input and HUD; while a game runs, the dungeon, the player and the camera,
		/// then the view's sprites (or the classic tiles) under the fog and light maps.
		/// </summary>
		public override void update()
		{
			controller.update();
			gui.update();

			sb.begin();
			// Dungeon.instance is null once stop_game has run, so even with ingame still true
			// nothing from the dungeon is drawn.
			if (ingame && Dungeon.instance != null)
			{
				// Both maps are emptied each frame and refilled below from the dungeon and the
				// player.
				light_system.clear_lights();
				fog_system.clear_lights();
				// The dungeon and the player update before drawing, and the scrolling update
				// follows, so the sprites use the positions from this frame.
				dungeon.update();
				player.update();
				player.update_scrolling();

				// The classic view draws its tiles alone, with no fog or light pass.
				if (Dungeon.classic) classic.draw(sb);
				else
				{
					sb.add(dungeon.get_sprites());
					sb.add(player.Sprite);
					fog_system.add_fogs(dungeon.get_fogs());
					fog_system.update();
					sb.add(fog_system);
					if (!no_light)
					{
						light_system.add_lights(dungeon.get_lights());
						light_system.add_lights(player.lights);
						light_system.update();
						sb.add(light_system);
					}
				}
			}
			sb.end();

			// Handled after sb.end so the frame is complete before stop_game clears the dungeon.
			if (ask_to_die)
			{
				ask_to_die = false;
				ingame = false;
				stop_game();
			}
		}

		public override void draw()
		{
			// The HUD is drawn after the base scene, so it lies on top.
			base.draw();

			if (gui != null) gui.draw();
		}

		public virtual void screenshot_map()
		{
			// The cast result is checked, so a HUD with no minimap entry does nothing.
			WinMiniMap win_minimap = (WinMiniMap)gui["minimap"];
			if (win_minimap != null)
				win_minimap.savepng();
		}

		public void mouse_down(int mx, int my, int buttons)
		{
			// Converts screen pixels to 16-pixel tiles relative to the first scroll offset, e.g.
			// mx = 100 with scroll X = -60 gives (100 + 60) / 16 = 10.
			int dx = (mx - (int)(Scrolling.scrolls[0].X)) / 16; 
			int dy = (my - (int)(Scrolling.scrolls[0].Y)) / 16; 

			// Buttons is a bit value: 2 (middle) ends the turn, 1 (left) moves, 4 (right) selects
			// a monster. Any combined value matches none of these and is ignored.
			if (buttons == 2)
			{
				player.next_turn();
			}
			else if (buttons == 1)/* left*/
				player.ask_to_moveto(dx, dy);
			else if (buttons == 4)/* right */
				player.select_one_monster(controller.MouseX, controller.MouseY);
		}

		public override void release()
		{
			base.release();
			if (light_system != null) light_system.release();
			if (font != null) font.release();
			SoundLibrary.release();
		}

		/// <summary>
		/// Modes 1, 2 and 4 pause the player and fade out with the same number as the fade tag;
		/// modes 3 and 5 do nothing.
		/// </summary>
		public void change_mode(int mode)
		{
			switch (mode)
			{
				case 1:
					player.paused = true;
					gui.fade_out(2.0f, 1);
					break;
				case 2:
					player.paused = true;
					gui.fade_out(2.0f, 2);
					break;
				case 3:
					break;
				case 4:/* new floor */
					player.paused = true;
					gui.fade_out(2.0f, 4);
					break;
				case 5:/* new floor */
					break;
			}
		}

		/// <summary>
		/// param 1 or 2 changes floor, then fades in with tag 3, which unpauses the player. param 4
		/// moves to the player's teleport target and fades in with tag 5, which calls set_tp_mode.
		/// Tag 0, used by reset_gui, matches no case.
		/// </summary>
		private void Gui_on_fade_finish(int param)
		{
			switch (param)
			{
				case 1:/* go down */
					dungeon.go_down();
					set_ambient(Dungeon.instance.CurrentFloor.BackgroundColor);
					gui.fade_in(2.0f, 3);
					break;
				case 2:/* go up */
					dungeon.go_up();
					set_ambient(Dungeon.instance.CurrentFloor.BackgroundColor);
					gui.fade_in(2.0f, 3);
					break;
				case 3:
					player.paused = false;
					break;
				case 4:/* teleport */
					dungeon.go(player.TPDestID, player.TPDestX, player.TPDestY);
					gui.fade_in(2.0f, 5);
					break;
				case 5:
					player.set_tp_mode(2, -1, 0, 0);
					break;
			}
		}

		public int create_dungeon()
		{
			// Replaces any earlier dungeon and returns the count that the new dungeon reports.
			dungeon = new Dungeon();
			return dungeon.get_floor2created_count();
		}
		public void create_floor(int id)
		{
			dungeon.create_a_floor(id);
		}

		/// <summary>
		/// Needs create_dungeon to have run first, since it selects floor 0 of the dungeon field.
		/// </summary>
		public void start_new_game(int id = 0)
		{
			// Input is held off while the kit is built and released once ingame is set.
			controller.no_action = true;

			ItemType.create_types();
			Recipe.create_recipes();

			turn_manager = new TurnManager();

			dungeon.select_floor(0);

			player = new Player(id);

			// Passes discovered a TrollBit of size 256 with only index 0 set.
			TrollBit bit = new TrollBit(256);
			bit[0] = true;
			dungeon.CurrentFloor.discovered(bit);

			// The pushes with ref it set it to the item added, which the next lines use, equip or
			// remove.
			Item it = null;
			WinShortcut win_shortcut = new WinShortcut();
			gui.next_shortcut = win_shortcut;
			gui.rmv_control_by_name(win_shortcut.Name);
			gui.add_control_by_name(win_shortcut.Name, win_shortcut);
			player.Bag.push("tool_scroll01", 20);
			player.Bag.push("tool_pen01", 1);
			player.Bag.push("reag_bp", 5);
			player.Bag.push("reag_bm", 5);
			player.Bag.push("reag_ga", 5);
			player.Bag.push("reag_gs", 5);
			player.Bag.push("reag_mr", 5);
			player.Bag.push("reag_ns", 5);
			player.Bag.push("reag_ss", 5);
			player.Bag.push("reag_sa", 5);
			it = null;
			player.Bag.push("pot_heal01", 5, ref it);
			win_shortcut.set_item(0, it);

			// Each recipe item is used straight away and then taken out of the bag, so none is
			// left there.
			player.Bag.push("recipe_spell02", 1, ref it);
			it.use();
			player.Bag.remove(it);

			player.Bag.push("recipe_spell03", 1, ref it);
			it.use();
			player.Bag.remove(it);

			player.Bag.push("recipe_spell04", 1, ref it);
			it.use();
			player.Bag.remove(it);

			player.Bag.push("recipe_spell06", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_spell07", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_spell08", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_spell09", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_spell10", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_spell12", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_spell15", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_spell16", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("recipe_pot_heal01", 1, ref it);
			it.use();
			player.Bag.remove(it);
			player.Bag.push("seed_redapple01", 2);
			player.Bag.push("lamp00", 1);
			player.Bag.push("ring00", 1);
			player.Bag.push("ring01", 1);
			player.Bag.push("ring02", 1);
			player.Bag.push("ring03", 1);
			player.Bag.push("ring04", 1);
			player.Bag.push("ring05", 1, ref it);
			// Equipped items are removed from the bag after equip.
			player.equip(it);
			player.Bag.remove(it);
			player.Bag.push("bot_empty01", 1);
			player.Bag.push("bot_empty01", 1);
			player.Bag.push("bot_water01", 5);
			// The PadLeft call turns 2 into "02", giving "armor02_Q2".
			player.Bag.push("armor" + 2.ToString().PadLeft(2, '0') + "_Q2", 1, ref it);
			player.equip(it);
			player.Bag.remove(it);
			// Classes 1 and 4 get the wps1 and rwps0 pair; every other id gets wps0 and rwps1.
			if (id == 1 || id == 4)
			{
				player.Bag.push("wps1_" + 2.ToString().PadLeft(2, '0') + "_Q2", 1, ref it);
				player.equip(it);
				player.Bag.remove(it);
				player.Bag.push("rwps0_" + 2.ToString().PadLeft(2, '0') + "_Q2", 1, ref it);
				player.equip(it);
				player.Bag.remove(it);
			}
			else
			{
				player.Bag.push("wps0_" + 2.ToString().PadLeft(2, '0') + "_Q2", 1, ref it);
				player.equip(it);
				player.Bag.remove(it);
				player.Bag.push("rwps1_" + 2.ToString().PadLeft(2, '0') + "_Q2", 1, ref it);
				player.equip(it);
				player.Bag.remove(it);
			}

			set_ambient(Dungeon.instance.CurrentFloor.BackgroundColor);
			win_shortcut.set_mode(0);
			gui.ask_start_game(id);

			ingame = true;
			controller.no_action = false;

			SoundLibrary.play_song("explorecave", 1.0f, 0.0f, 0.0f);

			player.Bag.sort_by_type();

			// Forces a full collection and waits for finalizers once setup is done.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		public void stop_game()
		{
			// Clearing the dungeon stops the dungeon work in update, which checks
			// Dungeon.instance.
			Dungeon.instance = null;
			Control win_death = Gui.instance["windeath"];
			((Window)win_death).show_dialog();
		}

		public void reset_gui()
		{
			gui = new GuiGame();
			// Every new HUD is connected to Gui_on_fade_finish, so fades started on it lead back
			// to this scene.
			gui.on_fade_finish += new Gui.d_fade_finish(Gui_on_fade_finish);
			gui.fade_in(1.0f, 0);
		}

		public void reset_light()
		{
			// The old light map is released here: left to the finalizer, MonoGame would block it on
			// this thread, while start_game and start_new_game wait for the finalizers.
			light_system.release();
			light_system = new LightSystem();
			light_system.ambient = Color.FromNonPremultiplied(40, 40, 40, 255);
		}
	}
}
