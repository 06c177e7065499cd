/*
 * Shortcut bar with eight consumable slots along the bottom and six equipment slots above them,
 * all sharing one tooltip. The equipment row is filled from the player's equipped items or by
 * equip, which sorts items by type into fixed slots. Every update runs check_qty, which recounts
 * each consumable in the bag, plus any matching item held on the cursor, and hides slots that
 * reach zero. set_selected, use_selected and get_selected_idx handle the selected consumable slot,
 * and set_selected skips empty slots.
 */
#region Using Directives


using Microsoft.Xna.Framework;

using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.troll;
using welleren.troll.gui;

using GameControl = welleren.troll.gui.Control;
using Frame = welleren.troll.gui.Frame;

#endregion

namespace welleren.soulsrescue.roguelike.gui
{
    class WinShortcut : Frame
    {
        ToolTip tooltip = null;
        SupportItem[] support_item = new SupportItem[8];
        /// <summary>
        /// Each equipment slot has a fixed role by index: 0 sword, 1 bow, 2 armor, 3 to 5 rings.
        /// The constructor sets these roles, and equip and update_equipped rely on them.
        /// </summary>
        SupportItem[] support_weapon = new SupportItem[6];

        #region Constructor

        public WinShortcut()
            : base()
        {
            Name = "winshortcut";
            Rect = new RectangleF(0, Troll.UIHeight - 65, Troll.UIWidth, 32);
            border = false;
            background = false;
            Location = new PointF(48, Troll.UIHeight - 40 - 62);
            Size = new SizeF(8 * 16, 61);

            tooltip = new ToolTip(true);
            add_child(tooltip);

            for (int t = 0; t < 8; t++)
            {
                /* * * * * * * * * * *
                 * Consumable items  *
                 * * * * * * * * * * */
                support_item[t] = new SupportItem(t, 0, tooltip);
                // Consumables sit 20 pixels above the frame bottom and weapons 49 above, so with H
                // at 61 the rows start at 41 and 12.
                support_item[t].Location = new PointF(t * 16, H - 20);
                add_child(support_item[t]);

                if (t < 6) // wepons are 6 slot long
                {
                    /* * * * * * * * * * * *
                     * Weapons and Armors  *
                     * * * * * * * * * * * */
                    support_weapon[t] = new SupportItem(t, 1, tooltip);
                    support_weapon[t].Location = new PointF(t * 16, H - 41 - 8);
                    add_child(support_weapon[t]);

                    if (t == 0) support_weapon[t].limit_type = (int)ItemType.type.sword;
                    else if (t == 1) support_weapon[t].limit_type = (int)ItemType.type.bow;
                    else if (t == 2) support_weapon[t].limit_type = (int)ItemType.type.armor;
                    else support_weapon[t].limit_type = (int)ItemType.type.ring;
                }
            }
        }

        #endregion
        #region Method

        public void set_mode(int mode)
        {
            // Any mode above 1 puts every slot in mode 1. Anything else, including negative
            // values, gives mode 0.
            if (mode > 1)
            {
                for (int t = 0; t < support_item.Length; t++)
                    support_item[t].set_mode(1);

                for (int t = 0; t < support_weapon.Length; t++)
                    support_weapon[t].set_mode(1);
            }
            else if (mode < 2)
            {
                for (int t = 0; t < support_item.Length; t++)
                    support_item[t].set_mode(0);

                for (int t = 0; t < support_weapon.Length; t++)
                    support_weapon[t].set_mode(0);
            }
        }

        public ItemType get_type(int id)
        {
            // Returns null for an empty slot, and use_selected passes that null on to
            // use_shortcut.
            if (support_item[id].Item != null)
                return support_item[id].Item.ItemType;

            return null;
        }

        public void remove_item(int idx)
        {
            support_item[idx].Item = null;
        }

