/*
 * Base for scaled sprites that react to interaction, holding a read-only state, an optional cell
 * and info text.
 */
using System.Linq;
using welleren.troll;
using welleren.soulsrescue.roguelike.zone;
namespace welleren.soulsrescue.roguelike
{
    class Interactive : SpriteScaled
    {
        public int State {get { return state; }}
        public bool local_event = false;
        protected int state = 0;
        protected Cell cell = null;
        public string info = "";
        public Interactive() : base() { }
        /// <summary>
        /// Binds the sprite to the cell it was created from; the constructors without a cell leave
        /// it null.
        /// </summary>
        public Interactive(SpriteModel model, Cell from) : base(model) { cell = from; }
        public Interactive(SpriteModel model) : base(model) { }
        public Interactive(Cell from) : base() { cell = from; }
        /// <summary>
        /// All four hooks are empty, so a subclass reacts only to the kinds it overrides.
        /// </summary>
        public virtual void entity_interact_by_move() { }
        public virtual void entity_interact_by_bump() { }
        public virtual void entity_interact_by_actionkey() { }
        public virtual void entity_interact_by_input() { }
        public static bool play_sound = true;
    }
}
