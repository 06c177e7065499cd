// Action codes bound to keys and pad elements in ControllerGame and read back by the window handlers.
namespace welleren.soulsrescue.roguelike
{
    static class USERINPUT
    {
        // quick-use slots; must stay contiguous (WinInventory: actionid - 401)
        public const int SHORTCUT_1 = 401;
        public const int SHORTCUT_2 = 402;
        public const int SHORTCUT_3 = 403;
        public const int SHORTCUT_4 = 404;
        public const int SHORTCUT_5 = 405;
        public const int SHORTCUT_6 = 406;
        public const int SHORTCUT_7 = 407;
        public const int SHORTCUT_8 = 408;

        // move; the windows read N/E/S/W as up/right/down/left
        public const int MOVE_N = 500;
        public const int MOVE_E = 501;
        public const int MOVE_S = 502;
        public const int MOVE_W = 503;
        public const int MOVE_NW = 504;
        public const int MOVE_NE = 505;
        public const int MOVE_SE = 506;
        public const int MOVE_SW = 507;

        // world; INTERACT is the windows' confirm
        public const int INTERACT = 550;
        public const int NEXT_TURN = 551;
        public const int LOOT_ALL = 552;
        public const int ATTACK_RANGE = 553;
        public const int SELECT_MONSTER = 554;

        // windows
        public const int INVENTORY_SHOW = 600;
        public const int RECIPE_SHOW = 601;
        public const int CRAFT_SHOW = 602;
        public const int PORTRAIT_SHOW = 603;

        // U and pad RB give 1554 ("[U]Drop"/"[U]Alchemy"), Z and pad LB 1557 ("[Z]Recycle"/
        // "[Z]Witchery") in the windows; U and Z are bound twice, so their other code stays apart
        // and a press acts once.
        public const int STAIRS_DW = 1553;
        public const int STAIRS_UP = 1554;
        public const int WAIT = 1556;
        public const int WAIT_LONG = 1557;

        // pad d-pad up/right/down/left
        public const int ENTER = 1700;
        public const int CAMERA = 1701;
        public const int SHORTCUT_USE = 1702;
        public const int CAMERA_SHIFT = 1703;

        // function keys
        public const int HELP = 9001;
        public const int BUG = 9002;
        public const int DEBUG = 9003;
        public const int MAP_ALL = 9004;
        public const int ZOOM = 9005;
        public const int ZOOM_MINUS = 9006;
        public const int ZOOM_PLUS = 9007;
        public const int SCREENSHOT = 9008;
        public const int SCREENSHOT_MAP = 9009;
        public const int BATTLE_MODE = 9012;
        public const int FULLSCREEN = 9020;

        // cancel / close everywhere
        public const int MENU_SHOW = 9999;
    }
}
