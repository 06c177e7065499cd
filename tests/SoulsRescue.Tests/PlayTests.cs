// Moving, fighting, monsters, HUD and death, played through the game's own classes.
using System;
using System.Linq;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.zone;
using Xunit;
using static SoulsRescue.Tests.GameFixture;

namespace SoulsRescue.Tests
{
    [Collection("game")]
    public class PlayTests
    {
        GameFixture g;
        public PlayTests(GameFixture g) { this.g = g; }

        static readonly int[] vx = { 0, 1, 0, -1, 1, 1, -1, -1 };
        static readonly int[] vy = { -1, 0, 1, 0, -1, 1, 1, -1 };

        Player P { get { return Player.instance; } }
        MapBase Floor { get { return Dungeon.instance.CurrentFloor; } }

        // A cell a step can end on: floor, nothing on it, no trap, stair or other interactive.
        static bool free(Cell c)
        {
            return c != null && c.floor && !c.PlayerDontPass && !c.Deadly && c.interactive_count() == 0;
        }

        // The first free cell (scanning out from the player) that fits.
        Cell find(Func<Cell, bool> fits)
        {
            for (int r = 0; r < 128; r++)
                for (int y = P.CY - r; y <= P.CY + r; y++)
                    for (int x = P.CX - r; x <= P.CX + r; x++)
                    {
                        if (Math.Max(Math.Abs(x - P.CX), Math.Abs(y - P.CY)) != r) continue;
                        if (x < 0 || y < 0 || x >= Dungeon.instance.w || y >= Dungeon.instance.h) continue;
                        Cell c = Floor[x, y];
                        if (free(c) && fits(c)) return c;
                    }
            return null;
        }

        // Puts the player on a cell, as a teleport does: its room opened (an arrow shot from a
        // hidden cell is never updated) and the cells' entity slots set again, as the teleport's
        // closing turn sets them (the old cell kept the player, and his own arrow hit him there).
        void put(Cell c)
        {
            Dungeon.instance.go(Floor.ID, c.X, c.Y);
            Floor.assign_entity();
            Floor[c.X, c.Y].Entity = P;
        }

        // The crypt (floor 1) for the body of a test.
        void on_crypt(System.Action body)
        {
            Dungeon.instance.go(1, Dungeon.instance[1].StartX, Dungeon.instance[1].StartY);
            g.settle();
            body();
        }

        // Life enough to outlast the crypt's hunters while a test watches them: constitution, as
        // each turn's calcul_me recomputes the life maximum from it.
        void tough()
        {
            P["cons"].add_bonus(50);
            P.calcul_me();
            P["life"].set(P["life"].Max);
        }

        // A living monster of that kind on the floor with a straight or diagonal line of free cells
        // from it: the player is put at the end of the line, dist cells away. With room_behind, the
        // cell behind the monster is free too, for it to step back.
        Monster line_up(Func<Monster, bool> kind, int dist, bool room_behind = false)
        {
            // Straight lines first, on any monster, then diagonals.
            for (int d = 0; d < 8; d++)
                foreach (Monster m in Floor.entities.OfType<Monster>().Where(e => e["life"].Value > 0 && kind(e)))
                {
                    bool ok = !room_behind || free(Floor[m.CX - vx[d], m.CY - vy[d]]);
                    for (int k = 1; k <= dist && ok; k++) ok = free(Floor[m.CX + vx[d] * k, m.CY + vy[d] * k]);
                    if (!ok) continue;
                    put(Floor[m.CX + vx[d] * dist, m.CY + vy[d] * dist]);
                    return m;
                }
            return null;
        }

        // Every other monster of the floor dead (no xp given), so that none gets between the
        // player and m, shoots or logs while a test watches them.
        void alone_with(Monster m)
        {
            foreach (Monster e in Floor.entities.OfType<Monster>().Where(e => e != m && e["life"].Value > 0))
            {
                e["life"].set(0);
                e.check_life();
            }
        }

        [Fact]
        public void steps_straight_and_diagonal_and_a_wall_stops_the_step()
        {
            g.ensure_game();
            g.settle();
            // A cell under a wall, with a free cell on its south-east diagonal.
            Cell c = find(k => k.neighbors[0].wall && !k.neighbors[0].any_door && free(k.neighbors[5]) && free(k.neighbors[2]));
            put(c);

            int turn = TurnManager.instance.TurnCounter;
            P.ask_to_move(0, -1);
            g.settle();
            Assert.Equal((c.X, c.Y), (P.CX, P.CY));
            Assert.Equal(turn + 1, TurnManager.instance.TurnCounter);

            P.ask_to_move(1, 1);
            g.settle();
            Assert.Equal((c.X + 1, c.Y + 1), (P.CX, P.CY));

            P.ask_to_move(-1, 0);
            g.settle();
            Assert.Equal((c.X, c.Y + 1), (P.CX, P.CY));
            Assert.Equal(turn + 3, TurnManager.instance.TurnCounter);
            Assert.False(P.NoAction);
        }

