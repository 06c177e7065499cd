// Scene2D: a scene drawing its sprites through one SpriteBuffer with a window-pixel projection.
using Microsoft.Xna.Framework;

namespace welleren.troll
{
    /// <summary>
    /// The projection maps window pixels, (0,0) top left; scaled sprites apply Troll.scale
    /// themselves.
    /// </summary>
    public class Scene2D : Scene
    {
        protected SpriteBuffer sb = null;
        protected Matrix projection;

        public Scene2D()
        {
            sb = new SpriteBuffer(10000);
            sb.set_shader(Troll.shader_2DBasic);
            recalcul_projection();
        }

        /// <summary>
        /// Call after a window size change.
        /// </summary>
        public void recalcul_projection()
        {
            projection = Matrix.CreateOrthographicOffCenter(0, Troll.param.WindowsWidth, Troll.param.WindowsHeight, 0, -1, 1);
            sb.set_projection(projection);
        }

        public override void draw()
        {
            sb.draw();
        }

        public override void release()
        {
            sb.release();
            base.release();
        }
    }
}
