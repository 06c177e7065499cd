/*
 * Describes one sprite as a rectangle on a texture, kept both in pixels and as UV fractions of the
 * texture size, plus its named animations.
 */
using System.Xml.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll
{
    public class SpriteModel
    {
		private TrollTexture	texture = null;
		private RectangleF		src = new RectangleF();
		private RectangleF		src_uv = new RectangleF();

		public TrollTexture Texture	{ get { return this.texture; } }

		/// <summary>
		/// Setting W or H changes only the pixel rectangle; the UV rectangle keeps its constructor
		/// values.
		/// </summary>
		public float W { get { return this.src.Width; } set { this.src.Width = value; } }
		public float H { get { return this.src.Height; } set { this.src.Height = value; } }

		private Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

		public Dictionary<string, Animation> Animations { get { return this.animations; } }

		public SpriteModel(TrollTexture texture, int x, int y, int w, int h)
		{
			this.texture = texture;
			this.src.X = x;
			this.src.Y = y;
			this.src.Width = w;
			this.src.Height = h;

			int tw = texture.XNA.Width;
			int th = texture.XNA.Height;

			// Example: x = 32 and w = 16 on a 256 pixel wide texture give a UV X of 0.125 and a
			// width of 0.0625.
			this.src_uv.X = (float)x / (float)tw;
			this.src_uv.Y = (float)y / (float)th;
			this.src_uv.Width = (float)w / (float)tw;
			this.src_uv.Height = (float)h / (float)th;
		}

		public RectangleF get_src() { return this.src; }
		public RectangleF get_src_uv() { return this.src_uv; }

		/// <summary>
		/// Both overloads throw on a key already present.
		/// </summary>
		public void add_animations(Animation animation, string key)		{ this.animations.Add(key, animation); }
		public void add_animations(Animation animation)					{ this.animations.Add(animation.name, animation); }
    }
}
