// The dungeon and its objects: floors, stairs, doors, chests and shelves, lamps, plates, traps,
// lights and fog, the info overlay; played through the game's own classes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using welleren.troll;
using welleren.troll.gui;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.zone.interactive;
using welleren.soulsrescue.roguelike.zone.traps;
using Xunit;
using static SoulsRescue.Tests.GameFixture;

namespace SoulsRescue.Tests
{
    /// <summary>
    /// Tests that drive the dungeon through the game's own player, input and frame loop, with the
    /// shared GameFixture advancing frames, pressing keys and waiting with settle. Helpers put the
    /// player on a chosen cell with go, walk with step, and pass turns with wait_turn. They find
    /// objects by scanning a whole floor with all&lt;T&gt; and pick a free approach cell with
    /// beside. next_to combines these: it teleports the player beside an object and clears the
    /// floor's monsters, so a single step lands on the object. Several tests leave the player on
    /// other floors or hurt, so each one calls ensure_game first.
    /// </summary>
    [Collection("game")]
    public class DungeonTests
    {
        /// <summary>
        /// Fixture shared by every test class of the "game" collection; its frames, settle and
        /// press calls advance the single running game.
        /// </summary>
        GameFixture g;
        public DungeonTests(GameFixture g) { this.g = g; }

        // Neighbour slots 0-3 of a cell: north, east, south, west.
        static readonly int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };

        /// <summary>
        /// Shorthand for the player singleton; it is read at each use, so it follows the player of
        /// whatever game ensure_game has just started.
        /// </summary>
        static Player P { get { return Player.instance; } }

        // The player put on a cell of a floor, as a teleport does, then frames until it can act.
        void go(int floor, int x, int y)
        {
            // Teleports without walking, so no turn passes; the two frames plus settle let the
            // arrival finish before the test reads the player's state.
            Dungeon.instance.go(floor, x, y);
            g.frames(2);
            g.settle();
        }

        void step(int mx, int my)
        {
            // A move of one cell (mx, my in -1..1). Bumping a door, chest, shelf or lamp acts on
            // it instead of entering, as the tests below check.
            P.ask_to_move(mx, my);
            g.frames(2);
            g.settle();
        }

        // A step onto a cell once no monster (the entrance rats wander) stands on it.
        void step_onto_free(int mx, int my)
        {
            // The target cell is read before waiting, so this only guards against a monster
            // standing there. If it is still occupied after 20 turns, the step is tried anyway.
            Cell c = Dungeon.instance[P.CX + mx, P.CY + my];
            for (int i = 0; i < 20 && c.Entity != null; i++) wait_turn();
            step(mx, my);
        }

        void wait_turn()
        {
            // The turn key makes the whole floor play one turn, which lets monsters move and traps
            // fire.
            g.press(USERINPUT.NEXT_TURN);
            g.settle();
        }

        // Frames until the condition holds (at most n).
        void frames_until(Func<bool> cond, int n = 600)
        {
            // Stops early once cond holds. If it never does, it returns silently after n frames
            // and the caller's assertion reports the failure.
            for (int i = 0; i < n && !cond(); i++) g.frames(1);
        }

        // Every interactive of kind T on a floor, with its cell.
        static List<(Cell c, T it)> all<T>(int floor) where T : Interactive
        {
            // Scans every cell of the floor in row order. An object is listed with each cell that
            // holds it, and the list comes back in scan order, so next_to prefers the top-left
            // object.
            var l = new List<(Cell, T)>();
            MapBase m = Dungeon.instance[floor];
            for (int y = 0; y < Dungeon.instance.h; y++)
                for (int x = 0; x < Dungeon.instance.w; x++)
                    foreach (T it in m[x, y].get_interactive().OfType<T>()) l.Add((m[x, y], it));
            return l;
        }

