/*
 * A breakable shelf that blocks its cell until bumped. Then it plays its "destroyed" animation,
 * stops blocking and drops loot onto its own cell. The loot is rolled from the floor's shelf loot
 * key, chosen once in the constructor. It follows the same open-once pattern as the chest.
 */
using System.Collections.Generic;
using welleren.soulsrescue.roguelike.item;
using welleren.troll;

namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class Shelf : Interactive
    {
        public Shelf(SpriteModel model, Cell from, int floor_id)
            : base(model, from)
        {
            state = 0;
            block = true;
            set_default_animation("normal");
            this.floor_id = floor_id;
            lootpack_key.Add(Dungeon.loot_shelf[floor_id]);
        }

        List<string> lootpack_key = new List<string>();

        int floor_id = 0;
        public void change_state(int state)
        {
            this.state = state;

            if (state == 0)
            {
                set_animation("normal");
                block = true;
            }
            else  if (state == 1)
            {
                set_animation("destroyed");
                if (play_sound) SoundLibrary.play("destroy_wood1", .1f);
                block = false;

                if (Dungeon.instance != null && Dungeon.instance.CurrentFloor != null)
                {
                    // make_loot receives floor_id and floor_id + 2, for example 1 and 3 on floor
                    // 1. Nothing is dropped when it returns null or when there is no current
                    // floor.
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
            // Only an intact shelf can be broken, so bumping drops loot at most once.
            if (state == 0) change_state(1);
        }
    }
}
