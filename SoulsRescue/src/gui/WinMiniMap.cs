/*
 * Draws the discovered cells of the current dungeon floor into a 128x128 render target whose
 * texture is shown through a translucent Image anchored at the top right of the UI. update_map
 * redraws only when the given cell differs from the last one drawn, or when forced. At Troll.scale
 * 1 it switches to update_map_small, which draws one pixel per cell in flat colours and fits the
 * used part of the floor into the target. Otherwise it draws 3x3 sprites around the player.
 * savepng renders each non-null floor in full at 3 pixels per cell into a separate target and
 * writes it as a PNG under screenshots/.
 */
namespace welleren.soulsrescue.roguelike.gui {
	using System;
	using System.IO;
	using welleren.soulsrescue.roguelike.life;
	using welleren.soulsrescue.roguelike.zone;
	using welleren.troll;
	using welleren.troll.gui;
	using Microsoft.Xna.Framework;

	class WinMiniMap:Window {
		Image map;
		/// <summary>
		/// rt receives the drawing, and sb is refilled and drawn into it on every redraw; tile is a
		/// scratch reference replaced for each sprite.
		/// </summary>
		RenderTarget rt;
		SpriteBuffer sb;
		Sprite tile;

		Color back_color;
		Color dooropen_color;

		SpriteModel sm_white;
		SpriteModel sm_back;
		SpriteModel sm_player;
		SpriteModel sm_tp;
		SpriteModel sm_stairdown;
		SpriteModel sm_stairup;
		SpriteModel sm_dooropen_v;
		SpriteModel sm_dooropen_h;
		SpriteModel sm_doorclose_v;
		SpriteModel sm_doorclose_h;
		SpriteModel sm_borderup;
		SpriteModel sm_borderdown;
		SpriteModel sm_borderleft;
		SpriteModel sm_borderright;
		SpriteModel sm_item;
		/// <summary>
		/// Last centre drawn; starting at -1 means the first position always differs.
		/// </summary>
		int oldx;
		int oldy;

		public WinMiniMap(bool action = true) : base(true) {
			Name = "minimap";
			LayerID = 0;

			map = null;
			rt = null;
			sb = null;
			tile = null;
			// Flat colours used only by update_map_small, for the cell background and for open
			// doors.
			back_color = Color.FromNonPremultiplied(54, 47, 45, 255);
			dooropen_color = Color.FromNonPremultiplied(108, 94, 90, 255);

			sm_white = Sprite.get_m("gui.white");
			sm_back = Sprite.get_m("gui.map_back");
			sm_player = Sprite.get_m("gui.map_player");
			sm_tp = Sprite.get_m("gui.map_tp");
			sm_stairdown = Sprite.get_m("gui.map_stairdown");
			sm_stairup = Sprite.get_m("gui.map_stairup");
			sm_dooropen_v = Sprite.get_m("gui.map_dooropen_v");
			sm_dooropen_h = Sprite.get_m("gui.map_dooropen_h");
			sm_doorclose_v = Sprite.get_m("gui.map_doorclose_v");
			sm_doorclose_h = Sprite.get_m("gui.map_doorclose_h");
			sm_borderup = Sprite.get_m("gui.map_borderup");
			sm_borderdown = Sprite.get_m("gui.map_borderdown");
			sm_borderleft = Sprite.get_m("gui.map_borderleft");
			sm_borderright = Sprite.get_m("gui.map_borderright");
			sm_item = Sprite.get_m("gui.map_item");

			oldx = -1;
			oldy = -1;

			mouse_marge_b = 0f;
			Size = new SizeF(128, 128);
			// Anchored to the top-right corner of the UI.
			Location = new PointF(Troll.UIWidth - Size.w, 0);
			background = false;
			border = false;
			ShowTitle = false;
			TitleBackground = false;
			CloseButton = false;

			map = new Image();
			map.Size = new SizeF(128, 128);
			map.Location = new PointF(0, 0);
			add_child(map);

			Visible = true;

			rt = new RenderTarget(128, 128, Troll.shader_2DBasic);
			rt.clear_color = Color.Transparent;

			sb = new SpriteBuffer(4096);
			sb.set_shader(Troll.shader_2DBasic);

			// Wrapping the render target's own texture means whatever is drawn into rt appears in
			// the Image without copying; alpha 200 makes it slightly see-through.
			var t = new TrollTexture(rt.Texture);
			var sm = new SpriteModel(t, 0, 0, 128, 128);

			map.set_image(sm);
			map.set_color(Color.FromNonPremultiplied(255, 255, 255, 200));

			Player pl = Player.instance;
			// Forced so the map is filled as soon as the window exists.
			update_map(pl.CX, pl.CY, true);
		}

