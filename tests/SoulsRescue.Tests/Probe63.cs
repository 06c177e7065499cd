// temporary probe
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;
using Xunit;
namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class Probe63
    {
        GameFixture g;
        public Probe63(GameFixture g) { this.g = g; }
        void shot(string name)
        {
            var dev = Troll.device;
            int w = dev.PresentationParameters.BackBufferWidth, h = dev.PresentationParameters.BackBufferHeight;
            var data = new Color[w * h];
            dev.GetBackBufferData(data);
            var t = new Texture2D(dev, w, h); t.SetData(data);
            using (var f = File.Create("/tmp/w63/" + name + ".png")) t.SaveAsPng(f, w, h);
        }
        [Fact]
        public void probe()
        {
            g.ensure_game();
            var e = Dungeon.instance[0];
            Dungeon.instance.go(0, e.StairDownX, e.StairDownY); g.frames(3); g.settle(); g.frames(3);
            shot("p_stair");
            var info = Gui.instance["wininfo"];
            File.WriteAllText("/tmp/w63/probe.txt", $"vis {info.Visible} text '{info.children.OfType<Label>().ElementAt(1).Text}' loc {info.X},{info.Y} scale {Troll.scale} ui {Troll.uiscale} half {Troll.param.HalfScaledWidth},{Troll.param.HalfScaledHeight}");
        }
    }
}
