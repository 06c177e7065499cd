// The spells: scrolls used from the bag or the shortcut bar, on the player or on the selected
// monster, with their particles, buffs and buff icons.
using System;
using System.Collections.Generic;
using System.Reflection;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.zone.interactive;
using welleren.soulsrescue.roguelike.zone.traps;
using Xunit;

namespace SoulsRescue.Tests
{
    /// <summary>
    /// Tests for each spell, cast the way a player would: a scroll is pushed into the bag, placed
    /// on shortcut slot 8, and used with its key (cast). The heal test instead uses the bag screen.
    /// Spells aimed at a monster first call target, which teleports the player beside a living
    /// monster and selects it with Tab. Effects are checked through the game's state: life, buffs,
    /// the turn counter, cell lights and flags, and the particle emitters that helpers find on the
    /// floor's cells. Each test waits for its emitters to die, so the next test starts from a clean
    /// floor.
    /// </summary>
    [Collection("game")]
    public class SpellTests
    {
        GameFixture g;
        public SpellTests(GameFixture g)
        {
            // xUnit builds a new instance for each test, so every test starts in a running,
            // settled game.
            this.g = g;
            g.ensure_game();
            g.settle();
        }

        // A scroll of the spell in the bag, put on shortcut slot 8 and used with key 8; no frame
        // runs after the key unless asked, so the particles can be seen as they start.
        Item cast(string id, int frames_after = 0)
        {
            Item it = null;
            // The pushed stack comes back through it, so the shortcut holds the very item that was
            // added to the bag.
            Player.instance.Bag.push(id, 1, ref it);
            (Gui.instance["winshortcut"] as WinShortcut).set_item(7, it);
            // Slot index 7 is the eighth slot, bound to SHORTCUT_8. frames_after is the number of
            // frames run after the key.
            g.press(USERINPUT.SHORTCUT_8, frames_after);
            return it;
        }

        /// <summary>
        /// The count is looked up by the spell's RecipeKey, so it covers every scroll of that spell
        /// in the bag.
        /// </summary>
        int scrolls(string id) { return Player.instance.Bag.get_qty(ItemType.get(id).RecipeKey); }

        void turn() { g.press(USERINPUT.NEXT_TURN); g.settle(); }

        int turn_counter { get { return TurnManager.instance.TurnCounter; } }

        // The emitters on the cells of the floor whose particles are P.
        List<Emitter> emitters<P>()
        {
            // An emitter is recognised by the type of its first particle.
            List<Emitter> l = new List<Emitter>();
            MapBase f = Dungeon.instance.CurrentFloor;
            for (int y = 0; y < Dungeon.instance.h; y++)
                for (int x = 0; x < Dungeon.instance.w; x++)
                    foreach (Sprite s in f[x, y].Sprites)
                        if (s is Emitter e && e.particles[0] is P) l.Add(e);
            return l;
        }

        // Frames until no emitter of P is left (its particles died and it removed itself).
        void until_ended<P>()
        {
            // Up to 400 frames, then the assertion fails if any emitter of P remains.
            for (int i = 0; i < 400 && emitters<P>().Count > 0; i++) g.frames(1);
            Assert.Empty(emitters<P>());
        }

        B buff<B>(TurnEntity e) where B : Buff
        {
            foreach (Buff b in e.buffs) if (b is B) return (B)b;
            return null;
        }

        // A living monster with a free floor cell beside it, on this floor or else the crypt: the
        // player stands there (as after a walk) and Tab selects it.
        TurnEntity target()
        {
            Player p = Player.instance;
            int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
            TurnEntity m = null;
            Cell stand = null;
            MapBase f = Dungeon.instance.CurrentFloor;
            // The first pass scans the current floor. The second, run only if no monster was
            // found, scans the crypt (floor 1). A monster is taken only if one of its four
            // neighbours is free floor with no object.
            for (int k = 0; k < 2 && m == null; k++, f = Dungeon.instance[1])
                foreach (TurnEntity e in f.entities)
                {
                    if (e["life"].Value <= 0) continue;
                    for (int d = 0; d < 4 && stand == null; d++)
                    {
                        Cell c = f[e.CX + dx[d], e.CY + dy[d]];
                        if (c.floor && !c.PlayerDontPass && !c.Deadly && c.interactive_count() == 0) stand = c;
                    }
                    if (stand != null) { m = e; break; }
                }
            Assert.NotNull(m);
            // Teleporting puts the player beside the monster on its floor. Tab cycles the
            // selection, so it is pressed until this monster is the one selected, up to five
            // times.
            Dungeon.instance.go(stand.Z, stand.X, stand.Y);
            for (int i = 0; i < 5 && p.selected_entity != m; i++) g.press(USERINPUT.SELECT_MONSTER);
            Assert.Same(m, p.selected_entity);
            return m;
        }