		public void update_map(int cx, int cy, bool force = false) {

			Title = Dungeon.instance.CurrentFloor.name;

			if (Troll.scale == 1) {
				update_map_small(cx, cy, force);
				return;
			}

			// Same cell and no force means the previous picture is kept.
			if (oldx != cx || oldy != cy) {
				oldx = cx;
				oldy = cy;
			} else if (!force)
				return;

			sb.set_projection(rt.projection);
			sb.begin();
			bool[] si = new bool[4];

			int w = Dungeon.instance.w;
			int h = Dungeon.instance.h;

			// Scans 20 cells each way around the centre, clipped to the floor bounds.
			for (int j = cy - 20; j <= cy + 20; j++) {
				if (j < 0 || j > h - 1)
					continue;

				for (int i = cx - 20; i <= cx + 20; i++) {
					if (i < 0 || i > w - 1)
						continue;

					// Each cell is 3 pixels and column cx-15 maps to x 0, so the player lands at
					// 45; cx-20 maps to -15, so the leftmost five columns and top five rows fall
					// outside the target.
					int ii = (i - (cx - 15)) * 3;
					int jj = (j - (cy - 15)) * 3;

					Cell cell = Dungeon.instance.CurrentFloor[i, j];

					// Only discovered floor or door cells with void_alpha_goal of zero are drawn.
					if (cell.void_alpha_goal > 0)
						continue;

					if (cell.discovered == false)
						continue;

					if (!cell.floor && !cell.any_door)
						continue;

					tile = new Sprite(sm_back);
					tile.set_world_xy(ii, jj);
					tile.set_wh(3f, 3f);
					tile.scroll_linked = false;
					tile.update_all();
					sb.add(tile);

					// bordure
					for (int r = 0; r < 4; r++) {
						si[r] = false;
						if (cell.neighbors[r] == null) {
							si[r] = true;
							continue;
						}

						if (cell.neighbors[r].any_door == false && cell.neighbors[r].wall == true) {
							si[r] = true;
							continue;
						}
					}

					if (si[0] == true) {
						tile = new Sprite(sm_borderup);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}

					if (si[1] == true) {
						tile = new Sprite(sm_borderright);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}

					if (si[2] == true) {
						tile = new Sprite(sm_borderdown);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}

					if (si[3] == true) {
						tile = new Sprite(sm_borderleft);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}

					// Sprites are added in this order: background, borders, player, feature, item
					// marker.
					if (i == cx && j == cy) {
						tile = new Sprite(sm_player);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}

					// A cell shows at most one feature, chosen in the order teleport, stair down,
					// stair up, door; door sprites depend on Closed and Vertical.
					SpriteModel ss = null;
					if (cell.any_tp)
						ss = sm_tp;
					else if (cell.any_stair_down)
						ss = sm_stairdown;
					else if (cell.any_stair_up)
						ss = sm_stairup;
					else if (cell.door != null) {
						if (cell.door.Closed && cell.door.Vertical)
							ss = sm_doorclose_v;
						else if (cell.door.Closed && !cell.door.Vertical)
							ss = sm_doorclose_h;
						else if (!cell.door.Closed && cell.door.Vertical)
							ss = sm_dooropen_v;
						else if (!cell.door.Closed && !cell.door.Vertical)
							ss = sm_dooropen_h;
					}

					if (ss != null) {
						tile = new Sprite(ss);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}

					if (cell.get_items_count() > 0) {
						tile = new Sprite(sm_item);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}
				}
			}

			// The buffer is closed, then drawn inside the target's begin/end pair so it lands in
			// rt.
			sb.end();

			rt.begin();
			sb.draw();
			rt.end();
		}

