/*
 * A small shortcut or equipment slot that shows an Item's icon, quality star, key badge and
 * quantity label. It takes items from the GUI cursor and either stores them as shortcuts or equips
 * them on the player. support_type 0 builds an item slot with a visible key badge, and 1 builds a
 * weapon slot with the badge hidden. A non-negative limit_type makes it an equip slot that only
 * accepts that item type. Hovering shows a backing image and a tooltip; mouse presses act only in
 * GUI mode 2 or higher. update pulses the icon or the key badge with a cosine while the slot is
 * selected or zoomed.
 */
using System;
using Microsoft.Xna.Framework;
using welleren.troll.gui;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.zone;

namespace welleren.soulsrescue.roguelike.gui
{
    class SupportItem : Control
    {
        Item item = null;
        Image ikey = null;
        Image isupport = null;
        Image iitem = null;
        Image iback = null;
        Image istar = null;
        public Label lqty = null;
        int id = 0;
        ToolTip tooltip = null;

        bool selected = false;
        public bool show_selected = true;

        bool zoom = false;
        float z_countdown = 0;

        /// <summary>
        /// A null item or one with zero quantity shows an empty icon. lqty is hidden first and
        /// shown again only for stacks above one.
        /// </summary>
        public Item Item
        {
            get { return item; }
            set
            {
                item = value;
                if (item == null || item.Qty == 0)
                {
                    iitem.set_image("");
                }
                else
                    iitem.set_image(item.ItemType.Model);

                lqty.Visible = false;
                if (item != null)
                {
                    if (item.ItemType.Quality > 0)
                    {
                        if (item.ItemType.Quality == 1)
                            istar.set_image("items.quality01");
                        else if (item.ItemType.Quality == 2)
                            istar.set_image("items.quality02");
                        else if (item.ItemType.Quality == 3)
                            istar.set_image("items.quality03");
                        istar.Visible = true;
                    }
                    else
                        istar.Visible = false;

                    if (item.Qty > 1)
                        lqty.Visible = true;
                }
                else
                {
                    istar.Visible = false;
                }
            }
        }

        public bool Selected { get { return selected; } }

        /// <summary>
        /// -1 means the slot stores shortcuts; any other value is compared with the cursor item's
        /// item_type and routes presses through Player.equip and unequip.
        /// </summary>
        public int limit_type = -1;
        int support_type = 0; //0 - item, 1 - weapon

        /// <summary>
        /// Height depends on support_type: type 0 sets dy to -8, giving 16x28; type 1 gives 16x20.
        /// </summary>
        public SupportItem(int id, int support_type=0, ToolTip tooltip = null)
            : base()
        {
            this.tooltip = tooltip;
            this.support_type = support_type;
            int dy = 0;
            if (support_type == 0) dy = -8;
            Size = new SizeF(16, 20 - dy);
            FrameType = 1;

            this.id = id;

            iback = new Image("gui.back_support");
            iback.Location = new PointF(-8, -5);
            iback.BypassAll = true;
            iback.Visible = false;
            add_child(iback);

            if (support_type == 0)
                isupport = new Image("gui.support_item");
            else
                isupport = new Image("gui.support_weapon");
            isupport.Location = new PointF(0, 16);
            isupport.BypassAll = true;
            add_child(isupport);

            iitem = new Image();
            iitem.Location = new PointF(0, 3);
            iitem.Size = new SizeF(16, 16);
            iitem.BypassAll = true;
            add_child(iitem);

            istar = new Image();
            istar.Location = new PointF(8, 11);
            istar.Size = new SizeF(8, 8);
            istar.BypassAll = true;
            add_child(istar);

            // The badge image name uses id+1, so slot id 0 loads "gui.shortcut_1".
            ikey = new Image("gui.shortcut_" + (id + 1));
            ikey.Location = new PointF(4, 15);
            ikey.Size = new SizeF(8, 8);
            ikey.BypassAll = true;
            add_child(ikey);

            if (support_type == 1) ikey.Visible = false;

            // Width comes from w, which was already set by the Size assignment above.
            lqty = new Label("", 0, -3, (int)w, 8, 11);
            lqty.Visible = false;
            lqty.BypassAll = true;
            add_child(lqty);

            BorderColor = Color.Gray;
            // Mode 0 at construction hides the slot, because no item is set yet.
            set_mode(0);

            gotover += new d_event_basic(SupportItem_gotover);
            lostover += new d_event_basic(SupportItem_lostover);
            mousedown += new d_event_mousebasic(SupportItem_mousedown);
        }

