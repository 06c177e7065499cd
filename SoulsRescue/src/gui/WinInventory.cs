/*
 * Runs the player's bag window. It holds an item grid bound to the bag, a gold/silver/copper
 * readout, and Recycle, Drop and action buttons. These buttons work on the item held on the cursor
 * or, failing that, the one selected in the grid. update decides each frame whether the buttons
 * show and what the action button says. action routes input ids to a focused child recipe or hero
 * window, to grid navigation and the button handlers, or to a mode that puts the item into one of
 * eight shortcut slots. hide returns any cursor item to its source list and closes the child
 * windows.
 */
using System;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.zone;

namespace welleren.soulsrescue.roguelike.gui
{
    class WinInventory : Window
    {
        Button bRecycle, bDrop, bAction;
        /// <summary>
        /// button_visible and old_selected let update rebuild the buttons only when visibility or
        /// the inspected item changes.
        /// </summary>
        bool button_visible = false;
        /// <summary>
        /// When false, update keeps all three buttons hidden and the 550 action id does nothing.
        /// </summary>
        bool any_action = false;
        Image iGold, iSilver, iCopper;
        Label lGold, lSilver, lCopper;

        ItemsListUI list_slots = null;

        Item old_selected = null;

        public WinInventory(bool action = true)
            : base(true)
        {
            this.Name = "inventory";
            mode = 2;
            this.any_action = action;

            this.Title = "Bag";
            this.LayerID = 2;

            mouse_marge_b = 8;

            int width = 258;
            int height = 163;

            // Places the window's right edge 16 pixels left of the screen centre, since the width
            // is subtracted from the midpoint.
            this.Location = new PointF((Troll.UIWidth / 2) - 16 - width, 32);
            this.Size = new SizeF(width, height);

            iGold = new Image(Sprite.get_m("items.goldcoin00"));
            iGold.Location = new PointF(4, this.Size.h - 20);
            iGold.Size = new SizeF(16, 16);
            this.add_child(iGold);
            // Each label sits right of its coin icon and 2 pixels lower. All three labels use
            // iGold's Y and height, which match the other icons because every icon is placed at
            // the same height and size.
            lGold = new Label("0", (int)iGold.R, (int)iGold.Y + 2, 32, (int)iGold.H,  10);
            this.add_child(lGold);

            iSilver = new Image(Sprite.get_m("items.silvercoin00"));
            iSilver.Location = new PointF(52, this.Size.h - 20);
            iSilver.Size = new SizeF(16, 16);
            this.add_child(iSilver);
            lSilver = new Label("0", (int)iSilver.R, (int)iGold.Y + 2, 32, (int)iGold.H,  10);
            this.add_child(lSilver);

            iCopper = new Image(Sprite.get_m("items.coppercoin00"));
            iCopper.Location = new PointF(84, this.Size.h - 20);
            iCopper.Size = new SizeF(16, 16);
            this.add_child(iCopper);
            lCopper = new Label("0", (int)iCopper.R, (int)iGold.Y + 2, 32, (int)iGold.H,  10);
            this.add_child(lCopper);
            
            int bw = 64;
            // Centres three 64-pixel buttons with 4-pixel gaps. If w is the 258 set above, x1 is
            // 129 - 32 - 4 - 64 = 29, so Drop starts at 97 and Action at 165, and the middle
            // button is centred on 129.
            int x1 = (int)(this.w / 2) - (bw / 2) - 4 - bw;
            bRecycle = new Button("[Z]Recycle", x1, height - 8, bw, 16);
            bRecycle.click += bRecycle_click;
            bRecycle.Visible = false;
            this.add_child(bRecycle);

            bDrop = new Button("[U]Drop", (int)bRecycle.R + 4, height - 8, bw, 16);
            bDrop.click += bDrop_click;
            bDrop.Visible = false;
            this.add_child(bDrop);

            bAction = new Button("Eat", (int)bDrop.R + 4, height - 8, bw, 16);
            bAction.click += bAction_click;
            bAction.Visible = false;
            this.add_child(bAction);

            ItemsListUI items = new ItemsListUI(Player.instance.Bag, 10);
            items.Location = new PointF(4, 18);
            this.add_child(items);
            list_slots = items;

            // Both child windows are created here but are attached to a parent only by
            // set_winchildren.
            winrecipes = new WinRecipe2();
            winhero = new WinHero();

            b_az = new ButtonImage(width-32, 4, Sprite.get_m("gui.button_az"));
            // The button sorts the bag itself by type, and the grid shows the new order.
            b_az.mousedown += B_az_mousedown;
            this.add_child(b_az);
        }

        void B_az_mousedown(Control control, int x, int y, int button)
        {
            Player.instance.Bag.sort_by_type();
        }

