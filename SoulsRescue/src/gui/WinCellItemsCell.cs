// Other half of WinCellItems: fills the item bar from the loot of the player's cell.
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.gui
{
    partial class WinCellItems
    {
        /// <summary>
        /// One button per item lying on the player's cell, in the cell's order, with its quantity
        /// when above 1; the buttons left over are hidden. Items beyond the last button are not
        /// shown.
        /// </summary>
        public void get_from_cell()
        {
            Player player = Player.instance;
            current_cell = Dungeon.instance[player.CX, player.CY];

            for (int i = 0; i < buttons.Length; i++)
            {
                Button button = buttons[i];
                if (i < current_cell.items.Count)
                {
                    Item item = current_cell.items[i];
                    button.tag = item;
                    button.set_image(item.Model);
                    button.Text = item.Qty > 1 ? item.Qty.ToString() : "";
                    button.Visible = true;
                }
                else
                {
                    button.tag = null;
                    button.set_image(null);
                    button.Text = "";
                    button.Visible = false;
                }
            }
        }
    }
}
