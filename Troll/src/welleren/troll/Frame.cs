/*
 * Holds one animation cell as a pixel source rectangle. When built from a texture, it also holds
 * that rectangle divided by the texture's size, for use as shader texture coordinates.
 */
using Microsoft.Xna.Framework;

namespace welleren.troll
{
    public class Frame
    {
        public RectangleF src = new RectangleF();
        public RectangleF src_uv = new RectangleF();

        public Frame(int x = 0, int y = 0, int w = 0, int h = 0)
        {
            src.X = x;
            src.Y = y;
            src.Width = w;
            src.Height = h;
        }

        public Frame(TrollTexture texture, int x = 0, int y = 0, int w = 0, int h = 0)
        {
            src.X = x;
            src.Y = y;
            src.Width = w;
            src.Height = h;

            int uv_w = texture.XNA.Width;
            int uv_h = texture.XNA.Height;
            // Example: x 64 and w 32 on a 256-pixel-wide texture give a u of 0.25 and a width of
            // 0.125.
            src_uv.X = (float)x / uv_w;
            src_uv.Y = (float)y / uv_h;
            src_uv.Width = (float)w / uv_w;
            src_uv.Height = (float)h / uv_h;
        }
    }
}
