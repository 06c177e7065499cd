// A float rectangle: texture regions, uv regions and control bounds.
using Microsoft.Xna.Framework;

namespace welleren.troll
{
	public class RectangleF
	{
		public float X = 0;
		public float Y = 0;
		public float Width = 0;
		public float Height = 0;

		public RectangleF() { }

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