        // A plain free floor cell beside c, and the step from it onto c; null when there is none.
        static (Cell from, int mx, int my)? beside(Cell c)
        {
            // Tries north, east, south, west in that order and takes the first neighbour that is
            // plain floor and free of doors, walls, blockers, deadly tiles and objects.
            for (int d = 0; d < 4; d++)
            {
                Cell n = c.neighbors[d];
                if (n == null || !n.floor || n.wall || n.any_door || n.PlayerDontPass || n.Deadly || n.interactive_count() > 0) continue;
                // Neighbour d lies at c + (dx[d], dy[d]), so the step back onto c is the negation.
                // For example, the east neighbour (d = 1) gives the step (-1, 0).
                return (n, -dx[d], -dy[d]);
            }
            return null;
        }

        // The player beside the first object of kind T that fits, on the floor or else on the first
        // floor below that has one (each floor's objects are drawn at random), monsters of that floor
        // (boss too) killed so that none gets in the way; returns the object's cell and the step onto it.
        (Cell c, T it, int mx, int my) next_to<T>(int floor, Func<T, bool> fit = null) where T : Interactive
        {
            // Floors are tried from the given one downward. An object with no free cell beside it,
            // or one refused by fit, is skipped rather than failing the test.
            for (int f = floor; f < Dungeon.instance.floors.Count; f++)
                foreach (var (c, it) in all<T>(f))
                {
                    if (fit != null && !fit(it)) continue;
                    var b = beside(c);
                    if (b == null) continue;
                    go(f, b.Value.from.X, b.Value.from.Y);
                    // Killing the floor's monsters after arrival keeps them off the approach cell
                    // and stops them from taking turns during the test.
                    Dungeon.instance.kill_em_all();
                    g.frames(2);
                    return (c, it, b.Value.mx, b.Value.my);
                }
            // Reached only when no floor from this one down has a fitting object with a free cell
            // beside it.
            throw new Exception("no " + typeof(T).Name + " to reach from floor " + floor);
        }

        // Whether b is reached from a through floor and door cells.
        static bool walkable(Cell a, Cell b)
        {
            // Breadth-first search over the four neighbours. It ignores walls' traps, blockers and
            // door state: only the floor and any_door flags count.
            HashSet<Cell> seen = new HashSet<Cell>();
            Queue<Cell> todo = new Queue<Cell>();
            todo.Enqueue(a);
            while (todo.Count > 0)
            {
                Cell c = todo.Dequeue();
                if (c == b) return true;
                // A cell can be queued twice before it is dequeued, so a repeat is skipped here
                // rather than expanded again.
                if (!seen.Add(c)) continue;
                for (int d = 0; d < 4; d++)
                {
                    Cell n = c.neighbors[d];
                    if (n != null && (n.floor || n.any_door) && !seen.Contains(n)) todo.Enqueue(n);
                }
            }
            return false;
        }

        // Back on the entrance floor, on a free cell, buffs worn off.
        void back_home()
        {
            // A fixed cell of the entrance floor. Passing up to 20 turns there lets buffs from the
            // previous floor's trap expire before the next floor is tested.
            go(0, 27, 20);
            for (int i = 0; i < 20 && P.buffs.Count > 0; i++) wait_turn();
        }

