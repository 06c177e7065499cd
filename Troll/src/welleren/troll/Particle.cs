// Particle: one element of an Emitter, a coloured quad or triangle that its subclass moves.
using System;
using Microsoft.Xna.Framework;

namespace welleren.troll
{
    /// <summary>
    /// position is in world units, centre of the particle; size is its width; angle turns it, in
    /// degrees; r, g, b, a are 0 to 1. A particle with life at or below 0 counts as dead.
    /// </summary>
    public class Particle
    {
        //cos and sin tables by tenth of a degree, index 0 to 3600
        public static float[] cos = new float[3601];
        public static float[] sin = new float[3601];

        static Particle()
        {
            for (int i = 0; i <= 3600; i++)
            {
                double rad = i / 10.0 * Math.PI / 180.0;
                cos[i] = (float)Math.Cos(rad);
                sin[i] = (float)Math.Sin(rad);
            }
        }

        public Emitter emitter = null;
        public int vertex_id = 0; //index in the emitter

        public Vector3 position;
        public Vector3 position_base; //emitter position, set by Emitter.reset and set_world_xy

        public float life = 0;
        public float max_life = 0;
        public float size = 1;
        public float speed = 0;
        public float angle = 0;

        public float r = 1;
        public float g = 1;
        public float b = 1;
        public float a = 1;

        public Particle(Emitter emitter, int vertex_id)
        {
            this.emitter = emitter;
            this.vertex_id = vertex_id;
        }

        public virtual void init()
        {

        }

        public virtual void reset()
        {
            init();
        }

        //called each frame by the emitter of a scene
        public virtual void update()
        {

        }

        //called each frame by the emitter of a gui control
        public virtual void update_ui()
        {

        }
    }
}