        [Fact]
        public void a_left_click_walks_the_path_and_a_click_on_a_wall_before_the_hero_does_not_move()
        {
            g.ensure_game();
            g.settle();
            // A cell with a wall above; the target is 3 cells down and 2 across.
            Cell c = find(k => k.neighbors[0].wall && !k.neighbors[0].any_door && k.neighbors[0].neighbors[0] != null
                && free(Floor[k.X + 2, k.Y + 3]) && free(Floor[k.X + 1, k.Y + 1]) && free(Floor[k.X + 2, k.Y + 2]));
            put(c);
            g.frames(1);
            int sx = (int)Scrolling.scrolls[0].X, sy = (int)Scrolling.scrolls[0].Y;

            // The wall two cells up is clicked: no path ends there, the hero only bumps the wall.
            int turn = TurnManager.instance.TurnCounter;
            SceneGame.instance.mouse_down((c.X) * 16 + sx + 8, (c.Y - 2) * 16 + sy + 8, 1);
            g.frames(3);
            g.settle();
            g.frames(3);
            Assert.Equal((c.X, c.Y), (P.CX, P.CY));
            Assert.Equal(turn + 1, TurnManager.instance.TurnCounter);

            SceneGame.instance.mouse_down((c.X + 2) * 16 + sx + 8, (c.Y + 3) * 16 + sy + 8, 1);
            for (int i = 0; i < 20 && (P.CX != c.X + 2 || P.CY != c.Y + 3); i++) g.frames(1);
            Assert.Equal((c.X + 2, c.Y + 3), (P.CX, P.CY));
            g.settle();
        }

        [Fact]
        public void waiting_lets_monsters_act_and_life_regenerates()
        {
            g.ensure_game();
            g.settle();
            P["life"].set(P["life"].Max / 2);
            double life = P["life"].Value;
            int turn = TurnManager.instance.TurnCounter;
            var where = Floor.entities.Select(e => (e.CX, e.CY)).ToList();

            g.press(USERINPUT.NEXT_TURN);
            g.settle();
            Assert.Equal(turn + 1, TurnManager.instance.TurnCounter);
            Assert.Equal(life + P["life"].Max * 0.005, P["life"].Value, 5);

            // The middle mouse button waits too.
            for (int i = 0; i < 5; i++)
            {
                SceneGame.instance.mouse_down(0, 0, 2);
                g.settle();
            }
            Assert.Equal(turn + 6, TurnManager.instance.TurnCounter);
            Assert.NotEqual(where, Floor.entities.Select(e => (e.CX, e.CY)).ToList());
            P["life"].set(P["life"].Max);
        }

        [Fact]
        public void melee_hurts_both_ways_then_kills_for_xp_and_loot()
        {
            g.ensure_game();
            g.settle();
            on_crypt(() =>
            {
                // An unhurt old mummy (melee, always drops coins) next to the player.
                Monster m = line_up(e => e is MOldMummy && e["life"].Value == e["life"].Max, 1);
                Assert.NotNull(m);
                alone_with(m);
                P["life"].set(P["life"].Max);
                int mx = m.CX, my = m.CY;
                int dx = m.CX - P.CX, dy = m.CY - P.CY;

                // It hits first while the player waits.
                double life = P["life"].Value;
                P.next_turn();
                g.settle();
                Assert.True(P["life"].Value < life + P["life"].Max * 0.005);

                double mlife = m["life"].Value;
                P.ask_to_move(dx, dy);
                g.settle();
                Assert.Equal(mlife - P["atk"].Value, m["life"].Value, 3);
                Assert.Equal((mx - dx, my - dy), (P.CX, P.CY));

                int xp = P["xp"].iValue;
                for (int i = 0; i < 20 && m["life"].Value > 0; i++)
                {
                    P["life"].set(P["life"].Max);
                    P.ask_to_move(dx, dy);
                    g.settle();
                }
                Assert.True(m["life"].Value <= 0);
                Assert.Equal(xp + (int)m["xp_to_give"].Value, P["xp"].iValue);
                Assert.StartsWith("You kill", Log.get_last(2)[0].text[0]);
                Assert.True(Floor[mx, my].get_items_count() > 0);
                Assert.Null(Floor[mx, my].Entity);
            });
        }

