/*
 * Shows the player's four combat stats, six attributes and a pool of points to spend, and lets the
 * player move points into attributes with plus and minus buttons or the keyboard. update()
 * rebuilds every row from Player.instance on each call and shows the buttons only while the
 * committed pool is above zero. Each button press changes tentative values through add_tempo.
 * Apply then commits them with apply_tempo, or Cancel rolls them back with cancel_tempo, and both
 * recompute the player with calcul_me.
 */
namespace welleren.soulsrescue.roguelike.gui {
	using welleren.soulsrescue.roguelike.life;
	using welleren.troll;
	using welleren.troll.gui;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Input;

	class WinHero:Window {

		/// <summary>
		/// Rows share one index across the label and button arrays: 0-3 are stats, 4-9 attributes
		/// and 10 the pool, so only 11 of the 20 slots are used and buttons exist only on rows 4-9.
		/// </summary>
		Label[] labels_title;
		Label[] labels_value;

		Button bapply;
		Button bcancel;

		string[] attr_keys;
		string[] attr_names;

		string[] stat_keys;
		string[] stat_names;

		ButtonImage[] button_plus;
		ButtonImage[] button_minus;

		/// <summary>
		/// Attribute row under keyboard selection, kept in 0..5 and added to bstart to reach the
		/// array row.
		/// </summary>
		int sel_idx;
		/// <summary>
		/// First attribute slot, equal to the number of combat stat rows (stat_keys has four
		/// entries).
		/// </summary>
		int bstart;
		/// <summary>
		/// Recomputed in every update(); it gates both button visibility and the keyboard handling
		/// in action().
		/// </summary>
		bool tospend;

		ToolTip tooltip;

		public WinHero() : base(true) {

			labels_title = new Label[20];
			labels_value = new Label[20];


			// attr_keys and attr_names must stay the same length and order, since labels index
			// attr_names by position and the tooltip switches on that position.
			attr_keys = new string[] { "str", "dex", "int", "def", "will", "cons" };
			attr_names = new string[] { "Strength", "Dextirity", "Intelligence", "Defence", "Willpower", "Constitution" };

			stat_keys = new string[] { "atk", "atk_ranged", "ac", "life" };
			stat_names = new string[] { "Attack", "Ranged Attack", "Armor Class", "Life Point(max)" };

			button_plus = new ButtonImage[20];
			button_minus = new ButtonImage[20];
			sel_idx = 0;
			// Must match stat_keys.Length, or keyboard selection and highlighting land on the wrong
			// rows.
			bstart = 4;
			tospend = false;
			tooltip = null;

			Name = "hero";
			mode_system = false;
			Title = "Hero";
			LayerID = 2;
			CloseButton = false;
			Location = new PointF( Troll.UIWidth / 2 + 16, 32);
			Size = new SizeF(180,208);

			Label l;

			int lx = 90;
			// Value column starts at 114: the 90-wide title column, a 2-pixel margin and 22 of
			// spacing.
			int bx = 2 + lx + 22;
			int py = 24;
			int row = 0;
			foreach (string key in stat_keys) {

				labels_title[row] = l = new Label(stat_names[row], 2, py, lx, 8, 12);
				l.Visible = false;
				add_child(l);

				labels_value[row] = l = new Label("", bx, py, 24, 8, 12);
				l.Visible = false;
				add_child(l);
				py += 10;
				row++;
			}

			// gap
			py += 20;

			int i = 0;
			foreach (string key in attr_keys) {

				labels_title[row] = l = new Label(attr_names[i], 2, py, lx, 8, 12);
				l.Visible = false;
				l.gotover += L_gotover;
				l.lostover += L_lostover;
				// Position in attr_keys, used by L_gotover to pick the tooltip text.
				l.id1 = i;
				add_child(l);

				labels_value[row] = l = new Label("", bx, py, 24, 8, 12);
				l.Visible = false;
				add_child(l);

				ButtonImage b;
				// Plus sits 64 right of the value column and minus 80, both on the same row as
				// their attribute.
				button_plus[row] = b = new ButtonImage(bx + 8 * 8, py, Sprite.get_m("gui.button_plus"));
				b.Visible = false;
				b.mousedown += B_mousedown;
				b.id1 = 1; // modif pts+1
				add_child(b);

				button_minus[row] = b = new ButtonImage(bx + 10 * 8, py, Sprite.get_m("gui.button_minus"));
				b.Visible = false;
				b.mousedown += B_mousedown;
				b.id1 = -1; // modif pts-1
				add_child(b);

				py += 10;
				row++;
				i++;
			}

			// gap
			py += 20;

			// Row 10 holds the remaining points, with no buttons.
			labels_title[row] = l = new Label("Points to spend", 2, py, lx, 8, 12);
			l.Visible = false;
			add_child(l);

			labels_value[row] = l = new Label("", bx, py, 24, 8, 12);
			l.Visible = false;
			add_child(l);
			row++;

			int buttonx = 10 * 8;
			// Apply is placed one button width left of Cancel, both 20 above the bottom edge h and
			// ending 4 before w.
			bapply = new Button("[E]Apply", (int)w - 4 - buttonx * 2, (int)h - 20, buttonx, 16);
			bcancel = new Button("[Esc]Cancel", (int)w - 4 - buttonx, (int)h - 20, buttonx, 16);

			add_child(bapply);
			add_child(bcancel);

			// Hidden until B_mousedown moves a point, and hidden again by either Apply or Cancel.
			bapply.Visible = bcancel.Visible = false;

			bapply.click += Bapply_click;
			bcancel.click += Bcancel_click;

			tooltip = new ToolTip(false);
			add_child(tooltip);
		}

