/*
 * Lets the player pick tools, items and runes, matches them to a recipe and crafts it. There are
 * three tool slots, six item slots and three rune buttons. Fifty bag buttons, whose tags hold
 * Items, toggle their item into the tool or item row according to CraftType. Every slot change
 * calls found_recipe. get_recipe joins the keys of the filled slots and runes with semicolons and
 * looks them up through Recipe.get_by_elements. Clicking the craft button applies the Recipe held
 * in bcreate.tag: it removes the ingredients from the bag and pushes the result. show_dialog opens
 * a recipe window and an inventory window beside this one, and hide closes all three.
 */
using System;
using welleren.troll.gui;
using Microsoft.Xna.Framework;
using welleren.soulsrescue.roguelike.item;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;
using System.Text;

namespace welleren.soulsrescue.roguelike.gui
{
    partial class WinCraft : Window
    {
        Label ltools;
        Label litems;
        Label lrunes;
        Label lname;
        Label lqty;
        /// <summary>
        /// Indexed by a rune button's id2; runes_key and rune_name run in parallel, and index 0 is
        /// the empty "no rune" entry.
        /// </summary>
        private string[] runes_key = new string[]{
        "",
        "rEarth",
        "rAir",
        "rWater",
        "rFire",
        "rDeath",
        "rVoid",
        "rEvil",
        "rNeutral",
        "rGood",
        "rSelf",
        "rOther",
        "rFree",
        "rObj",
        "rEnv"
        };
        private string[] rune_name = new string[]{
        "",
        "Earth",
        "Air",
        "Water",
        "Fire",
        "Death",
        "Void",
        "Evil",
        "Neutrality",
        "Good",
        "The Self",
        "Enemy",
        "Creature",
        "Object",
        "Nature"
        };
        /// <summary>
        /// Tool slots; items whose CraftType is not 0 go here.
        /// </summary>
        SlotButton[] stools = new SlotButton[3];
        /// <summary>
        /// Item slots; items whose CraftType is 0 go here.
        /// </summary>
        SlotButton[] sitems = new SlotButton[6];
        Button[] srunes = new Button[3];
        /// <summary>
        /// Bag buttons laid out in a grid of ten columns; a button is selected while its Item sits
        /// in a slot.
        /// </summary>
        Button[] bitems = new Button[50];
        ButtonCraft bcreate = null;
        Button breset = null;
        ToolTip tooltip = null;
        WinRecipe2 winrecipes = null;
        WinInventory wininventory = null;
        int[] rune_max = new int[] { 6, 3, 5 };

