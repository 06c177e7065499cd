// Other half of WinCraft: bag buttons, rune buttons, reset and the recipe lookup behind the create button.
using System;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.item;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.gui
{
    partial class WinCraft
    {
        /// <summary>
        /// Looks up the recipe matching the slots and runes; a match puts its result on the create
        /// button, otherwise the button is emptied.
        /// </summary>
        private void found_recipe()
        {
            Recipe recipe = get_recipe();
            if (recipe != null)
            {
                bcreate.tag = recipe;
                bcreate.set_image(recipe.Model);
                bcreate.Text = "Create";
                lname.Text = recipe.ItemType.Name;
                lqty.Text = "x" + recipe.Qty;
            }
            else
            {
                bcreate.tag = null;
                bcreate.set_image(null);
                bcreate.Text = "";
                lname.Text = "";
                lqty.Text = "";
            }
        }

        /// <summary>
        /// Empties the tool, item and rune slots and unselects the bag buttons.
        /// </summary>
        private void reset()
        {
            for (int i = 0; i < stools.Length; i++)
                stools[i].Item = null;
            for (int i = 0; i < sitems.Length; i++)
                sitems[i].Item = null;
            for (int i = 0; i < srunes.Length; i++)
                set_rune_button(srunes[i], 0);
            for (int i = 0; i < bitems.Length; i++)
                bitems[i].Selected = false;
            found_recipe();
        }

        /// <summary>
        /// One button per filled bag slot, in bag order; a button stays selected while its item
        /// sits in a slot. The buttons left over are hidden.
        /// </summary>
        private void update_bag()
        {
            ItemsList bag = Player.instance.Bag;
            int idx = 0;
            for (int d = 0; d < bag.Count && idx < bitems.Length; d++)
            {
                Item item = bag.get(d);
                if (item == null) continue;
                Button b = bitems[idx];
                b.tag = item;
                b.set_image(item.Model);
                b.Selected = in_slots(item);
                b.Visible = true;
                idx++;
            }
            for (; idx < bitems.Length; idx++)
            {
                bitems[idx].tag = null;
                bitems[idx].set_image(null);
                bitems[idx].Selected = false;
                bitems[idx].Visible = false;
            }
        }

        private bool in_slots(Item item)
        {
            for (int i = 0; i < stools.Length; i++)
                if (stools[i].Item == item) return true;
            for (int i = 0; i < sitems.Length; i++)
                if (sitems[i].Item == item) return true;
            return false;
        }

        /// <summary>
        /// Puts a recipe's rune on the button of its group; an empty key leaves the runes as they
        /// are.
        /// </summary>
        private void set_rune(string key)
        {
            int idx = Array.IndexOf(runes_key, key);
            if (idx <= 0) return;
            for (int i = 0; i < srunes.Length; i++)
            {
                if (idx <= rune_start(i) + rune_max[i])
                {
                    set_rune_button(srunes[i], idx);
                    return;
                }
            }
        }

        /// <summary>
        /// Each click moves the button to the next rune of its group, and from the last one back to
        /// empty.
        /// </summary>
        private void brunes_click(Control control, int buttons)
        {
            Button b = control as Button;
            int start = rune_start(b.id1);
            int id2 = b.id2;
            if (id2 == 0) id2 = start + 1;
            else if (id2 < start + rune_max[b.id1]) id2++;
            else id2 = 0;
            set_rune_button(b, id2);
            brunes_gotover(b);
            found_recipe();
        }

        /// <summary>
        /// Runes are grouped in runes_key by button: 1-6 the first (elements), 7-9 the second
        /// (alignment), 10-14 the third (target); this is the index before a group's first rune.
        /// </summary>
        private int rune_start(int button_idx)
        {
            int start = 0;
            for (int i = 0; i < button_idx; i++)
                start += rune_max[i];
            return start;
        }

        /// <summary>
        /// id2 indexes runes_key; the icon is the matching rune item (rune01..rune14).
        /// </summary>
        private void set_rune_button(Button b, int id2)
        {
            b.id2 = id2;
            if (id2 > 0)
                b.set_image(ItemType.get("rune" + id2.ToString().PadLeft(2, '0')).Model);
            else
                b.set_image(null);
        }
    }
}
