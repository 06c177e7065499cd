// One map cell: position, generation flags, what stands on it, its sprites, lights, loot and interactive objects.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using welleren.troll;
using welleren.soulsrescue.roguelike.light;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.life;
using welleren.soulsrescue.roguelike.life.plant;
using welleren.soulsrescue.roguelike.life.deployable;
using welleren.soulsrescue.roguelike.classic;
using welleren.soulsrescue.roguelike.zone.interactive;

namespace welleren.soulsrescue.roguelike.zone
{
    /// <summary>
    /// Neighbour slots of Cell.neighbors, in the order of MapBase's vx/vy table.
    /// </summary>
    enum MapDir
    {
        NORTH = 0,
        EAST = 1,
        SOUTH = 2,
        WEST = 3,
        NORTH_EAST = 4,
        SOUTH_EAST = 5,
        SOUTH_WEST = 6,
        NORTH_WEST = 7
    }

    /// <summary>
    /// What the generator reads around a bind point: solid rock not dug yet (0) or a room's
    /// ground (1). It writes 2 for room walls, 3 for doors, and corridor walls add 100.
    /// </summary>
    enum CellType
    {
        WALL = 0,
        GROUND = 1
    }

    /// <summary>
    /// A cell of a floor. Sprites given to add_sprite are drawn on the layer given and updated by
    /// update(); an Interactive given to it is registered as the cell's interactive, an Item as
    /// loot on the floor.
    /// </summary>
    class Cell
    {
        // Void fade speed, in alpha per second.
        const float VOID_SPEED = 4f;

        int x = 0, y = 0, z = 0;
        TurnEntity entity = null;
        float brightness = 0;

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public int Z { get { return z; } } // floor index

        public int type = 0;
        public Cell[] neighbors = new Cell[8];
        public List<Cell> neighbor_list = new List<Cell>();
        public List<RoomGen> rooms = new List<RoomGen>();
        public TrollBit broom_id = new TrollBit(Dungeon.ROOMMAX);

        public bool wall = false;
        public bool floor = false;
        public bool any_door = false;
        public bool any_stair_up = false;
        public bool any_stair_down = false;
        public bool any_tp = false;
        public bool any_light = false;
        public bool large_deco = false;
        public bool discovered = false;
        public bool force_discovered = false;
        public bool done = false;
        public bool block_wayaround = false;
        public bool trap_detected = false;

        public Door door = null;
        public ClassicTile classic_tile = null;

        /// <summary>
        /// 1 is hidden in the void, 0 fully shown; update() moves void_alpha to void_alpha_goal.
        /// </summary>
        public float void_alpha = 1f;
        public float void_alpha_goal = 1f;

        /// <summary>
        /// Above 0 the cell cannot be entered (walls, tombs, large decorations); 100 can only be
        /// entered from above and 101 from below (see Player.ask_to_move).
        /// </summary>
        public int dontpass = 0;

        List<Sprite> sprites = new List<Sprite>();
        List<Sprite> sprites_void = new List<Sprite>();
        List<Sprite> fogs = new List<Sprite>();
        List<Light> lights = new List<Light>();
        List<Interactive> interactives = new List<Interactive>();

        /// <summary>
        /// The loot lying on the cell: dropped or looted items, plus the item a plant or a
        /// deployable on the cell gives back when picked up (its loot_master).
        /// </summary>
        public List<Item> items = new List<Item>();

