/*
 * Empty class with only a parameterless constructor; it holds no state.
 */
using welleren.soulsrescue.roguelike.zone;

namespace welleren.soulsrescue.roguelike.life
{
    class BlockEvent
    {
        public BlockEvent()
        {
        }
    }
    
}