        public WinCraft()
            : base(true)
        {
            this.Title = "Craft";
            this.mode = 0b11;
            this.Name = "craft";
            Size = new SizeF(266, 108);
            // The window is centred on the UI and then shifted 96 px left.
            Location = new PointF(Troll.UIWidth / 2 - (int)w / 2 - 96, 48);



            for (int i = 0; i < stools.Length; i++)
            {
                SlotButton sb;
                stools[i] = sb = new SlotButton();
                sb.ShowQty = false;
                sb.Location = new PointF(55 + 25 * i, 22);
                sb.Size = new SizeF(24, 24);
                sb.DragDropEnabled = true;
                sb.shortcut = true;
                sb.gotover += sb_gotover;
                sb.lostover += sb_lostover;
                sb.itemchange += Sb_itemchange;
                this.add_child(sb);
            }
            for (int i = 0; i < sitems.Length; i++)
            {
                SlotButton sb;
                sitems[i] = sb = new SlotButton();
                sb.ShowQty = false;
                sb.Location = new PointF(55 + 25 * i, 47);
                sb.Size = new SizeF(24, 24);
                sb.DragDropEnabled = true;
                sb.shortcut = true;
                sb.gotover += sb_gotover;
                sb.lostover += sb_lostover;
                sb.itemchange += Sb_itemchange;
                this.add_child(sb);
            }
            for (int i = 0; i < srunes.Length; i++)
            {
                Button b;
                srunes[i] = b = new Button();
                b.Location = new PointF(55 + 25 * i, 72);
                b.Size = new SizeF(24, 24);
                // id1 is the button's rune slot index, and id2 holds the chosen rune as an index
                // into runes_key and rune_name.
                b.id1 = i;
                this.add_child(b);
                b.gotover += brunes_gotover;
                b.lostover += brunes_lostover;
                b.click += brunes_click;
            }
            for (int i = 0; i < bitems.Length; i++)
            {
                Button b;
                bitems[i] = b = new Button();
                // Grid position: button 23 is column 3, row 2, so it sits at (85, 160).
                b.Location = new PointF(10 + i % 10 * 25, 110 + i / 10 * 25);
                b.Size = new SizeF(24, 24);
                b.margin_bottom -= 3;
                b.margin_right -= 1;
                b.gotover += b_gotover;
                b.lostover += b_lostover;
                this.add_child(b);
                b.Visible = false;
                b.click += b_click;
            }


            //create
            bcreate = new ButtonCraft((int)w - 48 - 4, 36);
            add_child(bcreate);
            bcreate.click += bcreate_click;


            ltools = new Label("Tools", 8, 22, 32, 25, 10);
            add_child(ltools);
            litems = new Label("Items", 8, 47, 32, 25, 10);
            add_child(litems);
            lrunes = new Label("Runes", 8, 72, 32, 25, 10);
            add_child(lrunes);


            lname = new Label("", (int)bcreate.X - 76, (int)bcreate.Y - 8, 123, 8, Label.LEFT);
            add_child(lname);

            lqty = new Label("", (int)bcreate.X - 35, (int)bcreate.Y - 16, 81, 8, Label.LEFT);
            add_child(lqty);




            //reset
            breset = new Button("Reset", (int)bcreate.X, (int)bcreate.B + 4, (int)bcreate.W, 16);
            breset.click += breset_click;
            this.add_child(breset);


            //tooltip
            tooltip = new ToolTip(false);
            add_child(tooltip);


            // Both side windows are made once here and only attached to this window's parent in
            // show_dialog.
            winrecipes = new WinRecipe2();
            wininventory = new WinInventory(false);
            wininventory.CloseButton = false;

            LayerID = 2;
        }

        /// <summary>
        /// A drag-and-drop change in any slot re-evaluates the recipe in the same way a bag button
        /// click does.
        /// </summary>
        private void Sb_itemchange(Control control)
        {
            found_recipe();
        }

        private void breset_click(Control control, int buttons)
        {
            reset();
        }

        /// <summary>
        /// Toggles a bag button. Unselecting clears the first slot holding this same Item object
        /// and deselects the button. Selecting goes through set_item_to_slot, which only marks the
        /// button selected when a free slot exists.
        /// </summary>
        private void b_click(Control control, int buttons)
        {
            Button button = control as Button;
            if (button.tag == null) return;
            bool now_selected = button.Selected;
            now_selected = !now_selected;
            Item item = (Item)button.tag;
            SlotButton[] stuff = stools;
            if (item.ItemType.CraftType == 0)
                stuff = sitems;
            if (!now_selected)//unselect
            {
                for (int i = 0; i < stuff.Length; i++)
                    if (stuff[i].Item == item)
                    {
                        stuff[i].Item = null;
                        break;
                    }
                button.Selected = now_selected;
            }
            else
            {
                //set the item in the empty place
                set_item_to_slot(button);
            }
            found_recipe();
        }

        /// <summary>
        /// Places the button's Item in the first empty slot of the matching row and marks the
        /// button selected. If the row is full, nothing changes and the button stays unselected.
        /// </summary>
        public void set_item_to_slot(Button b)
        {
            SlotButton[] stuff = stools;
            Item item = (Item)b.tag;
            if (item.ItemType.CraftType == 0)
                stuff = sitems;
            for (int j = 0; j < stuff.Length; j++)
                if (stuff[j].Item == null)
                {
                    stuff[j].Item = item;
                    b.Selected = true;
                    return;
                }
        }

