// Emitter: a particle system placed like a sprite; its particles are drawn as coloured shapes.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll
{
    /// <summary>
    /// Holds count particles made by the init function, each drawn with vcount vertices (3 for a
    /// triangle, 4 for a quad). state is for the particles: 0 running, 1 ending. When every
    /// particle is dead, on_finished fires once, and the emitter is removed if RemoveWhenFinished.
    /// </summary>
    public class Emitter : Sprite
    {
        public delegate void d_init_particle(Emitter emitter, Particle[] p);
        public delegate void d_finished(Emitter emitter);
        public event d_finished on_finished = null;

        //white texel for the textured 2D shader
        private static Texture2D white = null;
        //corners around the particle centre, in the Sprite order
        private static float[] quad_corners = new float[] { -1, -1, 1, -1, 1, 1, -1, 1 };
        private static float[] triangle_corners = new float[] { -1, -1, 1, -1, -1, 1 };

        public Random rnd = new Random();
        public int state = 0;
        public int count = 0;
        public Particle[] particles = null;
        private int vcount = 4;

        public Vector3 position;
        public float start_x = 0;
        public float start_y = 0;
        public float dx = 0;
        public float dy = 0;
        public float max_distance = 0;

        private bool remove_when_finished = false;
        public bool RemoveWhenFinished { get { return remove_when_finished; } set { remove_when_finished = value; } }
        private bool finished = false;

        private VertexPositionColorTexture[] vertices = null;
        private int[] indices = null;

        //the sprite blend state
        public BlendState bs { get { return blend_state; } set { blend_state = value; } }
        public BlendState blend { get { return blend_state; } set { blend_state = value; } }

        public bool AllDead {
            get {
                for (int i = 0; i < count; i++)
                    if (particles[i].life > 0)
                        return false;
                return true;
            }
        }

        public Emitter(int count, d_init_particle init_func, int layer_id, int vcount)
        {
            this.count = count;
            this.vcount = vcount;
            LayerID = layer_id;
            linked_scale = true;

            particles = new Particle[count];
            init_func(this, particles);

            vertices = new VertexPositionColorTexture[count * vcount];
            // A fan per particle: 0,1,2 for a triangle, 0,1,2 and 0,2,3 for a quad.
            int tri = vcount - 2;
            indices = new int[count * tri * 3];
            for (int i = 0; i < count; i++)
            {
                for (int k = 0; k < tri; k++)
                {
                    int ii = (i * tri + k) * 3;
                    indices[ii] = i * vcount;
                    indices[ii + 1] = i * vcount + k + 1;
                    indices[ii + 2] = i * vcount + k + 2;
                }
            }

            if (white == null)
            {
                white = new Texture2D(Troll.device, 1, 1);
                white.SetData(new Color[] { Color.White });
            }
        }

        /// <summary>
        /// Restarts every particle from the emitter position; state is left as it is.
        /// </summary>
        public void reset()
        {
            finished = false;
            for (int i = 0; i < count; i++)
            {
                particles[i].position_base = position;
                particles[i].reset();
            }
        }

        public override void set_world_xy(float x, float y)
        {
            set_world_xy(x, y, true);
        }

        /// <summary>
        /// With move_base false the particles keep their old position_base.
        /// </summary>
        public void set_world_xy(float x, float y, bool move_base)
        {
            position.X = x;
            position.Y = y;
            base.set_world_xyz(x, y, position.Z);

            if (move_base)
            {
                for (int i = 0; i < count; i++)
                    particles[i].position_base = position;
            }
        }

        public override void update()
        {
            base.update();
            // position is public and may be written directly, so the sprite follows it here.
            world_position = position;

            for (int i = 0; i < count; i++)
                particles[i].update();

            check_finished();
        }

        /// <summary>
        /// Update for an emitter drawn by the gui: ui scale and no scrolling.
        /// </summary>
        public void update_ui()
        {
            linked_scale = false;
            linked_ui_scale = true;
            scroll_linked = false;
            world_position = position;

            for (int i = 0; i < count; i++)
                particles[i].update_ui();

            check_finished();
            update_screen_position();
        }

        private void check_finished()
        {
            if (finished || !AllDead)
                return;

            finished = true;
            if (on_finished != null)
                on_finished(this);
            if (remove_when_finished)
                remove_me = true;
        }

        public void draw(Matrix projection)
        {
            draw_particles(projection, blend_state);
        }

        //light pass: the particles add their light whatever the emitter's blend (one faded to black adds none)
        public void draw_opaque(Matrix projection)
        {
            draw_particles(projection, BlendState.Additive);
        }

        private void draw_particles(Matrix projection, BlendState blend_state)
        {
            build_vertices();

            Troll.device.BlendState = blend_state;

            Shader shader = Troll.shader_2DBasic;
            shader.begin();
            shader.effect.Parameters["xProjection"].SetValue(projection);
            shader.effect.Parameters["xTexture"].SetValue(white);
            shader.apply_pass(0);

            Troll.device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
        }

        /// <summary>
        /// Screen position is (particle position + sprite offsets and scrolling) times the scale,
        /// as for the sprite itself (see update_screen_position).
        /// </summary>
        private void build_vertices()
        {
            int multiplier = 1;
            if (linked_scale)
                multiplier = Troll.scale;
            else if (linked_ui_scale)
                multiplier = Troll.uiscale;

            float ox = draw_position.X - world_position.X;
            float oy = draw_position.Y - world_position.Y;
            float[] corners = (vcount == 3) ? triangle_corners : quad_corners;

            for (int i = 0; i < count; i++)
            {
                Particle p = particles[i];
                Color c = new Color(p.r, p.g, p.b, p.a);

                float cx = (p.position.X + ox) * multiplier;
                float cy = (p.position.Y + oy) * multiplier;
                float half = p.size * 0.5f * multiplier;
                float rad = MathHelper.ToRadians(p.angle);
                float ca = (float)Math.Cos(rad) * half;
                float sa = (float)Math.Sin(rad) * half;

                int v = i * vcount;
                for (int k = 0; k < vcount; k++)
                {
                    float ux = corners[k * 2];
                    float uy = corners[k * 2 + 1];
                    vertices[v + k].Position.X = cx + ux * ca - uy * sa;
                    vertices[v + k].Position.Y = cy + ux * sa + uy * ca;
                    vertices[v + k].Position.Z = 0;
                    vertices[v + k].Color = c;
                }
            }
        }
    }
}