        /// <summary>
        /// Uses the current item through its item type's own use() and updates the stack from the
        /// result.
        /// </summary>
        void bAction_click(Control control, int buttons)
        {
            GuiGame g = (GuiGame)gui;

            Item item = null;
            bool iscursor = true;

            // The cursor item wins over the grid selection, and the other handlers repeat this
            // choice. iscursor records which one was taken, so only a grid pick clears the grid
            // selection.
            if (g.CursorItem != null)
                item = g.CursorItem;
            else if (list_slots.SelectedItem != null)
            {
                item = list_slots.SelectedItem;
                iscursor = false;
            }

            if (item == null)
                return;

            // A result of 1 consumes one unit and, once the quantity reaches 0 or below, releases
            // the cursor and the grid selection. A result of 2 releases them without touching the
            // quantity. Any other value leaves everything as it is.
            int r = item.use();

            if (r == 1)
            {
                item.Qty--;
                if (item.Qty <= 0)
                {
                    g.CursorItem = null;
                    if (!iscursor && list_slots.SelectedItem != null)
                        list_slots.clear_selection();
                }
            }
            else if (r == 2)
            {
                g.CursorItem = null;
                if (!iscursor && list_slots.SelectedItem != null)
                    list_slots.clear_selection();
            }
        }

        void bDrop_click(Control control, int buttons)
        {
            GuiGame g = (GuiGame)gui;

            Item item = null;
            bool iscursor = true;

            if (g.CursorItem != null)
                item = g.CursorItem;
            else if (list_slots.SelectedItem != null)
            {
                item = list_slots.SelectedItem;
                iscursor = false;
            }

            if (item == null)
                return;

            // The item object goes to the loot of the player's cell with its full quantity. For
            // example, a stack of 5 drops as one pile of 5, not a single unit.
            Cell cell = Dungeon.instance[Player.instance.CX, Player.instance.CY];
            cell.push_loot(item);
            Log.print("█|c|8a8a8a█You drop: " + item.ItemType.Name + " x" + item.Qty);

            g.CursorItem = null;
            if (!iscursor && list_slots.SelectedItem != null)
                list_slots.clear_selection();

            // The cell items window reloads from the cell so the dropped stack shows there at
            // once.
            WinCellItems w = (WinCellItems)Gui.instance["cellitems"];
            w.get_from_cell();
        }

        void bRecycle_click(Control control, int buttons)
        {
            GuiGame g = (GuiGame)gui;

            Item item = null;
            bool iscursor = true;

            if (g.CursorItem != null)
                item = g.CursorItem;
            else if (list_slots.SelectedItem != null)
            {
                item = list_slots.SelectedItem;
                iscursor = false;
            }

            if (item == null)
                return;

            Log.print("█|c|ffffff█You recycle: " + item.ItemType.Name);

            if (item != null)
            {
                int qty = 1;
                // The item's quality sets the scrap yield: quality 3 gives 3 scrap, and a quality
                // of 0 or below still gives 1.
                if (item.ItemType.ItemDesc.quality > 0)
                    qty = item.ItemType.ItemDesc.quality;

                Item new_item = new Item(ItemType.get("scrap"), qty);
                Player.instance.Bag.push(new_item);
                // Each click recycles only one unit, so a stack of 3 takes three clicks. The
                // cursor and selection are released only when the quantity lands on exactly 0.
                item.Qty--;
            }
            if (item.Qty == 0)
            {
                g.CursorItem = null;
                if (!iscursor && list_slots.SelectedItem != null)
                    list_slots.clear_selection();
            }
        }