		public void update_map_small(int cx, int cy, bool force = false) {

			Title = Dungeon.instance.CurrentFloor.name;

			if (oldx != cx || oldy != cy) {
				oldx = cx;
				oldy = cy;
			} else if (!force)
				return;

			sb.set_projection(rt.projection);
			sb.begin();
			bool[] si = new bool[4];

			int w = Dungeon.instance.w;
			int h = Dungeon.instance.h;

			// First pass finds the bounding box of floor and door cells over indices 0..127,
			// whether discovered or not; top and left start high and right and bottom start low,
			// so the first matching cell sets them.
			int top=127;
			int left = 127;
			int right = 0;
			int bottom = 0;
			for (int j = 0; j <= 127; j++) {
				for (int i = 0; i <= 127; i++) {
					Cell cell = Dungeon.instance.CurrentFloor[i, j];

					if (cell.floor || cell.any_door) {
						if (i < left)
							left = i;

						if (j < top)
							top = j;

						if (i > right)
							right = i;

						if (j > bottom)
							bottom = j;
					}
				}
			}

			for (int j = 0; j <= 127; j++) {

				for (int i = 0; i <= 127; i++) {

					// Shifts the picture so the rightmost used column lands at x 127 and the
					// topmost row at y 0, e.g. right 100 maps column 100 to 127 and top 5 maps row
					// 5 to 0.
					int ii = i + (127 - right);
					int jj = j - top;

					Cell cell = Dungeon.instance.CurrentFloor[i, j];

					if (cell.void_alpha_goal > 0)
						continue;

					if (cell.discovered == false)
						continue;

					if (!cell.floor && !cell.any_door)
						continue;

					// Every drawn cell first gets a background pixel in back_color.
					tile = new Sprite(sm_white);
					tile.set_world_xy(ii, jj);
					tile.set_wh(1, 1);
					tile.set_color(back_color);
					tile.scroll_linked = false;
					tile.update_all();
					sb.add(tile);

					SpriteModel ss = null;
					// Black means no feature, and the check below then skips the overlay; ss is
					// always the white sprite, tinted by c.
					Color c = Color.Black;

					ss = sm_white;
					if (cell.any_tp)
						c = Color.Blue;
					else if (cell.any_stair_down)
						c = Color.DarkCyan;
					else if (cell.any_stair_up)
						c = Color.Cyan;
					else if (cell.door != null) {
						if (cell.door.Closed)
							c = Color.LightGray;
						else
							c = dooropen_color;
					}

					if (ss != null && c != Color.Black) {
						tile = new Sprite(ss);
						tile.set_world_xy(ii, jj);
						tile.set_wh(1, 1);
						tile.scroll_linked = false;
						tile.set_color(c);
						tile.update_all();
						sb.add(tile);
					}

					// Items are marked yellow and the player red, the player added last.
					if (cell.get_items_count() > 0) {
						tile = new Sprite(sm_white);
						tile.set_world_xy(ii, jj);
						tile.set_wh(1, 1);
						tile.set_color(Color.Yellow);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}

					if (i == cx && j == cy) {
						tile = new Sprite(sm_white);
						tile.set_color(Color.Red);
						tile.set_world_xy(ii, jj);
						tile.set_wh(1, 1);
						tile.scroll_linked = false;
						tile.update_all();
						sb.add(tile);
					}
				}
			}

			sb.end();
			rt.begin();
			sb.draw();
			rt.end();
		}

		/// <summary>
		/// ix counts only non-null floors, so files are numbered 1, 2, 3… with no gaps for null
		/// entries.
		/// </summary>
		public void savepng() {
			int ix = 0;

			foreach (MapBase mb in Dungeon.instance.floors) {
				if (mb == null)
					continue;

				ix++;
				save_a_map(mb, ix);
			}
		}

