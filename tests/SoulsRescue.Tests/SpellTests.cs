// The spells: scrolls cast from the shortcut bar, on the player or on the selected monster.
using System;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.zone;
using Xunit;
using Xunit.Abstractions;

namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class SpellTests
    {
        GameFixture g;
        ITestOutputHelper o;
        public SpellTests(GameFixture g, ITestOutputHelper o) { this.g = g; this.o = o; g.ensure_game(); }

        Item cast(string id)
        {
            Item it = null;
            Player.instance.Bag.push(id, 1, ref it);
            (Gui.instance["winshortcut"] as WinShortcut).set_item(7, it);
            g.press(USERINPUT.SHORTCUT_8);
            return it;
        }
        void turn() { g.press(USERINPUT.NEXT_TURN); g.settle(); }
        int emitters()
        {
            int n = 0;
            MapBase f = Dungeon.instance.CurrentFloor;
            for (int y = 0; y < Dungeon.instance.h; y++)
                for (int x = 0; x < Dungeon.instance.w; x++)
                    foreach (Sprite s in f[x, y].Sprites) if (s is Emitter) n++;
            return n;
        }
        string buffs(TurnEntity e) { string r = ""; foreach (var b in e.buffs) r += b.GetType().Name + ":" + b.State + ":" + b.TurnCount + " "; return r; }

        [Fact]
        public void scratch6()
        {
            Player p = Player.instance;
            g.press(USERINPUT.INVENTORY_SHOW);
            g.press(USERINPUT.SELECT_MONSTER);
            o.WriteLine("focus recipes " + (welleren.troll.gui.Window.WinFocused == Gui.instance["recipes"]) + " spell02 " + p.Bag.get_qty(ItemType.get("spell02").RecipeKey));
            g.press(USERINPUT.INTERACT);
            o.WriteLine("after craft spell02 " + p.Bag.get_qty(ItemType.get("spell02").RecipeKey) + " log " + Log.get_last(1)[0].text[0]);
            g.press(USERINPUT.MENU_SHOW);
            o.WriteLine("inv " + Gui.instance["inventory"].Visible + " mode " + Gui.instance.Mode);
        }

        [Fact]
        public void scratch5()
        {
            Player p = Player.instance;
            for (int y = p.CY - 6; y <= p.CY + 6; y++)
            {
                string l = "";
                for (int x = p.CX - 8; x <= p.CX + 8; x++)
                {
                    Cell c = Dungeon.instance[x, y];
                    l += (c.Entity is Player) ? "@" : c.Entity != null ? "r" : c.wall ? "#" : c.MonsterDontPass ? "X" : ".";
                }
                o.WriteLine(l);
            }
            TurnEntity rat = null;
            foreach (TurnEntity e in Dungeon.instance.CurrentFloor.entities) if (e["life"].Value > 0 && (rat == null || Math.Abs(e.CX - p.CX) + Math.Abs(e.CY - p.CY) < Math.Abs(rat.CX - p.CX) + Math.Abs(rat.CY - p.CY))) rat = e;
            g.press(USERINPUT.SELECT_MONSTER);
            cast("spell12");
            for (int i = 0; i < 5; i++)
            {
                foreach (Sprite s in Dungeon.instance[p.CX, p.CY].Sprites)
                    if (s is welleren.soulsrescue.roguelike.life.particles.EmitterMissile em) o.WriteLine("missile " + em.position + " state " + em.state);
                g.frames(1);
            }
            o.WriteLine("rat " + rat.CX + "," + rat.CY + " " + buffs(rat) + " life " + rat["life"].Value);
        }

        [Fact]
        public void scratch4()
        {
            Player p = Player.instance;
            var sw = System.Diagnostics.Stopwatch.StartNew();
            for (int z = 0; z < 5; z++)
            {
                MapBase f = Dungeon.instance[z]; int n = 0; string first = "";
                for (int y = 0; y < Dungeon.instance.h; y++)
                    for (int x = 0; x < Dungeon.instance.w; x++)
                    {
                        Cell c = f[x, y];
                        if (c.contains_type(typeof(welleren.soulsrescue.roguelike.zone.traps.TrapWall)) || c.contains_type(typeof(welleren.soulsrescue.roguelike.zone.interactive.TrapDeadly)) || c.contains_type(typeof(welleren.soulsrescue.roguelike.zone.interactive.TrapFloor))) { n++; if (first == "") first = x + "," + y; }
                    }
                o.WriteLine("floor " + z + " traps " + n + " first " + first + " start " + f.StartX + "," + f.StartY);
            }
            TurnEntity rat = null;
            foreach (TurnEntity e in Dungeon.instance.CurrentFloor.entities) if (e["life"].Value > 0 && (rat == null || Math.Abs(e.CX - p.CX) + Math.Abs(e.CY - p.CY) < Math.Abs(rat.CX - p.CX) + Math.Abs(rat.CY - p.CY))) rat = e;
            o.WriteLine("rat " + rat.CX + "," + rat.CY + " life " + rat["life"].Value + "/" + rat["life"].Max + " player " + p.CX + "," + p.CY);
            g.press(USERINPUT.SELECT_MONSTER);
            o.WriteLine("selected " + (p.selected_entity == rat));
            int t0 = TurnManager.instance.TurnCounter;
            int e0 = emitters();
            cast("spell12");
            o.WriteLine("poison: emitters " + emitters() + " turn+" + (TurnManager.instance.TurnCounter - t0));
            for (int i = 0; i < 30 && TurnManager.instance.TurnCounter == t0; i++) g.frames(1);
            g.settle();
            o.WriteLine("poison hit: buffs " + buffs(rat) + " life " + rat["life"].Value + " turn+" + (TurnManager.instance.TurnCounter - t0) + " emitters " + emitters());
            for (int i = 0; i < 6; i++) { turn(); o.WriteLine("poison turn buffs " + buffs(rat) + " rat life " + rat["life"].Value + " emitters " + emitters()); }
            t0 = TurnManager.instance.TurnCounter;
            double l0 = rat["life"].Value;
            cast("spell06");
            o.WriteLine("fire: emitters " + emitters());
            for (int i = 0; i < 30 && TurnManager.instance.TurnCounter == t0; i++) g.frames(1);
            g.settle();
            o.WriteLine("fire hit: life " + l0 + "->" + rat["life"].Value + " turn+" + (TurnManager.instance.TurnCounter - t0) + " emitters " + emitters());
            g.frames(30);
            o.WriteLine("fire later emitters " + emitters());
            if (rat["life"].Value > 0)
            {
                t0 = TurnManager.instance.TurnCounter;
                cast("spell14");
                o.WriteLine("lightning: emitters " + emitters() + " turn+" + (TurnManager.instance.TurnCounter - t0) + " noaction " + p.NoAction);
                g.frames(60);
                o.WriteLine("lightning later emitters " + emitters() + " turn+" + (TurnManager.instance.TurnCounter - t0) + " noaction " + p.NoAction);
            }
            new welleren.soulsrescue.roguelike.spell.BuffPoison(p, 5, 0.1f);
            o.WriteLine("p poisoned " + buffs(p) + " life " + p["life"].Value);
            cast("spell02");
            o.WriteLine("cure: " + buffs(p) + " emitters " + emitters());
            g.frames(60);
            o.WriteLine("cure later: " + buffs(p) + " emitters " + emitters());
            turn();
            o.WriteLine("cure turn: " + buffs(p) + " life " + p["life"].Value);
            cast("spell03");
            o.WriteLine("detect: emitters " + emitters());
            o.WriteLine("total ms " + sw.ElapsedMilliseconds);
        }

        [Fact]
        public void scratch3()
        {
            Player p = Player.instance;
            var sw = System.Diagnostics.Stopwatch.StartNew();
            o.WriteLine("start emitters " + emitters() + " ac " + p["ac"].Value + " pos " + p.CX + "," + p.CY + " noaction " + p.NoAction);
            cast("spell07");
            o.WriteLine("shield: emitters " + emitters() + " ac " + p["ac"].Value + " buffs " + buffs(p));
            for (int i = 0; i < 3; i++) { turn(); o.WriteLine("turn " + TurnManager.instance.TurnCounter + " emitters " + emitters() + " ac " + p["ac"].Value + " buffs " + buffs(p) + " ms " + sw.ElapsedMilliseconds); }
            cast("spell08");
            int fd = 0; foreach (var c in all()) if (c.force_discovered) fd++;
            o.WriteLine("eye: buffs " + buffs(p) + " forced " + fd + " emitters " + emitters());
            g.frames(60);
            o.WriteLine("eye: after 60 frames emitters " + emitters());
            for (int i = 0; i < 4; i++) { turn(); fd = 0; foreach (var c in all()) if (c.force_discovered) fd++; o.WriteLine("eye turn buffs " + buffs(p) + " forced " + fd); }
            TurnEntity rat = null;
            foreach (TurnEntity e in Dungeon.instance.CurrentFloor.entities) if (e["life"].Value > 0 && (rat == null || Math.Abs(e.CX - p.CX) + Math.Abs(e.CY - p.CY) < Math.Abs(rat.CX - p.CX) + Math.Abs(rat.CY - p.CY))) rat = e;
            o.WriteLine("rat " + rat.CX + "," + rat.CY + " life " + rat["life"].Value + " player " + p.CX + "," + p.CY);
            g.press(USERINPUT.SELECT_MONSTER);
            o.WriteLine("selected " + (p.selected_entity == rat));
            int t0 = TurnManager.instance.TurnCounter;
            cast("spell09");
            o.WriteLine("curse: buffs " + buffs(rat) + " cursed " + ((Monster)rat).cursed + " evil " + ((Monster)rat).Evil + " turn+" + (TurnManager.instance.TurnCounter - t0));
            g.settle();
            for (int i = 0; i < 6; i++) { turn(); o.WriteLine("curse turn buffs " + buffs(rat) + " cursed " + ((Monster)rat).cursed + " rat life " + rat["life"].Value + " p life " + p["life"].Value + " emitters " + emitters()); }
            g.frames(120);
            o.WriteLine("curse after frames buffs " + buffs(rat) + " emitters " + emitters());
            o.WriteLine("total ms " + sw.ElapsedMilliseconds);
        }
        System.Collections.Generic.IEnumerable<Cell> all()
        {
            for (int y = 0; y < Dungeon.instance.h; y++)
                for (int x = 0; x < Dungeon.instance.w; x++) yield return Dungeon.instance.CurrentFloor[x, y];
        }

        [Fact]
        public void scratch2()
        {
            Player p = Player.instance;
            o.WriteLine("emitters " + emitters() + " ac " + p["ac"].Value);
            cast("spell07");
            o.WriteLine("shield: emitters " + emitters() + " ac " + p["ac"].Value + " buffs " + buffs(p));
            for (int i = 0; i < 3; i++) { turn(); o.WriteLine("turn " + TurnManager.instance.TurnCounter + " emitters " + emitters() + " ac " + p["ac"].Value + " buffs " + buffs(p)); }
            cast("spell04");
            o.WriteLine("light: buffs " + buffs(p) + " light " + p.lights[0].BaseRayon + "/" + p.lights[1].BaseRayon);
            g.frames(60);
            o.WriteLine("light: buffs " + buffs(p) + " light " + p.lights[0].BaseRayon + "/" + p.lights[1].BaseRayon);
            turn();
            o.WriteLine("light: buffs " + buffs(p) + " light " + p.lights[0].BaseRayon + "/" + p.lights[1].BaseRayon);
        }

        [Fact]
        public void scratch()
        {
            Player p = Player.instance;
            o.WriteLine("player " + p.CX + "," + p.CY + " life " + p["life"].Value + "/" + p["life"].Max + " int " + p["int"].fValue);
            foreach (TurnEntity e in Dungeon.instance.CurrentFloor.entities)
                o.WriteLine(e.GetType().Name + " " + e.CX + "," + e.CY + " life " + e["life"].Value);
            g.press(USERINPUT.INVENTORY_SHOW);
            o.WriteLine("inv visible " + Gui.instance["inventory"].Visible + " mode " + Gui.instance.Mode);
            g.press(USERINPUT.MENU_SHOW);
            o.WriteLine("inv visible " + Gui.instance["inventory"].Visible + " mode " + Gui.instance.Mode);
            Item it = null;
            p.Bag.push("spell10", 1, ref it);
            WinShortcut ws = Gui.instance["winshortcut"] as WinShortcut;
            ws.set_item(7, it);
            p["life"].set(10);
            g.press(USERINPUT.SHORTCUT_8);
            o.WriteLine("after heal life " + p["life"].Value);
            g.frames(60);
            o.WriteLine("after frames life " + p["life"].Value);
        }
    }
}
