/*
 * A clickable inventory slot that holds at most one Item stack. It can be bound to one index of an
 * ItemsList, and it moves items between itself and the GUI's cursor item. A mouse press goes
 * through on_mousedown, which picks the normal or the shortcut exchange rules. It then writes the
 * result back to the bound list, refreshes the icon and quality star, and raises itemchange. Each
 * frame, update tints the slot when a held armor piece or melee weapon compares better than the
 * player's equipment. draw prints the count over the icon for stacks above one.
 */
using System;
using System.Linq;
using welleren.soulsrescue.roguelike.item;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;
using Microsoft.Xna.Framework;

namespace welleren.soulsrescue.roguelike.gui
{
    class SlotButton : Button
    {
        public delegate void d_item_change(Control control);
        /// <summary>
        /// Raised with this slot as argument after clear, and after every mouse press that gets
        /// past the drag-drop check, once the list and icon are refreshed.
        /// </summary>
        public event d_item_change itemchange = null;

        private Item slot_item = null;
        private ItemsList list = null;
        /// <summary>
        /// Index in list that this slot mirrors; it stays -1 when the parameterless constructor is
        /// used.
        /// </summary>
        private int item_id = -1;
        private bool dragdrop_enabled = true;
        Image star = null;

        /// <summary>
        /// Restored at the start of every update, so a better-than-equipped tint from an earlier
        /// frame goes away once the item changes.
        /// </summary>
        Color base_color = Color.FromNonPremultiplied(100, 100, 100, 55);
        Color color_better_than_equipped = Color.FromNonPremultiplied(0, 255, 255, 255);

        bool show_qty = true;

        /// <summary>
        /// Setting Item only swaps the icon and star; unlike a mouse press, it neither writes to
        /// the bound list nor raises itemchange.
        /// </summary>
        public Item Item { 
            get { return slot_item; }
            set
            {
                slot_item = value;
                if (slot_item != null)
                    image.set_image(slot_item.Model);
                else
                    image.set_image((SpriteModel)null);

                show_star();
            } 
        }

        public bool DragDropEnabled
        {
            get { return dragdrop_enabled; }
            set { dragdrop_enabled = value; }
        }

        public bool ShowQty
        {
            get { return show_qty; }
            set { show_qty = value; }
        }

        /// <summary>
        /// When true, presses go to shortcut_mode instead of the stack-moving rules of
        /// no_shortcut_mode.
        /// </summary>
        public bool shortcut = false;

        /// <summary>
        /// Leaves list null, so update_list_and_image skips the write-back and the slot holds its
        /// item on its own.
        /// </summary>
        public SlotButton()
            : base()
        {
            init();
        }

        public SlotButton(ItemsList list, int idx)
            : base()
        {
            this.list = list;
            this.item_id = idx;
            init();
        }

        /// <summary>
        /// All three background entries get the same color, so the slot looks alike in every button
        /// state; for the borders only the alpha is changed, and the inherited RGB is kept.
        /// </summary>
        void init()
        {
            backcolor[0] = base_color;
            backcolor[1] = backcolor[0];
            backcolor[2] = backcolor[0];

            bordercolor[0].A = 75;
            bordercolor[1].A = 75;
            bordercolor[2].A = 100;

            // The icon child sits 4 px in on layer 3, and the 8x8 star child is placed over it at
            // 12,12.
            image = new Image();
            image.X = 4;
            image.Y = 4;
            image.LayerID = 3;

            add_child(image);

            star = new Image();
            star.X = 12;
            star.Y = 12;
            star.Size = new SizeF(8,8);

            add_child(star);
            star.BypassAll = true;
        }

        public override void update()
        {
            // Reset to the base color first, so the tint below only applies while the current item
            // still qualifies.
            backcolor[0] = base_color;
            backcolor[1] = base_color;
            backcolor[2] = base_color;

            if (slot_item != null)
            {
                ItemDesc d = slot_item.ItemType.ItemDesc;

                // Only chest armor, head armor and melee weapons are compared with the player's
                // equipment; other item types keep the base color.
                if (d.item_type == Item.Type.armor_chest ||
                    d.item_type == Item.Type.armor_head ||
                    d.item_type == Item.Type.weapon_melee)
                {
                    bool better_than = Player.instance.compare_item(slot_item);
                    if (better_than)
                    {
                        backcolor[0] = color_better_than_equipped;
                        backcolor[1] = color_better_than_equipped;
                        backcolor[2] = color_better_than_equipped;
                    }
                }
            }
            

            base.update();
        }

        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);