        [Fact]
        public void tab_and_shift_tab_cycle_targets_a_right_click_or_the_monster_panel_picks_one()
        {
            g.ensure_game();
            g.settle();
            on_crypt(() =>
            {
                tough();
                Monster m = line_up(e => e is MOldMummy || e is MRat || e is MBlob, 3);
                Assert.NotNull(m);
                g.frames(2);
                var near = Dungeon.instance.get_monsters_by_distance(P.CX, P.CY).Values.ToList();

                g.press(USERINPUT.SELECT_MONSTER);
                Assert.Same(near[0], P.selected_entity);
                Assert.True(near[0].selected);
                if (near.Count > 1)
                {
                    g.press(USERINPUT.SELECT_MONSTER);
                    Assert.Same(near[1], P.selected_entity);
                    Assert.False(near[0].selected);
                    SceneGame.instance.Controller.shift = true;
                    SceneGame.instance.Controller.action_down(USERINPUT.SELECT_MONSTER);
                    SceneGame.instance.Controller.shift = false;
                    Assert.Same(near[0], P.selected_entity);
                }

                // The target marker is drawn over the selected monster.
                g.frames(1);
                Assert.Equal(P.selected_entity.WX, P.selected_entity.SpriteSelection.WX);

                // The right button picks the monster under the cursor; elsewhere it drops the target.
                Mouse_at(0, 0);
                SceneGame.instance.mouse_down(0, 0, 4);
                Assert.False(P.selected_entity.selected);
                SpriteScaled s = m.Sprite;
                int cx = (s.ScreenX + s.ScreenR) / 2, cy = (s.ScreenY + s.ScreenB) / 2;
                Mouse_at(cx, cy);
                SceneGame.instance.mouse_down(cx / Troll.scale, cy / Troll.scale, 4);
                Assert.Same(m, P.selected_entity);
                Assert.True(m.selected);

                // A click on the monster panel's first row picks the monster it shows.
                P.select_one_monster(null);
                m.selected = false;
                P.next_turn();
                g.settle();
                g.frames(1);
                Control panel = Gui.instance["winnpcattack"];
                TurnEntity shown = field<TurnEntity>(field<MonsterTip[]>(panel, "monsters")[0], "entity");
                Assert.NotNull(shown);
                Assert.True(Gui.instance.mouse_down((int)panel.X + 20, (int)panel.Y + 8, 1));
                Gui.instance.mouse_up((int)panel.X + 20, (int)panel.Y + 8, 1);
                Assert.Same(shown, P.selected_entity);
                Assert.True(shown.selected);
            });
        }

        static void Mouse_at(int x, int y)
        {
            InputController.mouse_x = x;
            InputController.mouse_y = y;
        }

        [Fact]
        public void an_arrow_hits_the_target_in_range_and_stops_short_of_one_beyond()
        {
            g.ensure_game();
            g.settle();
            on_crypt(() =>
            {
                tough();
                Monster m = line_up(e => e is MOldMummy || e is MBlob, 3);
                Assert.NotNull(m);
                P.select_one_monster(m);
                double mlife = m["life"].Value;
                int turn = TurnManager.instance.TurnCounter;
                g.press(USERINPUT.ATTACK_RANGE);
                for (int i = 0; i < 100 && TurnManager.instance.TurnCounter == turn; i++) g.frames(1);
                Assert.Equal(mlife - P["atk_ranged"].Value, m["life"].Value, 3);
                g.settle();

                // Beyond the bow's range (dexterity 5: 66 px, 4 cells) the arrow falls short.
                Monster far = line_up(e => !(e is MPriest), 5);
                Assert.NotNull(far);
                alone_with(far);
                P.select_one_monster(far);
                mlife = far["life"].Value;
                turn = TurnManager.instance.TurnCounter;
                g.press(USERINPUT.ATTACK_RANGE);
                for (int i = 0; i < 300 && TurnManager.instance.TurnCounter == turn; i++) g.frames(1);
                Assert.Equal(turn + 1, TurnManager.instance.TurnCounter);
                Assert.Equal(mlife, far["life"].Value);
            });
        }

