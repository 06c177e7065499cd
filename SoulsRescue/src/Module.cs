// Sprite layers of the game view by name.
namespace welleren.soulsrescue.roguelike
{
    class Module
    {
        // 5 is the sorted layer of walls and creatures; 8 lies over every dungeon layer and under
        // the selection marker (9).
        public enum LayerID { player = 5, dungeon_over = 8 }
    }
}
