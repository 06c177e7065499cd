/*
 * A stair entity that records its direction, flags its cell as holding an up or down stair and
 * sets the info text. The action key switches the game to mode 1 for a down stair or mode 2 for an
 * up stair, then plays the stairs sound.
 */
using welleren.troll;


namespace welleren.soulsrescue.roguelike.zone.interactive
{
    class Stair : Interactive
    {
        bool up = false;
        public bool GoUp
        {
            get { return up; }
        }

        public Stair(SpriteModel model, bool up, Cell from) : base(model, from)
        {
            local_event = true;
            this.up = up;
            if (up)
            {
                info = "Press action key to go up.";
                from.any_stair_up = true;
            }
            else
            {
                info = "Press action key to go down.";
                from.any_stair_down = true;
            }

        }

        public override void entity_interact_by_actionkey()
        {
            if (!up) SceneGame.instance.change_mode(1);
            else if (up) SceneGame.instance.change_mode(2);
            SoundLibrary.play("stairs");
        }
    }
}