        [Fact]
        public void monsters_chase_melee_shoot_and_keep_distance_with_one_boss_a_floor()
        {
            g.ensure_game();
            g.settle();
            for (int f = 1; f <= Dungeon.LAST_FLOOR_ID; f++)
                Assert.Single(Dungeon.instance[f].entities.OfType<Monster>(), e => e.Category == 7);

            on_crypt(() =>
            {
                tough();
                // A mummy 3 cells away comes closer, then hits.
                Monster m = line_up(e => e is MOldMummy, 3);
                Assert.NotNull(m);
                int d0 = Math.Max(Math.Abs(m.CX - P.CX), Math.Abs(m.CY - P.CY));
                P.next_turn();
                Assert.Equal(Action_Type.move, m.CurrentAction.type);
                g.settle();
                Assert.True(Math.Max(Math.Abs(m.CX - P.CX), Math.Abs(m.CY - P.CY)) < d0);
                for (int i = 0; i < 3 && Math.Max(Math.Abs(m.CX - P.CX), Math.Abs(m.CY - P.CY)) > 1; i++) { P.next_turn(); g.settle(); }
                P.next_turn();
                Assert.Equal(Action_Type.attack, m.CurrentAction.type);
                g.settle();

                // A templar 3 cells away in a clear line shoots.
                Monster t = line_up(e => e is MTemplar, 3);
                Assert.NotNull(t);
                P.next_turn();
                Assert.Equal(Action_Type.ranged_attack, t.CurrentAction.type);
                g.settle();

                // A priest next to the player steps away.
                Monster pr = line_up(e => e is MPriest, 1, true);
                Assert.NotNull(pr);
                P.next_turn();
                Assert.Equal(Action_Type.move, pr.CurrentAction.type);
                g.settle();
                Assert.True(Math.Max(Math.Abs(pr.CX - P.CX), Math.Abs(pr.CY - P.CY)) > 1);
            });
        }

        [Fact]
        public void a_kill_past_the_next_step_levels_up_with_a_point_and_full_life()
        {
            g.ensure_game();
            g.settle();
            on_crypt(() =>
            {
                // The blow as the player's attack lands it, on a monster with 1 life left; the
                // first step is at 113730 xp.
                Monster m = Floor.entities.OfType<Monster>().First(e => e["life"].Value > 0 && e.Category < 7);
                int points = P["pspend"].iValue;
                P["level"].set(1);
                P["xp"].set(113730 - 100);
                P["life"].set(1);
                m["life"].set(1);
                m.been_attacked(P, -1);
                Assert.Equal(2, P["level"].iValue);
                Assert.Equal(points + 1, P["pspend"].iValue);
                Assert.Equal(P["life"].Max, P["life"].Value);
                Assert.Contains("You are level 2", string.Concat(Log.get_last(3).SelectMany(l => l.text)));

                // A kill past the last step gives the last level, its bar full.
                m = Floor.entities.OfType<Monster>().First(e => e["life"].Value > 0 && e.Category < 7);
                P["xp"].set(100000000);
                m["life"].set(1);
                m.been_attacked(P, -1);
                Assert.Equal(10, P["level"].iValue);
                Assert.Equal(1f, P.RatioXP);
            });
        }

