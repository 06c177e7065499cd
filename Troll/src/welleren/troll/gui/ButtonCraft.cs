/*
 * A 48-by-48 button with empty text, TextAlign 21 and a 2-pixel bottom margin.
 */
namespace welleren.troll.gui
{
    public class ButtonCraft : Button
    {
        public ButtonCraft(int x,int y) : base("",x,y,48,48)
        {
            Text = "";
            TextAlign = 21;
            margin_bottom = 2;
        }
    }
}