        private void b_gotover(Control control)
        {
            if (control.tag != null)
            {
                Item item = (Item)control.tag;
                tooltip.set_text(item.ItemType.Name);
                tooltip.show(control);
            }
            else tooltip.hide();
        }

        private void b_lostover(Control control)
        {
            tooltip.hide();
        }

        private void sb_gotover(Control control)
        {
            SlotButton sb = (SlotButton)control;
            if (sb.Item != null)
            {
                Item item = sb.Item;
                tooltip.set_text(item.ItemType.Name);
                tooltip.show(control);
            }
            else tooltip.hide();
        }

        private void sb_lostover(Control control)
        {
            tooltip.hide();
        }

        private void brunes_gotover(Control control)
        {
            // id2 of 0 is the empty rune entry, so no tooltip is shown for it.
            if (control.id2 > 0)
            {
                tooltip.set_text("Rune of " + rune_name[control.id2]);
                tooltip.show(control);
            }
            else tooltip.hide();
        }

        private void brunes_lostover(Control control)
        {
            tooltip.hide();
        }

        /// <summary>
        /// The bag buttons are refreshed before the reset. The side windows are added to the parent
        /// only once. The inventory is then placed just under this window with the same width and a
        /// height of 146.
        /// </summary>
        public override void show_dialog()
        {
            base.show_dialog();
            update_bag();
            reset();
            if (Parent != null && winrecipes.Parent == null)
                Parent.add_child(winrecipes);
            if (Parent != null && wininventory.Parent == null)
                Parent.add_child(wininventory);
            winrecipes.show_dialog();
            wininventory.show();
            wininventory.Location = new PointF(X, B + 4);
            wininventory.Size = new SizeF(W, 146);
            wininventory.hide_money();
        }

        public override void hide()
        {
            base.hide();
            winrecipes.hide();
            wininventory.hide();
        }

        private void bcreate_click(Control control, int buttons)
        {
            // A null tag means no recipe is ready, so the click does nothing; after crafting,
            // update_bag and found_recipe run so the slots and button reflect the reduced stock.
            if (bcreate.tag != null)
            {
                Recipe recipe = (Recipe)bcreate.tag;
                Item item = apply_recipe(recipe);
                if (item != null)
                {
                    Player.instance.Bag.push(item);
                    bcreate.Text = "";
                    Log.print("craft item: " + item.ItemType.Name, false);
                }
                update_bag();
                found_recipe();
            }
        }

        /// <summary>
        /// The result is built from the recipe first. Each recipe_items key is then removed from
        /// the bag with the recipe_qty at the same index, so both arrays must line up. Tool and
        /// item slots are not consumed directly; any slot whose key has no stock left is emptied.
        /// </summary>
        private Item apply_recipe(Recipe recipe)
        {
            Item item = recipe.get_item();
            ItemDesc idesc = item.ItemType.ItemDesc;
            Player player = Player.instance;
            ItemsList bag = player.Bag;
            //remove items
            for (int i = 0; i < idesc.recipe_items.Length; i++)
                bag.remove(idesc.recipe_items[i], idesc.recipe_qty[i]);
            //remove tools
            for (int i = 0; i < stools.Length; i++)
                if (stools[i].Item != null)
                {
                    int qty = bag.get_qty(stools[i].Item.ItemType.RecipeKey);
                    if (qty <= 0) stools[i].Item = null;
                }
            //remove items
            for (int i = 0; i < sitems.Length; i++)
                if (sitems[i].Item != null)
                {
                    int qty = bag.get_qty(sitems[i].Item.ItemType.RecipeKey);
                    if (qty <= 0) sitems[i].Item = null;
                }

            return item;
        }

