// RenderTarget: an off-screen surface to draw into, then use as a texture or draw as a quad.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll
{
    /// <summary>
    /// begin() binds and clears the target, end() puts back the previous target. The projection
    /// maps target pixels, (0,0) top left.
    /// </summary>
    public class RenderTarget
    {
        private RenderTarget2D target = null;
        private Shader shader = null;
        private RenderTargetBinding[] previous = null;

        //quad drawn by draw(), placed with set_dest
        private VertexPositionColorTexture[] quad = new VertexPositionColorTexture[4];
        private static int[] quad_indices = new int[] { 0, 1, 2, 2, 3, 0 };

        public Color clear_color = Color.Black;
        public Matrix projection;
        public bool light_mode = false; //drawn as a light map (Troll.blend_light_final)

        public RenderTarget2D Texture { get { return target; } }

        public RenderTarget(int w, int h, Shader shader)
        {
            this.shader = shader;
            target = new RenderTarget2D(Troll.device, w, h, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            projection = Matrix.CreateOrthographicOffCenter(0, w, h, 0, -1, 1);

            quad[0].TextureCoordinate = new Vector2(0, 0);
            quad[1].TextureCoordinate = new Vector2(1, 0);
            quad[2].TextureCoordinate = new Vector2(1, 1);
            quad[3].TextureCoordinate = new Vector2(0, 1);
            for (int i = 0; i < 4; i++)
                quad[i].Color = Color.White;

            set_dest(0, 0, w, h);
        }

        public void set_dest(int x, int y, int w, int h)
        {
            // Corner order is top-left, top-right, bottom-right, bottom-left, as in Sprite.
            quad[0].Position = new Vector3(x, y, 0);
            quad[1].Position = new Vector3(x + w, y, 0);
            quad[2].Position = new Vector3(x + w, y + h, 0);
            quad[3].Position = new Vector3(x, y + h, 0);
        }

        public void begin()
        {
            previous = Troll.device.GetRenderTargets();
            Troll.device.SetRenderTarget(target);
            Troll.device.Clear(clear_color);
        }

        public void end()
        {
            // An empty binding list puts back the window.
            Troll.device.SetRenderTargets(previous);
            previous = null;
        }

        public void draw(Matrix projection)
        {
            if (light_mode)
                Troll.device.BlendState = Troll.blend_light_final;
            else
                Troll.device.BlendState = BlendState.Opaque;

            shader.begin();
            shader.effect.Parameters["xProjection"].SetValue(projection);
            shader.effect.Parameters["xTexture"].SetValue(target);
            shader.apply_pass(0);

            Troll.device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, quad, 0, 4, quad_indices, 0, 2);
        }

        public void release()
        {
            target.Dispose();
        }
    }
}
