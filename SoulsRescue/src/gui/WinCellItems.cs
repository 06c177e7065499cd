/*
 * Shows up to ten item buttons along the bottom of the screen for the items lying in the current
 * cell, and picks an item up when its button is clicked. Hovering a button shows the item's type
 * name in a tooltip, and an empty button hides it. A pick-up takes the item (or its loot_master)
 * out of the cell. Gold, silver and copper coins go into the player's "copper" attribute, and
 * anything else goes into the bag. The buttons are then refreshed through get_from_cell. Each
 * update tints weapons and head or feet armour that compare_item rates better, and loot_one and
 * loot_all run the same click handler from code.
 */
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.troll;
using Microsoft.Xna.Framework;
using Frame = welleren.troll.gui.Frame;

namespace welleren.soulsrescue.roguelike.gui
{
    partial class WinCellItems : Frame
    {
        /// <summary>
        /// Each button's tag holds the Item it shows, or null for an empty slot; the hover, click
        /// and update code all skip null tags.
        /// </summary>
        Button[] buttons = new Button[10];
        /// <summary>
        /// While this is null, clicks do nothing, so no pick-up can happen before a cell has been
        /// set.
        /// </summary>
        Cell current_cell = null;
        ToolTip tooltip = null;
        Color base_color = Color.FromNonPremultiplied(255, 255, 255, 255);
        Color color_better_than_equipped = Color.FromNonPremultiplied(0, 255, 255, 255);

        public WinCellItems()
        {
            Name = "cellitems";
            pass_through = true;
            LayerID = 0;
            // A full-width strip 32 px tall whose top sits 28 px above the bottom of the UI.
            Rect = new RectangleF(0, Troll.UIHeight - 28, Troll.UIWidth, 32);
            border = false;
            background = false;

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new Button();
                // Buttons are right-aligned, 25 px apart and 23 px wide: button 0 starts at
                // UIWidth-250 and button 9 at UIWidth-25, so the row ends 2 px short of the right
                // edge.
                buttons[i].Rect = new RectangleF(Troll.UIWidth - 250 + i * 25, 0, 23, 23);
                buttons[i].TextAlign = 22;
                // Buttons stay hidden until they are filled, and loot_one and loot_all only take
                // visible buttons.
                buttons[i].Visible = false;
                buttons[i].set_color_mode(1);
                buttons[i].gotover += WinCellItems_gotover;
                buttons[i].lostover += WinCellItems_lostover;
                this.add_child(buttons[i]);
                buttons[i].click += WinCellItems_click;
            }

            tooltip = new ToolTip(true);
            this.add_child(tooltip);
        }

        private void WinCellItems_lostover(Control control)
        {
            tooltip.hide();
        }

        private void WinCellItems_gotover(Control control)
        {
            // A null tag means the slot under the pointer is empty, so any open tooltip is hidden
            // instead of showing stale text.
            Item item = (Item)control.tag;
            if (item == null)
            {
                tooltip.hide();
                return;
            }
            tooltip.set_text(item.ItemType.Name);
            tooltip.show(control);
        }

        private void WinCellItems_click(Control control, int buttons)
        {
            Button button = (Button)control;

            if (button.tag == null) return;
            if (current_cell == null) return;

            Item item = (Item)button.tag;


            // The quantity is read before the item moves, so the log line reports the amount at
            // pick-up time.
            int q = item.Qty;
            // If the item has a loot_master, that sprite is the one removed from the cell, taken
            // off its cell and unlinked; otherwise the item itself is removed.
            if (item.loot_master != null)
            {
                current_cell.rmv_sprite(item.loot_master, true);
                item.loot_master.remove_from_cell();
                item.loot_master = null;
            }
            else current_cell.rmv_sprite(item, true);

            // Coins never enter the bag: gold counts 10000, silver 100 and copper 1 each, so 3
            // silver coins add 300 copper.
            if (item.ItemType.RecipeKey == "coingold00")
            {
                Player.instance["copper"].add(item.Qty * 10000);
            }
            else if (item.ItemType.RecipeKey == "coinsilver00")
            {
                Player.instance["copper"].add(item.Qty * 100);
            }
            else if (item.ItemType.RecipeKey == "coincopper00")
            {
                Player.instance["copper"].add(item.Qty);
            }
            else Player.instance.Bag.push(item);


            // The "|c|" segment is the colour token that WinUI.draw_log_line reads, here a grey of
            // 138,138,138.
            Log.print("█|c|8a8a8a█You pick up: " + item.ItemType.Name + " x" + q, false);
            get_from_cell();
            // Re-running the hover handler after the refresh shows the name of whatever item now
            // sits under this button, or hides the tooltip if the slot is now empty.
            WinCellItems_gotover(control);

            SoundLibrary.play("loot");
        }

        public override void update()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                Button button = buttons[i];
                // Colours are reset every frame so that a button whose item changed loses an
                // earlier highlight.
                button.backcolor[0] = base_color;
                button.backcolor[1] = base_color;
                button.backcolor[2] = base_color;

                if (button.tag == null) continue;

                Item item = button.tag as Item;
                ItemDesc idesc = item.ItemType.ItemDesc;
                // Only weapons and head or feet armour are compared with the player's equipment;
                // every other type keeps the base colour.
                if (idesc.item_type == ItemDesc.ItemType.armor_feet 
                    || idesc.item_type == ItemDesc.ItemType.armor_head 
                    || idesc.item_type == ItemDesc.ItemType.weapon)
                {
                    bool better = Player.instance.compare_item(item);
                    if (better)
                    {
                        button.backcolor[0] = color_better_than_equipped;
                        button.backcolor[1] = color_better_than_equipped;
                        button.backcolor[2] = color_better_than_equipped;
                    }
                }
            }
            base.update();
        }

        /// <summary>
        /// Clicks the first visible button that holds an item and returns true, even if the click
        /// returned early because current_cell is null; returns false when no button qualifies.
        /// </summary>
        public bool loot_one()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Visible && buttons[i].tag != null)
                {
                    WinCellItems_click(buttons[i], 0);
                    // The click re-runs the hover handler, which may reopen the tooltip, so it is
                    // hidden again here.
                    WinCellItems_lostover(buttons[i]);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Each click refills the buttons from the cell and moves the later items down, so the
        /// buttons are taken from the last one back.
        /// </summary>
        public void loot_all()
        {
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                if (buttons[i].Visible && buttons[i].tag != null)
                {
                    WinCellItems_click(buttons[i], 0);
                    WinCellItems_lostover(buttons[i]);
                }
            }
        }
    }
}
