/*
 * Models a treasure chest that starts closed and blocking, and when first bumped opens, stops
 * blocking and drops generated loot on its own cell. The constructor picks the loot table key
 * once, from the floor index. change_state uses that key with the same floor index to roll the
 * items.
 */
using System.Collections.Generic;
using welleren.soulsrescue.roguelike.item;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class Chest : Interactive
    {
        public Chest(SpriteModel model, Cell from, int floor_id)
            : base(model, from)
        {
            state = 0;
            block = true;
            set_default_animation("close");
            this.floor_id = floor_id;
            // Only the first entry of lootpack_key is ever read, so this single key decides the
            // loot.
            lootpack_key.Add(Dungeon.loot_chest[floor_id]);            
        }

        List<string> lootpack_key = new List<string>();

        int floor_id = 0;
        public void change_state(int state)
        {
            this.state = state;

            if (state == 0)
            {
                set_animation("close");
                block = true;
            }
            else  if (state == 1)
            {
                set_animation("open");
                if (play_sound) SoundLibrary.play("chest");
                block = false;

                if (Dungeon.instance != null && Dungeon.instance.CurrentFloor != null)
                {
                    // make_loot receives floor_id and floor_id + 2, so a chest on floor 3 passes 3
                    // and 5. The drop happens only when a dungeon and current floor exist.
                    List<Item> list = ItemType.make_loot(lootpack_key[0], floor_id, floor_id + 2);
                    if (list != null)
                    {
                        Cell c = Dungeon.instance.CurrentFloor[cell.X, cell.Y];
                        foreach (Item i in list)
                            c.add_sprite(i, 3);
                    }

                }
            }
        }


        public override void entity_interact_by_bump()
        {
            // Only a closed chest reacts, so repeated bumps never drop loot again.
            if (state == 0) change_state(1);
        }
    }
}