        // Frames until the player's turn has moved on (a missile has landed).
        void until_turn_after(int turn0)
        {
            for (int i = 0; i < 200 && turn_counter == turn0; i++) g.frames(1);
            Assert.True(turn_counter > turn0);
            g.settle();
        }

        [Fact]
        public void heal_from_the_bag_restores_life_with_hearts()
        {
            Player p = Player.instance;
            p.Bag.push("spell10", 1);
            // idx is the first bag slot holding this scroll.
            int n = scrolls("spell10"), idx = 0;
            while (p.Bag.get(idx) == null || p.Bag.get(idx).ItemType != ItemType.get("spell10")) idx++;
            p["life"].set(5);

            // The bag opens on its first slot; the arrows go to the scroll, E uses it.
            g.press(USERINPUT.INVENTORY_SHOW);
            // The bag is read as rows of 10 slots. For example, slot 13 is one row down and three
            // slots right.
            for (int i = 0; i < idx / 10; i++) g.press(USERINPUT.MOVE_S, 0);
            for (int i = 0; i < idx % 10; i++) g.press(USERINPUT.MOVE_E, 0);
            // The presses run no frames afterwards, so the hearts emitter can be seen as it
            // starts.
            g.press(USERINPUT.INTERACT, 0);

            // +45 % of max life + 10 x int: more than the life taken away.
            Assert.Equal(p["life"].Max, p["life"].Value);
            Assert.Equal(n - 1, scrolls("spell10"));
            Assert.Single(emitters<HeartParticle>());
            until_ended<HeartParticle>();
            // The menu key closes the bag screen, which the next assertion checks.
            g.press(USERINPUT.MENU_SHOW);
            Assert.False(Gui.instance["inventory"].Visible);
        }

        [Fact]
        public void cure_removes_the_poison_with_its_particles()
        {
            Player p = Player.instance;
            // Poison for the test: a new BuffPoison is attached to the player. State 0 means it is
            // active.
            new BuffPoison(p, 5, 0.1f);
            Assert.Equal(0, buff<BuffPoison>(p).State);

            cast("spell02");
            BuffPoison poison = buff<BuffPoison>(p);
            // After the cure, the poison is either gone already or has left State 0 and is ending.
            Assert.True(poison == null || poison.State > 0);
            Assert.Single(emitters<PCure>());
            until_ended<PCure>();
            // The poison's own particles must also end before its buff is gone.
            until_ended<PPoison>();
            Assert.Null(buff<BuffPoison>(p));
        }

