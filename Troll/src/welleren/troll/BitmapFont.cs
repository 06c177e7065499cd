/*
 * Renders text from a glyph sheet cut into a grid of cw by ch cells, where cell n draws character
 * start_at + n. The constructor reuses a registered texture when one exists, then detect_char
 * builds one sprite model per cell, trimmed to its rightmost used column and pre-multiplied by the
 * current scale. print turns each character into a scaled sprite placed by the pen, box and align,
 * and hands the batch to the sprite buffer. The pen x left behind lets successive print calls
 * continue a line, while printline returns to the x given to set and steps y by one cell.
 */
using Microsoft.Xna.Framework;



namespace welleren.troll
{
	public class BitmapFont
	{
		// character definitions
		TrollTexture texture = null;
		RectangleF[] char_rect = new RectangleF[256]; // texture region
		SpriteModel[] char_model = new SpriteModel[256];
		int start_at = 32; // the ascii we are looking for at texture start
		int space_char = 2;

		SpriteBuffer sprite_buffer = null;

		public bool text_limit = true;

		public float x = 0;
		public float y = 0;

		public float w = 0;
		public float h = 0;

		public Color color = Color.White;
		public int align = 0; // 0 - 2 = horizontal, 0 - 20 = vertical

		public int layer_id = 8;

		public bool linked_ui_scale = false;

		//internal state
		private float bx = 0;

		int cw = 8;
		int ch = 8;

		/// <summary>
		/// Scale the glyph models currently carry; print compares it with the active scale to know
		/// when to rescale them.
		/// </summary>
		int old_scale = Troll.scale;

		public BitmapFont(string name, string filename, SpriteBuffer sprite_buffer, int cw = 8, int ch = 8)
		{
			this.cw = cw;
			this.ch = ch;

			this.sprite_buffer = sprite_buffer;
			texture = TrollTexture.get(name);
			if (texture == null)
			{
				texture = new TrollTexture(name, filename);
			}

			detect_char();
		}

		// detect and fill it up
		private void detect_char()
		{
			// expensive one, will calculate AABB of each char, so we don't have boxcut
			byte[] data = texture.get_data();
			int pitch = texture.XNA.Width * 4;

			int th = texture.XNA.Height;
			int tw = texture.XNA.Width;

			int index = 0;

			for (int y = 0; y < th; y += ch)
			{
				for (int x = 0; x < tw; x += cw)
				{
					// search inside

					int max_x = -1;

					for (int b = 0; b < ch; b++)
					{
						for (int a = 0; a < cw; a++)
						{
							// A pixel counts as used when the first of its four bytes is nonzero;
							// the rightmost used column across all rows of the cell sets the glyph
							// width, so an empty cell gets width 0.
							int alpha = data[(y + b) * pitch + (a + x) * 4];
							if (alpha > 0 && a > max_x)
							{
								max_x = a;
							}
						}
					}

					// Cell 0 is character code 32 (space), which has no pixels, so it is forced to
					// width 2 before scaling.
					if (index == 0) max_x = 1;

					char_model[index] = new SpriteModel(texture, x, y, max_x + 1, ch);
					char_model[index].W *= Troll.scale;
					char_model[index].H *= Troll.scale;

					index++;
				}
			}
		}

		public void reset()
		{
			x = 0;
			y = 0;
			color = Color.White;
			align = 0;
		}

		public void set(float x, float y, float w, float h, int align, Color color)
		{
			this.bx = x;

			this.x = x;
			this.y = y;

			this.w = w;
			this.h = h;

			this.color = color;
			this.align = align;
		}

		public void set(float x, float y, int align, Color color)
		{
			this.set(x, y, 0, 0, align, color);
		}

		public void set(float x, float y, Color color)
		{
			this.set(x, y, 0, 0, 0, color);
		}

		public void set(Color color)
		{
			this.color = color;
		}

		public void set(float x, float y)
		{
			this.set(x, y, 0, 0, 0, Color.White);
		}