        void SupportItem_lostover(Control control)
        {
            iback.Visible = false;
            if (tooltip != null)
                tooltip.hide();
        }

        void SupportItem_gotover(Control control)
        {
            iback.Visible = true;
            if (tooltip != null)
            {
                // Empty or zero-quantity slots get no tooltip, but the backing image is still
                // shown.
                if (Item == null || Item.Qty == 0) return;
                tooltip.set_text(Item.ItemType.Name, "", "");
                tooltip.show(this);
            }
        }

        void SupportItem_mousedown(Control control, int x, int y, int button)
        {
            GuiGame gg = (GuiGame)gui;
            Item cursor_item = gg.CursorItem;
            // Modes 0 and 1 both return here, so only mode 2 and above moves items.
            if (Gui.instance.Mode == 0) return;
            if (Gui.instance.Mode < 2) return;

            // Button code 4 clears the slot. An equip slot holding an item first has the player
            // unequip it by limit_type and slot id.
            if (button == 4)
            {
                if (limit_type > -1)
                {
                    if (this.item != null)
                    {
                        Player pl = Player.instance;
                        pl.unequip(limit_type, id);
                    }
                }
                Item = null;
            }
            else if (button == 1)
            {
                if (cursor_item != null)
                {
                    // Item slots refuse items whose description disallows the shortcut bar; the
                    // message is logged and the cursor keeps its item.
                    if (support_type == 0 && cursor_item.ItemType.ItemDesc.shortcut_bar == false)
                    {
                        Log.print("█|c|FF0000█You can't put this item in your shortcut bar!", true);
                        return;
                    }

                    if (limit_type > -1)
                    {
                        // A type mismatch returns with the cursor item untouched. Otherwise the
                        // player equips it and it is removed from its source list, without setting
                        // this slot's Item here.
                        if (cursor_item.ItemType.ItemDesc.item_type != limit_type) return;
                        Player pl = Player.instance;
                        pl.equip(cursor_item, id);
                        cursor_item.source_list.remove(cursor_item);
                    }
                    else
                    {
                        // A shortcut slot keeps the same Item object and writes it back to its
                        // source list at source_idx.
                        Item = cursor_item;
                        Item.source_list.set(Item.source_idx, Item);
                    }

                    gg.CursorItem = null;
                }
            }
        }

        /// <summary>
        /// Mode 1 always shows the slot; any other mode shows it only while it holds an item with a
        /// quantity above 0.
        /// </summary>
        public void set_mode(int mode)
        {
            //mode 0 - show
            //mode 1 - show always
            if (mode == 1 || (item != null && item.Qty > 0))
                Visible = true;
            else
                Visible = false;
        }

        public override void update()
        {
            if (selected && show_selected)
            {
                // off = cos+1 swings between 0 and 2, so the icon grows from 16 up to 20 px and
                // shifts up-left by off to stay centered. At phase 0, off is 2, and the icon sits
                // at (-2,1) with a size of 20x20.
                z_countdown += Time.elapsedf * 4;
                float off = (float)Math.Cos(z_countdown) + 1;
                iitem.Location = new PointF(0-off, 3-off);
                iitem.Size = new SizeF(16 + off * 2, 16 + off * 2);
                ikey.set_color(Color.FromNonPremultiplied(255, 0, 255, 255));
            }
            else if (zoom)
            {
                z_countdown += Time.elapsedf * 4;
                float off = (float)Math.Cos(z_countdown) + 1;
                // Same pulse applied to the 8 px key badge around its resting point of 4,15 while
                // zoom is on.
                ikey.Location = new PointF(4 - off, 15 - off);
                ikey.Size = new SizeF(8 + off * 2, 8 + off*2);
                ikey.set_color(Color.FromNonPremultiplied(255, 0, 255, 255));
            }
            else
            {
                // With neither state active, the badge snaps back to its resting place, size and
                // white color each frame.
                ikey.Location = new PointF(4, 15);
                ikey.Size = new SizeF(8, 8);
                ikey.set_color(Color.White);
            }

            base.update();
        }

        public void set_zoom(bool v)
        {
            // The phase restarts at 0, so a new pulse begins at its largest offset.
            z_countdown = 0;
            zoom = v;
        }

        public void set_selected(bool v)
        {
            selected = v;
            // The icon leaves its pulse at its resting place and size.
            if (!v)
            {
                iitem.Location = new PointF(0, 3);
                iitem.Size = new SizeF(16, 16);
            }
        }
    }
}
