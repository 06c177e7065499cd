// The keys and pad buttons reach the windows with the codes their handlers test.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using welleren.troll;
using welleren.troll.gui;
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

        // A list box 60 high, as the recipes windows use it, with n rows 20 high.
        static (ListBox, List<ListElement>) list(int n)
        {
            ListBox box = new ListBox();
            box.Size = new SizeF(100, 60);
            List<ListElement> rows = new List<ListElement>();
            for (int i = 0; i < n; i++) { rows.Add(new ListElement()); box.add(rows[i]); }
            return (box, rows);
        }

        [Fact]
        public void list_rows_fit_scroll_select_and_follow_clear_and_remove()
        {
            // Three rows fill the box exactly: all three show.
            var (box, rows) = list(3);
            Assert.All(rows, r => Assert.True(r.Visible));

            // Cleared while scrolled down, new rows start at the top.
            (box, rows) = list(6);
            box.update_idx(3);
            box.clear();
            ListElement first = new ListElement();
            box.add(first);
            Assert.Equal((0f, true), (first.Y, first.Visible));

            // A row removed from the middle: the rows below move up.
            (box, rows) = list(4);
            box.remove(rows[1]);
            Assert.Equal((20f, 40f), (rows[2].Y, rows[3].Y));
            Assert.True(rows[3].Visible);

            // Chosen rows above the view come into it; the chosen row keeps its colour on a scroll.
            (box, rows) = list(8);
            box.select_item_byid(7);
            box.select_item_byid(1);
            Assert.Equal((0f, true), (rows[1].Y, rows[1].Visible));
            box.update_idx(1);
            Assert.Equal(Color.FromNonPremultiplied(0, 0, 50, 255), rows[1].BackColor);
        }

        [Fact]
        public void a_control_keeps_its_layer_and_colour_and_a_button_click_raises_down_then_up()
        {
            Control c = new Control();
            c.LayerID = 3;
            c.LayerOffset = 2;
            c.LayerOffset = 2;
            Assert.Equal(5, c.LayerID);

            // Its frame rebuilt keeps the layer and the background colour.
            c.BackColor = Color.Red;
            c.FrameType = 1;
            Sprite back = GameFixture.field<Sprite[]>(c, "sprites_back")[0];
            Assert.Equal(5, back.LayerID);
            Assert.Equal(Color.Red, GameFixture.field<Color>(back, "src_color"));

            Button b = new Button();
            int downs = 0, ups = 0;
            b.mousedown += (ctl, x, y, k) => downs++;
            b.mouseup += (ctl, x, y, k) => ups++;
            b.on_mousedown(1, 1, 1);
            b.on_mouseup(1, 1, 1);
            Assert.Equal((1, 1), (downs, ups));
        }
    }
}