        [Fact]
        public void five_floors_with_their_own_tiles_monsters_stairs_and_traps()
        {
            g.ensure_game();
            Dungeon d = Dungeon.instance;
            // Expected per floor index 0-4: display name, tile sheet, and wall-trap class (the
            // entrance has none).
            string[] names = { "Your grave", "Crypt 2", "Tropical 3", "Ice World 4", "Void 5" };
            string[] tiles = { "zone01", "zone01", "zone04", "zone05", "zone03" };
            Type[] wall_traps = { null, typeof(TrapWall_Fire), typeof(TrapWall_Poison), typeof(TrapWall_Ice), typeof(TrapWall_Gum) };
            for (int f = 0; f < 5; f++)
            {
                MapBase m = d[f];
                Assert.Equal(names[f], m.name);
                Assert.Equal(tiles[f], m.SpriteName);
                // Every floor except the last (index 4) has a down stair exactly on its
                // StairDownX/StairDownY cell.
                Assert.Equal(f < 4, all<Stair>(f).Any(s => !s.it.GoUp && s.c.X == m.StairDownX && s.c.Y == m.StairDownY));
                if (f == 0)
                {
                    // rats only, and no traps
                    Assert.All(m.entities, e => Assert.IsType<MRat>(e));
                    Assert.Empty(all<TrapWall>(f));
                    Assert.Empty(all<TrapFloor>(f));
                    continue;
                }
                // Floors below the entrance also have an up stair on their start cell, where
                // arrivals by stair are placed.
                Assert.Contains(all<Stair>(f), s => s.it.GoUp && s.c.X == m.StartX && s.c.Y == m.StartY);
                if (f < 4) Assert.True(walkable(m[m.StartX, m.StartY], m[m.StairDownX, m.StairDownY]), "down stair of floor " + f);
                Assert.All(m.entities, e => Assert.Contains(e.GetType(), m.monster_types));
                // Exactly one living entity of the type at index 6 of monster_types, while every
                // entity belongs to monster_types.
                Assert.Single(m.entities, e => e.GetType() == m.monster_types[6]);
                var traps = all<TrapWall>(f);
                Assert.NotEmpty(traps);
                Assert.All(traps, t => Assert.IsType(wall_traps[f], t.it));
                Assert.NotEmpty(all<TrapFloor>(f));
                // Fixed counts per floor: five deadly tiles and ten plates, while wall and floor
                // traps only have to exist.
                Assert.Equal(5, all<TrapDeadly>(f).Count);
                Assert.Equal(10, all<Plate>(f).Count);
                // Room lamps only appear from the ice floor (index 3) down.
                if (f >= 3) Assert.NotEmpty(all<InteractiveLight>(f));
            }
        }

        [Fact]
        public void stairs_fade_to_the_next_floor_and_back_onto_the_matching_stair()
        {
            g.ensure_game();
            MapBase entrance = Dungeon.instance[0];
            int sx = entrance.StairDownX, sy = entrance.StairDownY;
            // Starts one cell north of the entrance's down stair and steps south onto it, so the
            // stair is entered by walking.
            go(0, sx, sy - 1);
            step_onto_free(0, 1);
            Assert.Equal((sx, sy), (P.CX, P.CY));

            g.press(USERINPUT.INTERACT);
            // The action key on a stair pauses the player at once. The floor change happens over
            // later frames, so the test waits until the floor is 1 and the pause has ended.
            Assert.True(P.paused);
            frames_until(() => Dungeon.instance.CurrentFloor.ID == 1 && !P.paused);
            MapBase crypt = Dungeon.instance.CurrentFloor;
            Assert.Equal(1, crypt.ID);
            Assert.False(P.paused);
            Assert.Equal((crypt.StartX, crypt.StartY), (P.CX, P.CY));
            Assert.Contains(crypt[P.CX, P.CY].get_interactive(), i => i is Stair && ((Stair)i).GoUp);
            // the start room shows, the rooms beyond its doors stay hidden
            Assert.Equal(0f, crypt[P.CX, P.CY].void_alpha_goal);
            Assert.Contains(all<TrapFloor>(1), t => t.c.void_alpha_goal == 1f);

            // The player is still on the crypt's up stair, so the same key leads back; arrival
            // must be on the entrance's down stair, not its start cell.
            g.press(USERINPUT.INTERACT);
            frames_until(() => Dungeon.instance.CurrentFloor.ID == 0 && !P.paused);
            Assert.Equal(0, Dungeon.instance.CurrentFloor.ID);
            Assert.False(P.paused);
            Assert.Equal((sx, sy), (P.CX, P.CY));
        }