		/// <summary>
		/// One tooltip is shared by all attribute labels; leaving any of them hides it.
		/// </summary>
		void L_lostover(Control control) {
			tooltip.hide();
		}

		/// <summary>
		/// The second text line is filled only for Strength and Dexterity; other attributes pass an
		/// empty string.
		/// </summary>
		void L_gotover(Control control) {
			string s = "";
			string x = "";
			switch (control.id1) {
			case 0: //str
				s = "Strength, better use of :";
				x = "swords, maces, axes, crossbows";
				break;

			case 1: //dex
				s = "Dextirity, better use of :";
				x = "daggers, bows";
				break;

			case 2: // int
				s = "Intelligence, better use of any spell";
				break;

			case 3: // def
				s = "Defense, better use of any armor";
				break;

			case 4: // will
				s = "Willpower, -not done yet-";
				break;

			case 5: // cons
				s = "Constitution, more points, more health";
				break;
			}

			tooltip.set_text(s, x, "");
			tooltip.show(control);
		}

		public override void update() {
			Player p = Player.instance;
			Attribut pspend = p["pspend"];
			int row = 0;
			string ac;
			Attribut d = null;

			Label l;

			// Tests the committed Value, not Tempo, so the buttons stay shown after every pending
			// point is spent and minus can still take points back.
			tospend = pspend.Value > 0;

			// Clear color
			for (int k = bstart; k < bstart + 6; k++)
				labels_title[k].ForeColor = labels_title[k].default_text_color;

			// Color label select
			if (tospend && WinFocused == this)
				labels_title[bstart+sel_idx].ForeColor = Color.White;

			foreach (string key in stat_keys) {
				d = p[key];
				l = labels_title[row];
				l.Visible = true;

				l = labels_value[row];
				// Life shows its maximum; every other row shows the tentative Tempo value.
				if (key == "life")
					l.Text = d.Max.ToString();
				else
					l.Text = d.Tempo.ToString();

				l.Visible = true;
				row++;
			}

			foreach (string key in attr_keys) {
				d = p[key];
				l = labels_title[row];
				l.Visible = true;

				l = labels_value[row];
				l.Text = d.Tempo.ToString();
				l.Visible = true;

				// White marks a pending change (Tempo differs from Value); magenta marks an
				// attribute with a non-zero Bonus and no pending change.
				if (d.Tempo != d.Value)
					l.ForeColor = Color.White;
				else if (d.Bonus != 0)
					l.ForeColor = Color.FromNonPremultiplied(255, 0, 255, 255);
				else
					l.ForeColor = l.default_text_color;

				if (tospend) {
					ButtonImage bp = button_plus[row];
					bp.Visible = true;
					// The key stored in tag is what B_mousedown uses to find the attribute.
					bp.tag = key;

					bp = button_minus[row];
					bp.Visible = true;
					bp.tag = key;
				} else {
					ButtonImage bp = button_plus[row];
					bp.Visible = false;

					bp = button_minus[row];
					bp.Visible = false;
				}

				row++;
			}

			ac = "pspend";

			d = p[ac];
			l = labels_title[row];
			l.Visible = true;
			l = labels_value[row];
			// Tempo here is what is left after pending changes, e.g. Value 3 with two points
			// placed shows 1.
			l.Text = d.Tempo.ToString();
			l.Visible = true;
			if (tospend)
				l.ForeColor = Color.White;
			else
				l.ForeColor = l.default_text_color;

			if (WinFocused == this) {
				BorderColor = border_color_default;
			} else {
				BorderColor = border_color_dark;
			}

			// Base update runs after the labels are set.
			base.update();
		}

