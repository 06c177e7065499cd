/*
 * Gamepad inputs numbered by group: buttons 1 to 9, the cross 11 to 14, the left stick 21 to 25,
 * the right stick 31 to 34, and the triggers 41 and 51. No member is 0, so default(GamePadElement)
 * matches none of them.
 */
namespace welleren.troll
{
    public enum GamePadElement
    {
        button_a = 1,
        button_b = 2,
        button_x = 3,
        button_y = 4,
        button_lshoulder = 5,
        button_rshoulder = 6,
        button_start = 7,
        button_back = 8,
        bigbutton = 9,
        cross_up = 11,
        cross_right = 12,
        cross_down = 13,
        cross_left = 14,
        lstick_up = 21,
        lstick_right = 22,
        lstick_down = 23,
        lstick_left = 24,
        lstick_click = 25,
        rstick_up = 31,
        rstick_right = 32,
        rstick_down = 33,
        rstick_left = 34,
        ltrigger = 41,
        rtrigger = 51,
    }

}
