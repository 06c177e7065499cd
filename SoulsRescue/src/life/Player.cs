/*
 * Represents the player's character in a turn-based dungeon crawler. It holds the chosen
 * character's attributes, bag, six equipment slots, light sources and monster target. Input
 * methods such as ask_to_move, ask_to_moveto, next_turn and ask_to_rangedattack first check
 * NoAction. Each then clears the TurnManager's actions, queues one action for the player and calls
 * set_actions on the current floor so other entities choose theirs. Each frame, update follows the
 * teleport or death animation and the action overrides, and pops the next autopilot step once
 * every turn has finished. calcul_me rebuilds all derived stats and is rerun after equipping,
 * unequipping, levelling up and killing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using welleren.troll;
using welleren.troll.gui;

using welleren.soulsrescue.roguelike;
using welleren.soulsrescue.roguelike.item;
using welleren.soulsrescue.roguelike.zone;
using welleren.soulsrescue.roguelike.zone.deco;
using welleren.soulsrescue.roguelike.gui;
using welleren.soulsrescue.roguelike.spell;
using welleren.soulsrescue.roguelike.zone.interactive;
using welleren.soulsrescue.roguelike.light;


namespace welleren.soulsrescue.roguelike.life
{
    /// <summary>
    /// Single player-controlled TurnEntity. Its coordinates come from the base class: CX/CY are
    /// grid cells and WX/WY are world pixels, related by a factor of 16 in the constructor.
    /// </summary>
    class Player : TurnEntity
    {
        #region variables

        /// <summary>
        /// Assigned by the constructor, so the most recently created Player is the one other code
        /// reaches through this field.
        /// </summary>
        public static Player instance = null;

        /// <summary>
        /// Static map from an equipment key to an item_equipped index. The first constructor fills
        /// it with armor at 0 and weapon at 1, and later constructors leave it as it is.
        /// </summary>
        public static Dictionary<string, int> equiped_idx = null;

        // misc
        public bool paused = false;
        public static int screen_middle_x = 0;
        public static int screen_middle_y = 0;

        /// <summary>
        /// Built by the constructor with 50. equip and unequip push replaced or removed items back
        /// into it.
        /// </summary>
        private ItemsList bag = null;
        /// <summary>
        /// Slot layout used by the properties, equip, unequip and calcul_me: 0 armor, 1 melee
        /// weapon, 2 ranged weapon, 3 to 5 rings.
        /// </summary>
        private Item[] item_equipped = new Item[6];
        /// <summary>
        /// Queue of grid cells still to walk. autopilot_update takes the front one per turn. The
        /// queue is emptied by a new click, by being attacked, by clear_autopilot, or when a step
        /// targets a cell the player cannot pass.
        /// </summary>
        private List<PathPoint> autopilot_path = new List<PathPoint>();

        // levels
        private int[] level_step = null;
        /// <summary>
        /// Progress between the current and the next level threshold, from 0 to 1, written by
        /// get_xp.
        /// </summary>
        public float RatioXP = 0f;

        // character
        private string[] char_name = new string[] { "Lemmy", "The Witch", "Magda", "Torgn", "Lara" };
        /// <summary>
        /// Indexed by id_soul, in parallel with char_name, voices_pitch and the rows of char_att.
        /// The key forms the sprite names "character.&lt;key&gt;" when armored and
        /// "character.&lt;key&gt;_nude" without armor.
        /// </summary>
        private string[] char_keys = new string[] { "lemmy", "witch", "magda", "torgn", "lara" };
        /// <summary>
        /// Per-character pitch handed to the hit sound in been_attacked.
        /// </summary>
        private float[] voices_pitch = new float[] { 0.0f, 1.0f, 1.0f, 0.0f, 1.0f };
        private string char_key = "lemmy";

        // str, dex, int, def, will, cons
        private float[,] char_att = new float[,]{
            {6f, 5f, 4f, 6f, 4f, 6f},
            {4f, 5f, 7f, 4f, 7f, 4f},
            {6f, 6f, 5f, 6f, 4f, 4f},
            {6f, 4f, 4f, 5f, 5f, 7f},
            {4f, 7f, 5f, 6f, 5f, 4f}
        };

        // 98 : teleport
        public int zone_mode = 0;
        /// <summary>
        /// Set by check_life when life drops to zero or below. While set, NoAction is true and
        /// update floats the ghost sprite instead of running the normal entity update.
        /// </summary>
        private bool dead_mode = false;
        /// <summary>
        /// Phase of the ghost's sideways sway, advancing 8 units per second.
        /// </summary>
        private float dead_timer = 0f;
        /// <summary>
        /// Teleport animation progress. It falls from 100 towards 86 while vanishing (tp_sens 1)
        /// and rises from 86 to 100 while reappearing (tp_sens 2), changing by 128 per second.
        /// </summary>
        private float tp_decr = 0.0f;
        /// <summary>
        /// Teleport phase: 0 none, 1 vanishing, 2 reappearing. update only calls update_tp while it
        /// is positive.
        /// </summary>
        private float tp_sens = 0f;
        /// <summary>
        /// Destination floor id. It stays -1 until set_tp_mode receives a non-negative id, and is
        /// exposed with the coordinates through the TPDest properties.
        /// </summary>
        private int tp_dest_id = -1;
        private int tp_dest_x = 0;
        private int tp_dest_y = 0;

        /// <summary>
        /// The single recall mark. spell_set_mark calls remove on the previous mark before storing
        /// a new one, and marktp_cell holds the cell it sits on.
        /// </summary>
        private MarkTP marktp = null;
        private Cell marktp_cell = null;

        /// <summary>
        /// Pixels per second for move, bump and attack animations. Moves are also multiplied by
        /// TurnEntity.speed_mul, which autopilot raises to 3.
        /// </summary>
        public float speed = 60f;
        private int id_soul = 0;
        private float voice_pitch = 0.0f;
        /// <summary>
        /// Any entry here makes NoAction true and so blocks every input method.
        /// </summary>
        public List<BlockEvent> events_block = new List<BlockEvent>();


        public int select_mode = 0;
        /// <summary>
        /// Target for ask_to_rangedattack and for spells that are not direct_cast. The
        /// select_one_monster overloads keep its selected flag in step.
        /// </summary>
        public TurnEntity selected_entity = null;
        /// <summary>
        /// Preferred target when select_one_monster must choose a fresh one, as long as it is still
        /// in the monster list.
        /// </summary>
        public TurnEntity old_selected_entity = null;
        public Spell spell_to_cast = null;


        /// <summary>
        /// The constructor adds two lights: index 0 is an orange torch and index 1 is white. update
        /// positions both by index, and spell_light resizes all of them.
        /// </summary>
        public List<Light> lights = new List<Light>();

        #endregion

        #region properties

        /// <summary>
        /// Looks up the cell under the player's grid position on the current floor of the dungeon
        /// singleton.
        /// </summary>
        public Cell CurrentCell {
            get {
                return Dungeon.instance.CurrentFloor[CX, CY];
            }
        }

        public ItemsList Bag
        {
            get
            {
                return this.bag;
            }
        }

        public Item EquippedWeapon {
            get {
                return this.item_equipped[1];
            }
        }

        public Item EquippedArmor {
            get {
                return this.item_equipped[0];
            }
        }

        public Item EquippedRanged {
            get {
                return this.item_equipped[2];
            }
        }

        public int TPDestX {
            get {
                return tp_dest_x;
            }
        }

        public int TPDestY {
            get {
                return tp_dest_y;
            }
        }

        public int TPDestID {
            get {
                return tp_dest_id;
            }
        }

        /// <summary>
        /// True whenever player input must be ignored: a pending block event, death, pause, an
        /// action of the player still animating, or any turn entity not yet finished.
        /// </summary>
        public bool NoAction
        {
            get
            {
                if (this.events_block.Count > 0) return true;
                if (this.dead_mode) return true;
                if (this.paused) return true;
                if (this.current_action != null) return true;
                if (!TurnManager.instance.check_all_finished()) return true;
                return false;
            }
        }
        #endregion




        #region init part

        /// <summary>
        /// id_soul selects one of the five characters and indexes every per-character table, so it
        /// must be 0 to 4. Dungeon.instance.CurrentFloor must already exist because the start
        /// position is read from it.
        /// </summary>
        public Player(int id_soul)
        {
            Player.instance = this;

            if (Player.equiped_idx == null)
            {
                Player.equiped_idx = new Dictionary<string, int>();
                Player.equiped_idx.Add("player.armor", 0);
                Player.equiped_idx.Add("player.weapon", 1);
            }


            this.char_key = this.char_keys[id_soul];
            this.name = this.char_name[id_soul];
            this.voice_pitch = this.voices_pitch[id_soul];
            this.id_soul = id_soul;


            // Ten level thresholds: 0, then 11373 times 10 = 113730, then each one 1.748 times the
            // previous, truncated (113730 × 1.748 gives 198800).
            this.create_level_steps(10, 11373, 1.748f);



            // sprite
            this.sprite = new SpriteScaled("character." + this.char_key + "_nude");
            // Converts the floor's start cell to world pixels by multiplying by 16.
            this.set_worldpos(
                Dungeon.instance.CurrentFloor.StartX * 16,
                Dungeon.instance.CurrentFloor.StartY * 16);
            this.sprite.LayerID = (int)Module.LayerID.player;
            this.sprite.set_default_animation("idle");
            this.sprite.local_offset = new Vector3(0f, 0f, 0f);


            // Order matters: update and the spell light code rely on the torch being at index 0
            // and the white light at index 1.
            Light plight = new Light(32, 2, troll.Sprite.get_m("ls.light_tore"));
            plight.set_color(Color.FromNonPremultiplied(255, 127, 31, 255));
            this.lights.Add(plight);
            plight = new Light(32, 2, troll.Sprite.get_m("ls.light_big"));
            plight.set_color(Color.FromNonPremultiplied(255, 255, 255, 255));
            this.lights.Add(plight);


            // Starts at the minimum speed multiplier so the first moves animate at normal speed.
            TurnEntity.speed_mul = TurnEntity.speed_mul_min;

            // start bag
            this.bag = new ItemsList(50);

            // Lifts the sprite 8 pixels. update adds this offset when placing the lights so they
            // follow the drawn sprite.
            this.sprite.local_offset.Y = -8f;

            // stats
            this["life"] = new Attribut("life", 100, 0, 100);
            this["atk"] = new Attribut("attack", 0, 0, 0);
            this["atk_ranged"] = new Attribut("ranged attack", 0, 0, 0);
            this["copper"] = new Attribut("copper", 0, 0, 0);
            this["xp"] = new Attribut("xp", 0, 0, 0);

            // attributs
            this["level"] = new Attribut("level", 1, 0, 0);
            // Base attributes come from row id_soul of char_att, in the column order str, dex,
            // int, def, will, cons.
            this["str"] = new Attribut("strength", char_att[id_soul, 0], 0, 1000);
            this["dex"] = new Attribut("dexterity", char_att[id_soul, 1], 0, 1000);
            this["int"] = new Attribut("intelligence", char_att[id_soul, 2], 0, 1000);
            this["def"] = new Attribut("defence", char_att[id_soul, 3], 0, 1000);
            this["will"] = new Attribut("willpower", char_att[id_soul, 4], 0, 1000);
            this["cons"] = new Attribut("constitution", char_att[id_soul, 5], 0, 1000);
            this["ac"] = new Attribut("armor class", 0, 0, 1000);
            // Points to spend. get_xp adds one per level gained.
            this["pspend"] = new Attribut("point to spend", 0, 0, 0);


            // Must run after every attribute above exists, since it reads cons, str, dex and def
            // to set life max, atk, atk_ranged and ac.
            this.calcul_me();
        }
        #endregion


        #region update part


        /// <summary>
        /// Per frame, in order: move the lights, advance any teleport animation, run either the
        /// death float or the normal entity update, then start the next autopilot step if allowed.
        /// </summary>
        public override void update()
        {
            // Adding 8 centres the lights on the 16-pixel sprite, including its local offset.
            this.lights[0].set_pos(this.WX + 8 + this.sprite.local_offset.X, this.WY + 8+ this.sprite.local_offset.Y);
            this.lights[1].set_pos(this.WX + 8 + this.sprite.local_offset.X, this.WY + 8 + this.sprite.local_offset.Y);

            if (this.tp_sens > 0.0f) this.update_tp();

            if (this.dead_mode) {
                this.sprite.LayerID = (int)Module.LayerID.dungeon_over;
                // The ghost rises 128 pixels per second and sways up to 8 pixels left and right,
                // on the layer above the dungeon.
                this.sprite.world_offset.Y -= Time.elapsedf * 128f;
                this.dead_timer += Time.elapsedf * 8f;
                this.sprite.world_offset.X = (float)Math.Cos(this.dead_timer) * 8f;

                this.sprite.update_all();

                // Once the sprite's bottom edge has passed above the top of the screen, the scene
                // is asked to end the game.
                if (this.sprite.ScreenB < 0) {
                    SceneGame.instance.ask_to_die = true;
                }
            }
            else
            {
                // Only a living player runs the base turn-entity update.
                base.update();
            }


            // autopilot, do_something next step
            if (this.current_action == null)
                if (this.autopilot_path.Count > 0)
                    if (TurnManager.instance.check_all_finished())
                        this.autopilot_update();

        }

        /// <summary>
        /// Teleport squash animation. Above 86, width is tp_decr - 86 (14 down to 0) and height is
        /// (100 - tp_decr) × 10 + 16 (16 up to 156). For example, at tp_decr 93 the sprite is 7
        /// wide and 86 tall. X offset (16 - 7) / 2 = 4.5 keeps it centred, and Y offset 16 - 86 =
        /// -70 keeps its bottom on the ground.
        /// </summary>
        private void update_tp() {
            if (this.tp_sens == 1) {
                if (this.tp_decr > 0) {
                    this.tp_decr -= Time.elapsedf * 128f;

                    if (this.tp_decr > 86f) {
                        this.sprite.set_wh((this.tp_decr - 86f), ((100f - tp_decr) * 10f + 16f));

                        this.sprite.local_offset.X = (16f - (this.tp_decr - 86f)) / 2f;
                        this.sprite.local_offset.Y = 16f - ((100f - this.tp_decr) * 10f + 16f);
                    }
                    else if (this.tp_decr <= 86f) {
                        // When vanishing has shrunk the progress to 86 or below, the scene is
                        // switched to mode 4.
                        SceneGame.instance.change_mode(4);
                    }
                }
            }


            else if (this.tp_sens == 2) {
                // Reappearing plays the same squash in reverse, from 86 back up to 100.
                if (tp_decr < 100) {
                    tp_decr += Time.elapsedf * 128f;

                    if (tp_decr > 86f) {
                        this.sprite.set_wh((this.tp_decr - 86f), ((100f - tp_decr) * 10f + 16f));

                        this.sprite.local_offset.X = (16f - (this.tp_decr - 86f)) / 2f;
                        this.sprite.local_offset.Y = 16f - ((100f - this.tp_decr) * 10f + 16f);
                    }


                    if (tp_decr >= 100f) {

                        // Restores the normal 16×16 sprite and its resting offset.
                        this.sprite.set_wh(16f, 16f);
                        this.sprite.local_offset = new Vector3(0f, -4f, 0f);
                        
                        tp_decr = 0f;
                        tp_sens = 0f;
                        // paused must be cleared before next_turn, otherwise NoAction would make
                        // next_turn return without queuing the wait turn that ends the teleport.
                        paused = false;
                        this.next_turn();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the next path cell, turns it into a relative step from the current cell and sends
        /// it through ask_to_move at triple speed. The rest of the path is dropped if that cell
        /// cannot be passed, so the walk ends with the bump. action_move resets the multiplier
        /// after each step, and this method raises it again for the next one.
        /// </summary>
        private void autopilot_update() {
            PathPoint dest = this.autopilot_path[0];
            this.autopilot_path.RemoveAt(0);

            int dx = dest.x - CX;
            int dy = dest.y - CY;

            Cell dest_cell = Dungeon.instance[dest.x, dest.y];


            TurnEntity.speed_mul = 3f;
            this.ask_to_move(dx, dy);

            if (dest_cell.PlayerDontPass) {
                this.autopilot_path.Clear();
                TurnEntity.speed_mul = TurnEntity.speed_mul_min;
            }
        }
        #endregion



        #region gfx and position
        public void clear_autopilot() {
            this.autopilot_path.Clear();

        }

        /// <summary>
        /// Each time the player is placed, the camera is re-centred and the minimap is refreshed.
        /// The refresh is skipped when the GUI has no minimap entry.
        /// </summary>
        public override void set_worldpos(float x, float y) {
            base.set_worldpos(x, y);
            this.update_scrolling();

            WinMiniMap map = (WinMiniMap)Gui.instance["minimap"];
            if (map != null) map.update_map(CX, CY);

        }

        public void set_worldpos(float x, float y, bool force_pet) {
            this.set_worldpos(x, y);
        }



        public void set_layer_id(int id)
        {
            this.sprite.LayerID = id;

        }


        /// <summary>
        /// Scrolls so the player's centre is at half the scaled screen size. For example, WX 160
        /// with half width 200 gives scroll X = -160 + 200 - 8 = 32, so the sprite is drawn from
        /// 192 to 208, centred on 200.
        /// </summary>
        public void update_scrolling() {
            Scrolling.scrolls[0].X = -this.WX + Troll.param.HalfScaledWidth - 8;
            Scrolling.scrolls[0].Y = -this.WY + Troll.param.HalfScaledHeight - 8;
        }

        #endregion



        /// <summary>
        /// Checks only pause, death and a running action, not the wider NoAction. It tries the
        /// player's own cell first, then each non-null neighbour in array order, stopping at the
        /// first cell that reports an interaction. The minimap is refreshed either way.
        /// </summary>
        public void interact_by_actionkey()
        {
            if (this.paused) return;
            if (this.dead_mode) return;
            if (this.current_action != null) return;

            Cell cell = Dungeon.instance[CX, CY];
            bool interacted = cell.interact_by_actionkey();
            if (!interacted) {
                for (int i = 0; i < 8; i++) {
                    if (cell.neighbors[i] != null) {
                        interacted = cell.neighbors[i].interact_by_actionkey();
                        if (interacted) {
                            break;
                        }
                    }
                }
            }

            Dungeon.instance.update_minimap();
        }

        private void interact_by_bump(Cell cell) {
            cell.interact_by_bump();
            Dungeon.instance.update_minimap();
        }

        private void interact_by_move(Cell cell) {
            cell.interact_by_move();

        }

        /// <summary>
        /// Click-to-walk: fills autopilot_path with cells that update then walks one per turn. The
        /// old path and speed are cleared before NoAction is checked, so a click always cancels an
        /// autopilot walk even when it is rejected.
        /// </summary>
        public void ask_to_moveto(int x, int y) {
            TurnEntity.speed_mul = TurnEntity.speed_mul_min;
            this.autopilot_path.Clear();
            bool bad_destination = false;

            if (this.NoAction) return;



            // out of dungeon !
            if (x < 0 || y < 0 || x >= Dungeon.instance.w || y >= Dungeon.instance.h) bad_destination = true;

            // Start cell, captured once. The destination y may be moved below.
            int pcx = this.CX;
            int pcy = this.CY;


            // Click nudges. Each one moves y down one row, so neighbors[2] is treated as the cell
            // below. Clicking your own cell with a closed door below targets the door; clicking it
            // otherwise is ignored. Clicking a cell whose lower neighbour is a closed door targets
            // that door. A click on a plain wall with a door or floor below targets the cell
            // below.
            if (!bad_destination) {
                // have to hack destination regarding the cell (we're not in the middle of the cell) WARNING, don't touch this algo !

                //accroche au sol
                if (x == pcx && y == pcy && Dungeon.instance[x, y].neighbors[2] != null) {
                    Cell ccbot = Dungeon.instance[x, y].neighbors[2];
                    if (ccbot.any_door && ccbot.door.Closed) {
                        y += 1;
                    }
                }
                // ne pas bouger
                else if (x == pcx && y == pcy) bad_destination = true;

                // behind closed doors :
                else if (Dungeon.instance[x, y].neighbors[2] != null) {
                    Cell ccbot = Dungeon.instance[x, y].neighbors[2];
                    if (ccbot.any_door && ccbot.door.Closed) {
                        y += 1;
                    }
                }



                // le clic tombe dans un mur mais ca maffiche devant une porte en dessous = idiot
                if (Dungeon.instance[x, y].wall && !Dungeon.instance[x, y].any_door) {
                    // on devrait decaler y de 1 
                    if (Dungeon.instance[x, y].neighbors[2] != null && Dungeon.instance[x, y].neighbors[2].any_door) {
                        y += 1;
                    }
                    // accroche au sol 
                    else if (Dungeon.instance[x, y].neighbors[2] != null && Dungeon.instance[x, y].neighbors[2].floor) {
                        y += 1;
                    }
                }
            }


            // pseudo destination, check valid move
            if (x == pcx && y == pcy) return;
            // After the nudges, the destination is re-validated: out of bounds, or a wall that is
            // not a door, sends it to the straight-line fallback.
            if (x < 0 || y < 0 || x >= Dungeon.instance.w || y >= Dungeon.instance.h) bad_destination = true;
            else if (Dungeon.instance[x, y].wall && !Dungeon.instance[x, y].any_door) bad_destination = true;






            // Grid for the pathfinder, indexed [row, column]: 1 for cells that are impassable
            // ignoring entities or deadly, 0 otherwise. Diagonal steps are allowed.
            Pathfinder pf = new Pathfinder();
            pf.diag_mode = true;

            int internal_w = Dungeon.instance.w;
            int internal_h = Dungeon.instance.h;
            int[,] level_map = new int[internal_h, internal_w];
            for (int j = 0; j < internal_h; j++) {
                for (int i = 0; i < internal_w; i++) {
                    Cell c = Dungeon.instance[i, j];

                    if (c.PlayerDontPassWOEntities) level_map[j, i] = 1;
                    if (c.Deadly) level_map[j, i] = 1;
                }
            }



            // pathfinding !
            if (!bad_destination) {
                // On success the pathfinder's cells are copied and the destination is appended if
                // the path does not end on it. An empty result means a single step straight to the
                // destination. If no path is found, the fallback below runs.
                bool found = pf.path(level_map, 0, 0, internal_w, internal_h, new PathPoint(pcx, pcy), new PathPoint(x, y));

                if (found) {
                    if (pf.result.Count > 0) {
                        foreach (PathPoint pp in pf.result) this.autopilot_path.Add(pp);

                        PathPoint last = this.autopilot_path[this.autopilot_path.Count - 1];
                        if (last.x != x || last.y != y)
                            this.autopilot_path.Add(new PathPoint(x, y));
                    }
                    else {
                        this.autopilot_path.Add(new PathPoint(x, y));
                    }
                }
                else {
                    bad_destination = true;
                }
            }




                // pas le choix, tout droit
                if (bad_destination) {
                    // get abs diff
                    int diffx = Math.Abs(pcx - x);
                    int diffy = Math.Abs(pcy - y);
                    // Fallback straight walk along the axis with the larger distance; equal
                    // distances queue nothing. In the player's own column or row, every cell up to
                    // the map edge is queued and autopilot stops at the first impassable one. For
                    // example, from (5,5) a click at (5,-3) queues (5,4) down to (5,0). Off that
                    // line, only one step is queued along the dominant axis.
                    if (diffy > diffx) {
                        if (pcx == x) {
                            if (y < pcy) {
                                for (int j = pcy - 1; j >= 0; j--) this.autopilot_path.Add(new PathPoint(pcx, j));
                            }
                            else if (y > pcy) {
                                for (int j = pcy + 1; j <= internal_h - 1; j++) this.autopilot_path.Add(new PathPoint(pcx, j));
                            }
                        }
                        else {
                            if (y < pcy) this.autopilot_path.Add(new PathPoint(pcx, pcy - 1));
                            else if (y > pcy) this.autopilot_path.Add(new PathPoint(pcx, pcy + 1));
                        }
                    }
                    else if (diffx > diffy) {
                        if (pcy == y) {
                            if (x < pcx) {
                                for (int j = pcx - 1; j >= 0; j--) this.autopilot_path.Add(new PathPoint(j, pcy));
                            }
                            else if (x > pcx) {
                                for (int j = pcx + 1; j <= internal_w - 1; j++) this.autopilot_path.Add(new PathPoint(j, pcy));
                            }
                        }
                        else {
                            if (x < pcx) this.autopilot_path.Add(new PathPoint(pcx - 1, pcy));
                            else if (x > pcx) this.autopilot_path.Add(new PathPoint(pcx + 1, pcy));
                        }
                    }



                }


        }


        /// <summary>
        /// Being hit cancels autopilot and resets speed, and while the whole map is shown nothing
        /// else happens. Melee damage is max(0, atk - ac) + 10% of atk. For example, atk 20 against
        /// ac 15 gives 5 + 2 = 7, and against ac 30 gives 2. Explicit dmg follows the same rule
        /// unless noarmor is set. Otherwise damage is 0. A cursed Monster attacker halves the
        /// result.
        /// </summary>
        public override void been_attacked(TurnEntity from, float dmg = -1, bool ranged= false, bool noarmor=false)
        {
            this.autopilot_path.Clear();
            TurnEntity.speed_mul = TurnEntity.speed_mul_min;


            if (Dungeon.show_all_map == true) return;


            float d = 0f;
            if (from != null && !ranged)
            {
                d = from["atk"].fValue;
                d -= this["ac"].fValue;
                if (d < 0)
                    d = 0f;

                d += from["atk"].fValue * 0.1f;
            }
            else if (dmg > -1f)
            {
                d = dmg;


                if (!noarmor)
                {
                    d -= this["ac"].fValue;
                    if (d < 0)
                        d = 0f;

                    d += dmg * 0.1f;
                }
            }


            // cursed ennemies do less damage !
            if (from != null && from is Monster && ((Monster)from).cursed)
                d /= 2f;




            // check_life must follow the subtraction so death is detected on this hit.
            this["life"].add(-d);
            this.check_life();



            SoundLibrary.play("hit1", 1f, 1f, voice_pitch);
            // The hit sound plays for every call, even at zero damage. The hit animation needs
            // real damage and a surviving player.
            if (d > 0f && this["life"].Value > 0)
            {
                this.sprite.set_animation("hit", true, false, false, 0);
                if (!ranged)
                    slash();
            }

        }

        /// <summary>
        /// At zero life or below, the player logs death, becomes a ghost sprite at the same world
        /// position (captured before the sprite is re-initialised) and enters dead_mode.
        /// base.check_life runs in every case.
        /// </summary>
        public override void check_life()
        {
            if (this["life"].Value <= 0f)
            {
                Log.print("█|c|5050FF█You die!", false);

                float plx = this.WX;
                float ply = this.WY;


                this.sprite.init(troll.Sprite.get_m("character.ghost"));
                this.set_worldpos(plx, ply);

                this.dead_mode = true;
            }

            base.check_life();
        }

        /// <summary>
        /// The kill reward comes from the victim's xp_to_give attribute. Stats are rebuilt
        /// afterwards.
        /// </summary>
        public override void i_killed(TurnEntity what)
        {
            Log.print("You kill " + what.Article + " " + what.Breed, false);

            this.get_xp((int)what["xp_to_give"].Value);
            this.calcul_me();
        }

        /// <summary>
        /// Level is one more than the highest index whose threshold the total XP reaches; since the
        /// first threshold is 0, the minimum is 1. For example, 150000 XP against 0, 113730, 198800
        /// gives level 2 and a ratio of (150000 - 113730) / (198800 - 113730) ≈ 0.426.
        /// </summary>
        private void get_xp(int value) {


            this["xp"].add(value);
            int allxp = this["xp"].iValue;
            int last_level = this["level"].iValue;

            //new level ?
            int current_level = 1;
            for (int i = 0; i < this.level_step.Length; i++) {
                if (allxp >= this.level_step[i]) current_level = i + 1;
            }
            this["level"].set(current_level);


            if (last_level != current_level) {
                Log.print("█|c|ffff00█Great! You are level " + current_level, false);
                // Several levels can be gained at once, and each one grants one point to spend.
                this["pspend"].add(current_level - last_level);




                // At the last level (level_step.Length) there is no next step and the bar stays
                // full.
                int cur_step_last = this.level_step[current_level - 1];
                int cur_step_next = this.level_step[System.Math.Min(current_level, this.level_step.Length - 1)];
                float cur_step_ratio = cur_step_next > cur_step_last ? (float)(allxp - cur_step_last) / (float)(cur_step_next - cur_step_last) : 1f;
                this.RatioXP = cur_step_ratio;

                SoundLibrary.play("levelup", 1f, 0f, 0f);
                this.calcul_me();
                // Life is refilled after calcul_me so the new, higher maximum is used.
                this["life"].set(this["life"].Max);
            }
            else {

                int cur_step_last = this.level_step[current_level - 1];
                int cur_step_next = this.level_step[System.Math.Min(current_level, this.level_step.Length - 1)];
                float cur_step_ratio = cur_step_next > cur_step_last ? (float)(allxp - cur_step_last) / (float)(cur_step_next - cur_step_last) : 1f;
                this.RatioXP = cur_step_ratio;

                // Turns the ratio into a percentage with two truncated decimals. For example,
                // 0.42635 becomes 4263.5, then 4263, then 42.63.
                cur_step_ratio = (cur_step_ratio * 10000);
                int cur_step_ratio_int = (int)cur_step_ratio;
                cur_step_ratio = cur_step_ratio_int / 100f;
                Log.print("Level " + current_level + "  ("+cur_step_ratio+"%)", false);
            }
        }

        /// <summary>
        /// Order matters. Bonuses are reset, then ring bonuses (slots 3 to 5) are added. Life max,
        /// atk, atk_ranged and a base ac of def × 3 are computed next. Armor, weapon and ranged
        /// slots then overwrite ac, atk or atk_ranged with their own value. Any attribute bonuses
        /// those three items carry are added after the formulas ran, so they do not enter them in
        /// this pass. Spell buffs on ac come last.
        /// </summary>
        public void calcul_me()
        {
            // attribut
            this["str"].set_bonus(0);
            this["dex"].set_bonus(0);
            this["int"].set_bonus(0);
            this["def"].set_bonus(0);
            this["will"].set_bonus(0);
            this["cons"].set_bonus(0);


            // enchantments from rings; the ranged weapon's come with the armor and weapon below
            for (int i = 3; i < this.item_equipped.Length; i++)
            {
                Item itm = this.item_equipped[i];
                if (itm == null) continue;

                ItemDesc ite = itm.ItemType.ItemDesc;

                for (int j = 0; j < ite.fx_type.Length; j++)
                {
                    // need player buff
                    if (ite.fx_type[j] == (int)SpellFx.fx_type.player_buff)
                    {
                        if (ite.fx_fieldkey[j] == "player.a_str")
                        {
                            this["str"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_dex")
                        {
                            this["dex"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_int")
                        {
                            this["int"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_def")
                        {
                            this["def"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_will")
                        {
                            this["will"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_cons")
                        {
                            this["cons"].add_bonus(ite.fx_qty[j]);
                        }
                    }
                }
            }


            // formules
            Attribut cons = this["cons"];
            // The life maximum is derived from constitution, including the ring bonuses just
            // added.
            this["life"].Max = (int)Calcul.compose(6f, 0.2f, (int)cons.Tempo);
            this["atk"].set(Calcul.calcul_no_weapon(this, "str"));
            this["atk_ranged"].set(Calcul.calcul_no_weapon(this, "dex"));


            // Unarmored armor class; a def of 6 gives 18. Equipped armor replaces it below.
            this["ac"].set(this["def"].Tempo * 3f);





            // armor, weapon and ranged weapon
            for (int i = 0; i < 3; i++)
            {
                Item itm = this.item_equipped[i];
                if (itm == null) continue;

                ItemDesc ite = itm.ItemType.ItemDesc;

                for (int j = 0; j < ite.fx_type.Length; j++)
                {
                    // need player buff
                    if (ite.fx_type[j] == (int)SpellFx.fx_type.player_buff)
                    {

                        if (ite.fx_fieldkey[j] == "player.armor") {
                            float ac = Calcul.calcul_item(itm, this);
                            this["ac"].set((int)ac);
                        }
                        else if (ite.fx_fieldkey[j] == "player.attack")
                        {
                            float aa = Calcul.calcul_item(itm, this);
                            this["atk"].set((int)aa);
                        }
                        else if (ite.fx_fieldkey[j] == "player.ranged_attack")
                        {
                            float aa = Calcul.calcul_item(itm, this);
                            this["atk_ranged"].set((int)aa);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_str")
                        {
                            this["str"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_dex")
                        {
                            this["dex"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_int")
                        {
                            this["int"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_def")
                        {
                            this["def"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_will")
                        {
                            this["will"].add_bonus(ite.fx_qty[j]);
                        }
                        else if (ite.fx_fieldkey[j] == "player.a_cons")
                        {
                            this["cons"].add_bonus(ite.fx_qty[j]);
                        }
                    }
                }
            }

            // buffs from spells
            {
                // player.ac spell buffs are added on top of whatever ac armor set, so they survive
                // a change of equipment.
                foreach (Buff buff in this.buffs) {
                    if (buff.fx_fieldkey == "player.ac") {
                        double new_ac = this["ac"].Value;
                        new_ac += buff.fx_value;
                        this["ac"].set(new_ac);
                    }
                }
            }

        }

        /// <summary>
        /// Returns true when the item would raise the stat it replaces: atk for swords, ac for
        /// armor, atk_ranged for bows. Any other item type returns false.
        /// </summary>
        public bool compare_item(Item item) {
            ItemDesc id = item.ItemType.ItemDesc;

            if (id.item_type == (int)ItemType.type.sword) {
                float tatk = Calcul.calcul_item(item, this);
                if (this["atk"].Value < (int)tatk) return true;

            }
            else if (id.item_type == (int)ItemType.type.armor) {

                // The current ac already includes player.ac spell buffs, so they are added to the
                // candidate too, to compare like with like.
                float tac = Calcul.calcul_item(item, this);
                // hack warn
                foreach (Buff buff in this.buffs) {
                    if (buff.fx_fieldkey == "player.ac") {
                        tac += buff.fx_value;
                    }
                }

                if (this["ac"].Value < (int)tac) return true;


            }
            else if (id.item_type == (int)ItemType.type.bow) {

                float tatk = Calcul.calcul_item(item, this);
                if (this["atk_ranged"].Value < (int)tatk) return true;
            }



            return false;
        }


        /// <summary>
        /// level_count must be at least 2, since index 1 is always written. Each later threshold is
        /// the previous one times mul, computed in decimal and truncated to int.
        /// </summary>
        private void create_level_steps(int level_count, int start_at, float mul)
        {
            this.level_step = new int[level_count];


            // wow : 5xx, 8xx, 13xx, 21xx (diff * 1.6)
            // diablo 2 : 1xx, 2xx, 5xx, 11xx (diff * 2)

            this.level_step[0] = 0;
            this.level_step[1] = start_at * 10;



            // real diablo, 2.25
            // world of warcraft : 1.5
            // diablo2: 2
            // tibia : 1.05



            for (int i = 2; i < this.level_step.Length; i++)
            {
                this.level_step[i] = (int)((decimal)this.level_step[i - 1] * (decimal)mul);
            }

        }

        #region action part

        public void action()
        {

        }

        /// <summary>
        /// Builds the single player action for a one-cell step. When can_move is positive, the
        /// offset is zeroed so the request targets the player's own cell.
        /// </summary>
        public void ask_to_move(int dx, int dy) {

            if (this.can_move > 0) {
                dx = 0;
                dy = 0;
            }


            if (this.NoAction) return;


            // The planned destination defaults to the current cell and only changes when a real
            // move is queued.
            this.dest_cx = this.CX;
            this.dest_cy = this.CY;
            int destx = this.CX + dx;
            int desty = this.CY + dy;
            Cell dest_cell = Dungeon.instance[destx, desty];



            // try to unflip even if we cant move
            if (dx < 0) this.sprite.FlipH = true;
            else if (dx > 0) this.sprite.FlipH = false;

            SceneGame.instance.TurnManager.clear_actions();
            bool dont_pass = dest_cell.PlayerDontPass;


            // accroche sol (special collision)
            int dest_cell_dontpass = dest_cell.dontpass;
            // Special collision values: 100 lets the player step down into the cell from directly
            // above, and 101 lets the player step up into it from directly below.
            if (dest_cell_dontpass == 100 && destx == this.CX && desty == this.CY + 1) dont_pass = false;
            else if (dest_cell_dontpass == 101 && destx == this.CX && desty == this.CY - 1) dont_pass = false;



            // A monster in the target cell turns the step into a melee attack. A blocked cell
            // gives a bump action, and otherwise the player moves.
            if (dest_cell.Entity != null && dest_cell.Entity is Monster)//hack to know its a monster
                SceneGame.instance.TurnManager.add_action(new ActionAttack(this, dest_cell.Entity, destx, desty));
            else if (dont_pass)
                SceneGame.instance.TurnManager.add_action(new ActionDontPass(this, destx, desty));
            else {
                SceneGame.instance.TurnManager.add_action(new ActionMove(this, destx, desty));
                this.dest_cx = destx;
                this.dest_cy = desty;
            }


            // Lets the other turn entities on the floor choose their actions now that the player's
            // is queued.
            Dungeon.instance.CurrentFloor.set_actions();

        }

        /// <summary>
        /// Needs a living selected target and a ranged weapon. The arrow range comes from dexterity
        /// and is clamped to 64 to 128 pixels.
        /// </summary>
        public void ask_to_rangedattack() {
            if (this.NoAction) return;
            if (this.selected_entity == null) return;
            if (this.selected_entity["life"].Value <= 0) return;
            if (this.EquippedRanged == null) return;



            this.dest_cx = this.CX;
            this.dest_cy = this.CY;


            float spell_min_distance = 64;
            float spell_distance = 64;

            spell_distance = Calcul.compose(32f, 0.2f, this["dex"].iValue);
            spell_distance = Math.Min(Math.Max(spell_min_distance, spell_distance), 128f);

            // actually bow/arrow only
            Spell s = new Arrow(spell_distance);
            s.cast(this, this.selected_entity);
        }

        /// <summary>
        /// Spends a turn standing still by queuing a wait on the current cell, then lets the floor
        /// choose its other actions.
        /// </summary>
        public void next_turn() {

            if (this.NoAction) return;

            SceneGame.instance.TurnManager.clear_actions();



            ActionWait new_act = new ActionWait(this, this.CX, this.CY);

            SceneGame.instance.TurnManager.add_action(new_act);


            this.dest_cx = this.CX;
            this.dest_cy = this.CY;

            Dungeon.instance.CurrentFloor.set_actions();
        }


        /// <summary>
        /// Move animation. The first frame plays a step sound with a random pitch offset and leaves
        /// dust on the source cell. countdown and the sprite position both advance by elapsed ×
        /// speed × speed_mul.
        /// </summary>
        protected override void action_move() {
            if (this.current_action.countdown > 0.0f) {


                if (this.current_action.state == 0) {
                    SoundLibrary.play("step", 0.25f, 0f, (Time.rnd(50) - 25) / 100f);


                    StepDust dust = new StepDust();
                    this.current_action.src_cell.add_sprite(dust, 2);


                    this.current_action.state = 1;
                }



                this.current_action.countdown -= Time.elapsedf * this.speed * TurnEntity.speed_mul;

                // Direct-move mode finishes the step on its first frame.
                if (this.current_action.countdown <= 0.0f || Dungeon.directmove) {
                    this.sprite.WX = this.current_action.destination_x;
                    this.sprite.WY = this.current_action.destination_y;

                    this.current_action.done = true;



                    this.interact_by_move(this.current_action.dst_cell);
                    this.current_action = null;
                    // Resets the multiplier raised by autopilot_update; the next autopilot step
                    // raises it again.
                    TurnEntity.speed_mul = TurnEntity.speed_mul_min;


                    // Arrival refreshes the window listing the new cell's items and the minimap.
                    WinCellItems cellitems = (WinCellItems)Gui.instance["cellitems"];
                    cellitems.get_from_cell();


                    WinMiniMap minimap = (WinMiniMap)Gui.instance["minimap"];
                    minimap.update_map(this.CX, this.CY);
                }
                else {
                    this.sprite.WX += this.current_action.direction_x * Time.elapsedf * speed * TurnEntity.speed_mul;
                    this.sprite.WY += this.current_action.direction_y * Time.elapsedf * speed * TurnEntity.speed_mul;
                }

                this.update_scrolling();
            }
        }

        /// <summary>
        /// Bump animation. While countdown is above 12, the sprite is pushed forward at speed.
        /// Between 0 and 12 the blocked cell is bumped once, guarded by state, and the sprite
        /// slides back at half speed. At 0 the offset is reset and the action ends. Direct-move
        /// mode does the bump and ends the action immediately.
        /// </summary>
        protected override void action_dontpass() {


            if (!Dungeon.directmove) {
                if (this.current_action.countdown > 12f) {
                    this.sprite.OX += this.current_action.direction_x * Time.elapsedf * speed;
                    this.sprite.OY += this.current_action.direction_y * Time.elapsedf * speed;
                }
                else if (current_action.countdown > 0f) {
                    if (this.current_action.state == 0) {

                        this.interact_by_bump(this.current_action.dst_cell);
                        this.current_action.state = 1;
                    }

                    this.sprite.OX -= this.current_action.direction_x * Time.elapsedf * speed * 0.5f;
                    this.sprite.OY -= this.current_action.direction_y * Time.elapsedf * speed * 0.5f;

                }
                else {
                    this.sprite.OX = 0;
                    this.sprite.OY = 0;

                    this.current_action.done = true;
                    this.current_action = null;
                }

                // Unlike moves, this countdown ignores speed_mul.
                if (this.current_action != null) this.current_action.countdown -= Time.elapsedf * this.speed;
            }
            else {
                this.interact_by_bump(this.current_action.dst_cell);

                this.sprite.OX = 0;
                this.sprite.OY = 0;

                this.current_action.done = true;
                this.current_action = null;
            }
        }

        protected override void action_opendoor() {
        }

        /// <summary>
        /// Attack animation. Damage is dealt on the first frame, guarded by state. The sprite then
        /// lunges forward at double speed while countdown is above 12, returns at normal speed, and
        /// ends at 0. Direct-move mode applies damage and ends immediately.
        /// </summary>
        protected override void action_attack() {
            if (!Dungeon.directmove) {
                if (this.current_action.state == 0) {
                    this.current_action.target.been_attacked(this, -1);

                    SoundLibrary.play("attack", 1.0f, 0f, 1f);
                    this.current_action.state = 1;
                }



                if (this.current_action.countdown > 12f) {
                    this.sprite.OX += this.current_action.direction_x * Time.elapsedf * speed * 2f;
                    this.sprite.OY += this.current_action.direction_y * Time.elapsedf * speed * 2f;
                }
                else if (current_action.countdown > 0f) {
                    this.sprite.OX -= this.current_action.direction_x * Time.elapsedf * speed;
                    this.sprite.OY -= this.current_action.direction_y * Time.elapsedf * speed;
                }
                else {
                    this.sprite.OX = 0;
                    this.sprite.OY = 0;

                    this.current_action.done = true;
                    this.current_action = null;
                }

                if (this.current_action != null) this.current_action.countdown -= Time.elapsedf * this.speed;
            }
            else {
                this.current_action.target.been_attacked(this, -1);
                SoundLibrary.play("attack", 1.0f, 0f, 1f);

                this.sprite.OX = 0;
                this.sprite.OY = 0;

                this.current_action.done = true;
                this.current_action = null;
            }
        }

        protected override void action_ranged_attack() {
        }
        #endregion


        #region item actions
        /// <summary>
        /// Uses the first bag item of the given type. The second bag lookup, with 1, is made only
        /// when use returns 1. Returns true whenever such an item was found, whatever use returned.
        /// </summary>
        public bool use_shortcut(ItemType itype) {
            if (itype == null) return false;

            // search in the bag directly
            Item item = this.bag.get(itype, 0);
            if (item != null) {
                int res = item.use();
                if (res == 1) {
                    this.bag.get(itype, 1);
                }

                return true;
            }


            return false;
        }

        public void learn(Item ritem) {
            ItemDesc desc = ritem.ItemType.ItemDesc;
            if (desc.item_type == (int)ItemType.type.scroll) {

                // A scroll's link holds the item id of the recipe it teaches. Only the first
                // recipe whose item has that id is marked learned.
                string new_recipe_of = desc.link;

                List<Recipe> recipes = Recipe.get_all( Recipe.RecipeType.all, false );
                foreach (Recipe rec in recipes) {
                    if (rec.ItemType.ItemDesc.id == new_recipe_of) {
                        rec.learned = true;
                        break;
                    }
                }
            }

            // The recipes window is refreshed for any item passed, not only scrolls.
            WinRecipe2 wincrafter = (WinRecipe2)Gui.instance["recipes"];
            if (wincrafter != null) wincrafter.update_lists();

        }

        // WARN TELEPORT FUNCTION
        public void set_tp_mode(int step, int dest_id, int dest_x, int dest_y) {

            // A negative dest_id keeps the previous destination, so the second phase can be
            // started without one. Step 1 starts vanishing from 100 and step 2 starts reappearing
            // from 86; any other step only stores the destination.
            if (dest_id >= 0) {
                this.tp_dest_id = dest_id;
                this.tp_dest_x = dest_x;
                this.tp_dest_y = dest_y;
            }

            if (step == 1) {
                this.tp_decr = 100;
                this.tp_sens = step;
                SoundLibrary.play("tp2");
            }
            else if (step == 2) {
                this.tp_decr = 86f;
                this.tp_sens = step;
                SoundLibrary.play("tp1");
            }



        }
        #endregion



        #region equip methods
        /// <summary>
        /// Puts the item in the slot for its type and pushes the previously equipped item, if any,
        /// into the bag. Item types other than armor, sword, bow and ring equip nothing, but stats
        /// are still rebuilt and true is returned.
        /// </summary>
        public bool equip(Item ritem, int idx = -1)
        {
            ItemDesc desc = ritem.ItemType.ItemDesc;
            WinShortcut wins = Gui.instance["winshortcut"] as WinShortcut;




            if (desc.item_type == (int)ItemType.type.armor)
            {
                // Armor switches the sprite to the dressed skin. Position is captured first and
                // set again after the sprite is re-initialised.
                int iequip = 0;
                float old_x = this.WX;
                float old_y = this.WY;


                string new_skin;
                new_skin = "character." + this.char_key;


                this.sprite.init(troll.Sprite.get_m(new_skin));
                this.sprite.set_default_animation("idle");
                this.set_worldpos(old_x, old_y);


                Item old_itm = this.item_equipped[iequip];
                this.item_equipped[iequip] = ritem;
                if (old_itm != null)
                {
                    this.bag.push(old_itm);
                    old_itm = null;
                }


                if (wins != null) wins.equip(ritem);
            }
            else if (desc.item_type == (int)ItemType.type.sword) {
                int iequip = 1;
                Item old_itm = this.item_equipped[iequip];
                this.item_equipped[iequip] = ritem;
                if (old_itm != null)
                {
                    this.bag.push(old_itm);
                    old_itm = null;
                }


                if (wins != null) wins.equip(ritem);
            }
            else if (desc.item_type == (int)ItemType.type.bow)
            {
                int iequip = 2;
                Item old_itm = this.item_equipped[iequip];
                this.item_equipped[iequip] = ritem;
                if (old_itm != null)
                {
                    this.bag.push(old_itm);
                    old_itm = null;
                }


                if (wins != null) wins.equip(ritem);
            }
            else if (desc.item_type == (int)ItemType.type.ring)
            {
                // A ring takes the first empty slot from 3 to 5. If all are full it replaces slot
                // 3, and a non-negative idx overrides either choice.
                int iequip = 3;

                // ring, find a slot
                for (int i = iequip; i < this.item_equipped.Length; i++)
                {
                    if (this.item_equipped[i] == null)
                    {
                        iequip = i;
                        break;
                    }
                }
                if (idx > -1) iequip = idx;


                Item old_itm = this.item_equipped[iequip];
                this.item_equipped[iequip] = ritem;
                if (old_itm != null)
                {
                    this.bag.push(old_itm);
                    old_itm = null;
                }


                if (wins != null) wins.equip(ritem, iequip);
            }


            this.calcul_me();


            return true;
        }

        /// <summary>
        /// Swords, bows and armor map to fixed slots, and armor also restores the unarmored skin.
        /// Any other type, rings included, relies on the caller's idx; a negative idx returns
        /// without changes.
        /// </summary>
        public void unequip(int itemtype, int idx = -1)
        {
            Item itm = null;



            if(itemtype == (int)ItemType.type.sword) idx = 1;
            else if (itemtype == (int)ItemType.type.bow) idx = 2;
            else if(itemtype == (int)ItemType.type.armor) {
                idx = 0;






                string new_skin = "character." + this.char_key + "_nude";
                float old_x = this.WX;
                float old_y = this.WY;


                this.sprite.init(troll.Sprite.get_m(new_skin));
                this.sprite.set_default_animation("idle");
                this.set_worldpos(old_x, old_y);


            }




            if (idx < 0) return;
            itm = this.item_equipped[idx];
            this.bag.push(itm);
            this.item_equipped[idx] = null;
            this.calcul_me();

        }

        public Item get_equipped(int idx)
        {
            return this.item_equipped[idx];
        }
        #endregion

        /// <summary>
        /// Cycles targets through monsters sorted by distance from the player, nearest first. A
        /// selection no longer in the list is dropped first. Direction 0 picks the remembered
        /// target if still present, otherwise the nearest. Directions -1 and 1 move to the previous
        /// or next monster, wrapping at the ends. Without a current selection they pick as
        /// direction 0 does. No monsters means no change.
        /// </summary>
        public void select_one_monster(int direction) {
            SortedList<int, TurnEntity> m_by_dist = Dungeon.instance.get_monsters_by_distance(
                CX, CY
            );

            TurnEntity[] m_array = m_by_dist.Values.ToArray<TurnEntity>();



            if (m_by_dist.Count == 0) return;
            TurnEntity orig = this.selected_entity;



            if (this.selected_entity != null)
                if(!m_by_dist.ContainsValue(this.selected_entity)) {
                    this.selected_entity.selected = false;
                    this.selected_entity = null;
                }



            switch (direction) {
                case 0:
                    if (this.old_selected_entity != null && m_by_dist.ContainsValue(this.old_selected_entity)) {
                        this.selected_entity = this.old_selected_entity;
                    }
                    else this.selected_entity = m_array[0];
                    break;

                case -1:
                    TurnEntity new_e = null;

                    if (this.selected_entity == null)
                        if (this.old_selected_entity != null && m_by_dist.ContainsValue(this.old_selected_entity)) {
                            this.selected_entity = this.old_selected_entity;
                        }
                        else this.selected_entity = m_array[0];
                    else {

                        for (int i = 0; i < m_array.Length; i++) {
                            if (m_array[i] == this.selected_entity) {
                                if (i > 0) new_e = m_array[i - 1];
                                else new_e = m_array[m_array.Length - 1];
                                break;
                            }
                        }
                        this.selected_entity = new_e;
                    }
                    break;


                case 1:
                    TurnEntity new_e2 = null;

                    if (this.selected_entity == null)
                        if (this.old_selected_entity != null && m_by_dist.ContainsValue(this.old_selected_entity)) {
                            this.selected_entity = this.old_selected_entity;
                        }
                        else this.selected_entity = m_array[0];
                    else {

                        for (int i = 0; i < m_array.Length; i++) {
                            if (m_array[i] == this.selected_entity) {
                                if (i < m_array.Length - 1) new_e2 = m_array[i + 1];
                                else new_e2 = m_array[0];
                                break;
                            }
                        }
                        this.selected_entity = new_e2;

                    }

                    break;

            }



            // The old highlight is cleared before the new one is set, so reselecting the same
            // monster leaves it highlighted.
            if (orig != null) orig.selected = false;
            if (this.selected_entity != null) this.selected_entity.selected = true;


        }

        /// <summary>
        /// With null, only the current highlight is removed.
        /// </summary>
        public void select_one_monster(TurnEntity entity) {
            if (this.selected_entity != null) this.selected_entity.selected = false;
            if (entity != null) {
                this.selected_entity = entity;
                this.selected_entity.selected = true;
            }
        }

        /// <summary>
        /// Picks the monster whose screen rectangle contains the point, checking the nearest first
        /// so it wins where sprites overlap. A miss removes the current highlight.
        /// </summary>
        public void select_one_monster(int mx, int my) {
            SortedList<int, TurnEntity> m_by_dist = Dungeon.instance.get_monsters_by_distance(
                CX, CY
            );


            TurnEntity new_e = null;
            foreach (TurnEntity e in m_by_dist.Values) {
                SpriteScaled spr = e.Sprite;
                if (mx >= spr.ScreenX && mx <= spr.ScreenR && my >= spr.ScreenY && my <= spr.ScreenB) {
                    new_e = e;
                    break;
                }
            }


            if (this.selected_entity != null) this.selected_entity.selected = false;
            if (new_e != null) {
                this.selected_entity = new_e;
                this.selected_entity.selected = true;
            }

        }

        private void Emitter_on_targettouched(TurnEntity entity, Cell from) {
            if (entity != null) entity.been_attacked(this, -1);
            next_turn();
        }

        /// <summary>
        /// Direct spells are cast with no target. Others need a living selected target. Returns
        /// whether the spell was cast.
        /// </summary>
        public bool cast(Spell spell) {
            if (!spell.direct_cast) {
                if (this.selected_entity != null && this.selected_entity["life"].Value > 0d) {
                    spell.cast(this, this.selected_entity);
                    return true;
                }
            }
            else {
                spell.cast(this, null);
                return true;
            }
            return false;
        }





        /// <summary>
        /// Only one recall mark exists: the previous mark is removed before the new one and its
        /// cell are stored.
        /// </summary>
        public void spell_set_mark(Cell mark, MarkTP marktp) {

            if (this.marktp != null) {
                this.marktp.remove();
            }

            this.marktp_cell = mark;
            this.marktp = marktp;

        }


        /// <summary>
        /// Starts the vanishing phase of a teleport to the mark, using the cell's Z as the floor
        /// id. spell_set_mark must have run first.
        /// </summary>
        public void spell_recall() {
            this.set_tp_mode(1, this.marktp_cell.Z, this.marktp_cell.X, this.marktp_cell.Y);
        }


        /// <summary>
        /// Sets the base radius of every player light, both the torch and the white light.
        /// </summary>
        public void spell_light(float radius) {
            foreach (Light light in this.lights) {
                light.BaseRayon = radius;
            }
        }
    }



}
