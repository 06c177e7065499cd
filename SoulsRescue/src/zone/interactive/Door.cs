/*
 * Represents a door placed on a map cell that can be locked with one of three kinds of key and
 * toggled open or closed by bumping or by the action key. The constructor picks a vertical or
 * horizontal sprite from the floor's sprite set. It registers the door and a separate border
 * sprite on the cell, and the update overrides keep that border animated along with the door.
 * change_state handles the key check, animation and sound. After a successful change it asks the
 * current floor to refresh discovery.
 */
using System.Collections.Generic;
using welleren.troll;
using welleren.soulsrescue.roguelike.life;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class Door : Interactive
    {
        public List<RoomGen> rooms = new List<RoomGen>();
        SpriteScaled border = null;
        bool vertical = false;
        /// <summary>
        /// key_type indexes keyname and keyid: 0 means unlocked, and 1 to 3 require the matching
        /// key item.
        /// </summary>
        public int key_type = 0; // islocked
        static string[] keyname = new string[] { "", "a copper key", "a silver key", "a golden key" };
        static string[] keyid = new string[] { "", "keycopper00", "keysilver00", "keygold00" };
        public bool Opened
        {
            // state is 0 when closed and 1 when open. Opened is true for any state other than 0.
            get { if (state == 0) return false; else return true; }
        }

        /// <summary>
        /// True for every state other than 1.
        /// </summary>
        public bool Closed
        {
            get { if (state == 1) return false; else return true; }
        }

        public bool Vertical
        {
            get { return vertical; }
        }

        public Door(Cell from, MapBase floor)
            : base(from)
        {
            vertical = true;
            // The door is horizontal only when neighbor index 1 exists and is floor; otherwise it
            // stays vertical.
            if (from.neighbors[1] != null && from.neighbors[1].floor)
                vertical = false;

            if (vertical)
            {
                init(Sprite.get_m(floor.SpriteName + ".door01_v"));
                // A vertical door is drawn one cell higher (16 pixels up, plus 1), and its sort
                // offset is lowered by 16 to match.
                set_world_xy(from.X * 16, from.Y * 16 - 16 + 1);
                offset_sort -= 16;

                border = new SpriteScaled(floor.SpriteName + ".doorborder_v");
                border.set_world_xy(from.X * 16, from.Y * 16 - 16 + 1);
                // The door goes on layer 5 and its border on layer 6 of the same cell.
                from.add_sprite(this, 5, 0, false);
                from.add_sprite(border, 6, 0, false);
            }
            else
            {
                init(Sprite.get_m(floor.SpriteName + ".door01_h"));
                set_world_xy(from.X * 16 - 8, from.Y * 16 - 14);

                border = new SpriteScaled(floor.SpriteName + ".doorborder_h");
                border.set_world_xy(from.X * 16 - 8, from.Y * 16 - 14);
                from.add_sprite(this, 5, 0, false);
                from.add_sprite(border, 6, 0, false);
            }
            
            state = 0;
        }

        public override void update()
        {
            border.update();
            base.update();
        }

        public override void update_all()
        {
            border.update_all();
            base.update_all();
        }

        public void change_state(int state, bool update_discovered = true)
        {
            bool changed = false;

            if (state == 0)
            {
                set_animation("close", false, false);
                // update_discovered only gates the sound here; the discovery refresh below runs
                // whenever the change succeeds.
                if (update_discovered)
                {
                    if (play_sound) SoundLibrary.play("doorclose");
                }

                changed = true;
            }
            else if (state == 1)
            {
                if (key_type != 0) // need key
                {
                    Player p = Player.instance;
                    // A successful unlock consumes one matching key from the player's bag and
                    // clears key_type, so every later open needs no key.
                    if (p.Bag.get_qty(keyid[key_type]) > 0)
                    {
                        p.Bag.remove(keyid[key_type], 1);

                        changed = true;
                        Log.print("You use " + keyname[key_type]);
                        key_type = 0;
                    }
                    else
                    {
                        // A failed unlock leaves state unchanged, so the door stays closed.
                        Log.print("█|c|FF0000█You need " + keyname[key_type], true);
                    }
                }
                else
                    changed = true;

                if (changed)
                {
                    set_animation("open", true, false);
                    if (update_discovered)
                    {
                        if (play_sound) SoundLibrary.play("dooropen");
                    }
                }
            }

            if (changed)
            {
                this.state = state;
                // Discovery uses the room ids of the player's current cell, not those of the
                // door's cell.
                Cell from = Dungeon.instance[Player.instance.CX, Player.instance.CY];
                Dungeon.instance.CurrentFloor.discovered(from.broom_id);
            }
        }

        /// <summary>
        /// Both interactions toggle between closed and open; any other state value is ignored.
        /// </summary>
        public override void entity_interact_by_actionkey()
        {
            if (state == 0) change_state(1);
            else if (state == 1) change_state(0);
        }

        public override void entity_interact_by_bump()
        {   
            if (state == 0) change_state(1);
            else if (state == 1) change_state(0);
        }
    }
}
