/*
 * Holds effects built from compiled effect bytes and keeps each one in a static registry by name.
 * Both constructors end in init, which creates the Effect on Troll.device, so the device must
 * exist first. init also registers the shader, so a second shader with the same name throws
 * ArgumentException. To draw, call begin to pick the first technique, then apply_pass for each
 * pass index.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace welleren.troll
{
    public class Shader
    {
		public static Shader get(string name)
		{
			return Shader.shaders[name];
		}

		public static void release_all()
		{
			// Disposes every effect but keeps the entries, so get still returns them afterwards.
			foreach (Shader tshader in Shader.shaders.Values) tshader.release(); 
		}

		private static SortedDictionary<string, Shader> shaders = new SortedDictionary<string, Shader >();

		// ----------------------------------------------------------------------------------

		private byte[] data = null;
		public Effect effect = null;
		private string name = "";

		public Shader(string name, byte[] data)
		{
			this.name = name;
			this.data = new byte[data.Length];
			Buffer.BlockCopy(data, 0, this.data, 0, data.Length);
			this.init();
		}

		public Shader(string name, string filename)
		{
			this.name = name;

			this.data = System.IO.File.ReadAllBytes(Troll.path_res + "shader/" + filename);
			this.init();
		}

		private void init()
		{
			this.effect = new Effect(Troll.device, this.data);
			Shader.shaders.Add(this.name, this);
		}

		public void begin()
		{
			this.effect.CurrentTechnique = this.effect.Techniques[0];
		}

		public void apply_pass(int id)
		{
			EffectPass pass = this.effect.CurrentTechnique.Passes[id];
			pass.Apply();
		}

		public void release()
		{
			this.effect.Dispose();
		}

		public void debug_show_techniques()
		{
			string prefix = this.name + " Technique : ";
			foreach (EffectTechnique t in this.effect.Techniques) System.Diagnostics.Debug.Print(prefix + t.Name);
		}
    }
}