		public void print(string s)
		{
			int sc = Troll.scale;
			int uisc = Troll.scale;

			if (linked_ui_scale)
			{
				sc = Troll.uiscale;
				uisc = Troll.uiscale;
			}

			// scaling
			if (old_scale != sc)
			{
				foreach (SpriteModel s_model in char_model)
				{
					if (s_model == null) continue;

					s_model.W /= old_scale;
					s_model.H /= old_scale;

					s_model.W *= uisc;
					s_model.H *= uisc;
				}

				old_scale = sc;
			}

			// main print
			SpriteScaled[] chars = new SpriteScaled[s.Length];

			// x, y, w and h are kept in unscaled units and multiplied by the active scale only
			// here.
			float mx = x * sc;
			float bx = mx;

			float my = y * sc;

			float mw = w * sc;
			float mh = h * sc;

			float char_space = space_char * uisc;

			// E.g. align 21 gives horizontal 1 (centred within w) and vertical 2 (bottom of h).
			int add_x = align % 10;
			int add_y = align / 10;

			if (add_x > 0)
			{
				// measure already returns a scaled width, so it compares directly with mx.
				float w_size = this.measure(s);
				// do align stuffs
				switch (add_x)
				{
					case 1:
						mx = mx + (mw * 0.5f) - (w_size * 0.5f);
						break;
					case 2:
						mx = mx + mw - w_size;
						break;
				}

			}

			switch (add_y)
			{
				case 1:
					my = my + (mh * 0.5f) - (ch * uisc * 0.5f);
					break;
				case 2:
					my = my + mh - (ch * uisc);
					break;
			}

			for (int i = 0; i < chars.Length; i++)
			{
				int code = s[i];
				int i_model = code - start_at;
				SpriteModel s_model = char_model[i_model];
				var add_ = true;
				// With text_limit and a box width, glyphs outside the box are skipped and leave null
				// slots in chars, but the pen still advances past them.
				if (text_limit && mw > 0)
				{
					if (mx + s_model.W > bx + mw) add_ = false;
					if (mx + s_model.W < bx) add_ = false;
				}

				if (add_)
				{
					chars[i] = new SpriteScaled(s_model);
					if (linked_ui_scale)
					{
						chars[i].linked_ui_scale = true;
						chars[i].linked_scale = false;
						chars[i].scroll_linked = false;
					}
					chars[i].LayerID = layer_id;
					chars[i].set_xyzwh(mx, my, 0, s_model.W, s_model.H);
					chars[i].set_color(color);
					chars[i].virtual_bound = false; // unscalable :) hehehehe
				}

				mx += s_model.W + char_space;
			}

			// Store the pen back in unscaled units so the next print continues right after this
			// text.
			x = mx / sc;

			// add to sprite buffer

			this.sprite_buffer.add(chars);
		}

		/// <summary>
		/// Sums glyph widths plus one gap between neighbours, so an empty string yields minus one
		/// gap. With scalethis false only the gap is unscaled, since glyph widths already carry the
		/// scale.
		/// </summary>
		public float measure(string s, bool scalethis = true)
		{
			// get scale
			int csc = Troll.scale;
			int sc = csc;
			int uisc = csc;

			if (linked_ui_scale)
			{
				sc = Troll.uiscale;
				uisc = Troll.uiscale;
			}

			if (!scalethis)
			{
				sc = 1;
				uisc = sc;
			}

			// main print
			float w = 0;
			float char_space = space_char * uisc;

			for (int i = 0; i < s.Length; i++)
			{
				int code = s[i];
				int i_model = code - start_at;
				SpriteModel s_model = char_model[i_model];
				
				w += s_model.W + char_space;
			}

			w -= char_space;
			return w;
		}

		public void printline(string s)
		{
			x = bx;
			print(s);
			int add_y = align / 10;

			// Bottom-aligned text stacks upward; y moves by the unscaled cell height because print
			// applies the scale.
			if (add_y == 2)
			{
				y -= ch;
			}
			else
			{
				y += ch;
			}
		}

		/// <summary>
		/// Releases the texture loaded or looked up in the constructor.
		/// </summary>
		public void release()
		{
			texture.release();
			texture = null;
		}
	}
}