		void save_a_map(MapBase floor, int id = 0) {
			int w = Dungeon.instance.w;
			int h = Dungeon.instance.h;

			// Separate target and buffer sized for the whole floor at 3 pixels per cell, so the
			// on-screen minimap is untouched.
			RenderTarget mrt = new RenderTarget(w * 3, h * 3, Troll.shader_2DBasic);
			mrt.clear_color = Color.Transparent;
			SpriteBuffer msb = new SpriteBuffer(10000);
			msb.set_shader(Troll.shader_2DBasic);

			var t = new TrollTexture(mrt.Texture);

			Player pl = Player.instance;

			msb.set_projection(mrt.projection);
			msb.begin();
			bool[] si = new bool[4];

			// The player marker is placed at the current player cell on every floor saved.
			int cx = pl.CX;
			int cy = pl.CY;

			for (int j = 0; j < h; j++) {

				for (int i = 0; i < w; i++) {
					if (i < 0 || i > w - 1)
						continue;
					int ii = i * 3;
					int jj = j * 3;

					Cell cell = floor[i, j];

					// Unlike the on-screen map, discovery and void_alpha_goal are not checked, so
					// every floor or door cell is drawn.
					if (!cell.floor && !cell.any_door)
						continue;

					tile = new Sprite(sm_back);
					tile.set_world_xy(ii, jj);
					tile.set_wh(3f, 3f);
					tile.scroll_linked = false;
					tile.update_all();
					msb.add(tile);

					// bordure
					for (int r = 0; r < 4; r++) {
						si[r] = false;
						if (cell.neighbors[r] == null) {
							si[r] = true;
							continue;
						}

						if (cell.neighbors[r].any_door == false && cell.neighbors[r].wall == true) {
							si[r] = true;
							continue;
						}
					}

					if (si[0] == true) {
						tile = new Sprite(sm_borderup);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						msb.add(tile);
					}

					if (si[1] == true) {
						tile = new Sprite(sm_borderright);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						msb.add(tile);
					}

					if (si[2] == true) {
						tile = new Sprite(sm_borderdown);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						msb.add(tile);
					}

					if (si[3] == true) {
						tile = new Sprite(sm_borderleft);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						msb.add(tile);
					}

					if (i == cx && j == cy) {
						tile = new Sprite(sm_player);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						msb.add(tile);
					}

					SpriteModel ss = null;
					if (cell.any_tp)
						ss = sm_tp;
					else if (cell.any_stair_down)
						ss = sm_stairdown;
					else if (cell.any_stair_up)
						ss = sm_stairup;
					else if (cell.door != null) {
						if (cell.door.Closed && cell.door.Vertical)
							ss = sm_doorclose_v;
						else if (cell.door.Closed && !cell.door.Vertical)
							ss = sm_doorclose_h;
						else if (!cell.door.Closed && cell.door.Vertical)
							ss = sm_dooropen_v;
						else if (!cell.door.Closed && !cell.door.Vertical)
							ss = sm_dooropen_h;
					}

					if (ss != null) {
						tile = new Sprite(ss);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						msb.add(tile);
					}

					if (cell.get_items_count() > 0) {
						tile = new Sprite(sm_item);
						tile.set_world_xy(ii, jj);
						tile.set_wh(3f, 3f);
						tile.scroll_linked = false;
						tile.update_all();
						msb.add(tile);
					}
				}
			}

			msb.end();
			mrt.begin();
			msb.draw();
			mrt.end();

			// The folder is created if absent before writing.
			if (!Directory.Exists("screenshots/"))
				Directory.CreateDirectory("screenshots/");

			DateTime d = DateTime.Now;
			string date = "";
			// With date empty the name becomes, for id 1, screenshots/map__1.png.
			TrollTexture.savePNG("screenshots/map_" + date + "_" + id + ".png", mrt.Texture);

			// Both the buffer and the target are released after saving.
			msb.release();
			mrt.release();
			mrt = null;
		}
	}
}
