/*
 * Small HUD slot that shows one buff's icon and its remaining turn count, or nothing when empty.
 * GuiGame fills it with set_buff and reads Activ to decide whether to show it. update refreshes
 * the count each frame and empties the slot itself once the count is zero or less.
 */
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.gui
{
    class BuffImage: Control
    {
        public bool Activ
        {
            get { return buff != null; }
        }

        Image img = null;
        Label lb = null;

        spell.Buff buff = null;

        public BuffImage()
        {
            this.Size = new SizeF(30, 8);

            img = new Image();
            img.Location = new PointF(0, 0);
            img.Size = new SizeF(8, 8);

            add_child(img);

            lb = new Label("", 9, 2, 20, 8, 10);
            add_child(lb);
        }

        /// <summary>
        /// Null clears both the icon and the text. The field is stored last, so Activ follows the
        /// argument.
        /// </summary>
        public void set_buff(spell.Buff buff)
        {
            if (buff != null)
            {
                img.set_image(buff.Model);
                lb.Text = buff.TurnCount.ToString();
            }
            else
            {
                img.set_image((SpriteModel)null);
                lb.Text = "";
            }

            this.buff = buff;
        }

        public override void update()
        {
            if (buff != null)
            {
                lb.Text = buff.TurnCount.ToString();

                if (buff.TurnCount <= 0)
                {
                    this.set_buff(null);
                }
            }
            
            base.update();
        }
    }
}