        [Fact]
        public void door_opens_on_a_bump_and_closes_with_the_action_key_showing_and_hiding_the_room()
        {
            g.ensure_game();
            // A fixed layout of the entrance floor: a closed door at (34, 23) with a hidden room
            // east of it, containing (38, 23).
            go(0, 33, 23);
            Cell door = Dungeon.instance[34, 23];
            Cell behind = Dungeon.instance[38, 23];
            Assert.True(door.door.Closed);
            Assert.Equal(1f, behind.void_alpha_goal);

            // The bump opens the door but leaves the player at (33, 23); the room behind becomes
            // visible.
            step(1, 0);
            Assert.True(door.door.Opened);
            Assert.Equal((33, 23), (P.CX, P.CY));
            Assert.Equal(0f, behind.void_alpha_goal);

            // through the doorway and back
            step(1, 0);
            step(1, 0);
            Assert.Equal((35, 23), (P.CX, P.CY));
            step(-1, 0);
            step(-1, 0);

            g.press(USERINPUT.INTERACT);
            g.settle();
            Assert.True(door.door.Closed);
            Assert.Equal(1f, behind.void_alpha_goal);
        }

        [Fact]
        public void a_plate_brings_a_chest_that_a_bump_opens_on_its_loot_and_a_bump_smashes_a_shelf()
        {
            g.ensure_game();
            // type_fx 0 selects a plate that brings a chest; the search starts on the crypt.
            var plate = next_to<Plate>(1, p => field<int>(p, "type_fx") == 0);
            step(plate.mx, plate.my);
            Assert.Equal((plate.c.X, plate.c.Y), (P.CX, P.CY));
            // The plate must have brought exactly one chest among its neighbours. It blocks the
            // player until opened.
            var chest = plate.c.neighbor_list.SelectMany(n => n.get_interactive().OfType<Chest>().Select(ch => (n, ch))).Single();
            Assert.True(chest.n.PlayerDontPass);

            // The step is the offset from the player (on the plate) to the chest's cell, so the
            // player bumps the chest rather than entering it.
            step(chest.n.X - P.CX, chest.n.Y - P.CY);
            Assert.Equal(1, chest.ch.State);
            Assert.False(chest.n.PlayerDontPass);
            Assert.True(chest.n.get_items_count() > 0);
            // once open it gives nothing more
            int loot = chest.n.get_items_count();
            // A second bump on the open chest must leave the dropped item count unchanged.
            step(chest.n.X - P.CX, chest.n.Y - P.CY);
            Assert.Equal(loot, chest.n.get_items_count());

            // Only an intact shelf (State 0) is chosen. Smashing sets State 1 and frees its cell.
            var shelf = next_to<Shelf>(1, s => s.State == 0);
            Assert.True(shelf.c.PlayerDontPass);
            step(shelf.mx, shelf.my);
            Assert.Equal(1, shelf.it.State);
            Assert.False(shelf.c.PlayerDontPass);
        }

        [Fact]
        public void room_lamps_of_the_ice_and_void_floors_switch_with_the_action_key_and_a_bump()
        {
            g.ensure_game();
            for (int f = 3; f <= 4; f++)
            {
                // The player stands beside the lamp without facing a direction, so the action key
                // is expected to toggle this lamp; the light count of its cell changes by one
                // either way.
                var lamp = next_to<InteractiveLight>(f);
                int lights = lamp.c.Lights.Count;
                g.press(USERINPUT.INTERACT);
                g.settle();
                Assert.Equal(1, Math.Abs(lamp.c.Lights.Count - lights));

                // The bump toggles it back, so the count returns to the value read before the key.
                step(lamp.mx, lamp.my);
                Assert.Equal(lights, lamp.c.Lights.Count);
            }
        }

