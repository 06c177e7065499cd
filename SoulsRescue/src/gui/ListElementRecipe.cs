/*
 * A row in a crafting recipe list: the recipe icon, its name, up to nine ingredient icons with
 * name tooltips, and a label for how many can be made. item_update finds the player's bag and runs
 * check_qty, which sets qty and disabled from the stock. update then greys the icon, name and
 * ingredients when qty changes to zero, and sets them back to white when qty becomes positive.
 */
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.item;

namespace welleren.soulsrescue.roguelike.gui
{
    class ListElementRecipe : ListElement
    {
        Image background_image;
        Recipe recipe;

        Image image;
        /// <summary>
        /// Nine ingredient slots; entries stay null where the recipe has fewer ingredients.
        /// </summary>
        Image[] items;

        Label lnom;
        Label lqty;

        bool old_selected;
        int qty;
        int old_qty;

        Microsoft.Xna.Framework.Color disabled_color;
        ToolTip tooltip;
        ItemsList bag;

        public int Qty
        {
            get { return qty; }
        }

        public Recipe Recipe
        {
            get { return recipe; }
        }

        public ListElementRecipe(Recipe recipe)
        {
            background_image = null;
            this.recipe = null;
            image = null;
            items = new Image[9];
            lnom = null;
            lqty = null;
            old_selected = false;
            qty = 0;
            // -1 differs from the starting qty of 0, so the first update applies the colours.
            old_qty = -1;

            disabled_color = Microsoft.Xna.Framework.Color.FromNonPremultiplied(255, 255, 255, 150);

            tooltip = null;
            bag = null;
            
            bypass_mousemove = false;

            background_image = new Image(Sprite.get_m("gui.white"));
            background_image.set_color(Microsoft.Xna.Framework.Color.Black);
            add_child(background_image);

            this.recipe = recipe;

            this.Size = new SizeF(0, 28);

            image = new Image(recipe.Model);
            image.Y = 2;
            add_child(image);

            string[] str_items = recipe.elements;
            int gap_x = 0;

            lnom = new Label(recipe.ItemType.Name, 18, 2, 999, 8, 10);
            add_child(lnom);

            // Positioned from h, read after Size sets the row to 28 high.
            lqty = new Label("", 0, (int)h-8, 16, 8, 21);
            add_child(lqty);

            int idx = 0;
            for (int i = 0; i < items.Length; i++)
            {
                // The last three entries of elements are not drawn as ingredients; only the first
                // Length - 3 get icons. Example: 7 entries give 4 icons.
                if (idx < str_items.Length - 3)
                {
                    ItemType it = ItemType.get(str_items[idx]);

                    Image iimage = items[i] = new Image(it.Model);
                    iimage.Size = new SizeF(16, 16);
                    iimage.Location = new PointF(16 + i * 16 + gap_x, 10);

                    // The tag carries the item type so the hover handler can read its name.
                    iimage.tag = it;

                    add_child(iimage);

                    iimage.gotover += new d_event_basic(item_gotover);
                    iimage.lostover += new d_event_basic(item_lostover);
                }

                idx += 1;
            }

            tooltip = new ToolTip(false);
            add_child(tooltip);
        }

        void item_gotover(Control control)
        {
            ItemType it = (ItemType)control.tag;
            tooltip.set_text(it.Name, "", "");
            tooltip.show(control);
        }

        void item_lostover(Control control)
        {
            tooltip.hide();
        }

        public override void item_update()
        {
            // The bag is looked up once the player exists, then kept.
            if (bag == null && life.Player.instance != null) bag = life.Player.instance.Bag;

            if (bag != null)
            {
                check_qty();
            }

            base.item_update();
        }

        public override void update()
        {
            base.update();

            background_image.set_color(this.BackColor);

            background_image.W = w + 5;
            background_image.H = h;

            // The name colour is picked each frame: the disabled colour, white when selected with
            // focus, or the default.
            if (disabled)
            { 
                lnom.ForeColor = disabled_color;
            }
            else if (selected && winfocus)
            {
                lnom.ForeColor = Microsoft.Xna.Framework.Color.White;
            }
            else
            {
                lnom.ForeColor = lnom.default_text_color;
            }

            // The icon colours change only when qty changes, not every frame.
            if (old_qty != qty)
            {
                if (qty == 0)
                {
                    image.set_color(disabled_color);
                    lnom.ForeColor = disabled_color;

                    for (int i = 0; i < items.Length; i++) if (items[i] != null) items[i].set_color(disabled_color);

                    disabled = true;
                }
                else
                {
                    image.set_color(Microsoft.Xna.Framework.Color.White);
                    lnom.ForeColor = lnom.default_text_color;

                    for (int i = 0; i < items.Length; i++) if(items[i]!=null) items[i].set_color(Microsoft.Xna.Framework.Color.White);

                    disabled = false;
                }
                old_qty = qty;
            }
        }

        public override void just_added(Control parent)
        {
            // The child images take the parent's layer; the name label takes this row's own
            // layer_id.
            background_image.LayerID = parent.LayerID;
            image.LayerID = parent.LayerID;
            for (int i = 0; i < items.Length; i++) if(items[i]!=null)items[i].LayerID = parent.LayerID;
            lnom.LayerID = layer_id;
        }

        public void check_qty()
        {
            bool break_ok = true;
            // 9999 is the starting minimum. If no ingredient has a positive quantity it is kept,
            // giving qty 9999 × recipe.Qty.
            int qty_min = 9999;

            for (int i = 0; i < recipe.elements.Length-3; i++)
            {
                if (recipe.elements[i] != "")
                {
                    int rqty = recipe.elements_qty[i];
                    // A required quantity of 0 still needs at least one in stock, but it is left
                    // out of the count of crafts.
                    if (rqty == 0) rqty = 1;

                    int stock = bag.get_qty(recipe.elements[i]);

                    // Any missing ingredient stops the scan and makes the recipe uncraftable.
                    if(stock < rqty)
                    {
                        break_ok = false;
                        break;
                    }

                    if(recipe.elements_qty[i] > 0)
                    {
                        // Crafts this ingredient allows. Example: 7 in stock with 2 required give
                        // 3; if this is the scarcest ingredient and recipe.Qty is 2, the row shows
                        // 6.
                        int value = stock / rqty;
                        if (value < qty_min) qty_min = value;                  
                    }
                }
            }

            {
                disabled = !break_ok;
                if (break_ok) qty = qty_min * recipe.Qty;
                else qty = 0;

                if (qty > 0)
                {
                    lqty.Text = qty.ToString();
                }
                else
                {
                    lqty.Text = "";
                }
            }

        }
    }
}
