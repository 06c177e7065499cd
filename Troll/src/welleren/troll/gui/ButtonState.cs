// ButtonState: index of a Button's colour arrays (3 entries); a selected button uses the pressed colours.
namespace welleren.troll.gui
{
    public enum ButtonState
    {
        NORMAL = 0,
        OVER = 1,
        PRESSED = 2,
        SELECTED = 2
    }
}