        [Fact]
        public void detect_traps_marks_the_traps_nearby_once()
        {
            // A floor cell of the crypt a few steps from one of its traps.
            MapBase crypt = Dungeon.instance[1];
            Cell trap = null, stand = null;
            // Every inner cell of the crypt is scanned for a wall, floor or deadly trap. For the
            // first trap found with a free floor cell inside the 9 x 9 square around it, that cell
            // becomes the place to stand; indices are clamped to the map.
            for (int y = 1; y < Dungeon.instance.h - 1 && stand == null; y++)
                for (int x = 1; x < Dungeon.instance.w - 1 && stand == null; x++)
                {
                    Cell c = crypt[x, y];
                    if (!c.contains_type(typeof(TrapWall)) && !c.contains_type(typeof(TrapFloor)) && !c.contains_type(typeof(TrapDeadly))) continue;
                    for (int j = -4; j <= 4 && stand == null; j++)
                        for (int i = -4; i <= 4 && stand == null; i++)
                        {
                            Cell s = crypt[Math.Clamp(x + i, 0, Dungeon.instance.w - 1), Math.Clamp(y + j, 0, Dungeon.instance.h - 1)];
                            if (s.floor && !s.PlayerDontPass && s.interactive_count() == 0) { trap = c; stand = s; }
                        }
                }
            Assert.NotNull(stand);
            Dungeon.instance.go(1, stand.X, stand.Y);

            int lights = trap.Lights.Count;
            cast("spell03");
            Assert.True(trap.trap_detected);
            Assert.Contains(trap.Sprites, s => s is Emitter e && e.particles[0] is PDetectTrap);
            // Detection adds one light and one marker emitter on the trap's cell.
            Assert.Equal(lights + 1, trap.Lights.Count);

            // A second cast finds nothing new and adds nothing.
            int markers = emitters<PDetectTrap>().Count;
            cast("spell03");
            // A recast on the same spot logs this message and leaves the markers and the light
            // count as they were.
            Assert.Equal("No new trap detected!", Log.get_last(1)[0].text[0]);
            Assert.Equal(markers, emitters<PDetectTrap>().Count);
            Assert.Equal(lights + 1, trap.Lights.Count);
        }

