/*
 * Holds ten shared scroll offsets, picked per layer, that Sprite adds to the draw position of
 * scroll-linked sprites.
 */
using Microsoft.Xna.Framework;

namespace welleren.troll
{    
    public class Scrolling
    {
        public static Vector3[] scrolls = new Vector3[10];

        public Scrolling(){            
        }
    }
}
