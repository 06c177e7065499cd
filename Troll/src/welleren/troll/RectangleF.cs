// A float rectangle: texture regions, uv regions and control bounds. A value, so a sprite with
// no model still has an empty uv.
using Microsoft.Xna.Framework;

namespace welleren.troll
{
	public struct RectangleF
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;

		public RectangleF(float x, float y, float w, float h)
		{
			X = x; Y = y; Width = w; Height = h;
		}

		public float Left { get { return X; } }
		public float Top { get { return Y; } }

		// Corners, for texture coordinates.
		public Vector2 LeftTop { get { return new Vector2(X, Y); } }
		public Vector2 RightTop { get { return new Vector2(X + Width, Y); } }
		public Vector2 RightBottom { get { return new Vector2(X + Width, Y + Height); } }
		public Vector2 LeftBottom { get { return new Vector2(X, Y + Height); } }
	}
}
