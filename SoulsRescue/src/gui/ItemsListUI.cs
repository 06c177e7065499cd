/*
 * Shows an ItemsList as a grid of SlotButtons: 24-pixel slots on a 25-pixel pitch, sharing one
 * tooltip. Each update copies the list's items into any slot whose item differs. Hovering, a
 * change of a slot's item, or selection through select_offset or select_byid shows the tooltip
 * with the item type's name. Selection indexes wrap around the slot array.
 */
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.item;

namespace welleren.soulsrescue.roguelike.gui
{
    class ItemsListUI : Control
    {
        public Item SelectedItem
        {
            // Null when nothing has been selected yet.
            get { if (current_select != null) return current_select.Item; else return null; }
        }
        int columns_count = 0;
        ItemsList list = null;
        SlotButton [] slots = null;
        ToolTip tooltip = null;

        SlotButton current_select = null;

        int select_id = -1;

        public ItemsListUI(ItemsList list, int columns_count)
        {
            this.list = list;
            this.columns_count = columns_count;

            // One slot per list entry, fixed at construction. update indexes the slots by the
            // list's Count, so Count must not grow after this.
            slots = new SlotButton[list.Count];

            int x = 0;
            int y = 0;

            for (int i = 0; i < list.Count; i++)
            {
                SlotButton slot = new SlotButton(list, i);
                // Example: with 4 columns, item 5 lands at column 1, row 1, position (25, 25).
                slot.Location = new PointF(x * 25, y * 25);
                slot.Size = new SizeF(24, 24);
                slot.gotover += new d_event_basic(slot_gotover);
                slot.lostover += new d_event_basic(slot_lostover);
                slot.itemchange += new SlotButton.d_item_change(slot_itemchange);

                add_child(slot);
                slots[i] = slot;

                x++;
                if (x >= columns_count)
                {
                    x = 0;
                    y++;
                }
            }

            // Height counts a partly filled last row too. Example: 10 items in 4 columns gives 3
            // rows.
            this.Size = new SizeF(columns_count * 25, ((list.Count + columns_count - 1) / columns_count) * 25);

            tooltip = new ToolTip(false);
            add_child(tooltip);
        }

        void slot_itemchange(Control control)
        {
            SlotButton button = (SlotButton)control;
            // An emptied slot hides the tooltip; a filled one shows it as if hovered.
            if (button.Item == null) slot_lostover(control);
            else slot_gotover(control);
        }
        
        void slot_gotover(Control control)
        {
            show_tooltip(control as SlotButton, true);
        }

        void slot_lostover(Control control)
        {
            show_tooltip(null, false);
        }

        public void show_tooltip(SlotButton slot, bool value)
        {
            if (value)
            {
                // Empty slots and zero-quantity stacks get no tooltip.
                if(slot.Item == null || slot.Item.Qty == 0) return;
                tooltip.set_text(slot.Item.ItemType.Name, "", "");
                tooltip.show(slot);
            }
            else
            {
                tooltip.hide();
            }
        }

        public void set_slot_visibility(int idx, bool value)
        {
            slots[idx].Visible = value;
        }

        public override void update()
        {
            for (int i = 0; i < list.Count; i++ )
            {
                Item item = list.get(i);
                // A slot is reassigned only when the reference changes, so unchanged slots are
                // left alone.
                if(slots[i].Item != item)
                slots[i].Item = item;
            }

            base.update();
        }

        public void select_offset(int x, int y)
        {
            if (current_select != null)
            {
                current_select.Selected = false;
                show_tooltip(current_select, false);
            }

            // The first move always lands on slot 0, whatever the offset.
            if (select_id < 0)
            {
                select_id = 0;
            }
            else
            {
                select_id += x;
                select_id += columns_count * y;
            }

            // Adding the length before the modulo wraps negative results. Example: 8 slots and 4
            // columns, with slot 1 moved up (y -1), give -3, which becomes 5.
            select_id += slots.Length;
            select_id %= slots.Length;

            current_select = slots[select_id];
            current_select.Selected = true;
            if(current_select != null) show_tooltip(current_select, true);
        }

        public void select_byid(int id)
        {
            if (current_select != null)
            {
                current_select.Selected = false;
                show_tooltip(current_select, false);
            }

            // The id wraps the same way as in select_offset.
            select_id = id;

            select_id += slots.Length;
            select_id %= slots.Length;

            current_select = slots[select_id];
            current_select.Selected = true;
            if (current_select != null) show_tooltip(current_select, true);
        }

        public void clear_selection()
        {
            // Clears the selected slot through its own clear; the selection index and the Selected
            // flag are left as they are.
            if (current_select != null) current_select.clear();
        }
    }
}
