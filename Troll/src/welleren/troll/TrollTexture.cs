/*
 * Wraps an XNA Texture2D and keeps a static registry by name, filled only by the file and stream
 * constructors through init; the other constructors leave their texture unregistered. The width
 * and height constructor also keeps a CPU-side byte copy that set_data updates along with the GPU
 * texture. release_all disposes and forgets the registered textures.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll
{
    public class TrollTexture
    {
		public static TrollTexture get(string name)
		{
			// Returns null for an unknown name rather than throwing.
			if (TrollTexture.textures.ContainsKey(name)) return TrollTexture.textures[name];
			return null;
		}

		public static void release_all()
		{
			foreach (TrollTexture texture in TrollTexture.textures.Values) texture.release();
			TrollTexture.textures.Clear();
		}

		private static SortedDictionary<string, TrollTexture> textures = new SortedDictionary<string, TrollTexture>();

        // ----------------------------------------------------------------------------------

		private Texture2D				xna_texture = null;
		private string					name = "";

		public Texture2D XNA { get { return this.xna_texture; } }

		private byte[]					data = null;
		private bool					use_local_data = false;

		public TrollTexture(string name) 
		{ 
				
		}

		public TrollTexture(string name, string filename)
		{			
			// A .png name, in any letter case, is read straight from disk relative to the working
			// directory; any other name goes through the content pipeline.
			if (System.IO.Path.GetExtension(filename.ToLower()) == ".png")
			{
				using (System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
					xna_texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(Troll.device, stream);
			}
			else
			{
				xna_texture = TrollGame.instance.Content.Load<Texture2D>(filename);
			}

			init(name);
		}

		public TrollTexture(string name, System.IO.Stream stream)
		{
			if (Troll.device != null) 
				System.Console.WriteLine(Troll.device + "  " + stream.Length);
			else System.Console.WriteLine("no device  " +stream.Length);

			// Needs Troll.device to exist.
			xna_texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(Troll.device, stream);
			init(name);
		}

		public TrollTexture(Texture2D xna_texture)
		{
			this.xna_texture = xna_texture;
		}

		public TrollTexture(int w, int h)
		{			
			this.xna_texture = new Texture2D(Troll.device, w, h);
			// Four bytes per pixel: 16 by 8 gives 512 bytes.
			this.data = new byte[w * h * 4];
			this.use_local_data = true;
		}

		public byte[] get_data()
		{
			// In local mode the stored array itself is returned, so changes to it do not reach the
			// GPU texture until set_data is called.
			if (this.use_local_data) return this.data;
	
			byte[] ba = new byte[this.xna_texture.Height * this.xna_texture.Width * 4];
			this.xna_texture.GetData<byte>(ba);
			return ba;
		}

		public void set_data(byte[] data)
		{
			if (!use_local_data) this.xna_texture.SetData<byte>(data);
			else
			{
				// Keeps the caller's array rather than copying it.
				this.data = data;
				this.xna_texture.SetData<byte>(data);
			}
		}

		public void set_data(uint[] data)
		{
			if (!use_local_data) this.xna_texture.SetData<uint>(data);
			else
			{ 
				// The local copy takes the same 4 bytes per pixel.
				System.Buffer.BlockCopy(data, 0, this.data, 0, data.Length * 4);
				this.xna_texture.SetData<uint>(data);
			}
		}

		public void save(string filename)
		{
			System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
			this.XNA.SaveAsPng(stream, this.XNA.Width, this.XNA.Height);
			stream.Close();
		}

		public static void savePNG(string filename, Texture2D tex)
		{
			byte[] cbData = new byte[tex.Width * tex.Height * 4];
			tex.GetData<byte>(cbData);

			// Sets the fourth byte of each pixel, the alpha in the default Color format, to 255,
			// and writes that back into tex, so the texture itself stays opaque after saving.
			for (int i = 0; i < cbData.Length; i += 4) cbData[i + 3] = 255;

			tex.SetData<byte>(cbData);

			System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
			tex.SaveAsPng(stream, tex.Width, tex.Height);
			stream.Close();
		}

		private void init(string name)
		{
			this.name = name;
			// A duplicate name throws ArgumentException.
			TrollTexture.textures.Add(name, this);
		}

		public void release()
		{
			this.xna_texture.Dispose();
		}		
    }
}
