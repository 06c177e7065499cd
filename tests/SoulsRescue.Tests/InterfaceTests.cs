// The keys and pad buttons reach the windows with the codes their handlers test.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using welleren.troll;
using Xunit;

namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class InterfaceTests
    {
        GameFixture g;
        public InterfaceTests(GameFixture g) { this.g = g; }

        static T bindings<T>(string name)
        {
            return (T)typeof(InputController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TrollGame.instance.InputController);
        }

        [Fact]
        public void bound_keys_give_the_codes_the_window_handlers_answer()
        {
            var keys = bindings<Dictionary<Keys, List<int>>>("key_events");
            // Moves 500-503, interact 550, cancel 9999, shortcuts 401-408.
            Keys[] moves = { Keys.Up, Keys.Right, Keys.Down, Keys.Left };
            for (int i = 0; i < 4; i++) Assert.Contains(500 + i, keys[moves[i]]);
            Assert.Contains(550, keys[Keys.E]);
            Assert.Contains(550, keys[Keys.Enter]);
            Assert.Contains(9999, keys[Keys.Escape]);
            for (int i = 0; i < 8; i++) Assert.Contains(401 + i, keys[Keys.D1 + i]);
            // U and Z are bound twice: "[U]Drop" (1554) and "[Z]Recycle" (1557) come once a press.
            Assert.Equal(1, keys[Keys.U].Count(c => c == 1554));
            Assert.Equal(1, keys[Keys.Z].Count(c => c == 1557));

            var pad = bindings<Dictionary<GamePadElement, List<int>>>("gp_events");
            Assert.Contains(550, pad[GamePadElement.button_a]);
            Assert.Contains(9999, pad[GamePadElement.button_b]);
            Assert.Contains(1554, pad[GamePadElement.button_rshoulder]);
            Assert.Contains(1557, pad[GamePadElement.button_lshoulder]);
            Assert.Contains(1700, pad[GamePadElement.cross_up]);
            Assert.Contains(500, pad[GamePadElement.lstick_up]);
        }
    }
}
