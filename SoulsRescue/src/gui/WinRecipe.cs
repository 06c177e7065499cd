/*
 * Shows recipes in two lists, witchery and alchemy, stacked at the same spot and switched by tab
 * buttons along the bottom edge. show_dialog refills both lists from the recipe catalogue on every
 * opening and only then opens the base window. Each tab handler sets which list is visible and
 * retitles the window to match. Selecting a list entry runs a handler with no body.
 */
using welleren.troll;
using welleren.troll.gui;
using Microsoft.Xna.Framework;

namespace welleren.soulsrescue.roguelike.gui
{
    class WinRecipe : Window
    {
        Button b_magic;
        Button b_alchemy;
        Button b_other;
        ListBox list_magic = null;
        ListBox list_alchemy = null;

        public WinRecipe() : base(true)
        {
            this.Title = "Recipes - Magic";
            mode_system = false;
            Name = "recipes";
            mouse_marge_b = 8;
            Size = new SizeF(208, 258);
            // For a 640-wide UI, x is 320 + 133 + 4 - 96 = 361.
            Location = new PointF(Troll.UIWidth / 2 + 133 + 4 - 96, 48);
            CloseButton = false;

            // The tabs sit at y = h - 8 = 250, below the list area that ends at 20 + 224 = 244.
            b_magic = new Button("witchery", 4, (int)h - 8, 64, 16);
            b_magic.click += B_magic_click;
            b_magic.LayerID = 3;
            this.add_child(b_magic);

            // Each tab starts 4 pixels right of the previous one, so the tabs span x 4 to 68, 72
            // to 136 and 140 to 204.
            b_alchemy = new Button("alchemy", (int)b_magic.R + 4, (int)h - 8, 64, 16);
            b_alchemy.click += B_alchemy_click;
            b_alchemy.LayerID = 3;
            this.add_child(b_alchemy);

            b_other = new Button("other", (int)b_alchemy.R + 4, (int)h - 8, 64, 16);
            b_other.click += B_other_click;
            b_other.LayerID = 3;
            this.add_child(b_other);
            // The other tab is hidden, so only the witchery and alchemy tabs can be clicked.
            b_other.Visible = false;

            list_magic = new ListBox();
            list_magic.Location = new PointF(4, 20);
            list_magic.Size = new SizeF(200, 224);
            list_magic.LayerID = 3;
            this.add_child(list_magic);

            list_alchemy = new ListBox();
            list_alchemy.Location = new PointF(4, 20);
            list_alchemy.Size = new SizeF(200, 225);
            // The alchemy list starts hidden so the opening view matches the "Recipes - Magic"
            // title.
            list_alchemy.Visible = false;
            list_alchemy.LayerID = 3;
            this.add_child(list_alchemy);
            LayerID = 2;
        }

        public override void show_dialog()
        {
            // The lists are rebuilt from every recipe each time the window opens.
            var list = item.Recipe.get_all(item.Recipe.RecipeType.witchery, true);
            list_magic.clear();
            for (int i = 0; i < list.Count; i++)
            {
                ListElementRecipe elt = new ListElementRecipe(list[i]);
                list_magic.add(elt);
            }
            list_magic.update_idx(0);
            // Taken off before it is added, so the handler stays subscribed once.
            list_magic.select_an_item -= List_select_an_item;
            list_magic.select_an_item += List_select_an_item;

            list = item.Recipe.get_all(item.Recipe.RecipeType.alchemy, true);
            list_alchemy.clear();
            for (int i = 0; i < list.Count; i++)
            {
                ListElementRecipe elt = new ListElementRecipe(list[i]);
                list_alchemy.add(elt);
            }
            list_alchemy.update_idx(0);
            list_alchemy.select_an_item -= List_select_an_item;
            list_alchemy.select_an_item += List_select_an_item;

            // The base dialog opens only after both lists are filled.
            base.show_dialog();
        }

        private void B_other_click(Control control, int button)
        {
            list_alchemy.Visible = false;
            list_magic.Visible = false;
            // The other tab hides both lists, leaving the window empty apart from the title.
            Title = "Recipes - Other";
        }

        private void B_alchemy_click(Control control, int button)
        {
            // Exactly one list is shown at a time, and the title names it.
            list_alchemy.Visible = true;
            list_magic.Visible = false;
            Title = "Recipes - Alchemy";
        }

        private void B_magic_click(Control control, int button)
        {
            list_alchemy.Visible = false;
            list_magic.Visible = true;
            Title = "Recipes - Magic";
        }

        private void List_select_an_item(ListElement element)
        {
        }
    }
}