        [Fact]
        public void light_grows_for_its_turns_then_gives_the_players_light_back()
        {
            Player p = Player.instance;
            // The player has two lights; lights[0] gives the radius that the light spell grows and
            // must give back.
            float base_light = p.lights[0].BaseRayon;
            cast("spell04");
            // The radius grows over frames, so the test waits until it reaches 64 before reading
            // the buff.
            for (int i = 0; i < 100 && p.lights[0].BaseRayon < 64; i++) g.frames(1);
            BuffLight light = buff<BuffLight>(p);
            // 49 turns are left right after the cast, and one NEXT_TURN takes one away.
            Assert.Equal(49, light.TurnCount);
            Assert.Equal(64, p.lights[0].BaseRayon);
            Assert.Equal(64, p.lights[1].BaseRayon);
            turn();
            Assert.Equal(48, light.TurnCount);

            // The last two of its turns: it shrinks on the last one and leaves at the next.
            typeof(Buff).GetField("turn_count", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(light, 2);
            turn();
            turn();
            for (int i = 0; i < 100 && p.lights[0].BaseRayon > base_light; i++) g.frames(1);
            turn();
            Assert.Null(buff<BuffLight>(p));
            Assert.Equal(base_light, p.lights[0].BaseRayon);

            // A turn that comes as the light starts shrinking keeps it until it has shrunk, then
            // it leaves.
            cast("spell04");
            light = buff<BuffLight>(p);
            for (int i = 0; i < 100 && p.lights[0].BaseRayon < 64; i++) g.frames(1);
            // With one turn left, the first turn_update starts the shrink. The next one, called
            // while the radius is still shrinking, must return true, and the buff goes only at the
            // following turn.
            typeof(Buff).GetField("turn_count", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(light, 1);
            light.turn_update();
            g.frames(1);
            Assert.True(light.turn_update());
            for (int i = 0; i < 100 && p.lights[0].BaseRayon > base_light; i++) g.frames(1);
            Assert.Equal(base_light, p.lights[0].BaseRayon);
            turn();
            Assert.Null(buff<BuffLight>(p));
        }

        [Fact]
        public void a_second_freeze_merges_and_the_player_moves_again_once_it_ends()
        {
            Player p = Player.instance;
            // The second freeze is merged with the first: the loop expects a single BuffIce that
            // ends within 20 turns.
            new BuffIce(p);
            new BuffIce(p);
            for (int i = 0; i < 20 && buff<BuffIce>(p) != null; i++) turn();
            Assert.Null(buff<BuffIce>(p));
            Assert.Equal(0, p.can_move);
        }

        [Fact]
        public void fireball_needs_a_target_then_burns_it_and_ends_the_turn()
        {
            Player p = Player.instance;

            // No monster selected: nothing is cast and the scroll is kept.
            p.selected_entity = null;
            int turn0 = turn_counter;
            // With nothing selected, the key press must neither use the scroll nor end the turn.
            // The two frames give the game time to react.
            cast("spell06", 2);
            Assert.Equal(1, scrolls("spell06"));
            Assert.Equal(turn0, turn_counter);
            // Cast at no target, a fireball or an arrow does nothing.
            new SpellFireball().cast(p, null);
            new Arrow().cast(p, null);
            // Neither the entity overload nor the coordinate overload creates a missile when the
            // target is null.
            new Arrow().cast(p.CX, p.CY, (int)p.WX, (int)p.WY, null, 1f);
            Assert.Empty(emitters<PMissileFire>());
            Assert.Empty(emitters<PArrow>());

            TurnEntity m = target();
            double life0 = m["life"].Value;
            turn0 = turn_counter;
            // The scroll kept on slot 8 is used again, now at the selected monster. Its missile
            // emitter shows at once.
            g.press(USERINPUT.SHORTCUT_8, 0);
            Assert.Single(emitters<PMissileFire>());
            // The damage lands when the missile arrives, which ends the player's turn and uses the
            // scroll.
            until_turn_after(turn0);
            Assert.True(m["life"].Value < life0);
            Assert.Equal(0, scrolls("spell06"));
            until_ended<PMissileFire>();
        }

        [Fact]
        public void shield_raises_armour_for_its_turns_and_a_recast_starts_them_again()
        {
            Player p = Player.instance;
            // Armour is computed again first. A shield left by an earlier test is subtracted so
            // that ac0 is the unshielded value.
            p.calcul_me();
            double ac0 = p["ac"].Value;
            if (buff<BuffShield>(p) != null) ac0 -= buff<BuffShield>(p).fx_value;

            cast("spell07", 2);
            BuffShield shield = buff<BuffShield>(p);
            // fx_value is (int)(40 * 1.2^int). For example, int 3 gives 40 * 1.728 = 69.12, so 69.
            Assert.Equal((int)(40 * Math.Pow(1.2, p["int"].fValue)), shield.fx_value);
            Assert.Equal(ac0 + shield.fx_value, p["ac"].Value);
            Assert.NotEmpty(emitters<PShield>());
            // Its icon is on the HUD.
            object[] icons = (object[])typeof(GuiGame).GetField("buffimage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gui.instance);
            Assert.Contains(icons, i => typeof(BuffImage).GetField("buff", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(i) == shield);

            turn();
            Assert.Same(shield, buff<BuffShield>(p));
            // 99 turns are left after one turn. The armour bonus stays for as long as the buff
            // does.
            Assert.Equal(99, shield.TurnCount);
            Assert.Equal(ac0 + shield.fx_value, p["ac"].Value);

            cast("spell07");
            // The recast resets the count of the same shield to 101 rather than adding a second
            // shield.
            Assert.Equal(101, shield.TurnCount);
            Assert.Single(p.buffs, b => b is BuffShield);
        }

        [Fact]
        public void sorcerer_eye_shows_the_whole_floor_for_three_turns()
        {
            Player p = Player.instance;
            MapBase f = Dungeon.instance.CurrentFloor;
            int w = Dungeon.instance.w, h = Dungeon.instance.h;

            cast("spell08");
            Assert.NotEmpty(emitters<PEye>());
            // While the eye lasts, every cell of the floor is forced as discovered.
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) Assert.True(f[x, y].force_discovered);

            turn();
            Assert.True(f[0, 0].force_discovered);
            // After the second turn the forcing is cleared from every cell, but the buff itself
            // stays until its particles have died.
            turn();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++) Assert.False(f[x, y].force_discovered);
            // The turn after its particles have died, the buff goes.
            until_ended<PEye>();
            turn();
            Assert.Null(buff<BuffSorcererEye>(p));
        }

        [Fact]
        public void curse_makes_the_monster_cursed_and_hostile_until_it_ends()
        {
            TurnEntity m = target();
            int turn0 = turn_counter;
            cast("spell09", 2);
            // The curse takes the player's turn at once, so the counter has already moved by one.
            Assert.Equal(turn0 + 1, turn_counter);
            Monster mon = (Monster)m;
            Assert.True(mon.cursed);
            Assert.True(mon.Evil);
            Assert.NotEmpty(emitters<PCurse>());

            g.settle();
            // The curse is expected to leave State 0 within six turns, after which the monster is
            // no longer cursed.
            for (int i = 0; i < 6 && buff<BuffCurse>(m) != null && buff<BuffCurse>(m).State == 0; i++) turn();
            Assert.False(mon.cursed);
            until_ended<PCurse>();
            Assert.Null(buff<BuffCurse>(m));
        }

        [Fact]
        public void poison_bolt_poisons_the_target_for_five_turns()
        {
            TurnEntity m = target();
            // Each poison tick takes 10 % of max life. The first tick lands with the bolt, before
            // any turn.
            double life0 = m["life"].Value, tick = m["life"].Max * 0.1;
            int turn0 = turn_counter;
            cast("spell12");
            Assert.Single(emitters<PMissilePoison>());
            until_turn_after(turn0);
            BuffPoison poison = buff<BuffPoison>(m);
            Assert.Equal(life0 - tick, m["life"].Value, 3);

            // Up to six turns are passed until the poison's State leaves 0. By then exactly five
            // ticks have been taken in total.
            for (int i = 0; i < 6 && poison.State == 0; i++) turn();
            Assert.Equal(life0 - 5 * tick, m["life"].Value, 3);
            until_ended<PPoison>();
            Assert.Null(buff<BuffPoison>(m));
            until_ended<PMissilePoison>();
        }

        [Fact]
        public void lightning_strikes_the_target_and_the_player_goes_on()
        {
            TurnEntity m = target();
            int turn0 = turn_counter;
            cast("spell14");
            List<Emitter> bolt = emitters<PLightning>();
            Assert.Single(bolt);
            // The bolt's emitter is placed on the target's own cell.
            Assert.Contains(bolt[0], Dungeon.instance[m.CX, m.CY].Sprites);
            until_ended<PLightning>();
            // Once the bolt has landed, the turn moves on.
            g.settle();
            Assert.Equal(turn0 + 1, turn_counter);
        }

        [Fact]
        public void mark_puts_a_recall_mark_on_the_cell_and_replaces_the_old_one()
        {
            Player p = Player.instance;
            Cell a = Dungeon.instance[p.CX, p.CY];
            // The one frame after the key lets the mark appear on the player's cell together with
            // its particles and light.
            cast("spell15", 1);
            Assert.Single(a.get_interactive(), i => i is MarkTP);
            Assert.Contains(a.Sprites, s => s is Emitter e && e.particles[0] is MarkTPParticle);
            int lights = a.Lights.Count;

            // A step away and a new mark: the first one goes.
            int d = 0;
            int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };
            while (Dungeon.instance[p.CX + dx[d], p.CY + dy[d]].PlayerDontPass) d++;
            p.ask_to_move(dx[d], dy[d]);
            g.settle();
            cast("spell15", 2);
            Assert.DoesNotContain(a.get_interactive(), i => i is MarkTP);
            Assert.DoesNotContain(a.Sprites, s => s is Emitter e && e.particles[0] is MarkTPParticle);
            // Replacing the mark removes its object, emitter and light from the old cell. Only one
            // mark emitter remains on the floor.
            Assert.Equal(lights - 1, a.Lights.Count);
            Assert.Single(emitters<MarkTPParticle>());
            Assert.Single(Dungeon.instance[p.CX, p.CY].get_interactive(), i => i is MarkTP);
        }

        [Fact]
        public void recall_brings_the_player_back_to_the_mark_from_another_floor()
        {
            Player p = Player.instance;
            int z = Dungeon.instance.CurrentFloor.ID, x = p.CX, y = p.CY;
            // The mark is laid on the current cell before the player goes down a floor.
            cast("spell15", 2);
            Dungeon.instance.go_down();
            Assert.NotEqual(z, Dungeon.instance.CurrentFloor.ID);

            int turn0 = turn_counter;
            cast("spell16", 2);
            // The recall plays out over frames. The wait ends once the player is back on the
            // marked floor, can act again, and the turn has moved on.
            for (int i = 0; i < 600 && (Dungeon.instance.CurrentFloor.ID != z || p.NoAction || turn_counter == turn0); i++) g.frames(1);
            Assert.Equal(z, Dungeon.instance.CurrentFloor.ID);
            Assert.Equal((x, y), (p.CX, p.CY));
            Assert.True(turn_counter > turn0);
            Assert.False(p.NoAction);
        }
    }
}
