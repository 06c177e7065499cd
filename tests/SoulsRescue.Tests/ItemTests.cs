// probe
using System;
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
    public class ItemTests
    {
        GameFixture g;
        ITestOutputHelper o;
        public ItemTests(GameFixture g, ITestOutputHelper o) { this.g = g; this.o = o; g.ensure_game(); }

        void st(string s)
        {
            System.IO.File.AppendAllText("/tmp/w64/probe.txt", s + " mode=" + Gui.instance.Mode + " inv=" + Gui.instance["inventory"].Visible + " rec=" + Gui.instance["recipes"].Visible + " hero=" + Gui.instance["hero"].Visible + " focus=" + (Window.WinFocused == null ? "null" : Window.WinFocused.Name) + "\n");
        }

        static object f(object o, string n) { return o.GetType().GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).GetValue(o); }
        void lst(string s)
        {
            var r = Gui.instance["recipes"];
            var l = f(r, "current_list");
            var bl = (welleren.troll.gui.Control)f(r, "b_craft");
            st(s + " idx=" + f(l, "current_idx") + " craft=" + bl.Visible + " start=" + f(l,"start_idx"));
        }
        [Fact]
        public void probe2()
        {
            g.press(USERINPUT.INVENTORY_SHOW); lst("i");
            g.press(USERINPUT.SELECT_MONSTER); lst("tab");
            g.press(USERINPUT.MOVE_S); lst("down");
            g.press(USERINPUT.MOVE_S); lst("down");
            g.press(USERINPUT.INTERACT); lst("E");
            g.press(USERINPUT.MENU_SHOW); st("esc");
        }
        void log(string s) { System.IO.File.AppendAllText("/tmp/w64/probe.txt", s + "\n"); }
        static (int, int) abs(Control c)
        {
            float x = 0, y = 0;
            for (Control p = c; p != null; p = p.Parent) { x += p.X; y += p.Y; }
            return ((int)x, (int)y);
        }
        void click(Control c, int button = 1)
        {
            var (x, y) = abs(c);
            x += (int)c.W / 2; y += (int)c.H / 2;
            Gui.instance.mouse_move(x, y, 0);
            Gui.instance.mouse_down(x, y, button);
            Gui.instance.mouse_up(x, y, button);
            g.frames(1);
        }
        int idx(string k) { var bag = Player.instance.Bag; for (int i = 0; i < 50; i++) if (bag.get(i) != null && bag.get(i).ItemType.RecipeKey == k) return i; return -1; }
        string cellitems() { var c = Dungeon.instance[Player.instance.CX, Player.instance.CY]; string r = ""; foreach (var it in c.items) r += it.ItemType.RecipeKey + "x" + it.Qty + ","; return r; }
        [Fact]
        public void probe6()
        {
            var p = Player.instance; var bag = p.Bag;
            var ws = (WinShortcut)Gui.instance["winshortcut"];
            var sw = (SupportItem[])f(ws, "support_weapon");
            bag.push("wps0_05_Q3", 1); bag.push("armor05_Q3", 1);
            log("start weapon=" + p.EquippedWeapon?.ItemType.RecipeKey + " atk=" + p["atk"].Value + " ac=" + p["ac"].Value + " armor=" + p.EquippedArmor?.ItemType.RecipeKey);
            g.press(USERINPUT.INVENTORY_SHOW); g.frames(10);
            var inv = Gui.instance["inventory"];
            var lsu = (ItemsListUI)f(inv, "list_slots");
            var slots = (SlotButton[])f(lsu, "slots");
            lsu.select_byid(idx("wps0_05_Q3")); g.frames(2);
            log("baction " + ((Button)f(inv, "bAction")).Text + " vis=" + ((Button)f(inv, "bAction")).Visible);
            click((Control)f(inv, "bAction"));
            log("equip btn weapon=" + p.EquippedWeapon?.ItemType.RecipeKey + " atk=" + p["atk"].Value + " inbag new=" + bag.get_qty("wps0_05_Q3") + " old=" + bag.get_qty("wps0_02_Q2") + "/" + bag.get_qty("wps1_02_Q2") + " slot0=" + sw[0].Item?.ItemType.RecipeKey);
            click(slots[idx("armor05_Q3")]);
            log("cursor " + ((GuiGame)Gui.instance).CursorItem?.ItemType.RecipeKey);
            click(sw[2]);
            log("drop armor: armor=" + p.EquippedArmor?.ItemType.RecipeKey + " ac=" + p["ac"].Value + " inbag=" + bag.get_qty("armor05_Q3") + " old=" + bag.get_qty("armor02_Q2") + " cursor=" + ((GuiGame)Gui.instance).CursorItem + " slot2=" + sw[2].Item?.ItemType.RecipeKey);
            click(sw[2], 4);
            log("rclick armor: armor=" + p.EquippedArmor?.ItemType.RecipeKey + " ac=" + p["ac"].Value + " inbag=" + bag.get_qty("armor05_Q3") + " slot2=" + sw[2].Item?.ItemType.RecipeKey);
            click(sw[4], 4);
            log("rclick empty ring slot4: null in bag? " + (idx("") ));
            int nulls = 0; 
            click(sw[3], 4);
            log("rclick ring slot3: eq3=" + p.get_equipped(3)?.ItemType.RecipeKey + " ring05 inbag=" + bag.get_qty("ring05") + " str=" + p["str"].Value + "+" + p["str"].Bonus);
            // 10 hero
            g.press(USERINPUT.RECIPE_SHOW); g.frames(3);
            var hero = Gui.instance["hero"];
            p["pspend"].add(2);
            g.press(USERINPUT.SELECT_MONSTER); g.frames(2);
            st("hero focus");
            log("before str=" + p["str"].Value + " pspend=" + p["pspend"].Value + " atk=" + p["atk"].Value);
            g.press(USERINPUT.MOVE_E); g.frames(2);
            log("+ str tempo=" + p["str"].Tempo + " pspend tempo=" + p["pspend"].Tempo + " atk=" + p["atk"].Value);
            g.press(USERINPUT.MENU_SHOW); g.frames(2);
            log("cancel str=" + p["str"].Value + "/" + p["str"].Tempo + " pspend=" + p["pspend"].Value + "/" + p["pspend"].Tempo + " atk=" + p["atk"].Value);
            st("after cancel");
            g.press(USERINPUT.MOVE_S); g.press(USERINPUT.MOVE_S); g.press(USERINPUT.MOVE_S); g.press(USERINPUT.MOVE_S); g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_E); g.press(USERINPUT.MOVE_E);
            log("+ cons tempo=" + p["cons"].Tempo + " pspend tempo=" + p["pspend"].Tempo + " life max=" + p["life"].Max);
            g.press(USERINPUT.INTERACT);
            log("apply cons=" + p["cons"].Value + " pspend=" + p["pspend"].Value + " life max=" + p["life"].Max);
            var bplus = (ButtonImage[])f(hero, "button_plus");
            g.frames(2);
            log("plus visible " + bplus[4].Visible);
            g.press(USERINPUT.MENU_SHOW); st("esc");
        }

        [Fact]
        public void probe5()
        {
            var p = Player.instance; var bag = p.Bag;
            var cell = Dungeon.instance[p.CX, p.CY];
            var wcell = (WinCellItems)Gui.instance["cellitems"];
            // 1 loot
            cell.push_loot(new Item(ItemType.get("coingold00"), 2));
            cell.push_loot(new Item(ItemType.get("reag_bp"), 3));
            cell.push_loot(new Item(ItemType.get("redapple01"), 1));
            wcell.get_from_cell();
            log("cell " + cellitems() + " copper=" + p["copper"].iValue + " bp=" + bag.get_qty("reag_bp"));
            g.press(USERINPUT.INTERACT); g.settle();
            log("E: cell " + cellitems() + " copper=" + p["copper"].iValue + " bp=" + bag.get_qty("reag_bp"));
            g.press(USERINPUT.LOOT_ALL); g.settle();
            log("L: cell " + cellitems() + " copper=" + p["copper"].iValue + " bp=" + bag.get_qty("reag_bp") + " apple=" + bag.get_qty("redapple01"));
            // 4 use
            g.press(USERINPUT.INVENTORY_SHOW); g.frames(10);
            var inv = Gui.instance["inventory"];
            var lsu = f(inv, "list_slots");
            var slots = (SlotButton[])f(lsu, "slots");
            void sel(string k) { ((ItemsListUI)lsu).select_byid(idx(k)); g.frames(1); }
            p["life"].set(20); 
            sel("pot_heal01"); log("sel " + ((ItemsListUI)lsu).SelectedItem?.ItemType.RecipeKey + " baction=" + ((Button)f(inv,"bAction")).Text);
            g.press(USERINPUT.INTERACT);
            log("drink life=" + p["life"].iValue + " pot=" + bag.get_qty("pot_heal01"));
            sel("redapple01"); g.press(USERINPUT.INTERACT);
            log("eat life=" + p["life"].iValue + " apple=" + bag.get_qty("redapple01") + " text=" + ((Button)f(inv,"bAction")).Text);
            bag.push("recipe_spell14", 1);
            sel("recipe_spell14"); g.press(USERINPUT.INTERACT);
            int n14 = 0; foreach (var r in Recipe.get_all(Recipe.RecipeType.witchery, true)) if (r.ItemType.RecipeKey == "spell14") n14++;
            log("learn rec14=" + bag.get_qty("recipe_spell14") + " learned=" + n14);
            sel("seed_redapple01"); g.press(USERINPUT.INTERACT);
            log("plant seed=" + bag.get_qty("seed_redapple01") + " plant=" + cell.contains_type(typeof(welleren.soulsrescue.roguelike.life.plant.Plant)));
            sel("lamp00"); g.press(USERINPUT.INTERACT);
            log("deploy lamp=" + bag.get_qty("lamp00") + " dep=" + cell.contains_type(typeof(welleren.soulsrescue.roguelike.life.deployable.Deployable)) + " cell " + cellitems());
            sel("ring00"); var r0 = bag.get(idx("ring00")); g.press(USERINPUT.INTERACT);
            log("equip ring00 inbag=" + bag.get_qty("ring00") + " eq3=" + p.get_equipped(3)?.ItemType.RecipeKey + " eq4=" + p.get_equipped(4)?.ItemType.RecipeKey + " str=" + p["str"].Value + "+" + p["str"].Bonus);
            // 5 drop, recycle
            sel("reag_bp"); int bp = bag.get_qty("reag_bp");
            g.press(USERINPUT.STAIRS_UP);
            log("drop bp " + bp + "->" + bag.get_qty("reag_bp") + " cell " + cellitems());
            sel("reag_bm"); int bm = bag.get_qty("reag_bm");
            g.press(USERINPUT.WAIT_LONG);
            log("recycle bm " + bm + "->" + bag.get_qty("reag_bm") + " scrap=" + bag.get_qty("scrap"));
            // 7 shortcuts
            sel("spell10"); 
            log("spell10 idx " + idx("spell10") + " spell02 " + idx("spell02"));
            sel("bot_water01"); g.press(USERINPUT.SHORTCUT_3);
            var ws = (WinShortcut)Gui.instance["winshortcut"];
            log("short3 " + ws.get_type(2)?.RecipeKey);
            sel("pot_heal01"); g.press(USERINPUT.SHORTCUT_2);
            log("short2 " + ws.get_type(1)?.RecipeKey);
            // 3 arrange
            g.press(USERINPUT.MOVE_E); log("arrow sel " + ((ItemsListUI)lsu).SelectedItem?.ItemType.RecipeKey);
            click(slots[idx("reag_ga")], 4); log("split cursor " + ((GuiGame)Gui.instance).CursorItem?.ItemType.RecipeKey + "x" + ((GuiGame)Gui.instance).CursorItem?.Qty + " ga=" + bag.get_qty("reag_ga"));
            click(slots[49]); log("put 49: " + bag.get(49)?.ItemType.RecipeKey + " cursor " + ((GuiGame)Gui.instance).CursorItem);
            click((Control)f(inv, "b_az")); log("sorted 49: " + bag.get(49)?.ItemType.RecipeKey);
            string order = ""; for (int i = 0; i < 30; i++) order += bag.get(i)?.ItemType.RecipeKey + ",";
            log(order);
            g.press(USERINPUT.MENU_SHOW); st("esc");
            // 7 use
            p["life"].set(20);
            int pot = bag.get_qty("pot_heal01");
            g.press(USERINPUT.SHORTCUT_1); g.settle();
            log("use short1 life=" + p["life"].iValue + " pot " + pot + "->" + bag.get_qty("pot_heal01"));
            g.press(USERINPUT.SHORTCUT_2); g.settle();
            log("use short2 life=" + p["life"].iValue + " pot " + pot + "->" + bag.get_qty("pot_heal01"));
            // 8 plant
            var plant = cell.Sprites.Find(x => x is welleren.soulsrescue.roguelike.life.plant.Plant);
            for (int t = 0; t < 14; t++) { g.press(USERINPUT.NEXT_TURN); g.settle(); log("turn " + TurnManager.instance.TurnCounter + " anim=" + plant?.AnimationController?.ToString() + " cell " + cellitems()); }
            wcell.get_from_cell();
            g.press(USERINPUT.LOOT_ALL); g.settle();
            log("harvest apple=" + bag.get_qty("redapple01") + " lamp=" + bag.get_qty("lamp00") + " cell " + cellitems() + " plant=" + cell.contains_type(typeof(welleren.soulsrescue.roguelike.life.plant.Plant)));
        }

        [Fact]
        public void probe4()
        {
            var bag = Player.instance.Bag;
            g.press(USERINPUT.CRAFT_SHOW); g.frames(10);
            var wc = Gui.instance["craft"];
            var inv = (Control)f(wc, "wininventory");
            var slots = (SlotButton[])f(f(inv, "list_slots"), "slots");
            var tools = (SlotButton[])f(wc, "stools");
            var items = (SlotButton[])f(wc, "sitems");
            int idx(string k) { for (int i = 0; i < 50; i++) if (bag.get(i) != null && bag.get(i).ItemType.RecipeKey == k) return i; return -1; }
            click(slots[idx("tool_scroll01")]); click(tools[0]);
            click(slots[idx("reag_ga")]); click(items[0]);
            log("items0 " + items[0].Item?.ItemType.RecipeKey);
            click(slots[idx("tool_pen01")]); 
            log("items0 " + items[0].Item?.ItemType.RecipeKey);
            click(tools[1]);
            foreach (var sb in tools) log("tool " + sb.Item?.ItemType.RecipeKey);
            foreach (var sb in items) log("item " + sb.Item?.ItemType.RecipeKey);
            log("cursor " + ((GuiGame)Gui.instance).CursorItem?.ItemType.RecipeKey);
            var bc = (Button)f(wc, "bcreate");
            log("bcreate tag " + bc.tag + " text=" + bc.Text + " vis=" + bc.Visible + " at " + abs(bc) + " size " + bc.W + "x" + bc.H + " scroll=" + bag.get_qty("tool_scroll01") + " ga=" + bag.get_qty("reag_ga") + " cure=" + bag.get_qty("spell02") + " shield=" + bag.get_qty("spell07"));
            var m = typeof(Recipe).GetMethod("get2");
            var r = Recipe.get2("tool_scroll01;tool_pen01;reag_ga;;;");
            log("get2 " + (r == null ? "null" : r.ItemType.Name));
            var ms = wc.GetType().GetMethod("get_recipe", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var r2 = (Recipe)ms.Invoke(wc, null);
            log("get_recipe " + (r2 == null ? "null" : r2.ItemType.Name));
            click(bc);
            log("after create scroll=" + bag.get_qty("tool_scroll01") + " ga=" + bag.get_qty("reag_ga") + " cure=" + bag.get_qty("spell02")+ " shield=" + bag.get_qty("spell07") + " tag=" + bc.tag);
            g.press(USERINPUT.MENU_SHOW); st("esc");
        }

        [Fact]
        public void probe3()
        {
            var bag = Player.instance.Bag;
            g.press(USERINPUT.CRAFT_SHOW); g.frames(10);
            var wc = Gui.instance["craft"];
            st("C craft=" + (wc == null ? "null" : wc.Visible.ToString()));
            var bitems = (Button[])f(wc, "bitems");
            int n = 0;
            foreach (var b in bitems) if (b.Visible) n++;
            log("bitems visible " + n);
            foreach (string k in new[] { "tool_scroll01", "tool_pen01", "reag_ga" })
                foreach (var b in bitems) if (b.tag != null && ((Item)b.tag).ItemType.RecipeKey == k) { click(b); break; }
            var bc = (Control)f(wc, "bcreate");
            foreach (var sb in (SlotButton[])f(wc, "stools")) log("tool " + sb.Item?.ItemType.RecipeKey);
            foreach (var sb in (SlotButton[])f(wc, "sitems")) log("item " + sb.Item?.ItemType.RecipeKey);
            log("cursor " + ((GuiGame)Gui.instance).CursorItem?.ItemType.RecipeKey);
            foreach (var b in bitems) if (b.Visible) log("b " + ((Item)b.tag).ItemType.RecipeKey + " sel=" + b.Selected + " at " + abs(b));
            log("bcreate tag " + bc.tag + " scroll=" + bag.get_qty("tool_scroll01") + " ga=" + bag.get_qty("reag_ga") + " cure=" + bag.get_qty("spell02") + " shield=" + bag.get_qty("spell07"));
            click(bc);
            log("after create scroll=" + bag.get_qty("tool_scroll01") + " ga=" + bag.get_qty("reag_ga") + " cure=" + bag.get_qty("spell02")+ " shield=" + bag.get_qty("spell07") + " tag=" + bc.tag);
            var runes = (Button[])f(wc, "srunes");
            click(runes[0]);
            log("rune0 id2=" + runes[0].id2 + " tag=" + bc.tag);
            g.press(USERINPUT.CRAFT_SHOW); st("C again");
            g.press(USERINPUT.CRAFT_SHOW); g.press(USERINPUT.INVENTORY_SHOW); st("C, I");
            g.press(USERINPUT.MENU_SHOW); st("esc");
        }

        [Fact]
        public void probe()
        {
            st("start");
            g.press(USERINPUT.INVENTORY_SHOW); st("i");
            g.press(USERINPUT.SELECT_MONSTER); st("tab");
            g.press(USERINPUT.RECIPE_SHOW); st("p");
            g.press(USERINPUT.INVENTORY_SHOW); st("i");
            g.press(USERINPUT.SELECT_MONSTER); st("tab");
            g.press(USERINPUT.MOVE_S); st("down");
            g.press(USERINPUT.INVENTORY_SHOW); st("i");
            g.press(USERINPUT.MENU_SHOW); st("esc");
        }
    }
}
