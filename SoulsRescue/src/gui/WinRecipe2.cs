/*
 * Recipe window with two ListBoxes in the same spot, witchery and alchemy; one is visible at a
 * time and current_list tracks it. Selecting a recipe whose Qty is above 0 shows the craft button
 * and stores the element in the button's tag. Crafting removes the components from the player's
 * bag and pushes the product back in. update hides the tab and craft buttons while another window
 * has focus, and bcraft_visibility remembers the craft state so the button returns with focus.
 */
#region Using Directives


using Microsoft.Xna.Framework;

using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.troll;
using welleren.troll.gui;

using GameControl = welleren.troll.gui.Control;

#endregion

namespace welleren.soulsrescue.roguelike.gui
{
    class WinRecipe2 : Window
    {
        #region Declaration

        Button b_magic = null;
        Button b_alchemy = null;
        Button b_other = null;
        Button b_craft = null;

        ListBox list_magic = null;
        ListBox list_alchemy = null;
        /// <summary>
        /// Target of the 500 and 502 action ids and of show_dialog's reset to the first item. Only
        /// the magic and alchemy tab handlers change it.
        /// </summary>
        ListBox current_list = null;

        /// <summary>
        /// Last craft-button state chosen by the selection handlers. update copies it back to the
        /// button only while this window is focused.
        /// </summary>
        bool bcraft_visibility = false;
        /// <summary>
        /// update_lists runs on every show_dialog. This flag stops the selection handlers from
        /// being attached again each time, which would make them fire more than once per selection.
        /// </summary>
        bool eventbound = false;

        /// <summary>
        /// Focus state from the previous update, used to call set_winfocus on the lists only when
        /// focus changes.
        /// </summary>
        bool old_winfocus = false;
        #endregion

        public WinRecipe2()
            : base(true)
        {
            Title = "Recipes - Magic";
            mode_system = false;
            Name = "recipes";
            mouse_marge_b = 8;
            int w = 258;
            int h = 288;
            Size = new SizeF(w, h);
            Location = new PointF(Troll.UIWidth / 2 + 16, 32);
            CloseButton = false;

            list_magic = new ListBox();
            list_magic.Location = new PointF(4, 20);
            list_magic.Size = new SizeF(250, 252);
            // Layers rise from the window (2) to the lists (3) to the buttons (4). The buttons sit
            // at h - 8, below the list area.
            list_magic.LayerID = 3;
            add_child(list_magic);

            list_alchemy = new ListBox();
            list_alchemy.Location = new PointF(4, 20);
            list_alchemy.Size = new SizeF(250, 253);
            list_alchemy.Visible = false;
            list_alchemy.LayerID = 3;
            add_child(list_alchemy);

            current_list = list_magic;

            b_magic = new Button("[Z]Witchery", 4, h - 8, 72, 16);
            b_magic.click += B_magic_click;
            b_magic.LayerID = 4;
            add_child(b_magic);

            b_alchemy = new Button("[U]Alchemy", (int)b_magic.R + 4, h - 8, 72, 16);
            b_alchemy.click += B_alchemy_click;
            b_alchemy.LayerID = 4;
            add_child(b_alchemy);

            b_other = new Button("other", (int)b_alchemy.R + 4, h - 8, 72, 16);
            b_other.click += B_other_click;
            b_other.LayerID = 4;
            add_child(b_other);
            // b_other is never made visible here. The craft button appears only through the
            // selection handlers.
            b_other.Visible = false;

            b_craft = new Button("[E]Craft", w - 64, h - 8, 56, 16);
            b_craft.click += B_craft_click;
            b_craft.LayerID = 4;
            b_craft.Visible = false;
            add_child(b_craft);

            this.LayerID = 2;
        }

        public override void show_dialog()
        {
            // The lists are rebuilt before the first item is selected, so the selection and the
            // craft button refer to fresh elements.
            update_lists();
            current_list.select_item_byid(0);
            base.show_dialog();
        }

        public void update_lists()
        {
            System.Collections.Generic.List<Recipe> recipes = Recipe.get_all(Recipe.RecipeType.witchery, true);

            list_magic.clear();
            for (int t = 0; t < recipes.Count; t++)
            {
                ListElementRecipe element = new ListElementRecipe(recipes[t]);
                list_magic.add(element);
            }
            list_magic.update_idx(0);
            if (!eventbound)
            {
                list_magic.select_an_item += List_select_an_item;
                list_magic.select_an_disabled_item += List_select_an_disabled_item;
            }


            recipes = Recipe.get_all(Recipe.RecipeType.alchemy, true);

            list_alchemy.clear();
            for (int t = 0; t < recipes.Count; t++)
            {
                ListElementRecipe element = new ListElementRecipe(recipes[t]);
                list_alchemy.add(element);
            }
            list_alchemy.update_idx(0);
            if (!eventbound)
            {
                list_alchemy.select_an_item += List_select_an_item;
                list_alchemy.select_an_disabled_item += List_select_an_disabled_item;
            }

            eventbound = true;
        }

