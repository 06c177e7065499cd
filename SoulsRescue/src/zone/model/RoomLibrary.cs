/*
 * Builds room templates from the "kroom" image and hands them to the map generator. init scans the
 * image in 16 by 16 pixel blocks, turns each non-black block into a RoomModel whose tiles come
 * from pixel colours, and stores the models in scan order. get picks a model at random and
 * get_cycle walks through them in order. A RoomModel groups its border doors by side, checks
 * whether it fits at a map position, and writes walls, floors and the chosen door into the
 * generator's cells and lists. init must run before get or get_cycle, with at least one model
 * found.
 */
using System;
using System.Collections.Generic;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.model
{
    class RoomLibrary
    {
        static List<RoomModel> models = new List<RoomModel>();
        /// <summary>
        /// Seeded from Troll.main_seed, so the same seed gives the same sequence of picks.
        /// </summary>
        static Random rnd = null;
        /// <summary>
        /// Starts at -1 so that the first get_cycle call returns model 0.
        /// </summary>
        static int model_idx = -1;
        public static void init()
        {
            rnd = new Random(Troll.main_seed);
            TrollTexture t = TrollTexture.get("kroom");
            if (t == null) t = new TrollTexture("kroom", Troll.path_res + "kroom.png");

            byte[] data = t.get_data();
            int w_m = t.XNA.Width;
            int h_m = t.XNA.Height;
            int stride = w_m * 4;

            for (int y = 0; y < h_m; y += 16)
            {
                for (int x = 0; x < w_m; x += 16)
                {                    
                    // A block's size is the bounding box of its non-black pixels, measured from
                    // the block's top-left corner; alpha is ignored. If the farthest such pixels
                    // sit at dx 9 and dy 6, the +1 below makes a 10 by 7 model.
                    int max_x = -1;
                    int max_y = -1;

                    for (int dy = 0; dy < 16; dy++)
                    {
                        for (int dx = 0; dx < 16; dx++)
                        {
                            int di = (y + dy) * stride + (dx + x) * 4;
                            if (data[di] == 0 && data[di + 1] == 0 && data[di + 2] == 0)
                                continue;
                            else
                            {
                                if (dx > max_x) max_x = dx;
                                if (dy > max_y) max_y = dy;
                            }
                        }
                    }

                    // An all-black block produces no model.
                    if (max_x < 0 || max_y < 0) continue;
                    max_x += 1;
                    max_y += 1;

                    RoomModel room_model = new RoomModel(max_x, max_y);
                    // create room model
                    for (int dy = 0; dy < max_y; dy++)
                    {
                        for (int dx = 0; dx < max_x; dx++)
                        {
                            int di = (y + dy) * stride + (dx + x) * 4;
                            byte r = data[di];
                            byte g = data[di + 1];
                            byte b = data[di + 2];

                            // Red marks a door, white a wall and pure blue a floor. Any other
                            // colour stays tile 0 but still counts toward the size.
                            if (r == 255 && g == 0 && b == 0)
                                room_model[dx, dy] = 3; // any door
                            else if (r == 255 && g == 255 && b == 255)
                                room_model[dx, dy] = 2; // wall
                            else if (r == 0 && g == 0 && b == 255)
                                room_model[dx, dy] = 1; // floor
                        }
                    }
                    room_model.set_dbs();
                    models.Add(room_model);
                }
            }           
           
        }
        
        public static RoomModel get()
        {
            return models[rnd.Next(models.Count)];
        }

        public static RoomModel get_cycle()
        {
            model_idx++;
            // Wraps with modulo: with 5 models, the sixth call returns model 0 again.
            return models[model_idx % models.Count];
        }
    }

    class RoomModel
    {
        /// <summary>
        /// Stored row first as tiles[y][x]; the indexer takes (x, y).
        /// </summary>
        byte[][] tiles = null;
        int w = 0, h = 0;

        /// <summary>
        /// Border door tiles grouped by side: 0 top, 1 right, 2 bottom, 3 left.
        /// </summary>
        List<PathPoint>[] doors_by_sens = new List<PathPoint>[4];

        public int W { get { return w; } }
        public int H { get { return h; } }
        public byte this[int x, int y]
        {
            get { return tiles[y][x]; }
            set { tiles[y][x] = value; }

        }

        public RoomModel(int w, int h)
        {
            this.w = w;
            this.h = h;
            tiles = new byte[h][];

            for (int j = 0; j < h; j++)
            {
                tiles[j] = new byte[w];
                for (int i = 0; i < w; i++) tiles[j][i] = 0;
            }

            for (int i = 0; i < 4; i++)
                doors_by_sens[i] = new List<PathPoint>();
        }

        public void create_test()
        {
            for (int j = 1; j < h - 1; j++)
            {
                for (int i = 1; i < w - 1; i++)
                {
                    tiles[j][i] = 1;
                }
            }

            tiles[0][w / 2] = 3;
            tiles[h - 1][w / 2] = 3;
            tiles[h / 2][w / 2] = 0;

            set_dbs();
            
            
        }

        public void set_dbs()
        {
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (tiles[y][x] == 3)
                    {
                        // Rows are tested before columns, so corner doors land in the top or
                        // bottom list. Door tiles away from the border are not listed.
                        if (y == 0) doors_by_sens[0].Add(new PathPoint(x, y));
                        else if (y == h - 1) doors_by_sens[2].Add(new PathPoint(x, y));
                        else if (x == w - 1) doors_by_sens[1].Add(new PathPoint(x, y));
                        else if (x == 0) doors_by_sens[3].Add(new PathPoint(x, y));
                    }
                }
            }
        }

        public bool any_door_for_sens(int sens)
        {
            // The requested side is turned to its opposite: sens 0 looks at bottom doors (list 2),
            // and sens 3 looks at right doors (list 1).
            sens += 2;
            sens %= 4;
            if (doors_by_sens[sens].Count > 0)
                return true;
            else
                return false;
        }

        public PathPoint get_door(int sens, Random rnd)
        {
            sens += 2;
            sens %= 4;
            if (doors_by_sens[sens].Count == 0) return null;
            // Picks uniformly with the caller's Random, after returning null when that side has no
            // door.
            return doors_by_sens[sens][rnd.Next(doors_by_sens[sens].Count)];
        }

        public bool check_place(Generator gen, Cell[][] m, int sx, int sy)
        {
            // The room must start at or after gen.mx and gen.my and end before gen.mr - 1 and
            // gen.mb - 1. With w 5 and mr 40, sx can be at most 34.
            if (sx < gen.mx) return false;
            else if (sy < gen.my) return false;
            else if (sx + w > gen.mr - 1) return false;
            else if (sy + h > gen.mb - 1) return false;
            else
            {
                for (int dy = 0; dy < h; dy++)
                {
                    for (int dx = 0; dx < w; dx++)
                    {
                        int x = sx + dx;
                        int y = sy + dy;
                        int cell_type = m[y][x].type % 100;
                        // Only floor tiles need cells whose type modulo 100 is 0; wall and door
                        // tiles may overlap cells already in use.
                        if (this.tiles[dy][dx] == 1 && cell_type != 0)
                            return false;
                    }
                }
            }
            return true;
        }

        public void apply(Generator gen, RoomGen room, Cell[][] m, int sx, int sy, int door_x, int door_y)
        {
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int x = sx + i;
                    int y = sy + j;
                    Cell c = m[y][x];
                    int cell_type = c.type % 100;
                    PathPoint p = new PathPoint(x, y);

                    // Wall and floor tiles are handled first, so the door position becomes a door
                    // only if its template tile is a door or empty.
                    if (tiles[j][i] == 2) // wall
                    {
                        c.type = 2;
                        c.wall = true;
                        gen.walls.Add(p);
                    }
                    else if (tiles[j][i] == 1) // floor
                    {
                        c.type = 1;
                        c.floor = true;
                        gen.floors.Add(p);
                        room.floors.Add(p);
                    }
                    else if (x == door_x && y == door_y)
                    {
                        c.type = 3;
                        c.any_door = true;
                        room.doors.Add(c);
                    }
                    else if (tiles[j][i] == 3)
                    {
                        // Unchosen door tiles become walls. Only those sharing neither row nor
                        // column with the chosen door are added to gen.binds.
                        c.type = 2;
                        c.wall = true;
                        gen.walls.Add(p);
                        if (x != door_x && y != door_y)
                            gen.binds.Add(p);
                    }

                    // Only non-empty template tiles mark the cell with this room's index and add
                    // the room to the cell.
                    if (tiles[j][i] != 0)
                    {
                        c.broom_id[room.idx] = true;
                        c.rooms.Add(room);
                    }
                    
                }
            }
        }
    }

    
}
