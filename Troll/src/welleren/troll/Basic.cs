/*
 * Base for drawable objects: it holds a visibility flag and a layer ID, and offers empty virtual
 * update, draw and release hooks, so a subclass overrides only the hooks it uses.
 */
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace welleren.troll
{
	public class Basic
	{
		public virtual bool Visible
		{
			get;
			set;
		}

		// WARNING: DO NOT CHANGE THIS ONCE OBJECT IS INSTANTIATED!!!
		public virtual int LayerID
		{
			get;
			set;
		}

		public Basic()
		{
			Visible = true;
			LayerID = 0;
		}

		public virtual void update()
		{

		}

		public virtual void draw()
		{

		}
		public virtual void draw(int x, int y)
		{

		}

		public virtual void draw(int x, int y, int w, int h)
		{

		}

		public virtual void release()
		{

		}
	}
}