        public override void update()
        {
            // The tab buttons show only while this window has focus. Craft uses bcraft_visibility
            // rather than true, so a recipe that can't be made still has no button.
            bool current_winfocus = WinFocused == this;
            if (current_winfocus)
            {
                b_magic.Visible = true;
                b_alchemy.Visible = true;
                b_craft.Visible = bcraft_visibility;

                BorderColor = border_color_default;
            }
            else
            {
                b_magic.Visible = false;
                b_alchemy.Visible = false;
                b_craft.Visible = false;

                BorderColor = border_color_dark;
            }

            if (old_winfocus != current_winfocus)
            {
                list_magic.set_winfocus(current_winfocus);
                list_alchemy.set_winfocus(current_winfocus);
                old_winfocus = current_winfocus;
            }

            base.update();
        }

        #region Bench Choice

        /// <summary>
        /// Hides both lists without changing current_list, so actions 500 and 502 still move the
        /// selection in the hidden list.
        /// </summary>
        void B_other_click(GameControl control, int button)
        {
            list_alchemy.Visible = false;
            list_magic.Visible = false;
            Title = "Recipes - Other";
        }

        void B_alchemy_click(GameControl control, int button)
        {
            list_alchemy.Visible = true;
            list_magic.Visible = false;
            current_list = list_alchemy;
            Title = "Recipes - Alchemy";
            list_alchemy.select_item_byid(0);
        }

        void B_magic_click(GameControl control, int button)
        {
            list_alchemy.Visible = false;
            list_magic.Visible = true;
            current_list = list_magic;
            Title = "Recipes - Magic";
            list_magic.select_item_byid(0);
        }


        #endregion

        void List_select_an_item(ListElement element)
        {
            // Both lists hold only ListElementRecipe elements added in update_lists, so the as
            // cast yields one here.
            ListElementRecipe ler = element as ListElementRecipe;

            if (ler.Qty > 0)
            {
                b_craft.Visible = true;
                b_craft.tag = ler;
            }
            else
            {
                b_craft.Visible = false;
                b_craft.tag = null;
            }
            // Remembers the decision so update can restore it after focus returns.
            bcraft_visibility = b_craft.Visible;
        }

        void List_select_an_disabled_item(ListElement element)
        {
            b_craft.Visible = false;
            b_craft.tag = null;

            bcraft_visibility = b_craft.Visible;
        }

        void B_craft_click(GameControl control, int button)
        {
            // tag is null when no craftable recipe is selected, which makes the click do nothing.
            if (b_craft.tag != null)
            {
                ListElementRecipe ler = (b_craft.tag as ListElementRecipe);
                Recipe recipe = ler.Recipe;
                Item craftitem = apply_recipe(recipe);

                if (craftitem != null)
                {
                    Player.instance.Bag.push(craftitem);
                    Log.print("craft item: " + craftitem.ItemType.Name, false);
                    // The sound plays only while the witchery list is showing.
                    if (list_magic.Visible)
                        SoundLibrary.play("write", 1.0f, 0.0f, 0.0f);
                }
                // Recounts after crafting. If no more can be made, the button is hidden and its
                // tag cleared, so a repeated 550 action does nothing.
                ler.check_qty();
                if (ler.Qty <= 0)
                {
                    b_craft.Visible = false;
                    b_craft.tag = null;
                    bcraft_visibility = b_craft.Visible;
                }
            }
        }

        Item apply_recipe(Recipe recipe)
        {
            // The product is created before any component is removed, and the caller adds it to
            // the bag.
            Item craftitem = recipe.get_item();
            ItemDesc craftitemdesc = craftitem.ItemType.ItemDesc;
            Player player = Player.instance;
            ItemsList bag = player.Bag;

            // remove components

            for (int i = 0; i < recipe.elements.Length - 3; i++)
            {
                // The loop covers only the first elements.Length - 3 slots; with 6 slots, for
                // example, it checks indices 0 to 2. A slot is taken from the bag only when its
                // quantity is above 0.
                if (recipe.elements_qty[i] > 0)
                    bag.remove(recipe.elements[i], recipe.elements_qty[i]);
            }

            return craftitem;
        }

        public override void action(int actionid)
        {
            switch (actionid)
            {
                // Actions 501 and 503 are consumed with no effect. Actions 500 and 502 move the
                // selection in current_list back or forward by one.
                case 503:
                case 501:
                    break;
                case 500:
                    current_list.select_offset(-1);
                    break;
                case 502:
                    current_list.select_offset(1);
                    break;
                case 550:
                    // Crafting by action follows the same visibility rule as a mouse click.
                    if (b_craft.Visible)
                        B_craft_click(b_craft, 0);
                    break;
                case 1557:
                    B_magic_click(b_magic, 0);
                    break;
                case 1554:
                    B_alchemy_click(b_alchemy, 0);
                    break;
                case 9999:
                    // Closing hides the inventory window rather than this one.
                    WinInventory win = (WinInventory)gui["inventory"];
                    win.hide();
                    break;
            }
        }
    }
}