        [Fact]
        public void plates_call_monsters_once_and_shoot_an_arrow_each_time()
        {
            g.ensure_game();
            // type_fx 1 selects a plate that calls monsters; monsters are counted as entities with
            // life above 0.
            var mob = next_to<Plate>(1, p => field<int>(p, "type_fx") == 1);
            int before = Dungeon.instance.CurrentFloor.entities.Count(e => e["life"].Value > 0);
            step(mob.mx, mob.my);
            int called = Dungeon.instance.CurrentFloor.entities.Count(e => e["life"].Value > 0) - before;
            Assert.InRange(called, 1, 3);
            // After the called monsters are killed, stepping off and back onto the plate must
            // leave the living count at its earlier value, because the plate calls only once.
            Dungeon.instance.kill_em_all(false);
            step(-mob.mx, -mob.my);
            step(mob.mx, mob.my);
            Assert.Equal(before, Dungeon.instance.CurrentFloor.entities.Count(e => e["life"].Value > 0));

            // A plate whose row holds a plain wall within 10 cells on both sides, with only open
            // floor up to it (no door, no decoration that stops a missile): whichever side the
            // arrow comes from, it reaches the plate.
            Func<Plate, bool> walled = p => field<int>(p, "type_fx") == 2 && new[] { -1, 1 }.All(side =>
            {
                Cell at = field<Cell>(p, "cell");
                for (int i = 1; i < 10; i++)
                {
                    Cell k = Dungeon.instance[at.Z][at.X + i * side, at.Y];
                    if (k.wall && !k.any_door) return true;
                    if (k.any_door || !k.floor || k.MonsterDontPassWOEntities) return false;
                }
                // No wall found within the scanned cells rejects the side, and with it the plate.
                return false;
            });
            var arrow = next_to<Plate>(1, walled);
            // Two passes over the same plate show that it shoots on every step, not only on the
            // first.
            for (int i = 0; i < 2; i++)
            {
                double life = P["life"].Value;
                step(arrow.mx, arrow.my);
                // The arrow flies over frames. NoAction is held until it lands, so the life check
                // waits for it.
                frames_until(() => !P.NoAction);
                Assert.True(P["life"].Value < life);
                // events_block must be empty, so no pending event is left to hold the player's
                // next action.
                Assert.Empty(P.events_block);
                step(-arrow.mx, -arrow.my);
            }
        }

        [Fact]
        public void floor_trap_takes_a_fifth_of_life_and_rearms_and_detected_traps_are_lit()
        {
            g.ensure_game();
            var trap = next_to<TrapFloor>(1);
            // Life is reset to max before each pass, so both passes expect the same loss. For a
            // max of 53, (int)(10.6) = 10 is taken, leaving 43.
            for (int i = 0; i < 2; i++)
            {
                Attribut life = P["life"];
                life.set(life.Max);
                step(trap.mx, trap.my);
                // The result is compared to 3 decimal places because life is a double while the
                // loss is truncated to an int.
                Assert.Equal(life.Max - (int)(life.Max * 0.2f), life.Value, 3);
                step(-trap.mx, -trap.my);
            }

            int lights = trap.c.Lights.Count;
            // The spell is cast directly with no target, with the player standing next to the
            // trap.
            new SpellDetectTrap().cast(P, null);
            Assert.True(trap.c.trap_detected);
            // Detection adds exactly one light on the trap's cell.
            Assert.Equal(lights + 1, trap.c.Lights.Count);
        }

        [Fact]
        public void a_deadly_tile_kills()
        {
            g.ensure_game();
            // The search starts on floor 2 (Tropical 3).
            var lava = next_to<TrapDeadly>(2);
            step(lava.mx, lava.my);
            Assert.True(P["life"].Value <= 0);
            // Death ends the game over a number of frames, and the death window is then shown.
            // ensure_game starts a new game so that later tests have a live player.
            frames_until(() => !SceneGame.instance.ingame, 2000);
            Assert.True(Gui.instance["windeath"].Visible);
            g.ensure_game();
        }