        /// <summary>
        /// Builds the lookup string from the tool slots, then the item slots, then the three runes,
        /// skipping slots whose key has no stock. Runes are always appended, empty ones too, so the
        /// string is never empty when the trailing ";" is cut. With tool key A, item key B and
        /// runes 1, 0, 4 it gives "A;B;rEarth;;rFire".
        /// </summary>
        private Recipe get_recipe()
        {
            Player player = Player.instance;
            ItemsList bag = player.Bag;
            StringBuilder strb = new StringBuilder();
            for (int i = 0; i < stools.Length; i++)
                if (stools[i].Item != null && bag.get_qty(stools[i].Item.ItemType.RecipeKey) > 0)
                {
                    strb.Append(stools[i].Item.ItemType.RecipeKey);
                    strb.Append(";");
                }

            for (int i = 0; i < sitems.Length; i++)
                if (sitems[i].Item != null && bag.get_qty(sitems[i].Item.ItemType.RecipeKey) > 0)
                {
                    strb.Append(sitems[i].Item.ItemType.RecipeKey);
                    strb.Append(";");
                }

            for (int i = 0; i < srunes.Length; i++)
            {
                strb.Append(runes_key[srunes[i].id2]);
                strb.Append(";");
            }
            string str  = strb.ToString();
            str = str.Substring(0, str.Length - 1);
            return Recipe.get_by_elements(str);
        }

        /// <summary>
        /// Joins the same keys with no separators and without checking stock; it returns "" only
        /// when no slot is filled and every rune is empty.
        /// </summary>
        private string get_recipe_key()
        {
            string rstr = "";
            for (int i = 0; i < stools.Length; i++)
                if (stools[i].Item != null)
                    rstr += stools[i].Item.ItemType.RecipeKey;

            for (int i = 0; i < sitems.Length; i++)
                if (sitems[i].Item != null)
                    rstr += sitems[i].Item.ItemType.RecipeKey;

            for (int i = 0; i < srunes.Length; i++)
                rstr += runes_key[srunes[i].id2];

            return rstr;
        }


        /// <summary>
        /// Starts from a reset and treats the last three elements as runes, so with five elements,
        /// indices 2 to 4 are runes. Each earlier element must have at least its quantity in the
        /// bag. The first one that fails stops the loop, logs an error in red and resets the
        /// window.
        /// </summary>
        public void set_recipe(Recipe recipe)
        {
            reset();

            bool ok = true;
            //set the tools
            for (int i = 0; i < recipe.elements.Length; i++)
            {
                string key = recipe.elements[i];
                int qty = recipe.elements_qty[i];

                // Runes are set even after a failed element would have broken the loop, because
                // runes come last and the loop stops at the first failure.
                if (i >= recipe.elements.Length - 3)
                {
                    set_rune(key);
                }
                else
                {
                    Item item = get_in_bag(key, qty);
                    if (item == null)
                    {
                        ok = false;
                        break;
                    }
                }
            }

            if (!ok)
            {
                Log.print("█|c|ff0000█Not enough ressources!", true);
                reset();
            }
            else
            {
                found_recipe();
            }
        }

        /// <summary>
        /// Returns null if the bag holds fewer than qty of the key or no bag button carries that
        /// key. Otherwise it slots the first matching button and returns its Item, even when the
        /// row was full and nothing was placed.
        /// </summary>
        private Item get_in_bag(string key, int qty)
        {
            Player player = Player.instance;
            ItemsList bag = player.Bag;
            int stock = bag.get_qty(key);
            if (stock < qty) return null;
            for (int i = 0; i < bitems.Length; i++)
            {
                Item item = (Item)bitems[i].tag;
                if (item != null && item.ItemType.RecipeKey == key)
                {
                    set_item_to_slot(bitems[i]);
                    return item;
                }
            }
            return null;
        }
    }
}
