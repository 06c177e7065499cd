// Items, bag, equipment, shortcuts and crafting: each job through keys and clicks as the
// player gives them, in the running game.
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.deployable;
using welleren.soulsrescue.roguelike.life.plant;
using welleren.soulsrescue.roguelike.zone;
using Xunit;
using static SoulsRescue.Tests.GameFixture;

namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class ItemTests
    {
        GameFixture g;
        public ItemTests(GameFixture g) { this.g = g; g.ensure_game(); g.settle(); }

        Player p { get { return Player.instance; } }
        ItemsList bag { get { return Player.instance.Bag; } }
        Cell here { get { return Dungeon.instance[Player.instance.CX, Player.instance.CY]; } }
        GuiGame gui { get { return (GuiGame)Gui.instance; } }
        Window win(string name) { return (Window)Gui.instance[name]; }

        // A click in the middle of a control, as the input controller hands it on (1 left, 4 right).
        void click(Control c, int button = 1)
        {
            float x = c.W / 2, y = c.H / 2;
            for (Control k = c; k != null; k = k.Parent) { x += k.X; y += k.Y; }
            ControllerGame ctl = SceneGame.instance.Controller;
            ctl.mouse_move((int)x, (int)y, 0);
            ctl.mouse_down((int)x, (int)y, button);
            ctl.mouse_up((int)x, (int)y, button);
            g.frames(1);
        }

        int slot_of(string key)
        {
            for (int i = 0; i < bag.Count; i++)
                if (bag.get(i) != null && bag.get(i).ItemType.RecipeKey == key) return i;
            return -1;
        }

        // The bag with the recipes (I), past the moment a new window ignores the mouse.
        ItemsListUI open_bag()
        {
            g.press(USERINPUT.INVENTORY_SHOW);
            g.frames(10);
            return field<ItemsListUI>(win("inventory"), "list_slots");
        }

        void select(string key)
        {
            field<ItemsListUI>(win("inventory"), "list_slots").select_byid(slot_of(key));
            g.frames(1);
        }

        void close_bag()
        {
            if (Gui.instance.Mode == 2) g.press(USERINPUT.MENU_SHOW);
            Assert.Equal(0, Gui.instance.Mode);
            Assert.Null(gui.CursorItem);
        }

        [Fact]
        public void loot_by_click_E_and_L_coins_go_to_the_purse()
        {
            g.press(USERINPUT.LOOT_ALL);
            int copper = p["copper"].iValue, bp = bag.get_qty("reag_bp"), sa = bag.get_qty("reag_sa"), gs = bag.get_qty("reag_gs");
            here.push_loot(new Item(ItemType.get("coinsilver00"), 3));
            here.push_loot(new Item(ItemType.get("reag_bp"), 2));
            here.push_loot(new Item(ItemType.get("reag_sa"), 1));
            here.push_loot(new Item(ItemType.get("reag_gs"), 4));
            ((WinCellItems)Gui.instance["cellitems"]).get_from_cell();

            // The first button of the bar, then E for the next, then L for all the others.
            Button[] bar = field<Button[]>(Gui.instance["cellitems"], "buttons");
            Item first = (Item)bar[0].tag;
            click(bar[0]);
            Assert.DoesNotContain(first, here.items);
            g.press(USERINPUT.INTERACT);
            g.press(USERINPUT.LOOT_ALL);

            Assert.Empty(here.items);
            Assert.False(bar[0].Visible);
            // Silver coins are 100 copper each and never enter the bag.
            Assert.Equal(copper + 300, p["copper"].iValue);
            Assert.Equal(-1, slot_of("coinsilver00"));
            Assert.Equal(bp + 2, bag.get_qty("reag_bp"));
            Assert.Equal(sa + 1, bag.get_qty("reag_sa"));
            Assert.Equal(gs + 4, bag.get_qty("reag_gs"));
        }

        [Fact]
        public void bag_with_recipes_or_hero_sheet_tab_and_esc()
        {
            Window inv = win("inventory"), recipes = win("recipes"), hero = win("hero");
            g.press(USERINPUT.INVENTORY_SHOW);
            Assert.Equal(2, Gui.instance.Mode);
            Assert.True(inv.Visible && recipes.Visible && !hero.Visible);
            Assert.Same(inv, Window.WinFocused);
            g.press(USERINPUT.SELECT_MONSTER);
            Assert.Same(recipes, Window.WinFocused);
            g.press(USERINPUT.SELECT_MONSTER);
            Assert.Same(inv, Window.WinFocused);

            // P swaps the recipes for the hero sheet, I swaps back, I again closes.
            g.press(USERINPUT.RECIPE_SHOW);
            Assert.True(inv.Visible && !recipes.Visible && hero.Visible);
            g.press(USERINPUT.INVENTORY_SHOW);
            Assert.True(inv.Visible && recipes.Visible && !hero.Visible);
            g.press(USERINPUT.INVENTORY_SHOW);
            Assert.False(inv.Visible || recipes.Visible || hero.Visible);
            Assert.Equal(0, Gui.instance.Mode);

            // P opens the bag with the hero sheet; Esc from the focused sheet closes both.
            g.press(USERINPUT.RECIPE_SHOW);
            Assert.True(inv.Visible && hero.Visible);
            g.press(USERINPUT.SELECT_MONSTER);
            Assert.Same(hero, Window.WinFocused);
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(inv.Visible || hero.Visible);
            Assert.Equal(0, Gui.instance.Mode);
        }

        [Fact]
        public void arrange_the_bag_split_place_merge_swap_sort_and_arrows()
        {
            bag.push("reag_ga", 3);
            bag.push("reag_mr", 1);
            ItemsListUI list = open_bag();
            SlotButton[] slots = field<SlotButton[]>(list, "slots");
            int ga = slot_of("reag_ga"), mr = slot_of("reag_mr");
            int qty = bag.get(ga).Qty;

            // Right click takes one; a left click on the last slot puts it there.
            click(slots[ga], 4);
            Assert.Equal(1, gui.CursorItem.Qty);
            Assert.Equal(qty - 1, bag.get(ga).Qty);
            click(slots[49]);
            Assert.Null(gui.CursorItem);
            Assert.Equal("reag_ga", bag.get(49).ItemType.RecipeKey);

            // The whole stack on a stack of its kind merges; on another kind they swap.
            click(slots[49]);
            click(slots[ga]);
            Assert.Null(gui.CursorItem);
            Assert.Equal(qty, bag.get(ga).Qty);
            Assert.Null(bag.get(49));
            Item mandrake = bag.get(mr);
            click(slots[ga]);
            click(slots[mr]);
            Assert.Same(mandrake, gui.CursorItem);
            Assert.Equal("reag_ga", bag.get(mr).ItemType.RecipeKey);
            click(slots[ga]);
            Assert.Same(mandrake, bag.get(ga));

            // A-Z packs the bag from the first slot, ingredients first.
            click(slots[ga], 4);
            click(slots[49]);
            click(field<Control>(win("inventory"), "b_az"));
            Assert.Null(bag.get(49));
            Assert.Equal(ItemDesc.ItemType.ingredient, bag.get(0).ItemType.ItemDesc.item_type);
            int n = 0;
            while (bag.get(n) != null) n++;
            for (int i = n; i < bag.Count; i++) Assert.Null(bag.get(i));

            // A push by name that merges whole hands back the bag's own stack.
            Item ga_ref = null;
            bag.push("reag_ga", 1, ref ga_ref);
            Assert.Same(bag.get(slot_of("reag_ga")), ga_ref);

            // Arrows move the selection over the 10-slot rows.
            list.select_byid(0);
            g.press(USERINPUT.MOVE_E);
            g.press(USERINPUT.MOVE_S);
            Assert.Same(bag.get(11), list.SelectedItem);
            close_bag();
        }

        [Fact]
        public void use_drink_eat_learn_and_deploy_apply_their_effects()
        {
            foreach (Sprite s in here.Sprites.ToArray()) if (s is Deployable) here.rmv_sprite(s, true);
            bag.push("pot_heal01", 1);
            bag.push("redapple01", 1);
            bag.push("recipe_spell14", 1);
            bag.push("lamp00", 1);
            open_bag();
            Button action = field<Button>(win("inventory"), "bAction");

            // A potion adds 50 life up to the maximum and is used up.
            p["life"].set(1);
            int pots = bag.get_qty("pot_heal01");
            select("pot_heal01");
            Assert.Equal("[E]Drink", action.Text);
            g.press(USERINPUT.INTERACT);
            Assert.Equal(System.Math.Min(51, p["life"].iMax), p["life"].iValue);
            Assert.Equal(pots - 1, bag.get_qty("pot_heal01"));

            // Food adds its life (eating never uses it up in the original).
            p["life"].set(1);
            select("redapple01");
            Assert.Equal("[E]Eat", action.Text);
            g.press(USERINPUT.INTERACT);
            Assert.Equal(System.Math.Min(11, p["life"].iMax), p["life"].iValue);

            // A recipe scroll is used up and its recipe shows among the learned ones.
            select("recipe_spell14");
            g.press(USERINPUT.INTERACT);
            Assert.Equal(0, bag.get_qty("recipe_spell14"));
            Assert.Contains(Recipe.get_all(Recipe.RecipeType.witchery, true), r => r.ItemType.RecipeKey == "spell14");

            // The lamp goes onto the cell, once; L takes it back.
            int lamps = bag.get_qty("lamp00");
            select("lamp00");
            g.press(USERINPUT.INTERACT);
            Assert.Equal(lamps - 1, bag.get_qty("lamp00"));
            Assert.True(here.contains_type(typeof(Deployable)));
            if (lamps > 1)
            {
                select("lamp00");
                g.press(USERINPUT.INTERACT);
                Assert.Equal(lamps - 1, bag.get_qty("lamp00"));
            }
            close_bag();
            ((WinCellItems)Gui.instance["cellitems"]).get_from_cell();
            g.press(USERINPUT.LOOT_ALL);
            Assert.Equal(lamps, bag.get_qty("lamp00"));
            Assert.False(here.contains_type(typeof(Deployable)));
        }

        [Fact]
        public void drop_puts_the_stack_on_the_floor_recycle_makes_scrap()
        {
            bag.push("reag_ss", 2);
            bag.push("reag_mr", 2);
            int ss = bag.get_qty("reag_ss"), mr = bag.get_qty("reag_mr"), scrap = bag.get_qty("scrap");
            open_bag();
            select("reag_ss");
            Item stack = bag.get(slot_of("reag_ss"));
            g.press(USERINPUT.STAIRS_UP);
            Assert.Equal(0, bag.get_qty("reag_ss"));
            Assert.Contains(stack, here.items);
            Assert.Equal(ss, stack.Qty);
            Assert.Contains(stack, System.Array.ConvertAll(field<Button[]>(Gui.instance["cellitems"], "buttons"), b => (Item)b.tag));

            // One unit becomes scrap (quality 0 gives 1); scrap itself has no Recycle.
            select("reag_mr");
            g.press(USERINPUT.WAIT_LONG);
            Assert.Equal(mr - 1, bag.get_qty("reag_mr"));
            Assert.Equal(scrap + 1, bag.get_qty("scrap"));
            select("scrap");
            Assert.False(field<Button>(win("inventory"), "bRecycle").Visible);
            g.press(USERINPUT.WAIT_LONG);
            Assert.Equal(scrap + 1, bag.get_qty("scrap"));
            close_bag();
            g.press(USERINPUT.LOOT_ALL);
            Assert.Equal(ss, bag.get_qty("reag_ss"));
        }

        [Fact]
        public void equip_by_button_by_slot_drop_and_unequip_by_right_click()
        {
            bag.push("wps0_05_Q3", 1);
            bag.push("armor05_Q3", 1);
            Item old_weapon = p.EquippedWeapon, old_armor = p.EquippedArmor;
            SupportItem[] gear = field<SupportItem[]>(Gui.instance["winshortcut"], "support_weapon");
            ItemsListUI list = open_bag();
            SlotButton[] slots = field<SlotButton[]>(list, "slots");

            // The Equip button: the new weapon leaves the bag, the old one comes back, attack changes.
            double atk = p["atk"].Value;
            select("wps0_05_Q3");
            Item weapon = list.SelectedItem;
            click(field<Button>(win("inventory"), "bAction"));
            Assert.Same(weapon, p.EquippedWeapon);
            Assert.Same(weapon, gear[0].Item);
            Assert.Equal(-1, slot_of("wps0_05_Q3"));
            Assert.NotEqual(-1, slot_of(old_weapon.ItemType.RecipeKey));
            Assert.NotEqual(atk, p["atk"].Value);

            // Armour dropped on the weapon slot stays on the cursor; on the armour slot it is worn.
            double ac = p["ac"].Value;
            Item armor = bag.get(slot_of("armor05_Q3"));
            click(slots[slot_of("armor05_Q3")]);
            click(gear[0]);
            Assert.Same(armor, gui.CursorItem);
            Assert.Same(weapon, p.EquippedWeapon);
            click(gear[2]);
            Assert.Null(gui.CursorItem);
            Assert.Same(armor, p.EquippedArmor);
            Assert.Equal(-1, slot_of("armor05_Q3"));
            Assert.NotEqual(-1, slot_of(old_armor.ItemType.RecipeKey));
            Assert.NotEqual(ac, p["ac"].Value);
            ac = p["ac"].Value;

            // Right click takes it off: back in the bag, the slot and the armour class drop.
            click(gear[2], 4);
            Assert.Null(p.EquippedArmor);
            Assert.Null(gear[2].Item);
            Assert.NotEqual(-1, slot_of("armor05_Q3"));
            Assert.True(p["ac"].Value < ac);

            // The old gear back on.
            select(old_armor.ItemType.RecipeKey);
            g.press(USERINPUT.INTERACT);
            select(old_weapon.ItemType.RecipeKey);
            g.press(USERINPUT.INTERACT);
            Assert.Same(old_armor, p.EquippedArmor);
            Assert.Same(old_weapon, p.EquippedWeapon);
            close_bag();
        }

        [Fact]
        public void shortcuts_set_by_key_or_drag_then_used_with_keys()
        {
            bag.push("pot_heal01", 3);
            bag.push("bot_water01", 1);
            WinShortcut bar = (WinShortcut)Gui.instance["winshortcut"];
            SupportItem[] slots = field<SupportItem[]>(bar, "support_item");
            ItemType pot = ItemType.get("pot_heal01");
            ItemsListUI list = open_bag();

            // Key 4 in the bag puts the selected item in slot 4; a bottle is refused.
            select("pot_heal01");
            g.press(USERINPUT.SHORTCUT_4);
            Assert.Same(pot, bar.get_type(3));
            bar.set_item(4, null);
            select("bot_water01");
            g.press(USERINPUT.SHORTCUT_5);
            Assert.Null(bar.get_type(4));

            // Dragged from the bag onto slot 6: the slot shows it, the bag keeps it.
            int pots = bag.get_qty("pot_heal01");
            click(field<SlotButton[]>(list, "slots")[slot_of("pot_heal01")]);
            click(slots[5]);
            Assert.Null(gui.CursorItem);
            Assert.Same(pot, bar.get_type(5));
            Assert.Equal(pots, bag.get_qty("pot_heal01"));
            close_bag();

            // Key 4 in the game drinks one.
            p["life"].set(1);
            g.settle();
            g.press(USERINPUT.SHORTCUT_4);
            Assert.Equal(pots - 1, bag.get_qty("pot_heal01"));
            Assert.True(p["life"].iValue > 1);
            // A slot emptied earlier shows again when given an item the player holds one of.
            bag.remove("pot_heal01", bag.get_qty("pot_heal01") - 1);
            g.frames(1);
            slots[6].Visible = false;
            bar.set_item(6, bag.get(slot_of("pot_heal01")));
            g.frames(1);
            Assert.True(slots[6].Visible);
            bar.set_item(3, null);
            bar.set_item(5, null);
            bar.set_item(6, null);
        }

        [Fact]
        public void a_planted_seed_grows_in_four_stages_and_is_harvested()
        {
            foreach (Sprite s in here.Sprites.ToArray()) if (s is Plant) here.rmv_sprite(s, true);
            bag.push("seed_carrot01", 2);
            int seeds = bag.get_qty("seed_carrot01"), carrots = bag.get_qty("carrot01");
            open_bag();
            select("seed_carrot01");
            g.press(USERINPUT.INTERACT);
            Assert.Equal(seeds - 1, bag.get_qty("seed_carrot01"));
            Plant plant = (Plant)here.Sprites.Find(s => s is Plant);
            Assert.NotNull(plant);
            // One plant a cell: the second seed is kept.
            select("seed_carrot01");
            g.press(USERINPUT.INTERACT);
            Assert.Equal(seeds - 1, bag.get_qty("seed_carrot01"));
            close_bag();

            // Turns pass: seed, step01, step02, step03, then the carrot lies on the cell.
            System.Collections.Generic.List<int> stages = new System.Collections.Generic.List<int>();
            for (int t = 0; t < 20 && plant.get_loot() == null; t++)
            {
                int step = field<int>(plant, "step_id");
                if (!stages.Contains(step)) stages.Add(step);
                p["life"].set(p["life"].Max);
                g.press(USERINPUT.NEXT_TURN);
                g.settle();
            }
            stages.Add(field<int>(plant, "step_id"));
            Assert.Equal(new[] { 0, 1, 2, 3 }, stages);
            Assert.Contains(plant.get_loot(), here.items);

            ((WinCellItems)Gui.instance["cellitems"]).get_from_cell();
            g.press(USERINPUT.LOOT_ALL);
            Assert.True(bag.get_qty("carrot01") > carrots);
            Assert.DoesNotContain(plant, here.Sprites);
        }

        [Fact]
        public void craft_witchery_and_alchemy_in_the_recipes_window()
        {
            bag.push("tool_scroll01", 1);
            bag.push("reag_ga", 1);
            bag.push("bot_water01", 1);
            bag.push("reag_gs", 1);
            int scrolls = bag.get_qty("tool_scroll01"), garlic = bag.get_qty("reag_ga"), pens = bag.get_qty("tool_pen01"), cures = bag.get_qty("spell02");
            open_bag();
            g.press(USERINPUT.SELECT_MONSTER);

            // [Z] Witchery, first row Scroll of Cure: a blank scroll and a garlic, the pen stays.
            g.press(USERINPUT.WAIT_LONG);
            g.press(USERINPUT.INTERACT);
            Assert.Equal(cures + 1, bag.get_qty("spell02"));
            Assert.Equal(scrolls - 1, bag.get_qty("tool_scroll01"));
            Assert.Equal(garlic - 1, bag.get_qty("reag_ga"));
            Assert.Equal(pens, bag.get_qty("tool_pen01"));

            // [U] Alchemy, Healing Potion: water and ginseng. The list counts what can be made only
            // once shown, so [E]Craft comes with the next move of the selection.
            int water = bag.get_qty("bot_water01"), gs = bag.get_qty("reag_gs"), pots = bag.get_qty("pot_heal01");
            g.press(USERINPUT.STAIRS_UP);
            Assert.Equal("Recipes - Alchemy", win("recipes").Title);
            g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.INTERACT);
            Assert.Equal(pots + 1, bag.get_qty("pot_heal01"));
            Assert.Equal(water - 1, bag.get_qty("bot_water01"));
            Assert.Equal(gs - 1, bag.get_qty("reag_gs"));

            // Without ginseng [E] makes nothing.
            bag.remove("reag_gs", bag.get_qty("reag_gs"));
            g.frames(1);
            g.press(USERINPUT.MOVE_S);
            Assert.False(field<Button>(win("recipes"), "b_craft").Visible);
            g.press(USERINPUT.INTERACT);
            Assert.Equal(pots + 1, bag.get_qty("pot_heal01"));
            Assert.Equal(water - 1, bag.get_qty("bot_water01"));
            close_bag();
            bag.push("reag_gs", gs - 1);

            // Opened again, the alchemy list shown has its first row chosen; a recipe is found by
            // its item's key.
            open_bag();
            Assert.Equal("Recipes - Alchemy", win("recipes").Title);
            Assert.True(field<System.Collections.Generic.List<ListElement>>(field<ListBox>(win("recipes"), "list_alchemy"), "elements")[0].selected);
            Assert.Same(ItemType.get("pot_heal01"), Recipe.get("pot_heal01").ItemType);
            close_bag();
        }

        [Fact]
        public void hero_points_plus_cancel_then_plus_apply()
        {
            p["pspend"].add(1);
            double str = p["str"].Value, cons = p["cons"].Value, atk = p["atk"].Value, life = p["life"].Max;
            g.press(USERINPUT.RECIPE_SHOW);
            g.press(USERINPUT.SELECT_MONSTER);
            Assert.Same(win("hero"), Window.WinFocused);

            // Right adds a point to Strength; Esc cancels it and the stats it previewed.
            g.press(USERINPUT.MOVE_E);
            Assert.Equal(str + 1, p["str"].Tempo);
            Assert.Equal(0, p["pspend"].Tempo);
            g.press(USERINPUT.MENU_SHOW);
            Assert.Equal(str, p["str"].Tempo);
            Assert.Equal(1, p["pspend"].Tempo);
            Assert.Equal(atk, p["atk"].Value);
            Assert.True(win("hero").Visible);

            // Down to Constitution, Right, [E] applies: more life.
            for (int i = 0; i < 5; i++) g.press(USERINPUT.MOVE_S);
            g.press(USERINPUT.MOVE_E);
            g.press(USERINPUT.MOVE_E);
            Assert.Equal(cons + 1, p["cons"].Tempo);
            g.press(USERINPUT.INTERACT);
            Assert.Equal(cons + 1, p["cons"].Value);
            Assert.Equal(0, p["pspend"].Value);
            Assert.True(p["life"].Max > life);
            Assert.False(field<ButtonImage[]>(win("hero"), "button_plus")[9].Visible);
            close_bag();
        }

        [Fact]
        public void rune_craft_window_opens_on_C_and_crafts_from_tools_items_and_runes()
        {
            bag.push("tool_scroll01", 1);
            bag.push("reag_sa", 1);
            int scrolls = bag.get_qty("tool_scroll01"), ash = bag.get_qty("reag_sa"), lights = bag.get_qty("spell04");
            g.press(USERINPUT.CRAFT_SHOW);
            g.frames(10);
            Window craft = win("craft");
            Assert.True(craft.Visible);
            Assert.Equal(3, Gui.instance.Mode);

            // From the craft window's own bag onto the tool and item slots.
            SlotButton[] own_bag = field<SlotButton[]>(field<ItemsListUI>(field<WinInventory>(craft, "wininventory"), "list_slots"), "slots");
            SlotButton[] tools = field<SlotButton[]>(craft, "stools"), items = field<SlotButton[]>(craft, "sitems");
            Button[] runes = field<Button[]>(craft, "srunes");
            Button create = field<Button>(craft, "bcreate");
            click(own_bag[slot_of("tool_scroll01")]);
            click(tools[0]);
            click(own_bag[slot_of("tool_pen01")]);
            click(tools[1]);
            click(own_bag[slot_of("reag_sa")]);
            click(items[0]);
            Assert.Null(gui.CursorItem);
            Assert.Equal("spell04", ((Recipe)create.tag).ItemType.RecipeKey);

            // A rune makes another recipe: none in the data, so Create empties; Reset clears all.
            click(runes[0]);
            Assert.Equal(1, runes[0].id2);
            Assert.Null(create.tag);
            click(runes[0]);
            for (int i = 0; i < 5; i++) click(runes[0]);
            Assert.Equal(0, runes[0].id2);
            Assert.NotNull(create.tag);

            click(create);
            Assert.Equal(lights + 1, bag.get_qty("spell04"));
            Assert.Equal(scrolls - 1, bag.get_qty("tool_scroll01"));
            Assert.Equal(ash - 1, bag.get_qty("reag_sa"));

            click(field<Button>(craft, "breset"));
            Assert.Null(tools[0].Item);
            Assert.Null(items[0].Item);

            // I goes to the bag, C closes.
            g.press(USERINPUT.INVENTORY_SHOW);
            Assert.False(craft.Visible);
            Assert.True(win("inventory").Visible);
            close_bag();
            g.press(USERINPUT.CRAFT_SHOW);
            g.press(USERINPUT.CRAFT_SHOW);
            Assert.False(craft.Visible);
            Assert.Equal(0, Gui.instance.Mode);
        }
    }
}