		// control= button -, +
		void B_mousedown(Control control, int x, int y, int button) {
			// id1 is +1 for plus and -1 for minus; the attribute and the pool move in opposite
			// directions, so their tentative sum is unchanged.
			Player p = Player.instance;
			ButtonImage b = control as ButtonImage;

			if (b.tag == null)
				return;

			// Ajout de pts
			if (b.id1 > 0 && p["pspend"].Tempo <= 0)
				return;

			string ac = b.tag.ToString();

			// remove
			if (b.id1 < 0 && p[ac].Tempo -1 < p[ac].Value)
				return;

			p[ac].add_tempo(b.id1);

			// calcul_me runs after the attribute changes and before the pool is adjusted.
			p.calcul_me();
			p["pspend"].add_tempo(-b.id1);

			bapply.Visible = true;
			bcancel.Visible = true;
		}

		/// <summary>
		/// Commits all six attributes and the points pool together; the list must match
		/// attr_keys plus "pspend".
		/// </summary>
		void Bapply_click(Control control, int button) {
			bcancel.Visible = false;
			bapply.Visible = false;
			Player p = Player.instance;

			p["str"].apply_tempo();
			p["dex"].apply_tempo();
			p["int"].apply_tempo();
			p["def"].apply_tempo();
			p["will"].apply_tempo();
			p["cons"].apply_tempo();
			p["pspend"].apply_tempo();

			p.calcul_me();
		}

		/// <summary>
		/// Rolls back every pending change on the six attributes and the pool, then hides both
		/// buttons.
		/// </summary>
		void Bcancel_click(Control control, int button) {

			bcancel.Visible = false;
			bapply.Visible = false;
			Player p = Player.instance;

			p["str"].cancel_tempo();
			p["dex"].cancel_tempo();
			p["int"].cancel_tempo();
			p["def"].cancel_tempo();
			p["will"].cancel_tempo();
			p["cons"].cancel_tempo();
			p["pspend"].cancel_tempo();

			p.calcul_me();
		}

		public override void action(int actionid) {
			// Each direction accepts two action ids. Right and left go through B_mousedown, so the
			// keyboard follows the same limits as the mouse. Up and down wrap the selection
			// between 0 and 5.
			if (tospend && WinFocused == this) {
				switch (actionid) {
				case 500:
				case 1700: // up
					sel_idx--;
					if (sel_idx < 0)
						sel_idx = 5;
					break;

				case 501:
				case 1701: // right
					if (button_plus[bstart + sel_idx].Visible)
						B_mousedown(button_plus[bstart + sel_idx], 0, 0, 0);
					break;

				case 502:
				case 1702: // down
					sel_idx++;
					if (sel_idx > 5)
						sel_idx = 0;
					break;

				case 503:
				case 1703: // left
					if (button_minus[bstart + sel_idx].Visible)
						B_mousedown(button_minus[bstart + sel_idx], 0, 0, 0);
					break;

				case 550: // confirm
					if (bapply.Visible) {
						Bapply_click(bapply, 0);
					}
					break;

				// While changes are pending, close cancels them first; otherwise it hides the
				// window registered as "inventory".
				case 9999: // close
					if (bcancel.Visible) {
						Bcancel_click(bcancel, 0);
					} else {
						WinInventory inv = (WinInventory)gui["inventory"];
						inv.hide();
					}
					break;
				}
			} else {
				switch (actionid) {
				case 9999: // close
					WinInventory inv = (WinInventory)gui["inventory"];
					inv.hide();
					break;
				}

			}
		}

		public override void show_dialog() {
			// Title is rebuilt from the player's name and committed level each time the dialog
			// opens.
			Title = Player.instance.Name + " level " + Player.instance["level"].Value;
			base.show_dialog();
		}

	}
}
