/*
 * Grows a floor layout out of rooms and corridors on shared cell grids held by the Generator base
 * class. generate resets the room index and whole-map mode, then generate_layer places a first
 * room at a random spot and records it as the start. From then on, random bind points on room
 * walls are tested for a direction in which a new room can grow outward. Each accepted point
 * becomes either a hand-made room model (create_from_model) or a generated room or corridor
 * (create_std). Corridor state carries across iterations so the next room can continue from a
 * corridor's far end.
 */
using System;
using welleren.troll;
using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.zone.model;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.zone
{
    class GeneratorDungeon : Generator
    {
        /// <summary>
        /// Built and filled with create_test in the constructor; room placement below draws its
        /// models from RoomLibrary.
        /// </summary>
        RoomModel roommodel = null;

        // 2 consecutive corridor are not fun
        int prev_is_corridor = 0;
        /// <summary>
        /// Far end of the last corridor, used as the next bind point while prev_is_corridor is
        /// above 0.
        /// </summary>
        int cor_x = -1;
        int cor_y = 0;

        int try_count = 0;
        /// <summary>
        /// Both loops increment try_count, so one pass of the outer loop can use several tries.
        /// </summary>
        int try_max = 100000;
        int room_count = 0;
        int room_idx = 0;

        /// <summary>
        /// Size of the last room or corridor, filled by create_room through ref and used to find a
        /// corridor's far end.
        /// </summary>
        int rw = -1;
        int rh = -1;

        int layer = 0;

        public GeneratorDungeon(Cell[][] cells, Cell[] cells1d, int w, int h)
            : base(cells, cells1d, w, h)
        {
            roommodel = new RoomModel(10, 10);

            roommodel.create_test();
        }

        /// <summary>
        /// A layer of -1 makes generate_layer use the whole map instead of one quadrant.
        /// </summary>
        public override bool generate(ref int start_x, ref int start_y, int room_count)
        {
            room_idx = 0;
            layer = -1;

            return generate_layer(ref start_x, ref start_y, room_count);
        }

        private bool generate_layer(ref int start_x, ref int start_y, int roomcount)
        {
            room_count = Dungeon.ROOM_COUNT_PER_LEVEL_MIN;

            if (roomcount != 0)
                room_count = roomcount;

            rw = -1;
            rh = -1;

            mx = 0; my = 0;
            mr = w / 2; mb = h / 2;

            // For layer 0 to 3 the bounds are one quadrant: odd layers take the right half and
            // layers above 1 the bottom half, so layer 3 spans (w/2, h/2) to (w, h).
            if (layer < 0)
            {
                mr = w; mb = h;
            }

            if (layer >= 0)
            {
                if ((layer % 2) == 1)
                {
                    mx += w / 2; mr += w / 2;
                }

                if (layer > 1)
                {
                    my += h / 2; mb += h / 2;
                }
            }


            int loop = 0;
            // Draws random positions until the first room fits; each failure redraws without a
            // limit, and the successful position becomes the start.
            while (loop == 0)
            {
                int x = 0;
                int y = 0;
                x = Time.rnd(w - 10) + 5;
                y = Time.rnd(h - 10) + 5;

                if (layer >= 0)
                {
                    x = Time.rnd(w / 2);
                    y = Time.rnd(h / 2);

                    if ((layer % 2) == 1) x += w / 2;
                    if (layer > 1) y += h / 2;
                }

                bool ok = create_room(cells,
                    room_idx,
                    x,
                    y, -1, -1, -1, false, ref rw, ref rh);
                if (ok)
                {
                    room_idx++;
                    loop++;

                    start_x = x; start_y = y;
                }
            }



                
            prev_is_corridor = 0;
            cor_x = -1;
            cor_y = 0;
            try_count = 0;
            while (room_count > 0 && try_count < try_max)
            {
                int sens = -1;

                try_count++;
                while (sens == -1)
                {
                    int id = Time.rnd(binds.Count);
                    PathPoint pp = binds[id];
                    sens = -1;

                    //no simulate encounter border map
                    if (pp.x == mx || pp.y == my || pp.x == mr-1 || pp.y == mb-1)
                        continue;

                    // While a corridor is pending, its far end replaces the random bind point, so
                    // a room is attached to that corridor.
                    if (prev_is_corridor > 0)
                    {
                        pp = new PathPoint(cor_x, cor_y);
                    }

                    // Direction follows the wall side: 0 grows upward (wall above, ground below),
                    // 1 right, 2 down, 3 left, as the corridor end offsets in create_std confirm.
                    if (cells[pp.y - 1][pp.x].type == (int)CellType.WALL && cells[pp.y + 1][pp.x].type == (int)CellType.GROUND)
                        sens = 0;
                    else if (cells[pp.y][pp.x + 1].type == (int)CellType.WALL && cells[pp.y][pp.x - 1].type == (int)CellType.GROUND)
                        sens = 1;
                    else if (cells[pp.y + 1][pp.x].type == (int)CellType.WALL && cells[pp.y - 1][pp.x].type == (int)CellType.GROUND)
                        sens = 2;
                    else if (cells[pp.y][pp.x - 1].type == (int)CellType.WALL && cells[pp.y][pp.x + 1].type == (int)CellType.GROUND)
                        sens = 3;

                    // A cell shared by several rooms, or by none, gets no parent.
                    if (cells[pp.y][pp.x].rooms.Count == 1)
                        parent_room_id = cells[pp.y][pp.x].rooms[0].idx;
                    else
                        parent_room_id = -1;

                    if (sens > -1)
                    {
                        // A hand-made model is used when Time.rnd(100) exceeds 75; otherwise a
                        // generated room or corridor is made.
                        if (Time.rnd(100) > 75)
                            create_from_model(pp, sens);
                        else
                            create_std(pp, sens);
                    }
                    else
                    {
                        if (prev_is_corridor > 0)
                            prev_is_corridor = 0;
                    }

                    try_count++;
                    if (try_count > try_max)
                    {
                        break;
                    }
                }
            }



            // Success means the requested rooms were placed before try_max attempts were used.
            if (try_count < try_max)
                return true;

            return false;
        }

        private void create_std(PathPoint pp, int sens)
        {
            //avoid too many corridors
            bool cor = false;
            // Corridors are picked on the same over-75 roll, and never twice in a row.
            if (prev_is_corridor == 0 && Time.rnd100() > 75)
                cor = true;

            rw = -1;
            rh = -1;
            bool ok = create_room(cells,
                        room_idx,
                        pp.x,
                        pp.y,
                        sens,
                        pp.x,
                        pp.y, cor, ref rw, ref rh);
            if (ok)
            {
                room_count--;
                room_idx++;				

                if (cor)
                {
                    // Example: direction 0 from (40, 50) with rh 6 puts the corridor end at (40,
                    // 45), the far cell of an upward corridor.
                    if (sens == 0)
                    {
                        cor_x = pp.x;
                        cor_y = pp.y - rh+1;
                    }
                    else if (sens == 1)
                    {
                        cor_x = pp.x + rw-1;
                        cor_y = pp.y;
                    }
                    else if (sens == 2)
                    {
                        cor_x = pp.x;
                        cor_y = pp.y + rh-1;
                    }
                    else if (sens == 3)
                    {
                        cor_x = pp.x - rw+1;
                        cor_y = pp.y;
                    }

                    prev_is_corridor = 50;
                    // A corridor ending on the map border cannot be continued, so the chain is
                    // dropped.
                    if (cor_x == 0) prev_is_corridor = 0;
                    if (cor_x == w - 1) prev_is_corridor = 0;
                    if (cor_y == 0) prev_is_corridor = 0;
                    if (cor_y == h - 1) prev_is_corridor = 0;
                }
                else
                    prev_is_corridor = 0;
            }
            else
            {
                // Each failure at a corridor end uses one of its 50 attempts before random bind
                // points return.
                if (prev_is_corridor > 0)
                    prev_is_corridor--;
            }
        }

        /// <summary>
        /// Shifts the model so its door for the chosen direction lands on the bind point; the model
        /// is placed only if check_place accepts that offset.
        /// </summary>
        private void create_from_model(PathPoint pp, int sens)
        {
            RoomModel r = RoomLibrary.get_cycle();

            PathPoint door = r.get_door(sens, Time.random);

            if (door == null)
                return;
            int dx = pp.x - door.x;
            int dy = pp.y - door.y;

            if (r.check_place(this, cells, dx, dy))
            {
                RoomGen rgen = new RoomGen(room_idx, w, h);
                // The new room marks only its own index in its room bitset and links to the room
                // it grew from when one is known.
                rgen.broom_id[room_idx] = true;
                if (parent_room_id >= 0)
                    rgen.parent_room = rooms[parent_room_id];
                rooms.Add(rgen);


                r.apply(this, rgen, cells, dx, dy, pp.x, pp.y);


                rw = w; rh = h;
                room_count--;
                room_idx++;
            }
        }
    }
}
