// The start: the warning, the menu, a new game on the entrance floor, moves turn by turn.
using Microsoft.Xna.Framework.Media;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;
using Xunit;

namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class StartTests
    {
        GameFixture g;
        public StartTests(GameFixture g) { this.g = g; }

        [Fact]
        public void warning_then_menu_then_a_new_game_on_the_entrance_floor()
        {
            Window menu = (Window)Gui.instance["menu"];
            if (Player.instance == null)
            {
                // The warning is dismissed by any key; the menu stays.
                g.press(USERINPUT.MOVE_S);
                Assert.True(menu.Visible);
                Assert.Equal(1, Gui.instance.Mode);
            }
            else g.press(USERINPUT.MENU_SHOW);
            g.new_game();
            Assert.True(SceneGame.instance.ingame);
            Assert.False(menu.Visible);
            Assert.Equal(0, Gui.instance.Mode);
            Assert.Equal("Your grave", Dungeon.instance.CurrentFloor.name);
            Assert.NotNull(Gui.instance["minimap"]);
            Assert.NotNull(Gui.instance["cellitems"]);
            Assert.True(Player.instance["life"].fValue > 0);
            Assert.Equal("exploringacave.ogg", MediaPlayer.Queue.ActiveSong.Name);

            // One step to a free cell around the player; the monsters' turn follows.
            int turn = TurnManager.instance.TurnCounter;
            int x = Player.instance.CX, y = Player.instance.CY;
            int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
            int d = 0;
            while (Dungeon.instance[x + dx[d], y + dy[d]].PlayerDontPass) d++;
            Player.instance.ask_to_move(dx[d], dy[d]);
            g.settle();
            Assert.Equal((x + dx[d], y + dy[d]), (Player.instance.CX, Player.instance.CY));
            Assert.True(TurnManager.instance.TurnCounter > turn);
        }

        [Fact]
        public void a_sprite_sheet_registers_its_models_sizes_and_animations()
        {
            new SpriteSheet("death.sheet", "sheettest");
            SpriteModel raven = Sprite.get_m("sheettest.raven");
            Assert.Equal((16f, 16f), (raven.W, raven.H));
            Assert.True(raven.Animations.ContainsKey("idle"));
            Assert.Equal(128f, Sprite.get_m("sheettest.landscape").W);
        }
    }
}
