/*
 * Holds the room-carving logic that concrete generators build on: the map's cell arrays, the
 * placement bounds mx, my, mr and mb, and the room, wall, bind and floor lists it fills in.
 * create_room builds a room or corridor in a scratch grid from create_2d and places it against an
 * anchor cell by direction. It rejects the room when it is out of bounds or when check_place finds
 * a clash. Only then does it register a RoomGen and write the cells with copy_place. New walls may
 * lie on existing type 2 walls, but floors need empty cells, so adjoining rooms share a wall line.
 * Subclasses implement generate.
 */
using System;
using System.Collections.Generic;
using welleren.soulsrescue.roguelike.zone;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone
{
    abstract class Generator
    {


        /// <summary>
        /// These fields reference the map's arrays; cells_count is taken from cells1d.Length in the
        /// constructor.
        /// </summary>
        protected Cell[] cells1d = null;
        protected int cells_count = 0;
        protected Cell[][] cells = null;
        protected int w = 0;
        protected int h = 0;
        /// <summary>
        /// When parent_room_id is set, create_room links each new room to rooms[parent_room_id].
        /// </summary>
        protected int parent_room_id = -1; // -1: no parent room
        public List<RoomGen> rooms = new List<RoomGen>();
        public List<PathPoint> walls = new List<PathPoint>();
        /// <summary>
        /// binds receives every cell whose type modulo 100 is 2, which covers both room walls and
        /// corridor walls.
        /// </summary>
        public List<PathPoint> binds = new List<PathPoint>();
        public List<PathPoint> floors = new List<PathPoint>();
        /// <summary>
        /// These are the placement bounds checked in create_room. x and y must be at least mx and
        /// my, and x + width and y + height must not exceed mr - 1 and mb - 1.
        /// </summary>
        public int mx = 0;
        public int my = 0;
        public int mr = 0;
        public int mb = 0; 

        public Generator(Cell[][] cells, Cell[] cells1d, int w, int h)
        {
            this.cells = cells;
            this.cells1d = cells1d;
            this.cells_count = cells1d.Length;
            this.w = w;
            this.h = h;

        }

        protected Cell[][] create_2d(int w, int h)
        {
            Cell[][] r = new Cell[h][];
            for (int y = 0; y < h; y++)
            {
                r[y] = new Cell[w];
                for (int x = 0; x < w; x++)
                {
                    r[y][x] = new Cell(x, y, 0);
                }
            }
            return r;
        }

        protected bool create_room(Cell[][] m, int room_idx, int x, int y, int direction, int door_x, int door_y, bool corridor, ref int rw, ref int rh)
        {
            // The size is random unless rw or rh is positive, which lets a caller force it. On
            // success both are written back with the size used. Time.rnd(8) returning 3 gives 8.
            int m_w = Time.rnd(8) + 5;
            int m_h = Time.rnd(8) + 5;
            if (rw > 0)
                m_w = rw;
            if (rh > 0)
                m_h = rh;
            // Even directions (0 and 2) run vertically and odd ones horizontally. A corridor is 3
            // cells across and Time.rnd(5) + 3 cells long.
            int m_d = direction % 2;
            if (corridor)
            {
                int corridor_len = Time.rnd(5) + 3;
                if (m_d == 0)
                {
                    m_w = 3;
                    m_h = corridor_len;
                }
                else
                {
                    m_w = corridor_len;
                    m_h = 3;
                }
            }
            Cell[][] n = create_2d(m_w, m_h);
            // Direction 0 puts the room above the anchor with its bottom row on it, 1 to the right
            // with its left column on it, 2 below with its top row on it, and 3 to the left with
            // its right column on it. Any other value centres it. With direction 0, anchor (20,
            // 10) and a 7 by 5 room, x = 17 and y = 6, so rows 6 to 10 include the anchor row as a
            // shared wall.
            switch (direction)
            {
                case 0:
                    x = x - m_w / 2;
                    y = y - m_h;
                    ++y;
                    break;
                case 1:
                    y = y - m_h / 2;
                    break;
                case 2:
                    x = x - m_w / 2;
                    break;
                case 3:
                    x = x - m_w;
                    y = y - m_h / 2;
                    ++x;
                    break;
                default:
                    x = x - m_w / 2;
                    y = y - m_h / 2;
                    break;
            }
            bool out_of_bounds = false;
            if (x + m_w > mr - 1) out_of_bounds = true;
            if (y + m_h > mb - 1) out_of_bounds = true;
            if (x < mx || y < my) out_of_bounds = true;
            if (out_of_bounds)
            {
                return false;
            }
            for (int yy = 0; yy < m_h; yy++)
            {
                for (int xx = 0; xx < m_w; xx++)
                {
                    // This is true on the border: the first or last column, the top row or the
                    // bottom row. Every inner cell becomes floor.
                    if (!(xx != 0 && xx != m_w - 1 && yy != 0) || yy == m_h - 1)
                    { 
                        // Corridor walls get type 102, so they still count as walls (type % 100 ==
                        // 2), but later walls cannot overlap them, because check_place accepts
                        // only 0 or 2 under a new wall.
                        if (!corridor)
                            n[yy][xx].type = 2;
                        else
                            n[yy][xx].type = 102;
                        n[yy][xx].wall = true;
                    }
                    else
                    {
                        n[yy][xx].type = 1;
                        n[yy][xx].floor = true;
                    }
                }
            }
            // The corridor's two end rows or columns go back to type 2, so the next room can share
            // them.
            if (corridor)
            {
                if (m_d == 0)
                {
                    n[0][0].type = 2;
                    n[0][1].type = 2;
                    n[0][2].type = 2;
                    n[m_h-1][0].type = 2;
                    n[m_h-1][1].type = 2;
                    n[m_h-1][2].type = 2;
                }
                else
                {
                    n[0][0].type = 2;
                    n[1][0].type = 2;
                    n[2][0].type = 2;
                    n[0][m_w-1].type = 2;
                    n[1][m_w-1].type = 2;
                    n[2][m_w-1].type = 2;
                }
            }
            // Nothing is written unless the whole scratch grid fits; a rejected room leaves the
            // map, rooms and rw/rh unchanged.
            bool fits = check_place(m, n, x, y, m_w, m_h);
            if (fits)
            {
                // copy_place looks the room up as rooms[room_idx], so room_idx must equal the
                // position this Add gives it.
                RoomGen r = new RoomGen(room_idx, m_w, m_h);
                r.broom_id[room_idx] = true;
                if (parent_room_id >= 0)
                    r.parent_room = rooms[parent_room_id];
                rooms.Add(r);
                rw = m_w;
                rh = m_h;
                copy_place(m, room_idx, n, x, y, m_w, m_h);
                if (door_x > -1 && door_y > -1)
                {
                    // The door is set after the copy, so it replaces a shared wall's type with 3
                    // while that cell's wall flag stays true.
                    m[door_y][door_x].type = 3;
                    m[door_y][door_x].any_door = true;
                }
            }
            return fits;
        }

        /// <summary>
        /// Copies each scratch cell whose type is above 0 onto the map at offset (x, y) and adds
        /// the room to that cell. A shared wall therefore lists both rooms and is appended to walls
        /// and binds once per room.
        /// </summary>
        protected void copy_place(Cell[][] m, int room_idx, Cell[][] f, int x, int y, int w, int h)
        {
            RoomGen r = rooms[room_idx];
            for (int yy = 0; yy < h; yy++)
            {
                for (int xx = 0; xx < w; xx++)
                {
                    Cell c = f[yy][xx];
                    Cell c2 = m[yy + y][xx + x];
                    if (c.type > 0)
                    {
                        c2.wall = c.wall;
                        c2.floor = c.floor;
                        c2.any_door = c.any_door;
                        c2.type = c.type;
                        c2.rooms.Add(r);
                        c2.broom_id[room_idx] = true;
                        PathPoint pp = new PathPoint(x + xx, y + yy);
                        if (c.type % 100 == 2)
                        {
                            walls.Add(pp);
                            binds.Add(pp);
                        }
                        else if (c.type % 100 == 4)
                        {
                            walls.Add(pp);
                        }
                        else if (c.type == 1)
                        {
                            floors.Add(pp);
                            r.floors.Add(pp);
                        }
                    }
                }
            }
        }

        protected bool check_place(Cell[][] m, Cell[][] f, int x, int y, int w, int h)
        {
            for (int yy = 0; yy < h; yy++)
            {
                for (int xx = 0; xx < w; xx++)
                {
                    Cell c = f[yy][xx];
                    Cell c2 = m[yy + y][xx + x];
                    // A new wall may overlap only an empty cell or a plain type 2 wall, and a new
                    // floor only an empty cell.
                    if (c.type % 100 == 2 && (c2.type != 2 && c2.type != 0))
                        return false;
                    if (c.type == 1 && c2.type != 0)
                        return false;
                }
            }
            return true;
        }

        protected int get_parent_room_id(UInt64 rid)
        {
            // Returns 0 for any rid.
            return 0;
        }

        /// <summary>
        /// start_x and start_y are passed by ref, so an implementation can change the caller's
        /// values.
        /// </summary>
        public abstract bool generate(ref int start_x, ref int start_y, int room_count);

    }
}
