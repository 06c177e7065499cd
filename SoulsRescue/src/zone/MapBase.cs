/*
 * Defines the shared behaviour of one dungeon floor laid out as a w×h grid of 16-pixel cells. The
 * constructor builds the grid and links each cell to its up to eight neighbours. After that,
 * generate() (through the Generator) marks which cells are walls, doors or floors and records them
 * in cells_inuse. The placement methods (set_stairs, set_npc, set_trapsfloor, set_trapswall) draw
 * random cells from that in-use set or from the whole grid. Each frame, update() recomputes a
 * camera window around the player, and get_sprites, get_lights and get_fogs then collect drawables
 * only from that window, so update should run first. discovered() floods through opened doors to
 * decide which cells are revealed, and set_actions rebuilds which entity stands on which cell
 * before queuing each entity's turn with the TurnManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using welleren.troll;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.zone.interactive;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.classic;

namespace welleren.soulsrescue.roguelike.zone
{
    /// <summary>
    /// Concrete maps inherit the grid, visibility, turn and placement logic from this base and
    /// supply the tile-dressing steps below.
    /// </summary>
    abstract class MapBase
    {
        /// <summary>
        /// Concrete maps implement these dressing steps; none of them is called from within this
        /// class.
        /// </summary>
        public abstract bool fill();
        public abstract void set_walls(Cell c);
        public abstract void set_doors(Cell c);
        public abstract void set_floors(Cell c);
        public abstract void set_lights();
        public abstract void set_deco1();
        public abstract void set_largedeco();

        /// <summary>
        /// These are read-only views of protected fields; StartX and StartY are written by
        /// gen.generate through ref parameters.
        /// </summary>
        public String SpriteName { get { return sprite_name; } }
        public int ID { get { return id; } }
        public int StartX { get { return start_x; } }
        public int StartY { get { return start_y; } }
        public int StairDownX { get { return stair_down_x; } }
        public int StairDownY { get { return stair_down_y; } }

        /// <summary>
        /// This is the monster level for this floor and the base of set_npc's three tiers (level,
        /// level+1, level+2); the constructor overwrites the default of 1.
        /// </summary>
        public int level = 1;
        /// <summary>
        /// These lists stay null until load_library fills them from the map's sprite sheet; the
        /// trap lists are needed by set_trapsfloor.
        /// </summary>
        protected SpriteLibrary.SpritesList sl_wall = null;
        protected SpriteLibrary.SpritesList sl_walllight = null;
        protected SpriteLibrary.SpritesList sl_floor = null;
        protected SpriteLibrary.SpritesList sl_deco = null;
        protected SpriteLibrary.SpritesList trapswall0 = null;
        protected SpriteLibrary.SpritesList trapsfloor0 = null;
        protected SpriteLibrary.SpritesList trapsdeadly0 = null;
        protected SpriteLibrary.SpritesList slab0 = null;

        /// <summary>
        /// set_npc fills slots 0 to 5 by weighted count and slot 6 for the one extra monster. Each
        /// entry is built with Activator.CreateInstance and then cast to TurnEntity and Monster, so
        /// it needs a public parameterless constructor and must be a Monster.
        /// </summary>
        public Type[] monster_types = new Type[7];
        /// <summary>
        /// Holds every turn entity on this floor, the player excluded; assign_entity drops those
        /// whose life has fallen to 0 or below.
        /// </summary>
        public List<TurnEntity> entities = new List<TurnEntity>();

        public bool FogEnabled = false;

        public String name = "";
        /// <summary>
        /// This is indexed [y][x]. cells1d holds the same Cell objects row-major at y*w+x, and
        /// after generate() only the first cells_inuse_count slots of cells_inuse are filled.
        /// </summary>
        protected Cell[][] cells = null;
        protected Cell[]   cells1d = null;
        protected Cell[]   cells_inuse = null;
        protected List<Sprite> sprites = new List<Sprite>();
        protected List<Light> lights = new List<Light>();
        protected List<Sprite> fogs = new List<Sprite>();
        /// <summary>
        /// This alpha (160 of 255) is applied to every shadow strip that set_shadow adds.
        /// </summary>
        protected byte shadow_alpha = 0xa0;
        protected Color void_background_color = Color.FromNonPremultiplied(35, 39, 46, 255);
        protected String sprite_name = "";
        protected Generator gen = null;
        protected int w = 0, h = 0;
        protected int id = 0;
        protected int cells_count = 0;
        protected int cells_inuse_count = 0;
        /// <summary>
        /// These bounds are inclusive and clamped to the grid by update(); every collector loops y
        /// from sy to ey and x from sx to ex.
        /// </summary>
        protected int sx = 0, ex = 0, sy = 0, ey = 0;   // indice de "camera" des cells
        /// <summary>
        /// set_stairs places the up stair on this cell.
        /// </summary>
        protected int start_x = 0, start_y = 0; // entree niveau precedent
        /// <summary>
        /// Set by set_stairs to the down stair's cell; it stays 0 on the last floor, where no down
        /// stair is placed.
        /// </summary>
        protected int stair_down_x = 0;
        protected int stair_down_y = 0;
        protected SpriteModel smblack = null;
        protected int monster_count = 48;

        /// <summary>
        /// The indexer takes x first although the storage is [y][x]; it does no bounds check, so
        /// coordinates off the grid throw IndexOutOfRangeException.
        /// </summary>
        public Cell this[int x, int y]
        {
            get { return cells[y][x]; }
        }
        public Color BackgroundColor
        {
            get
            {
                return void_background_color;
            }
        }

        /// <summary>
        /// Builds every cell up front so the grid never has holes. For example, with w=3 and h=2,
        /// cell (2,1) is stored at cells[1][2] and at cells1d[5].
        /// </summary>
        public MapBase(String sprite_name, int w, int h, int id)
        {
            this.sprite_name = sprite_name;
            this.w = w;
            this.h = h;
            this.id = id;
            cells_count = w * h;
            cells1d = new Cell[cells_count];
            cells = new Cell[h][];
            // Floor ids start at 1 for the level table, so floor 1 reads index 0; id 0 gets level
            // 0.
            if (id>0)
                level = Dungeon.monster_level_per_floor[id-1];
            else
                level = 0;

            for (int j = 0; j < h; j++)
            {
                cells[j] = new Cell[w];
                for (int i = 0; i < w; i++)
                {
                    cells[j][i] = new Cell(i, j, id);
                    Cell c = cells[j][i];
                    cells1d[j * w + i] = c;
                }
            }
            // Neighbours are linked only after the loop, because a cell must point at cells that
            // are created later in it.
            check_neighbors();
            smblack = SpriteLibrary.get(sprite_name, "sm_black", 0).model;
        }

        /// <summary>
        /// Direction slots are 0 (y-1, above), 1 (x+1), 2 (y+1, below), 3 (x-1), then the diagonals
        /// 4 (x+1,y-1), 5 (x+1,y+1), 6 (x-1,y+1) and 7 (x-1,y-1). Off-grid slots are null and are
        /// left out of neighbor_list, so a corner cell lists 3 neighbours and an edge cell lists 5.
        /// </summary>
        public virtual void check_neighbors()
        {
            int []vx = { 0, 1,  0, -1,  1,  1, -1, -1 };
            int []vy = {-1, 0,  1,  0, -1,  1,  1, -1 };

            for( int y=0; y<h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Cell c = cells[y][x];
                    for (int v = 0; v < 8; v++)
                    {
                        int cx = x + vx[v];
                        int cy = y + vy[v];
                        if (cx >= 0 && cx < w && cy >= 0 && cy < h )
                        {
                            c.neighbors[v] = cells[cy][cx];
                            c.neighbor_list.Add(c.neighbors[v]);
                        }
                        else
                        {
                            c.neighbors[v] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared sprites list, which is cleared on every call, so callers must not
        /// keep it across calls. Cells come only from the camera window set by the last update();
        /// entities are checked whether or not they are inside that window.
        /// </summary>
        public virtual List<Sprite> get_sprites()
        {
            sprites.Clear();
            //**** Sprites des cells ************************************
            for (int y = sy; y <= ey; y++)
            {
                for (int x = sx; x <= ex; x++)
                {
                    Cell c = cells[y][x];
                    if (!Dungeon.show_all_map )
                    {
                        // Unless the whole map is shown, a cell that is still veiled, even while
                        // fading, contributes its void sprites instead of its normal ones.
                        if ( c.void_alpha > 0 )
                            sprites.AddRange(cells[y][x].SpritesVoid);
                        else
                            sprites.AddRange(cells[y][x].Sprites);
                    }
                    else
                    {
                        sprites.AddRange(cells[y][x].Sprites);
                    }
                }
            }
            //**** Sprites des entitées *********************************
            foreach (TurnEntity e in entities)
            {
                if (e.Sprite != null)
                {
                    Cell s = null;
                    Cell d = null;
                    // These locals hide the camera fields sx and sy for the rest of the loop body.
                    int sx = e.CX;
                    int sy = e.CY;

                    int dx = e.DestCX;
                    int dy = e.DestCY;

                    if (sx >= 0 && sx < Dungeon.instance.w && sy >= 0 && sy < Dungeon.instance.h)
                        s = Dungeon.instance[sx, sy];

                    if (dx >= 0 && dx < Dungeon.instance.w && dy >= 0 && dy < Dungeon.instance.h)
                        d = Dungeon.instance[dx, dy];

                    // Here ok being false means visible. An entity is drawn when its current cell
                    // or its destination cell is revealed (void_alpha_goal 0), so a monster
                    // walking out of a revealed room stays drawn during the move. An entity with
                    // both cells off the grid is drawn only when the whole map is shown.
                    bool ok = true;
                    if (s != null && s.void_alpha_goal == 0) ok = false;
                    else if (d != null && d.void_alpha_goal == 0) ok = false;

                    if (!ok || Dungeon.show_all_map)
                    {
                        sprites.Add(e.Sprite);
                        // The selection marker and slash are appended after the body sprite, so
                        // they follow it in the returned list.
                        if (e.selected) sprites.Add(e.SpriteSelection);
                        if (e.SpriteSlash != null) sprites.Add(e.SpriteSlash);
                    }
                }
            }
            return sprites;
        }

        /// <summary>
        /// Like get_sprites, this returns a shared list that is rebuilt on each call. Unlike
        /// get_sprites, cell lights are taken only when void_alpha is exactly 0, so a cell still
        /// fading in adds no light.
        /// </summary>
        public virtual List<Light> get_lights()
        {
            lights.Clear();
            //**** Sprites des cells ************************************
            for (int y = sy; y <= ey; y++)
            {
                for (int x = sx; x <= ex; x++)
                {
                    Cell c = cells[y][x];
                    if (c.void_alpha == 0f)
                        lights.AddRange(c.Lights);
                }
            }

            //**** lights des entitées *********************************
            foreach (TurnEntity e in entities)
            {
                // Only monsters that carry a light are considered, and they use the same
                // current-or-destination visibility rule as get_sprites.
                if (e.Sprite != null && e is Monster && ((Monster)e).light != null)
                {
                    Cell s = null;
                    Cell d = null;
                    int sx = e.CX;
                    int sy = e.CY;

                    int dx = e.DestCX;
                    int dy = e.DestCY;

                    if (sx >= 0 && sx < Dungeon.instance.w && sy >= 0 && sy < Dungeon.instance.h)
                        s = Dungeon.instance[sx, sy];

                    if (dx >= 0 && dx < Dungeon.instance.w && dy >= 0 && dy < Dungeon.instance.h)
                        d = Dungeon.instance[dx, dy];

                    bool ok = true;
                    if (s != null && s.void_alpha_goal == 0) ok = false;
                    else if (d != null && d.void_alpha_goal == 0) ok = false;

                    if (!ok || Dungeon.show_all_map)
                    {
                        if( ((Monster)e).light != null )
                            lights.Add( ((Monster)e).light );
                    }
                }
            }

            return lights;
        }

        /// <summary>
        /// Returns the shared fogs list, filled only from fully unveiled cells inside the camera
        /// window.
        /// </summary>
        public virtual List<Sprite> get_fogs()
        {
            fogs.Clear();
            //**** fogs des cells ************************************
            for (int y = sy; y <= ey; y++)
            {
                for (int x = sx; x <= ex; x++)
                {
                    Cell c = cells[y][x];
                    if (c.void_alpha == 0)
                        fogs.AddRange(c.Fogs);
                }
            }
            return fogs;
        }

        /// <summary>
        /// The window half-size in cells is the scaled screen size divided by the 16-pixel tile and
        /// then by 2. For example, a ScaledWidth of 320 gives half_w = 10, so a player at x=30
        /// gives sx=19 and ex=42; the extra 1 and 2 cells are a margin past the screen edge.
        /// </summary>
        public virtual void update()
        {
            int cx = Player.instance.CX;
            int cy = Player.instance.CY;
            int half_w = (int)(Troll.param.ScaledWidth / 16f / 2.0f) ;
            int half_h = (int)(Troll.param.ScaledHeight/ 16f / 2.0f);
            this.sx = cx - half_w-1;
            this.sy = cy - half_h-1;
            this.ex = cx + half_w+2;
            this.ey = cy + half_h+2;

            if (this.sx < 0) this.sx = 0;
            if (this.ex > w-1) this.ex = w-1;
            if (this.sy < 0) this.sy = 0;
            if (this.ey > h-1) this.ey = h-1;

            for (int y = this.sy; y <= ey; y++)
            {
                for (int x = this.sx; x <= ex; x++) cells[y][x].update();
            }

            // Every entity is updated each frame; only cell updates are limited to the window.
            foreach (TurnEntity e in entities) e.update();
        }

        /// <summary>
        /// Returns false when the generator fails, leaving cells_inuse as it was. On success, the
        /// start position arrives through ref and cells_inuse is rebuilt. The placement helpers
        /// rely on cells_inuse, so this must run before them.
        /// </summary>
        public virtual bool generate(int room_count=0)
        {
            bool ok = gen.generate(ref start_x, ref start_y, room_count);
            if (!ok)
            {
                Log.print("Gen not ok : " + id, false);
                return false;
            }
            //**** cells inuse ************************
            int cell_inuse_idx = 0;
            // The array is sized for the whole grid, so slots past cells_inuse_count stay null,
            // and loops must stop at that count.
            cells_inuse = new Cell[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Cell c = cells[y][x];
                    if (c.wall || c.any_door || c.floor )
                    {
                        cells_inuse[cell_inuse_idx++] = c;
                    }
                }
            }
            cells_inuse_count = cell_inuse_idx;
            return true;
        }

        /// <summary>
        /// SpritesVoid is emptied first, so each call rebuilds the veil for this cell. A dark-wall
        /// sprite, lifted 6 pixels, is added only when the cell above is a discovered wall.
        /// </summary>
        protected virtual void set_void(Cell c)
        {
            c.SpritesVoid.Clear();
            if (c.neighbors[0] != null)
            {
                Cell sd = c.neighbors[0];
                if (sd.wall && sd.discovered)
                {
                    SpriteScaled s = new SpriteScaled(Sprite.get_m(SpriteName + ".dark_wall"));
                    c.add_sprite(s, 0, 0, true, 0, true);
                    s.WY -= 6;
                }
            }
        }

        /// <summary>
        /// Draws a black strip along each orthogonal side that touches a wall which is not a door:
        /// 16x8 lifted 4 pixels on the top side, 16x2 at y+14 on the bottom, 2x16 at the left edge
        /// and 2x16 at x+14 on the right, all inside the 16-pixel tile.
        /// </summary>
        protected virtual void set_shadow(Cell c)
        {
            if (c.neighbors[0] != null && c.neighbors[0].wall && !c.neighbors[0].any_door)
            {
                Sprite s = c.add_sprite(this.smblack, 1, 0, 0, false); s.WY -= 4;
                s.set_wh(16, 8); s.set_color(Color.Black); s.Alpha = shadow_alpha;
            }
            if (c.neighbors[2] != null && c.neighbors[2].wall && !c.neighbors[2].any_door)
            {
                Sprite s = c.add_sprite(this.smblack, 1, 0, 0, false); s.WY += 14;
                s.set_wh(16, 2); s.set_color(Color.Black); s.Alpha = shadow_alpha;
            }
            if (c.neighbors[3] != null && c.neighbors[3].wall && !c.neighbors[3].any_door)
            {
                Sprite s = c.add_sprite(this.smblack, 1, 0, 0, false);
                s.set_wh(2, 16); s.set_color(Color.Black); s.Alpha = shadow_alpha;
            }
            if (c.neighbors[1] != null && c.neighbors[1].wall && !c.neighbors[1].any_door)
            {
                Sprite s = c.add_sprite(this.smblack, 1, 0, 0, false); s.WX += 14;
                s.set_wh(2, 16); s.set_color(Color.Black); s.Alpha = shadow_alpha;
            }
        }


        /// <summary>
        /// Picks random cells from the given list, or from the in-use cells, until one is found
        /// whose own cell and all its neighbours are free of blocking. It returns (-1,-1) if
        /// try_count reaches 0. With the default of -1, the counter only goes further negative, so
        /// the loop runs until a cell is found.
        /// </summary>
        protected virtual PointF get_wayaround_cell(List<Cell> cells=null, int try_count=-1)
        {
            PointF p = new PointF(-1, -1);
            int max = cells_inuse_count;
            if (cells != null) max = cells.Count;
            while ((p.x==-1 || p.y==-1) && try_count!=0 )
            {
                Cell c=null;
                if (cells!=null)
                    c = cells[Time.rnd(max)];
                else
                    c = cells_inuse[Time.rnd(max)];

                // These continue statements skip the try_count decrement, so only candidates that
                // reach the neighbour check use up a try.
                if (c.wall) continue;
                if (c.interactive_count() > 0) continue;
                if (c.block_wayaround) continue;
                bool ok = true;
                // Rejecting cells next to a PlayerDontPass or block_wayaround cell keeps placed
                // objects, like stairs and traps, from sitting beside each other or beside
                // impassable cells.
                foreach (Cell cc in c.neighbor_list)
                {
                    if ( cc.PlayerDontPass)
                    {
                        ok = false;
                        break;
                    }
                    if (cc.block_wayaround) {
                        ok=false;
                        break;
                    }
                }
                if (ok)
                {
                    p.x = c.X;
                    p.y = c.Y;
                }

                try_count--;
            }
            return p;
        }

        /// <summary>
        /// The bit set selects the starting room: the first room in gen.rooms whose broom_id shares
        /// a bit with it. If no room matches, nothing is flooded, and only force_discovered cells
        /// end up revealed.
        /// </summary>
        public virtual void discovered(TrollBit bitarray)
        {
            if (gen == null) return;
            //**** on récupère la room à "ouvrir"
            RoomGen first_room = null;
            List<RoomGen> open_rooms = new List<RoomGen>();
            foreach (RoomGen room in gen.rooms)
            {
                if (bitarray.and(room.broom_id))
                {
                    first_room = room;
                    break;
                }
            }
            if (first_room != null)
            {
                open_rooms.Add(first_room);
            }

            // Every in-use cell is reset first, so rooms cut off by a door that has since closed
            // fall back to hidden.
            for (int i = 0; i < cells_inuse_count; i++)
            {
                Cell cell = cells_inuse[i];
                cell.discovered = false;
            }

            // Breadth-first walk over rooms joined by opened doors. A room already merged into
            // open_rooms_all_id is skipped. A room may still be queued twice before it is
            // processed, which only ORs the same bits again.
            TrollBit open_rooms_all_id = new TrollBit(Dungeon.ROOMMAX);
            while (open_rooms.Count > 0)
            {
                RoomGen open_current = open_rooms[0];
                open_rooms.RemoveAt(0);
                open_rooms_all_id.do_or(open_current.broom_id);
                foreach (Cell door in open_current.doors)
                {
                    if (door.door.Opened)
                    {
                        foreach (RoomGen sr in door.rooms)
                        {
                            if (sr.broom_id.and(open_rooms_all_id))
                                continue;
                            open_rooms.Add(sr);
                        }
                    }
                }
            }

            for (int i=0; i<cells_inuse_count ; i++)
            {
                Cell cell = cells_inuse[i];
                
                // Revealed cells aim for void alpha 0 and the rest for 1; the cells fade toward
                // these goals rather than switching at once.
                if (cell.broom_id.and(open_rooms_all_id) || cell.force_discovered )
                {
                    cell.discovered = true;
                    cell.void_alpha_goal = 0;
                }
                else
                {
                    cell.void_alpha_goal = 1.0f;
                }
            }
            hide_undiscovered();
        }

        /// <summary>
        /// Walks the full grid, not only the in-use cells, and rebuilds the veil of each cell not
        /// marked discovered.
        /// </summary>
        public virtual void hide_undiscovered()
        {
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    Cell cell = cells[j][i];
                    if (cell.discovered) continue;
                    set_void(cell);
                }
            }
        }

        /// <summary>
        /// Rebuilds occupancy, reserves the player's destination cell, then asks each living entity
        /// for an action in list order. A move reserves its destination at once, so entities
        /// handled later in the same pass see that cell as taken. The source cell is released only
        /// if it still points at this entity.
        /// </summary>
        public virtual void set_actions()
        {
            assign_entity();
            Player p = Player.instance;

            this[p.DestCX, p.DestCY].Entity = p;

            foreach (TurnEntity e in entities)
            {
                if (e["life"].fValue <= 0) continue; // entity dead : no more action.

                life.Action a = e.get_action();
                // The action is passed on even when it is null; the move bookkeeping below is
                // guarded against null.
                TurnManager.instance.add_action(a);
                if (a != null && a.type == Action_Type.move)
                {
                    if (a.src_cell.Entity == e) a.src_cell.Entity = null;
                    a.dst_cell.Entity = e;
                }
            }
            TurnManager.instance.update();
        }

        /// <summary>
        /// World position is the cell index times 16 pixels; for example, cell (3,5) maps to
        /// (48,80). Any entity already recorded on the cell is overwritten.
        /// </summary>
        public TurnEntity add_entity(TurnEntity entity, Cell c)
        {
            entities.Add(entity);
            entity.set_worldpos(c.X * 16, c.Y * 16);
            this[c.X, c.Y].Entity = entity;
            return entity;
        }

        public TurnEntity add_entity(TurnEntity entity, int cx, int cy)
        {
            entities.Add(entity);
            entity.set_worldpos(cx * 16, cy * 16);
            this[cx, cy].Entity = entity;
            return entity;
        }

        /// <summary>
        /// Only in-use cells are cleared, which covers every wall, door and floor cell.
        /// </summary>
        public void reset_cell_entity()
        {
            for (int i = 0; i < cells_inuse_count; i++)
                cells_inuse[i].Entity = null;
        }

        /// <summary>
        /// Dead entities are gathered first and removed after the loop, because removing from a
        /// list during foreach throws InvalidOperationException. Living ones are placed on their
        /// current cell, not their destination.
        /// </summary>
        public void assign_entity()
        {
            reset_cell_entity();
            List<TurnEntity> entity_remove = new List<TurnEntity>();
            foreach (TurnEntity e in entities)
            {
                if (e["life"].fValue <= 0)
                {
                    entity_remove.Add(e);
                    continue;
                }
                this[e.CX, e.CY].Entity = e;
            }

            foreach (TurnEntity e in entity_remove)
                entities.Remove(e);
        }

        /// <summary>
        /// Brightness falls off linearly to 0 at 5 cells: distance 2 gives 0.6, distance 5 gives 0.
        /// </summary>
        public void calcul_light()
        {
            Player p = Player.instance;
            int cx = p.CX;
            int cy = p.CY;

            // The 11x11 box around the player is clamped to the grid. Cells outside the box keep
            // whatever brightness they had. Box corners lie about 7.07 cells away and get 0.
            int sx = cx - 5;
            int ex = cx + 5;
            int sy = cy - 5;
            int ey = cy + 5;
            if (sx < 0) sx = 0;
            if (sy < 0) sy = 0;
            if (ex >= w) ex = w - 1;
            if (ey >= h) ey = h - 1;

            for (int j = sy; j <= ey; j++)
            {
                for (int i = sx; i <= ex; i++)
                {
                    int dx = i - cx; dx = dx * dx;
                    int dy = j - cy; dy = dy * dy;
                    // For example, an offset of (1,1) gives a distance of about 1.414 and a
                    // brightness of about 0.717, and an offset of (3,4) gives 5 and a brightness
                    // of 0.
                    double dist = dx + dy;
                    dist = Math.Sqrt(dist);
                    Cell c = this[i, j];
                    if (dist == 0) c.Brightness = 1.0f;
                    else if (dist <= 5)
                    {
                        c.Brightness = (float)(1.0 - (dist / 5));
                    }
                    else c.Brightness = 0.0f;
                }
            }

        }

        /// <summary>
        /// Links each door cell with the two rooms it separates, in both directions. A door whose
        /// upper neighbour is floor joins the rooms above and below; otherwise it joins the rooms
        /// to its right and left. The chosen opposite neighbours must exist and belong to at least
        /// one room, since rooms[0] is read directly. discovered() depends on these links.
        /// </summary>
        protected void check_doors_and_rooms()
        {
            for (int ck = 0; ck < cells_count; ck++)
            {
                if (cells1d[ck].door != null)
                {
                    Cell sc = cells1d[ck];
                    Door door = cells1d[ck].door;
                    if (sc.neighbors[0].floor)
                    {
                        door.rooms.Add(sc.neighbors[0].rooms[0]);
                        door.rooms.Add(sc.neighbors[2].rooms[0]);
                        sc.neighbors[0].rooms[0].doors.Add(sc);
                        sc.neighbors[2].rooms[0].doors.Add(sc);
                    }
                    else
                    {
                        door.rooms.Add(sc.neighbors[1].rooms[0]);
                        door.rooms.Add(sc.neighbors[3].rooms[0]);
                        sc.neighbors[1].rooms[0].doors.Add(sc);
                        sc.neighbors[3].rooms[0].doors.Add(sc);
                    }
                }
            }
        }

        /// <summary>
        /// These lists must be loaded before set_trapsfloor, which draws from trapsfloor0,
        /// trapsdeadly0 and slab0. The deadly list is read under the key deadly0.
        /// </summary>
        public virtual void load_library()
        {

            sl_wall = SpriteLibrary.get_list(sprite_name, "wall0");
            sl_walllight = SpriteLibrary.get_list(sprite_name, "walllight0");
            sl_floor = SpriteLibrary.get_list(sprite_name, "floor0");
            sl_deco = SpriteLibrary.get_list(sprite_name, "deco0");

            trapswall0 = SpriteLibrary.get_list(sprite_name, "trapswall0");
            trapsfloor0 = SpriteLibrary.get_list(sprite_name, "trapsfloor0");
            trapsdeadly0 = SpriteLibrary.get_list(sprite_name, "deadly0");
            slab0 = SpriteLibrary.get_list(sprite_name, "slab0");
        }

        /// <summary>
        /// Places the up stair on the start cell and, on every floor before LAST_FLOOR_ID, a down
        /// stair on a free cell found by get_wayaround_cell. Marking both cells block_wayaround
        /// keeps later traps and stairs off them and off their neighbours.
        /// </summary>
        public virtual void set_stairs()
        {
            Cell c = this[start_x, start_y];
            SpriteModel sm = SpriteLibrary.get(sprite_name, "stairup0", -1).model;
            SpriteModel smdown = SpriteLibrary.get(sprite_name, "stairdown0", -1).model;
            //**** set entrée, escalier haut **********************
            Interactive it = new Stair(sm, true, c);
            Sprite s = c.add_sprite(it, 2, 0, true, 0, false);
            c.block_wayaround = true;
            c.add_light(32, Color.FromNonPremultiplied(255, 255, 255, 255));

            if ( this.id < Dungeon.LAST_FLOOR_ID)
            {
                //**** set sortie, escalier bas **********************
                PointF pos = get_wayaround_cell();
                c = this[(int)pos.x, (int)pos.y];
                it = new Stair(smdown, false, c);
                s = c.add_sprite(it, 2, 0, true, 0, false);
                c.block_wayaround = true;
                stair_down_x = c.X;
                stair_down_y = c.Y;
                c.add_light(32, Color.FromNonPremultiplied(255, 255, 255, 255));
            }

        }


        /// <summary>
        /// Places monsters in three tiers of 10, 16 and 16 at levels level, level+1 and level+2.
        /// Each type's share is a percentage from the tier table, truncated; for example, 16 × 25 /
        /// 100 gives 4, and 10 × 5 / 100 = 0.5 gives 0. Then one extra monster of slot 6 goes into
        /// a dead-end room.
        /// </summary>
        public virtual void set_npc()
        {
            float[][] proc = new float[3][];
            proc[0] = Dungeon.monster_type_lvlA;
            proc[1] = Dungeon.monster_type_lvlB;
            proc[2] = Dungeon.monster_type_lvlC;
            int[] count = { 10, 16,16 };
            int[] level = new int[3];
            level[0] = this.level;
            level[1] = this.level+1;
            level[2] = this.level+2;

            Dictionary<int, TurnEntity> locs = new Dictionary<int, TurnEntity>();
            int[] category_count = new int[7];
            int monster_total = 0;
            int to_place = 0;
            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 6; i++)
                {
                    // The loop for each type has no try cap; it keeps drawing random cells until
                    // its count is placed.
                    to_place = (int)(count[j] * proc[j][i] / 100);
                    while (to_place > 0)
                    {
                        int cx = Time.rnd(w);
                        int cy = Time.rnd(h);
                        Cell c = this[cx, cy];
                        // The key cx*100+cy names a cell uniquely only while cy stays below 100;
                        // it keeps two monsters off one cell.
                        int k = cx * 100 + cy;
                        if (locs.ContainsKey(k)) continue;
                        if (c.wall) continue;
                        if (c.MonsterDontPass) continue;
                        if (c.PlayerDontPass) continue;
                        if (!c.floor) continue;
                        // Floor cells of the room with idx 0 never receive monsters.
                        if (c.rooms.Count > 0 )
                        {
                            if (c.rooms[0].idx == 0) 
                                continue;
                        }
                        TurnEntity e = (TurnEntity)Activator.CreateInstance(monster_types[i]);
                        add_entity(e, c);
                        Monster.set_monster((Monster)e, this.id, level[j]);
                        locs.Add(k, e);
                        // Category is read as 1-based, so it must lie between 1 and 7 to fit
                        // category_count.
                        category_count[((Monster)e).Category-1]++;
                        to_place--;
                        monster_total++;
                    }
                }
            }

            //*********** Random Mob ******************
            List<Cell> rand_mobs_cells = new List<Cell>();
            // Only rooms with exactly one door supply candidate cells, so the extra monster always
            // sits in a dead end. Its level is id+2 rather than the tier level.
            foreach (RoomGen r in gen.rooms)
            {
                if (r.doors.Count == 1)
                    rand_mobs_cells.AddRange(r.floor_cells);
            }

            to_place = 1;
            while (to_place > 0)
            {
                Cell c = rand_mobs_cells[Time.rnd(rand_mobs_cells.Count)];
                int k = c.X * 100 + c.Y;
                if (locs.ContainsKey(k)) continue;
                if (c.wall) continue;
                if (c.MonsterDontPass) continue;
                if (c.PlayerDontPass) continue;
                if (!c.floor) continue;
                if (c.rooms.Count > 0)
                {
                    if (c.rooms[0].idx == 0)
                        continue;
                }
                TurnEntity e = (TurnEntity)Activator.CreateInstance(monster_types[6]);
                add_entity(e, c);
                Monster.set_monster((Monster)e, this.id, this.id+2);
                locs.Add(k, e);
                category_count[((Monster)e).Category-1]++;
                to_place--;
                monster_total++;
            }
            Console.WriteLine("total monster count: " + monster_total);
        }
        /// <summary>
        /// Places floor traps (a per-room rate times the room count, truncated), then 5 deadly
        /// traps, then 10 plates. Each trap object is only constructed with its cell here and is
        /// not kept. In every loop, sec grows on both hits and misses, so each loop runs at most
        /// 1000 times.
        /// </summary>
        public virtual void set_trapsfloor()
        {
            int to_place = (int)(Dungeon.TRAPFLOOR_COUNT_PER_ROOM * gen.rooms.Count);
            List<Cell> cells_list = new List<Cell>();
            foreach (Cell c in cells_inuse) cells_list.Add(c);
            int sec = 0;    // security
            while (to_place > 0 && sec < 1000)
            {
                // 1000 tries at most; -1 when no cell fits, and sec counts the miss.
                PointF p = get_wayaround_cell(null, 1000);
                if (p.x == -1)
                {
                    sec++;
                    continue;
                }
                Cell c = this[(int)p.x, (int)p.y];
                TrapFloor t = new TrapFloor(trapsfloor0.get_rm(), c);
                to_place--;
                sec++;
            }

            sec = 0;
            to_place = 5;
            while (to_place > 0 && sec < 1000)
            {
                PointF p = get_wayaround_cell(null, 1000);
                if (p.x == -1)
                {
                    sec++;
                    continue;
                }
                Cell c = this[(int)p.x, (int)p.y];
                TrapDeadly t = new TrapDeadly(trapsdeadly0, c);
                to_place--;
                sec++;
            }
            // This prints how many deadly traps could not be placed, which is 0 when all five fit.
            Console.WriteLine("deadly_count: " + to_place);


            sec = 0;
            to_place = 10;
            while (to_place > 0 && sec < 1000)
            {
                PointF p = get_wayaround_cell(null, 1000);
                if (p.x == -1)
                {
                    sec++;
                    continue;
                }
                Cell c = this[(int)p.x, (int)p.y];
                Plate t = new Plate(slab0.get_rm(), c);
                to_place--;
                sec++;
            }
            // This prints the number of plates left unplaced, which is 0 on full success.
            Console.WriteLine("slab_count: " + to_place);


        }

        /// <summary>
        /// Picks random non-door walls that have three floor cells straight below them in a column,
        /// as a space in front of each wall trap. The loop has no try cap.
        /// </summary>
        public virtual void set_trapswall()
        {
            int to_place = (int)(Dungeon.TRAPWALL_COUNT_PER_ROOM * gen.rooms.Count);
            while (to_place > 0)
            {
                int cx = Time.rnd(w);
                // The random row is drawn from a range 3 smaller than the height, which keeps
                // candidate cells off the bottom rows of the map.
                int cy = Time.rnd(h-3);
                Cell c = this[cx, cy];
                if (!c.wall) continue;
                if (c.any_door) continue;
                if (c.neighbors[2] == null || !c.neighbors[2].floor) continue;
                if (c.neighbors[2].neighbors[2] == null || !c.neighbors[2].neighbors[2].floor) continue;
                if (c.neighbors[2].neighbors[2].neighbors[2] == null || !c.neighbors[2].neighbors[2].neighbors[2].floor) continue;
                set_trapwall(c);
                to_place--;
            }
        }

        /// <summary>
        /// The base version places nothing, yet set_trapswall still counts each call as one trap
        /// placed.
        /// </summary>
        public virtual void set_trapwall(Cell c)
        {
            // override !
        }

        /// <summary>
        /// Gives every cell a flat classic tile. The order of checks sets the priority: a non-door
        /// wall, then a down stair, then an up stair, then a dontpass cell (drawn as a dark red
        /// wall), then a floor, then a door. A cell that matches none of these keeps its earlier
        /// tile. The sizes come from Dungeon.instance, and these locals hide the map's own w and h.
        /// </summary>
        public virtual void set_classic()
        {
            int w = Dungeon.instance.w;
            int h = Dungeon.instance.h;
            SpriteModel ball00 = Sprite.get_m("classic.white");
            SpriteModel wall00 = Sprite.get_m("classic.wall00");
            SpriteModel floor00 = Sprite.get_m("classic.floor00");
            SpriteModel door00 = Sprite.get_m("classic.door00");
            SpriteModel stairup00 = Sprite.get_m("classic.stairup00");
            SpriteModel stairdown00 = Sprite.get_m("classic.stairdown00");
            SpriteModel shelf00 = Sprite.get_m("classic.shelf00");
            
            for (int j=0; j<h ; j++)
            {
                for (int i=0; i<w ; i++)
                {
                    Cell c = this[i,j];
                    if (c.wall && c.door==null)
                        c.classic_tile = new ClassicTile(wall00, c);
                    else if (c.any_stair_down)
                        c.classic_tile = new ClassicTile(stairdown00, c);
                    else if (c.any_stair_up)
                        c.classic_tile = new ClassicTile(stairup00, c);
                    else if (c.dontpass > 0)
                    {
                        c.classic_tile = new ClassicTile(wall00, Color.Black, Color.DarkRed, c);
                    }
                    else if (c.floor)
                    {
                        c.classic_tile = new ClassicTile(floor00, Color.Black, Color.Gray, c);
                    }
                    else if (c.any_door)
                    {
                        c.classic_tile = new ClassicTile(door00, c);

                    }

                    // Only the first shelf on a cell counts. State 1 gives the plain shelf tile,
                    // State 0 gives the yellow-green one, and any other state leaves the tile
                    // chosen above.
                    List<Interactive> loi = c.get_interactive();
                    int shelf_tile = 0;
                    foreach(Interactive it in loi)
                    {
                        if ( it is Shelf)
                        {
                            Shelf s = it as Shelf;
                            if (s.State == 1) shelf_tile = 1;
                            else if (s.State == 0) shelf_tile = 2;
                            break;
                        }

                    }
                    if (shelf_tile == 2)
                        c.classic_tile = new ClassicTile(shelf00, Color.Black, Color.YellowGreen, c);
                    else if (shelf_tile == 1)
                        c.classic_tile = new ClassicTile(shelf00, c);
                }
            }
            return;
        }
    }
}
