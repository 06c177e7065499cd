/*
 * Mouse cursor that can carry an inventory item. Setting Item shows that item's sprite on the
 * cursor, and draw prints the stack count when it is above one. GuiGame's CursorItem reads and
 * writes this property.
 */
using welleren.troll;
using welleren.troll.gui;

namespace welleren.soulsrescue.roguelike.gui
{
    class GameCursor: Cursor
    {
        protected Image image_item = null;

        item.Item item = null;
        /// <summary>
        /// Hides the base Item member. Null clears the sprite and hides the image.
        /// </summary>
        public new item.Item Item
        {
            get { return item; }
            set
            {
                item = value;

                if (value == null)
                {
                    image_item.set_image((SpriteModel)null);
                    image_item.Visible = false;
                }
                else
                {
                    image_item.set_image(value.Model);
                    image_item.Visible = true;
                }
            }
        }

        public GameCursor()
        {
            LayerOffset = 20;
            image_item = new Image();
            image_item.Location = new PointF(0, 0);

            // The carried image takes no mouse down, move or up events.
            image_item.bypass_mousedown = true;
            image_item.bypass_mousemove = true;
            image_item.bypass_mouseup = true;
            image_item.Visible = false;

            add_child(image_item);
        }

        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);

            if (item!=null && item.Qty > 1)
            {
                Font.layer_id = layer_id;
                Font.set(tx + 4, ty + 6, w, h, 22, ForeColor);
                Font.print(item.Qty.ToString());
            }
        }
    }
}
