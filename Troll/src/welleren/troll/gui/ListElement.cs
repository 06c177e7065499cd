/*
 * Base row for ListBox: it holds the selected, disabled and winfocus flags that the list reads and
 * writes, starts with an H of 20 and white text, and has empty just_added and item_update hooks
 * that the list calls on add and each frame.
 */
namespace welleren.troll.gui
{
    public class ListElement : Control
    {
        public bool selected = false;
        public bool disabled = false;
        public bool winfocus = false;

        public ListElement()
            : base()        
        {
            this.BypassAll = true;
            this.ForeColor = Microsoft.Xna.Framework.Color.White;
            this.Size = new SizeF(0, 20);
        }

        public override void draw(SpriteBuffer sb)
        {
            base.draw(sb);
        }

        public virtual void just_added(Control parent)
        {
        }
        public virtual void item_update()
        {
        }
    }
}