        [Fact]
        public void the_hud_follows_life_xp_buffs_log_monsters_and_the_map()
        {
            g.ensure_game();
            g.settle();
            GuiGame gui = (GuiGame)Gui.instance;
            on_crypt(() =>
            {
                tough();
                Monster m = line_up(e => e is MOldMummy, 1);
                Assert.NotNull(m);
                // The floor's other monsters out: one that starts hunting after its move, or hits
                // the player too, would make the watched turn another.
                alone_with(m);
                P["life"].set(P["life"].Max);
                P.next_turn();
                g.settle();
                g.frames(1);

                // The life bar, the monster panel and the log follow the hit.
                var bar = field<welleren.soulsrescue.roguelike.gui.BarLife>(gui, "barlife");
                Assert.Equal(P["life"].fValue / P["life"].fMax, bar.ratio, 3);
                Assert.True(bar.ratio < 1);
                // The panel rows: the last five of the monsters that hunted the player this turn.
                var tips = field<MonsterTip[]>(Gui.instance["winnpcattack"], "monsters");
                var hunters = Floor.entities.Where(e => e.isTrackingToAttack).ToList();
                Assert.Contains(m, hunters);
                Assert.Equal(hunters.Skip(Math.Max(0, hunters.Count - 5)),
                    tips.Select(t => field<TurnEntity>(t, "entity")).Where(e => e != null));

                // The XP bar grows with a kill, and the log tells of it.
                float w0 = field<Image>(gui, "ixp").Size.w;
                int mx = m.CX, my = m.CY;
                m["life"].set(1);
                P.ask_to_move(mx - P.CX, my - P.CY);
                g.settle();
                g.frames(1);
                Assert.Contains("You kill", string.Concat(Log.get_last(3).SelectMany(l => l.text)));
                Assert.True(field<Image>(gui, "ixp").Size.w > w0);

                // The item bar shows the loot of the cell stepped on.
                P.ask_to_move(mx - P.CX, my - P.CY);
                g.settle();
                var items = field<welleren.troll.gui.Button[]>(Gui.instance["cellitems"], "buttons");
                Assert.True(items[0].Visible);
                Assert.Same(Floor[mx, my].items[0], items[0].tag);

                // Key 1 drinks the heal potion of the shortcut bar's first slot; its count follows.
                WinShortcut bar1 = (WinShortcut)Gui.instance["winshortcut"];
                welleren.soulsrescue.roguelike.item.Item pot = null;
                P.Bag.push("pot_heal01", 2, ref pot);
                bar1.set_item(0, pot);
                int pots = P.Bag.get_qty("pot_heal01");
                P["life"].set(1);
                g.press(USERINPUT.SHORTCUT_1);
                Assert.Equal(pots - 1, P.Bag.get_qty("pot_heal01"));
                Assert.True(P["life"].Value > 1);
                Assert.Equal((pots - 1).ToString(), field<SupportItem[]>(bar1, "support_item")[0].lqty.Text);

                // A buff shows its icon.
                P.cast(new SpellShield());
                g.frames(1);
                Assert.True(field<BuffImage[]>(gui, "buffimage")[0].Visible);

                // The minimap follows a step.
                WinMiniMap map = (WinMiniMap)Gui.instance["minimap"];
                int d = Enumerable.Range(0, 8).First(i => free(P.CurrentCell.neighbors[i]));
                P.ask_to_move(vx[d], vy[d]);
                g.settle();
                Assert.Equal((P.CX, P.CY), (field<int>(map, "oldx"), field<int>(map, "oldy")));
            });
        }

        [Fact]
        public void death_on_a_deadly_tile_raises_the_ghost_then_the_death_screen_a_key_the_menu_and_a_new_game()
        {
            g.ensure_game();
            g.settle();
            Dungeon.instance.go(1, Dungeon.instance[1].StartX, Dungeon.instance[1].StartY);
            g.settle();
            // No monster to act or log while the player dies.
            Dungeon.instance.kill_em_all();
            g.settle();
            // A free cell beside a lava or fire tile; the step onto the tile kills.
            Cell t = Enumerable.Range(0, 128 * 128).Select(i => Floor[i % 128, i / 128])
                .First(k => k.Deadly && Enumerable.Range(0, 4).Any(i => free(k.neighbors[i])));
            int d = Enumerable.Range(0, 4).First(i => free(t.neighbors[i]));
            put(t.neighbors[d]);
            g.frames(1);
            P.ask_to_move(-vx[d], -vy[d]);
            for (int i = 0; i < 20 && P["life"].Value > 0; i++) g.frames(1);
            Assert.Contains("You die!", string.Concat(Log.get_last(3).SelectMany(l => l.text)));
            Assert.True(P.NoAction);
            float y = P.Sprite.WY + P.Sprite.world_offset.Y;
            g.frames(2);
            Assert.True(P.Sprite.WY + P.Sprite.world_offset.Y < y);
            for (int i = 0; i < 600 && Gui.instance.Mode != 4; i++) g.frames(1);
            Assert.Equal(4, Gui.instance.Mode);
            Assert.True(Gui.instance["windeath"].Visible);
            Assert.False(SceneGame.instance.ingame);
            Assert.Null(Dungeon.instance);

            g.press(USERINPUT.MOVE_S);
            Assert.False(Gui.instance["windeath"].Visible);
            Assert.True(Gui.instance["menu"].Visible);
            Assert.Equal(1, Gui.instance.Mode);

            g.new_game();
            Assert.True(SceneGame.instance.ingame);
            Assert.Equal(0, Gui.instance.Mode);
            Assert.True(P["life"].Value > 0);
            Assert.Equal("Your grave", Dungeon.instance.CurrentFloor.name);
            d = Enumerable.Range(0, 4).First(i => !P.CurrentCell.neighbors[i].PlayerDontPass);
            P.ask_to_move(vx[d], vy[d]);
            g.settle();
            Assert.False(P.NoAction);
        }
    }
}
