// The start: the warning, the menu, a new game on the entrance floor, moves turn by turn.
using Microsoft.Xna.Framework.Graphics;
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

        [Fact]
        public void text_prints_without_a_box_a_rotated_sprite_resizes_and_buffers_keep_their_data()
        {
            // Text set at a position only (no box) is printed whole.
            BitmapFont font = Gui.instance.font;
            var sorted = GameFixture.field<System.Collections.IDictionary>(GameFixture.field<SpriteBuffer>(font, "sprite_buffer"), "sorted_sprites");
            int n = sorted.Count;
            font.set(10, 10);
            font.print("AB");
            Assert.Equal(n + 2, sorted.Count);

            // A rotated sprite resized takes the corners of one made at that size.
            SpriteModel white = Sprite.get_m("gui.white");
            Sprite a = new Sprite(white), b = new Sprite(white);
            a.Angle = 30;
            a.set_wh(40, 20);
            b.set_wh(40, 20);
            b.Angle = 30;
            var da = GameFixture.field<VertexPositionColorTexture[]>(a, "quad");
            var db = GameFixture.field<VertexPositionColorTexture[]>(b, "quad");
            for (int i = 0; i < 4; i++) Assert.Equal(db[i].Position, da[i].Position);

            // A texture keeps the pixels set as words; a full buffer draws what it holds.
            TrollTexture t = new TrollTexture(2, 1);
            t.set_data(new uint[] { 0xFF0000FF, 0xFF00FF00 });
            Assert.Equal(new byte[] { 0xFF, 0, 0, 0xFF, 0, 0xFF, 0, 0xFF }, t.get_data());
            SpriteBuffer sb = new SpriteBuffer(1);
            sb.begin();
            sb.add(new Sprite(white));
            sb.add(new Sprite(white));
            sb.end();
            Assert.Equal(1, sb.Counter);
            sb.release();
        }
    }
}