        /// <summary>
        /// A focused recipe or hero window receives every id. Otherwise the ids drive either
        /// shortcut mode or normal bag control.
        /// </summary>
        public override void action(int actionid)
        {
            if (WinFocused == winrecipes)
                winrecipes.action(actionid);
            else if (WinFocused == winhero)
                winhero.action(actionid);
            else
            {
                if (mode_short)
                {
                    // In shortcut mode, 550 and 1700 put the current item into the highlighted
                    // slot, while 1702 clears that slot. All three, and 9999, leave the mode and
                    // remove the highlight.
                    switch (actionid)
                    {
                        case 550:
                        case 1700:
                            set_shortcut(false);
                            stop_shortcut_select();
                            mode_short = false;
                            break;
                        case 1702:
                            set_shortcut(true);
                            stop_shortcut_select();
                            mode_short = false;
                            break;
                        case 9999:
                            mode_short = false;
                            stop_shortcut_select();
                            break;
                        // The slot index wraps over the eight slots 0..7, so stepping back from 0
                        // gives 7 and stepping forward from 7 gives 0.
                        case 1703:
                            mode_short = true;
                            short_idx--;
                            if (short_idx < 0) short_idx = 7;
                            key_shortcut_select();
                            break;
                        case 1701:
                            mode_short = true;
                            short_idx++;
                            if (short_idx > 7) short_idx = 0;
                            key_shortcut_select();
                            break;
                    }
                }
                else
                {

                    switch (actionid)
                    {
                        // Moves the grid selection by (dx, dy): 503 and 501 move along x, and 500
                        // and 502 move along y.
                        case 503:
                            list_slots.select_offset(-1, 0);
                            break;
                        case 501:
                            list_slots.select_offset(1, 0);
                            break;
                        case 500:
                            list_slots.select_offset(0, -1);
                            break;
                        case 502:
                            list_slots.select_offset(0, 1);
                            break;
                        case 550:
                            if (any_action)
                                bAction_click(bAction, 0);
                            break;
                        // These keys fire only while update has made their button visible. That
                        // needs this window focused, an item to act on and any_action set, and
                        // Recycle is also never shown for scrap.
                        case 1554:
                            if (bDrop.Visible)
                                bDrop_click(bDrop, 0);
                            break;
                        case 1557:
                            if (bRecycle.Visible)
                                bRecycle_click(bRecycle, 0);
                            break;
                        // The same two ids enter shortcut mode from normal mode and move the
                        // highlighted slot just as they do inside it.
                        case 1703:
                            mode_short = true;
                            short_idx--;
                            if (short_idx < 0) short_idx = 7;
                            key_shortcut_select();
                            break;
                        case 1701:
                            mode_short = true;
                            short_idx++;
                            if (short_idx > 7) short_idx = 0;
                            key_shortcut_select();
                            break;
                        // Ids 401..408 assign the current item straight to slots 0..7 without
                        // entering shortcut mode; for example, 403 gives slot 2.
                        case 401:
                        case 402:
                        case 403:
                        case 404:
                        case 405:
                        case 406:
                        case 407:
                        case 408:
                            short_idx = actionid - 401;
                            set_shortcut(false);
                            break;
                        // Here 9999 closes the window, whereas in shortcut mode it only leaves
                        // that mode.
                        case 9999:
                            hide();
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Attaches the recipe and hero windows to this window's parent, once each. It does nothing
        /// until this window has a parent.
        /// </summary>
        public void set_winchildren()
        {
            if (Parent != null && winrecipes.Parent == null)
                Parent.add_child(winrecipes);
            if (Parent != null && winhero.Parent == null)
                Parent.add_child(winhero);

        }

        /// <summary>
        /// Child 1 also opens the recipe window, child 2 the hero window, and any other value
        /// neither. Then this window takes focus with the first grid slot selected.
        /// </summary>
        public void show_dialog(int child)
        {
            if (child == 1)
            {
                winrecipes.show_dialog();
            }
            else if (child == 2)
            {
                winhero.show_dialog();
            }

            win_focus(true);
            list_slots.select_byid(0);

            WinShortcut w = Gui.instance["winshortcut"] as WinShortcut;
            // The shortcut bar hides its own selection while the bag is open, and hide shows it
            // again.
            w.show_selected(false);

            show_dialog();
        }

        public override void update()
        {
            GuiGame g = (GuiGame)gui;

            Item item = null;
            if (g.CursorItem != null)
                item = g.CursorItem;
            else if (list_slots.SelectedItem != null)
                item = list_slots.SelectedItem;

            bool item_changed = false;

            // item_changed forces a button refresh when the inspected item changes, even if
            // visibility itself stayed the same.
            if (old_selected != item)
            {
                item_changed = true;
                old_selected = item;
            }

            if (item == null)
            {
                button_visible = false;
            }
            else
            {
                button_visible = true;
            }

            if (!any_action)
                button_visible = false;

            if (WinFocused == this)
            {
                if ((bRecycle.Visible != button_visible) || item_changed)
                {
                    bRecycle.Visible = button_visible;
                    bDrop.Visible = button_visible;
                    bAction.Visible = button_visible;

                    // Scrap, identified by its recipe key, can't be recycled again.
                    if (item != null && item.ItemType.RecipeKey == "scrap")
                        bRecycle.Visible = false;

                    if (button_visible && item != null && item.Qty > 0)
                    {
                        // id2 carries the item's action as an int, and set_baction turns it into
                        // the button label and visibility.
                        bAction.id2 = (int)item.ItemType.Action;
                        set_baction();
                    }
                }
                BorderColor = border_color_default;
            }
            else
            {
                bRecycle.Visible = false;
                bDrop.Visible = false;
                bAction.Visible = false;
                BorderColor = border_color_dark;
            }


            Player pl = Player.instance;
            int copper = pl["copper"].iValue;
            // The purse is stored as copper only. For example, 123456 copper shows as 12 gold, 34
            // silver and 56 copper, at 100 copper per silver and 100 silver per gold.
            int gold = copper / 10000;
            int silver = (copper % 10000) / 100;
            int cop = copper % 100;

            lGold.Text = gold.ToString();
            lSilver.Text = silver.ToString();
            lCopper.Text = cop.ToString();

            base.update();
        }

        /// <summary>
        /// Only hides the coin readout. The money values are still recomputed in every update.
        /// </summary>
        public void hide_money()
        {
            iGold.Visible  = false;
            iSilver.Visible = false;
            iCopper.Visible = false;
            lGold.Visible = false;
            lSilver.Visible = false;
            lCopper.Visible = false;
        }

        /// <summary>
        /// Labels the action button from the action in id2. An action without a label gets empty
        /// text and no "[E]" prefix.
        /// </summary>
        void set_baction()
        {
            switch ((ItemType.EItemAction)bAction.id2)
            {
                case ItemType.EItemAction.eat:
                    bAction.Text = "Eat";
                    break;
                case ItemType.EItemAction.plant:
                    bAction.Text = "Plant";
                    break;
                case ItemType.EItemAction.use:
                    bAction.Text = "Use";
                    break;
                case ItemType.EItemAction.drink:
                    bAction.Text = "Drink";
                    break;
                case ItemType.EItemAction.learn:
                    bAction.Text = "Learn";
                    break;
                case ItemType.EItemAction.deploy:
                    bAction.Text = "Deploy";
                    break;
                case ItemType.EItemAction.equip:
                    bAction.Text = "Equip";
                    break;
                default:
                    bAction.Text = "";
                    break;
            }

            if(bAction.Text != "")
                bAction.Text = "[E]" + bAction.Text;

            // An id2 of 0 hides the button even after update made it visible.
            if (bAction.id2 == 0)
                bAction.Visible = false;
            else
                bAction.Visible = true;
        }

        public override void hide()
        {
            Item i = ((GuiGame)Gui.instance).CursorItem;
            if (i != null)
            {
                // The held item is pushed back into the list it came from, so it doesn't stay on
                // the cursor once the window is closed.
                i.source_list.push(i);
                ((GuiGame)Gui.instance).CursorItem = null;
            }

            if (winrecipes.Visible)
                winrecipes.hide();

            if (winhero.Visible)
                winhero.hide();

            WinShortcut w = Gui.instance["winshortcut"] as WinShortcut;
            w.show_selected(true);

            base.hide();
        }

        /// <summary>
        /// mode_short stays true while input moves a highlighted shortcut slot. short_idx, always
        /// in 0..7, keeps its value between uses.
        /// </summary>
        bool mode_short = false;
        int short_idx = 0;
        ButtonImage b_az = null;

        /// <summary>
        /// Zooms the shortcut bar on slot short_idx to show the highlight, and stop_shortcut_select
        /// clears it with -1.
        /// </summary>
        public void key_shortcut_select()
        {
            WinShortcut win_shortcut = (WinShortcut)Gui.instance["winshortcut"];
            win_shortcut.set_zoom(short_idx);
        }

        public void stop_shortcut_select()
        {
            WinShortcut win_shortcut = (WinShortcut)Gui.instance["winshortcut"];
            win_shortcut.set_zoom(-1);
        }

        /// <summary>
        /// Puts the cursor item, else the grid selection, into slot short_idx of the shortcut bar.
        /// When empty is true, no item is looked up and the slot is cleared.
        /// </summary>
        public void set_shortcut(bool empty = false)
        {
            WinShortcut win_shortcut = (WinShortcut)Gui.instance["winshortcut"];

            bool iscursor = true;
            Item item = null;
            if (empty == false)
            {
                item = ((GuiGame)Gui.instance).CursorItem;
                if (item == null)
                {
                    item = list_slots.SelectedItem;
                    iscursor = false;
                }
            }

            if (item != null)
            {
                // An item whose description forbids the shortcut bar is refused with a log
                // message, and the slot keeps what it had.
                if (!item.ItemType.ItemDesc.shortcut_bar)
                {
                    Log.print("█|c|FF0000█You can't put this item in your shortcut bar!", true);
                    return;
                }
            }

            win_shortcut.set_item(short_idx, item);

            if (iscursor)
            {
                if (item != null)
                {
                    // Once its shortcut is set, a cursor item goes back to its original index in
                    // its source list and the cursor is emptied. A grid item stays where it is.
                    item.source_list.set(item.source_idx, item);
                    ((GuiGame)Gui.instance).CursorItem = null;
                }
            }

        }

        WinRecipe2 winrecipes = null;
        WinHero winhero = null;

        /// <summary>
        /// Removes both child windows from the GUI, for example before this window itself goes
        /// away.
        /// </summary>
        public void remove_children()
        {
            Gui.instance.rmv_control(winhero);
            Gui.instance.rmv_control(winrecipes);
        }
    }
}