        [Fact]
        public void wall_traps_fire_down_their_column()
        {
            g.ensure_game();
            // Expected effect per floor index: fire (floor 1) only takes life, while floors 2-4
            // give their buff type.
            Type[] buffs = { null, null, typeof(BuffPoison), typeof(BuffIce), typeof(BuffBlind) };
            for (int f = 1; f <= 4; f++)
            {
                // a trap with free floor two cells below it
                var trap = all<TrapWall>(f).First(t =>
                {
                    // neighbors[2] is the south neighbour, so this is the cell two rows below the
                    // trap, in the column it fires down.
                    Cell c = t.c.neighbors[2].neighbors[2];
                    return !c.PlayerDontPass && !c.Deadly && c.interactive_count() == 0;
                });
                // Teleporting there at full life means any loss, or the expected buff, can come
                // only from the trap.
                go(f, trap.c.X, trap.c.Y + 2);
                Dungeon.instance.kill_em_all();
                Attribut life = P["life"];
                life.set(life.Max);
                double full = life.Value;
                bool hit = false;
                // The trap may need a few turns to fire, so up to 12 turns are passed, stopping at
                // the first hit.
                for (int i = 0; i < 12 && !hit; i++)
                {
                    wait_turn();
                    hit = buffs[f] == null ? life.Value < full : P.buffs.Any(b => b.GetType() == buffs[f]);
                }
                Assert.True(hit, "trap of floor " + f);
                Assert.Empty(P.events_block);
                // Between floors the player returns to the entrance so that one floor's buff does
                // not count for the next.
                back_home();
            }
        }

        [Fact]
        public void the_player_light_lights_the_map_and_a_hidden_room_shows_its_sprites_and_lamp_once_opened()
        {
            g.ensure_game();
            go(0, 33, 23);
            // the lamp of the room behind the door
            Cell lamp = Dungeon.instance[35, 20];
            Sprite lamp_sprite = lamp.Sprites.Last();
            // The light map is read from the light system's render target.
            RenderTarget rt = field<RenderTarget>(LightSystem.instance, "rt");
            Color[] map = new Color[rt.Texture.Width * rt.Texture.Height];
            // Maps a cell to a pixel of the light map at the cell's centre: 16-pixel cells, a +8
            // offset to the centre, the first scroll offset, then Troll.scale. For example, cell
            // 33 with no scroll at scale 2 gives x = (528 + 8) * 2 = 1072.
            Func<int, int, Color> at = (cx, cy) =>
            {
                // The texture is copied again on every call, so each lookup sees the latest
                // rendered frame.
                rt.Texture.GetData(map);
                int sx = (int)((cx * 16 + 8 + Scrolling.scrolls[0].X) * Troll.scale);
                int sy = (int)((cy * 16 + 8 + Scrolling.scrolls[0].Y) * Troll.scale);
                return map[sy * rt.Texture.Width + sx];
            };

            g.frames(2);
            Color player = at(33, 23);
            Color room = at(35, 20);
            // Per-channel minimum over the whole map; the player's cell must be much redder than
            // the darkest spot.
            Color darkest = new Color(map.Min(c => c.R), map.Min(c => c.G), map.Min(c => c.B));
            Assert.True(player.R > darkest.R + 60);
            // While the room is hidden, the dungeon does not hand out the lamp's sprite for
            // drawing.
            Assert.DoesNotContain(lamp_sprite, Dungeon.instance.get_sprites());

            // Bumping the door at (34, 23) opens the room. The test then waits for the lamp cell's
            // fade to finish before comparing the lit colour with the one read earlier.
            step(1, 0);
            frames_until(() => lamp.void_alpha == 0);
            g.frames(2);
            Assert.Contains(lamp_sprite, Dungeon.instance.get_sprites());
            Color room_lit = at(35, 20);
            Assert.True(room_lit.R > room.R + 30);

            // The action key closes the door again (see the door test), leaving the entrance as
            // the other tests expect.
            g.press(USERINPUT.INTERACT);
            g.settle();
        }

        [Fact]
        public void the_info_overlay_names_what_lies_on_the_players_cell()
        {
            g.ensure_game();
            MapBase entrance = Dungeon.instance[0];
            // its first line (the first label is the window title)
            Label info = Gui.instance["wininfo"].children.OfType<Label>().ElementAt(1);
            // Starting north of the down stair: nothing lies on that cell, so the line is empty.
            go(0, entrance.StairDownX, entrance.StairDownY - 1);
            Assert.Equal("", info.Text);
            step_onto_free(0, 1);
            // One frame lets the overlay refresh after the step before its text is read.
            g.frames(1);
            Assert.Equal("Press action key to go down.", info.Text);
            step(0, -1);
            g.frames(1);
            Assert.Equal("", info.Text);
        }
    }
}