        public void check_qty()
        {
            Player player = Player.instance;
            ItemsList bag = player.Bag;

            for (int t = 0; t < support_item.Length; t++)
            {
                if (support_item[t].Item == null)
                    continue;

                int qty = 0;

                // Items are matched by RecipeKey, so a stack held on the cursor counts toward the
                // slot. For example, 3 in the bag and 2 on the cursor show 5.
                qty = bag.get_qty(support_item[t].Item.ItemType.RecipeKey);
                Item cursoritem = ((GuiGame)gui).CursorItem;
                if (cursoritem != null && cursoritem.ItemType.RecipeKey == support_item[t].Item.ItemType.RecipeKey)
                    qty += cursoritem.Qty;

                support_item[t].lqty.Visible = false;
                // A count of zero clears and hides the slot. The count label appears only above 1,
                // so a single item shows no number.
                if (qty == 0)
                {
                    support_item[t].Item = null;
                    support_item[t].Visible = false;
                }
                else if (qty > 1)
                {
                    support_item[t].lqty.Visible = true;
                    support_item[t].lqty.Text = qty.ToString();
                    support_item[t].Visible = true;
                }
                else
                    support_item[t].Visible = true;
            }
        }

        public override void update()
        {
            // Recounting on every update means the slots reflect bag changes made by other code.
            check_qty();
            base.update();
        }

        public void equip(Item item, int idx = -1)
        {
            switch (item.ItemType.ItemDesc.item_type)
            {
                case (int)ItemType.type.sword:
                    support_weapon[0].Item = item;
                    break;
                case (int)ItemType.type.bow:
                    support_weapon[1].Item = item;
                    break;
                case (int)ItemType.type.armor:
                    support_weapon[2].Item = item;
                    break;
                case (int)ItemType.type.ring:
                    // Rings go to whichever slot idx names, which has to be a ring slot from 3 to
                    // 5. Item types outside the four cases are ignored.
                    support_weapon[idx].Item = item;
                    break;
            }
        }

        public void show_tooltip(SupportItem slot, bool value)
        {
            if (value)
            {
                // An empty or zero-quantity slot shows no tooltip, but the hide branch always
                // runs.
                if (slot.Item == null || slot.Item.Qty == 0)
                    return;

                tooltip.set_text(slot.Item.ItemType.Name, "", "");
                tooltip.show(slot);
            }
            else
            {
                tooltip.hide();
            }
        }

        public void set_zoom(int idx)
        {
            for (int t = 0; t < support_item.Length; t++)
                support_item[t].set_zoom(false);

            if (idx > -1)
                support_item[idx].set_zoom(true);
        }

        public void set_selected(int idx, int sens)
        {
            // Wraps idx into 0..7 for any idx from -8 up, so -1 becomes 7 and 8 becomes 0. last
            // keeps the start so the search stops after one full loop.
            idx = (idx + 8) % 8;
            int last = idx;

            for (int t = 0; t < support_item.Length; t++)
                support_item[t].set_selected(false);

            if (idx > -1)
            {
                // Steps by sens past empty slots. If the search returns to the start, every slot
                // is empty and nothing is selected. With sens 0 and an empty start slot, the loop
                // ends at once for the same reason.
                while (support_item[idx].Item == null)
                {
                    idx += sens;
                    idx = (idx + 8) % 8;

                    if (idx == last)
                    {
                        idx = -1;
                        break;
                    }
                }

                if (idx > -1)
                    support_item[idx].set_selected(true);
            }
        }

        public void set_item(int idx, Item item)
        {
            support_item[idx].Item = item;
        }

        public void update_equipped()
        {
            Player player = Player.instance;

            support_weapon[0].Item = player.EquippedWeapon;
            support_weapon[1].Item = player.EquippedRanged;
            support_weapon[2].Item = player.EquippedArmor;

            // Ring slots 3 to 5 map to the same indices in player.get_equipped.
            for (int i = 0; i < 3; i++)
                support_weapon[3 + i].Item = player.get_equipped(3 + i);
        }

        public Item get_item(int idx)
        {
            return support_item[idx].Item;
        }

        public void use_selected()
        {
            // Only the first selected slot is used. The bar is recounted at once, so a slot that
            // was just emptied hides before the next frame.
            for (int t = 0; t < support_item.Length; t++)
                if (support_item[t].Selected)
                {
                    ItemType type = get_type(t);

                    Player.instance.use_shortcut(type);

                    check_qty();
                    return;
                }
        }

        public int get_selected_idx(int sens)
        {
            for (int t = 0; t < support_item.Length; t++)
                if (support_item[t].Selected)
                    return t;

            // With nothing selected, sens -1 returns 1 and any other sens returns -1.
            if (sens == 1)
                return -1;
            else if (sens == -1)
                return 1;

            return -1;
        }

        public void show_selected(bool v)
        {
            for (int t = 0; t < support_item.Length; t++)
                support_item[t].show_selected = v;
        }
        #endregion

    }
}