            if (show_qty)
            {
                if (slot_item != null && slot_item.Qty > 1)
                {
                    // Font holds shared drawing state, so the layer and the text box are set right
                    // before every print.
                    Font.layer_id = layer_id;
                    Font.set(tx, ty + 2, w, h, 22, fore_color);
                    Font.print(slot_item.Qty.ToString());
                }
            }
        }

        public override void on_mousedown(int mx, int my, int buttons)
        {
            // The base Button handling runs even when drag-drop is disabled; only the item
            // exchange is skipped.
            base.on_mousedown(mx, my, buttons);
            if (!dragdrop_enabled)
                return;
            if (!shortcut)
                no_shortcut_mode(buttons);
            else
                shortcut_mode(buttons);

            // The list is updated before the event is raised, so handlers see the bound list
            // already holding the new slot item.
            update_list_and_image();
            item_change();
        }

        public void clear()
        {
            slot_item = null;
            update_list_and_image();
            item_change();
        }

        void no_shortcut_mode(int buttons)
        {
            GuiGame gg = (GuiGame)gui;
            Item citem = gg.CursorItem;

            if (slot_item == null)
            {
                //slot is empty
                if (citem != null)
                {
                    // Button code 4 moves one unit into the empty slot as a new Item of the same
                    // type: a cursor stack of 3 leaves 2 on the cursor, and the cursor is cleared
                    // when it reaches 0.
                    if (buttons == 4)
                    {
                        slot_item = new Item(citem.ItemType, 1);
                        citem.Qty--;
                        if (citem.Qty == 0) gg.CursorItem = null;
                    }
                    else
                    {
                        // Any other button code moves the whole cursor stack into the slot.
                        slot_item = citem;
                        gg.CursorItem = null;
                    }
                }
            }
            else
            {
                //slot has an Item
                if (citem != null)
                {
                    //compare both
                    Item oldslot_item = slot_item;
                    if (citem.ItemType == slot_item.ItemType)
                    {
                        //item are at same type and mouse button 1 is pressed
                        //so add item from cursor to stack
                        if (buttons == 1)
                        {
                            int sqty = slot_item.Qty;
                            int maxqty = slot_item.ItemType.StackMax;
                            // Merging is capped at StackMax. With max 10, slot 7 and cursor 5, 12
                            // exceeds 10, so dif is 3, the slot becomes 10 and the cursor keeps 2.
                            // With cursor 2 instead, the slot becomes 9 and the cursor is cleared.
                            if (sqty < maxqty)
                            {
                                if (sqty + citem.Qty > maxqty)
                                {
                                    int dif = maxqty - slot_item.Qty;
                                    slot_item.Qty = maxqty;
                                    citem.Qty -= dif;
                                }
                                else
                                {
                                    slot_item.Qty += citem.Qty;
                                    gg.CursorItem = null;
                                }
                            }
                            else
                            {
                                // When the slot is already at StackMax, the two stacks swap
                                // instead of merging.
                                slot_item = citem;
                                gg.CursorItem = oldslot_item;
                            }
                        }
                        else if (buttons == 4)
                        {
                            // Same type with button code 4 moves one unit from the slot onto the
                            // cursor stack; the slot empties once it reaches 0.
                            slot_item.Qty--;
                            if (slot_item.Qty == 0)
                                slot_item = null;
                            gg.CursorItem.Qty++;
                        }
                    }
                    else
                    {
                        // Items of different types simply swap between the slot and the cursor.
                        slot_item = citem;
                        gg.CursorItem = oldslot_item;
                    }
                }
                else
                {
                    //cursor item is empty
                    //if button is 1 extract all item to cursor
                    if (buttons == 1 || slot_item.Qty == 1)
                    {
                        // With an empty cursor, button code 1 or a single-unit stack picks up the
                        // whole stack; other codes on larger stacks do nothing unless the code is
                        // 4.
                        gg.CursorItem = slot_item;
                        slot_item = null;
                    }
                    else if (buttons == 4)
                    {
                        //extract just 1 item to cursor
                        citem = new Item(slot_item.ItemType, 1);
                        // Splits one unit off as a new Item on the cursor and leaves the rest in
                        // the slot.
                        gg.CursorItem = citem;
                        slot_item.Qty--;
                    }
                }
            }
        }

        void shortcut_mode(int buttons)
        {
            GuiGame gg = (GuiGame)gui;
            Item citem = gg.CursorItem;

            // Button code 4 empties the slot through the Item setter, which also updates the icon
            // and star.
            if (buttons == 4)
            {
                Item = null;
            }
            else if (buttons == 1)
            {
                if (citem != null)
                {
                    // The cursor Item object itself goes into the slot and is written back to its
                    // source_list at source_idx. With an empty cursor, button code 1 changes
                    // nothing.
                    Item = citem;
                    gg.CursorItem = null;
                    Item.source_list.set(Item.source_idx, Item);
                }
            }
        }

        void update_list_and_image()
        {
            if (list != null)
            {
                // list.set is only called when list.get returns something other than the current
                // slot_item.
                if (list.get(item_id) != slot_item)
                {
                    list.set(item_id, slot_item);
                }
            }
            if (slot_item != null)
                image.set_image(slot_item.Model);
            else
                image.set_image((SpriteModel)null);

            show_star();
        }

        void item_change()
        {
            if (itemchange != null) itemchange(this);

            show_star();
        }

        void apply_select()
        {
            if (Selected)
                BackColor = Color.Red;
        }

        void show_star()
        {
            if (Item != null)
            {
                // Quality values 1 to 3 each pick their own star image; a quality of 0 or less, or
                // an empty slot, hides the star.
                if (Item.ItemType.Quality > 0)
                {
                    if (Item.ItemType.Quality == 1)
                        star.set_image("items.quality01");
                    else if (Item.ItemType.Quality == 2)
                        star.set_image("items.quality02");
                    else if (Item.ItemType.Quality == 3)
                        star.set_image("items.quality03");

                    star.Visible = true;
                }
                else
                {
                    star.Visible = false;
                }
            }
            else
            {
                star.Visible = false;
            }
        }

        void hide_star()
        {
            star.Visible = false;
        }
    }
}
