/*
 * Builds one ice-themed dungeon floor on top of MapBase. The constructor sets the background
 * colour, seven monster types, the display name and the monster count, and fill drives the rest.
 * fill has a GeneratorDungeon carve rooms into the map's own cell arrays and loads the sprite
 * library. It then dresses every cell as a door, wall or floor, and runs the room-level steps in a
 * fixed order, each working from gen.rooms and each room's floor points. set_largedeco sets the
 * large_deco flag on the cells a prop covers, so later large props in the same pass do not overlap
 * it.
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
    class FloorIce : MapBase
    {
        public FloorIce(int w, int h, int id)
            : base("zone05", w, h, id)
        {
            void_background_color = Color.FromNonPremultiplied(148, 218, 255, 255);
            monster_types[0] = typeof(MFrozenRat);
            monster_types[1] = typeof(MFrozenDog);
            monster_types[2] = typeof(MCaveMan);
            monster_types[3] = typeof(MCaveManWarrior);
            monster_types[4] = typeof(MCaveManShaman);
            monster_types[5] = typeof(MYeti);
            monster_types[6] = typeof(MCaveManChief);
            // The suffix cycles from 1 to 5 with id: id 7 gives "Ice World 3" and id 10 gives "Ice
            // World 1".
            name = "Ice World " + (id % 5 + 1);
            // FloorVoid does not set monster_count, so only this floor overrides the inherited
            // value here.
            monster_count = 80;
        }

        public override bool fill()
        {
            // The generator is handed the map's own cells and cells1d arrays, not copies, so the
            // flags it sets are the ones the loop below reads.
            gen = new GeneratorDungeon(cells, cells1d, w, h);
            bool c_gen = generate(0);
            // A failed generation stops fill before any sprite is placed, and the false result
            // goes back to the caller.
            if (!c_gen) return false;
            // Called before any step that adds sprites.
            load_library();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Cell c = cells[y][x];
                    // Doors are tested first because Generator.create_room marks a door on a cell
                    // that was copied as a room wall and does not clear its wall flag, so a door
                    // cell can also read as a wall.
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
            // Every wall gets a base sprite drawn 16 pixels up, which is one cell, since cells are
            // 16 pixels wide in the light positions below.
            Sprite wall = c.add_sprite(sl_wall.get_rm(), 5, 1);
            wall.WY -= 16.0f;
            // When Time.rnd100() is above 80, the wall also gets a lamp sprite and a light-blue
            // light.
            if (Time.rnd100() > 80)
            {
                wall = c.add_sprite(sl_walllight.get_rm(), 6, 0);
                wall.WY -= 14.0f;
                Light light = c.add_light(32, Color.LightBlue);
                // The light sits at the cell centre raised one cell: for cell (3, 4) that is
                // (3*16+8, 4*16+8-16) = (56, 56).
                light.set_pos(c.X * 16 + 8, c.Y * 16 + 8 - 16);
                light.Alpha = 191;
            }
        }

        public override void set_doors(Cell c)
        {
            // A door cell is drawn over a floor sprite with the usual shadow, then given its Door
            // object.
            c.add_sprite(sl_floor.get_rm(), 0, 0);
            set_shadow(c);
            c.door = new Door(c, this);
        }

        public override void set_floors(Cell c)
        {
            c.add_sprite(sl_floor.get_rm(), 0, 0);
            set_shadow(c);
            // Values above 90 add one random small deco sprite, raised 4 pixels.
            if (Time.rnd100() > 90)
            {
                SpriteLibrary.SpriteLibraryInfo lri = sl_deco.get_r();
                Sprite spr = c.add_sprite(lri.model, 2, 0);
                spr.WY -= 4.0f;
            }
        }

        public override void set_lights()
        {
            SpriteLibrary.SpritesList sl_lights = SpriteLibrary.get_list(sprite_name, "light0");
            Color li_color = Color.FromNonPremultiplied(210, 187, 255, 255);
            foreach (RoomGen r in gen.rooms)
            {
                // Rooms with fewer than 12 floor points get no lamp, and larger rooms are skipped
                // when Time.rnd100() is above 75.
                if (r.floors.Count < 12) continue;
                if (Time.rnd100() > 75) continue;
                List<Cell> floors = new List<Cell>();
                foreach (PathPoint pp in r.floors)
                    floors.Add(this[pp.x, pp.y]);
                // get_wayaround_cell reports that no cell is usable with -1 coordinates, and the
                // room then gets no lamp.
                PointF pl = get_wayaround_cell(floors, floors.Count);
                if (pl.x == -1 || pl.y == -1)
                    continue;
                Cell cl = this[(int)pl.x, (int)pl.y];
                InteractiveLight il = new InteractiveLight(sl_lights.get_rm(), cl, li_color, false, 64);
                // On() is called when Time.rnd100() is above 50; otherwise the lamp keeps the
                // state its constructor gives it.
                if (Time.rnd100() > 50)
                    il.On();
                cl.add_sprite(il, 2, 0, true);
                il.WY -= 4.0f;
            }
        }

        public override void set_deco1()
        {
            SpriteLibrary.SpritesList sl_deco0 = SpriteLibrary.get_list(sprite_name, "deco1");
            // Each room tries for one deco1 piece on a cell from get_wayaround_cell. An info2 of 0
            // adds a plain sprite and 1 adds a Shelf; any other value adds nothing, and the null
            // check below skips it.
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
                    // A Shelf gets change_state(1) when Time.rnd100() is above 50.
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
            foreach (RoomGen r in gen.rooms)
            {
                // A room is skipped when Time.rnd100() is above 50.
                if (Time.rnd100() > 50) continue;
                SpriteModel m1 = sl_large.get_rm();
                // The footprint in cells comes from the model's pixel size, truncated: a 40 by 32
                // pixel model covers 2 by 2 cells.
                int sw = (int)m1.W / 16;
                int sh = (int)m1.H / 16;
                List<Cell> floors = new List<Cell>();
                foreach (PathPoint p in r.floors)
                    floors.Add(this[p.x, p.y]);
                // A random floor point of the room becomes the top-left cell of the footprint.
                Cell fc = floors[Time.rnd(floors.Count)];
                bool add_deco = true;
                // The whole footprint is rejected if any of its cells is a wall or already lies
                // under another large prop.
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
                    // Setting large_deco here is what stops later props in this loop from
                    // overlapping this one.
                    for (int y = fc.Y; y < fc.Y + sh; y++)
                    {
                        for (int x = fc.X; x < fc.X + sw; x++)
                        {
                            this[x, y].large_deco = true;
                        }
                    }
                }
            }
        }

        public override void set_npc()
        {
            base.set_npc();
        }

        public override void set_trapwall(Cell c)
        {
            // Builds an ice wall trap for c from a random trapswall0 sprite.
            TrapWall t = new TrapWall_Ice(trapswall0.get_rm(), c);
        }

    }
}