        public Cell(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public TurnEntity Entity
        {
            get { return entity; }
            set { entity = value; }
        }

        public float Brightness
        {
            get { return brightness; }
            set { brightness = value; }
        }

        public int DontPass { get { return dontpass; } }

        public List<Sprite> Sprites { get { return sprites; } }
        public List<Sprite> SpritesVoid { get { return sprites_void; } }
        public List<Sprite> Fogs { get { return fogs; } }
        public List<Light> Lights { get { return lights; } }

        #region passability
        /// <summary>
        /// Walls without a door, impassable decor, closed doors and blocking sprites (closed
        /// chest, intact shelf, lamp post); entities are not counted.
        /// </summary>
        public bool PlayerDontPassWOEntities
        {
            get
            {
                if (wall && door == null) return true;
                if (dontpass > 0) return true;
                if (door != null && door.Closed) return true;
                foreach (Sprite s in sprites)
                    if (s.block) return true;
                return false;
            }
        }

        // The player's own (or claimed) cell does not stop the player.
        public bool PlayerDontPass
        {
            get { return PlayerDontPassWOEntities || (entity != null && !(entity is Player)); }
        }

        /// <summary>
        /// As for the player, and monsters do not walk over a deployed object either.
        /// </summary>
        public bool MonsterDontPassWOEntities
        {
            get
            {
                if (PlayerDontPassWOEntities) return true;
                foreach (Sprite s in sprites)
                    if (s is Deployable) return true;
                return false;
            }
        }

        public bool MonsterDontPass
        {
            get { return MonsterDontPassWOEntities || entity != null; }
        }

        /// <summary>
        /// Whether the cell stops e; with_entities also counts an entity other than e on it.
        /// </summary>
        public bool check_dontpass(TurnEntity e, bool with_entities)
        {
            bool d = (e is Player) ? PlayerDontPassWOEntities : MonsterDontPassWOEntities;
            if (with_entities && entity != null && entity != e) d = true;
            return d;
        }

        // A lava or fire tile kills whoever steps on it.
        public bool Deadly
        {
            get
            {
                foreach (Interactive it in interactives)
                    if (it is TrapDeadly) return true;
                return false;
            }
        }
        #endregion

        #region sprites
        /// <summary>
        /// Adds s on the draw layer given; with set_pos it is placed on the cell (X*16, Y*16). A
        /// dontpass above 0 makes the cell impassable. A void sprite only goes to SpritesVoid,
        /// drawn while the cell is hidden.
        /// </summary>
        public Sprite add_sprite(Sprite s, int layer, int dontpass = 0, bool set_pos = true, int offset_sort = 0, bool is_void = false)
        {
            s.LayerID = layer;
            s.offset_sort += offset_sort;
            // Emitters are placed by their makers.
            if (set_pos && !(s is Emitter)) s.set_world_xy(x * Troll.TSZ, y * Troll.TSZ);

            if (is_void)
            {
                sprites_void.Add(s);
                return s;
            }

            if (dontpass != 0) this.dontpass = dontpass;
            sprites.Add(s);
            if (s is Interactive) interactives.Add(s as Interactive);
            if (s is Item) items.Add(s as Item);
            add_loot_of(s);
            return s;
        }

        public Sprite add_sprite(Sprite s, int layer, bool set_pos)
        {
            return add_sprite(s, layer, 0, set_pos, 0, false);
        }

        // A new sprite of the model, placed on the cell.
        public Sprite add_sprite(SpriteModel model, int layer, int dontpass = 0, int offset_sort = 0, bool is_void = false)
        {
            return add_sprite(new SpriteScaled(model), layer, dontpass, true, offset_sort, is_void);
        }

        public Sprite add_sprite(string model_name, int layer, int dontpass = 0)
        {
            return add_sprite(Sprite.get_m(model_name), layer, dontpass);
        }

        /// <summary>
        /// With loot, the item s is, or the item s gave back (plant, deployable), leaves the loot
        /// too.
        /// </summary>
        public void rmv_sprite(Sprite s, bool loot)
        {
            sprites.Remove(s);
            sprites_void.Remove(s);
            if (s is Interactive) interactives.Remove(s as Interactive);
            if (loot) items.RemoveAll(i => i == s || i.loot_master == s);
        }

        // The item a plant (once ripe) or a deployable gives back joins the cell's loot.
        void add_loot_of(Sprite s)
        {
            Item loot = null;
            if (s is Plant) loot = (s as Plant).get_loot();
            else if (s is Deployable) loot = (s as Deployable).get_loot();
            if (loot != null && !items.Contains(loot)) items.Add(loot);
        }
        #endregion

        #region lights
        /// <summary>
        /// With set_pos the light is centred on the cell.
        /// </summary>
        public void add_light(Light l, bool set_pos)
        {
            if (set_pos) l.set_pos(x * Troll.TSZ + Troll.TSZh, y * Troll.TSZ + Troll.TSZh);
            lights.Add(l);
        }

        // A new light of that radius, centred on the cell.
        public Light add_light(int radius, Color color)
        {
            Light l = new Light(radius, 1);
            l.set_color(color);
            add_light(l, true);
            return l;
        }

        public void rmv_light(Light l)
        {
            lights.Remove(l);
        }
        #endregion

        #region loot
        public void push_loot(Item item)
        {
            add_sprite(item, 3);
        }

        public int get_items_count()
        {
            return items.Count;
        }
        #endregion

        #region interactive
        public List<Interactive> get_interactive()
        {
            return interactives;
        }

        public int interactive_count()
        {
            return interactives.Count;
        }

        public bool contains_type(Type t)
        {
            foreach (Sprite s in sprites)
                if (t.IsInstanceOfType(s)) return true;
            return false;
        }

        /// <summary>
        /// Gives the action key to the interactives that take it; a local_event one (stair,
        /// teleporter) only when the player stands on this cell. False when none took it.
        /// </summary>
        public bool interact_by_actionkey()
        {
            bool f = false;
            Player p = Player.instance;
            bool here = p.CX == x && p.CY == y;
            for (int i = 0; i < interactives.Count; i++)
            {
                Interactive it = interactives[i];
                if (it.local_event && !here) continue;
                // only the kinds that override the action key take it
                if (it.GetType().GetMethod("entity_interact_by_actionkey").DeclaringType == typeof(Interactive)) continue;
                it.entity_interact_by_actionkey();
                f = true;
            }
            return f;
        }

        public void interact_by_bump()
        {
            for (int i = 0; i < interactives.Count; i++)
                interactives[i].entity_interact_by_bump();
        }

        public void interact_by_move()
        {
            for (int i = 0; i < interactives.Count; i++)
                interactives[i].entity_interact_by_move();
        }
        #endregion

        /// <summary>
        /// Fades the void toward its goal, updates the cell's sprites and drops those marked
        /// remove_me.
        /// </summary>
        public void update()
        {
            if (void_alpha < void_alpha_goal)
            {
                void_alpha += Time.elapsedf * VOID_SPEED;
                if (void_alpha > void_alpha_goal) void_alpha = void_alpha_goal;
            }
            else if (void_alpha > void_alpha_goal)
            {
                void_alpha -= Time.elapsedf * VOID_SPEED;
                if (void_alpha < void_alpha_goal) void_alpha = void_alpha_goal;
            }

            // By index: an update may add sprites to this cell.
            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].update_all();
                add_loot_of(sprites[i]);
            }
            for (int i = 0; i < sprites_void.Count; i++) sprites_void[i].update_all();

            sprites.RemoveAll(s => s.remove_me);
            sprites_void.RemoveAll(s => s.remove_me);
            interactives.RemoveAll(s => s.remove_me);
        }
    }
}
