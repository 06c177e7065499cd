/*
 * Builds one void-themed dungeon floor on MapBase, following the same fill sequence as the ice
 * floor, with its own monsters, lighting and props. fill has a GeneratorDungeon carve rooms into
 * the map's cell arrays and dresses each cell as a door, wall or floor. It then runs the
 * room-level steps in a fixed order. Here wall sprites depend on the neighbour in slot 2, some
 * wall lamps carry a fly emitter, floor sprites are picked with lucks_floor passed to get_rm, and
 * each placed large prop gets one animated overlay on a single cell of its footprint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welleren.troll;
using Microsoft.Xna.Framework;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.zone.traps;
using welleren.soulsrescue.roguelike.zone.interactive;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.particles;

namespace welleren.soulsrescue.roguelike.zone
{
    class FloorVoid : MapBase
    {
        public FloorVoid(int w, int h, int id)
            : base("zone03", w, h, id)
        {
            void_background_color = Color.FromNonPremultiplied(148, 218, 255, 255);
            monster_types[0] = typeof(MTentacle);
            monster_types[1] = typeof(MHarpy);
            monster_types[2] = typeof(MGorgon);
            monster_types[3] = typeof(MCultist);
            monster_types[4] = typeof(MGorgonMale);
            monster_types[5] = typeof(MMinotaur);
            monster_types[6] = typeof(MDrake);
            // The suffix cycles from 1 to 5 with id. monster_count is not set here, so the MapBase
            // value applies.
            name = "Void " + (id % 5 + 1);
        }

        /// <summary>
        /// Passed to sl_floor.get_rm in set_floors with one entry per position. The third entry,
        /// 0.25, is a quarter of the others.
        /// </summary>
        float[] lucks_floor = new float[] { 1.0f, 1.0f, 0.25f, 1.0f };

        public override bool fill()
        {
            gen = new GeneratorDungeon(cells, cells1d, w, h);
            bool c_gen = generate(0);
            if (!c_gen) return false;
            load_library();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Cell c = cells[y][x];
                    // Doors come first because a door cell made by Generator.create_room can keep
                    // the wall flag it got as a room wall.
                    if (c.any_door)
                    {
                        set_doors(c);
                        continue;
                    }
                    if (c.wall)
                    {
                        set_walls(c);
                        continue;
                    }
                    if (c.floor)
                    {
                        set_floors(c);
                        continue;
                    }
                }
            }
            // Runs once every cell is dressed and before the room-level steps.
            foreach (RoomGen r in gen.rooms)
                r.set_floor_cells(this);
            check_doors_and_rooms();
            set_stairs();
            // Large props are placed before lights and small deco, and the remaining steps run in
            // this order.
            set_largedeco();
            set_lights();
            set_deco1();
            set_npc();
            set_trapswall();
            set_trapsfloor();
            return true;
        }

        public override void set_walls(Cell c)
        {
            // If the neighbour in slot 2 is a wall or a door, the first wall model is used.
            // Otherwise, or when that neighbour is null at the map edge, a random model is chosen.
            if (c.neighbors[2] != null)
            {
                if (c.neighbors[2].wall || c.neighbors[2].any_door)
                {
                    Sprite wall = c.add_sprite(sl_wall[0].model, 5, 1);
                    wall.WY -= 16.0f;
                }
                else
                {
                    Sprite wall = c.add_sprite(sl_wall.get_rm(), 5, 1);
                    wall.WY -= 16.0f;
                }
            }
            else
            {
                Sprite wall = c.add_sprite(sl_wall.get_rm(), 5, 1);
                wall.WY -= 16.0f;
            }
            // When Time.rnd100() is above 80, the wall gets a lamp sprite raised 18 pixels in
            // total and a white light with Mode 10 at the cell centre one cell up.
            if (Time.rnd100() > 80)
            {
                SpriteModel m = sl_walllight.get_rm();
                Sprite wall_light = c.add_sprite(m, 6, 0);
                wall_light.WY -= 14;
                wall_light.WY -= 4.0f;
                Light lm = c.add_light(32, Color.White);
                lm.Mode = 10;
                lm.set_pos(c.X * 16 + 8, c.Y * 16 + 8 - 16);
                lm.Alpha = 255;
                // Time.rnd(3) sets the particle count, and a result of 0 adds no emitter.
                int flies_c = Time.rnd(3);
                if (flies_c > 0)
                {
                    Emitter e = new Emitter(flies_c, Flies1.init_particle_func, 7, 3);
                    // The emitter sits 14 pixels above the cell centre, just below the light at
                    // 16, and reset is called on it before it is attached to the cell.
                    e.set_world_xy(c.X * 16 + 8, c.Y * 16 + 8 - 14);
                    e.reset();
                    c.add_sprite(e, 7, 0);
                }
            }
        }

        public override void set_doors(Cell c)
        {
            c.add_sprite(sl_floor.get_rm(), 0, 0);
            set_shadow(c);
            c.door = new Door(c, this);
        }

        public override void set_floors(Cell c)
        {
            c.add_sprite(sl_floor.get_rm(lucks_floor), 0, 0);
            set_shadow(c);
            // Any value above 80 adds a deco piece, more often than the ice floor's threshold of
            // 90. Pieces with info1 0 get an idle animation set with true.
            if (Time.rnd100() > 80)
            {
                SpriteLibrary.SpriteLibraryInfo lri = sl_deco.get_r();
                Sprite spr = c.add_sprite(lri.model, 2, 0);
                if (lri.info1 == 0)
                    spr.set_default_animation("idle", true);
            }
        }

        public override void set_lights()
        {
            SpriteLibrary.SpritesList sl_lights = SpriteLibrary.get_list(sprite_name, "light0");
            Color li_color = Color.FromNonPremultiplied(255, 100, 255, 255);
            foreach (RoomGen r in gen.rooms)
            {
                // Rooms with fewer than 12 floor points get no lamp, and larger rooms are skipped
                // when Time.rnd100() is above 75.
                if (r.floors.Count < 12) continue;
                if (Time.rnd100() > 75) continue;
                List<Cell> floors = new List<Cell>();
                foreach (PathPoint pp in r.floors)
                    floors.Add(this[pp.x, pp.y]);
                PointF pl = get_wayaround_cell(floors, floors.Count);
                if (pl.x == -1 || pl.y == -1)
                    continue;
                Cell cl = this[(int)pl.x, (int)pl.y]; 
                // A magenta lamp. Unlike the ice floor it uses the wall sprites' layer argument,
                // 5, and is raised 20 pixels in total.
                InteractiveLight il = new InteractiveLight(sl_lights.get_rm(), cl, li_color, false, 96);
                if (Time.rnd100() > 50)
                    il.On();
                cl.add_sprite(il, 5, 0, true);
                il.WY -= 16;
                il.WY -= 4.0f;
            }
        }

        public override void set_deco1()
        {
            // Each room tries for one deco1 piece. An info2 of 0 adds a plain sprite and 1 adds a
            // Shelf that changes state when Time.rnd100() is above 50; any other value adds
            // nothing.
            SpriteLibrary.SpritesList sl_deco0 = SpriteLibrary.get_list(sprite_name, "deco1");
            foreach (RoomGen r in gen.rooms)
            {
                List<Cell> floors = new List<Cell>(); 
                foreach (PathPoint pp in r.floors)
                    floors.Add(this[pp.x, pp.y]);
                PointF pl = get_wayaround_cell(floors, floors.Count);
                if (pl.x == -1 || pl.y == -1)
                    continue; 
                Cell cl = this[(int)pl.x, (int)pl.y]; 
                SpriteLibrary.SpriteLibraryInfo sli_d0 = sl_deco0.get_r();
                Sprite spr = null;
                if (sli_d0.info2 == 0)
                    spr = cl.add_sprite(sli_d0.model, 2, 1);
                else if (sli_d0.info2 == 1)
                {
                    Shelf sh = new Shelf(sli_d0.model, cl, id);
                    spr = cl.add_sprite(sh, 2, 0, true);
                    if (Time.rnd100() > 50)
                        sh.change_state(1);
                }
                if (spr != null)
                {
                    if (Time.rnd100() > 50)
                        spr.FlipH = true;
                    spr.WY -= 4;
                }
            }
        }

        public override void set_largedeco()
        {
            SpriteLibrary.SpritesList sl_large = SpriteLibrary.get_list(sprite_name, "decolarge0");
            // Two overlay models; one of them, chosen at random, is added to a single cell of each
            // placed large prop.
            SpriteModel[] lifes = new SpriteModel[] { Sprite.get_m("zone03.deco_life00"), Sprite.get_m("zone03.deco_life01") };
            foreach (RoomGen r in gen.rooms)
            {
                if (Time.rnd100() > 50) continue;
                SpriteModel m1 = sl_large.get_rm();
                // The footprint in cells is the model's pixel size divided by 16 and truncated, so
                // a 40 by 32 pixel model covers 2 by 2 cells.
                int sw = (int)m1.W / 16;
                int sh = (int)m1.H / 16;
                List<Cell> floors = new List<Cell>();
                foreach (PathPoint p in r.floors)
                    floors.Add(this[p.x, p.y]);
                Cell fc = floors[Time.rnd(floors.Count)];
                bool add_deco = true;
                // The footprint is rejected if any of its cells is a wall or already lies under
                // another large prop.
                for (int y = fc.Y; y < fc.Y + sh; y++)
                {
                    for (int x = fc.X; x < fc.X + sw; x++)
                    {
                        if (this[x, y].wall)
                        {
                            add_deco = false;
                            break;
                        }
                        if (this[x, y].large_deco)
                        {
                            add_deco = false;
                            break;
                        }
                    }
                    if (!add_deco)
                        break;
                }
                if (add_deco)
                {
                    Sprite prop = fc.add_sprite(m1, 1, 0);
                    if (Time.rnd100() > 50)
                        prop.FlipH = true;
                    // r1 picks one footprint cell by row-major index; r2 counts cells, so exactly
                    // one overlay is added, on that cell.
                    int c = sh * sw;
                    // For a prop 2 cells wide and 3 tall, c is 6, and r1 = 4 lands on row 2,
                    // column 0 of the footprint.
                    int r1 = Time.rnd(c);
                    int r2 = 0;
                    for (int y = fc.Y; y < fc.Y + sh; y++)
                    {
                        for (int x = fc.X; x < fc.X + sw; x++)
                        {
                            this[x, y].large_deco = true;
                            if (r1 == r2)
                            {
                                Sprite s = this[x, y].add_sprite(lifes[Time.rnd(2)], 2, 0);
                                // The overlay sets idle with false, where the floor deco passes
                                // true.
                                s.set_default_animation("idle", false);
                            }
                            r2++;
                        }
                    }
                }
            }
        }

        

        public override void set_trapwall(Cell c)
        {
            // Builds a gum wall trap for c from a random trapswall0 sprite.
            TrapWall t = new TrapWall_Gum(trapswall0.get_rm(), c);
        }
    }
}
