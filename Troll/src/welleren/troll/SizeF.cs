// A float size: width and height.
namespace welleren.troll
{
	public class SizeF
	{
		public float w = 0;
		public float h = 0;

		public SizeF(float w, float h)
		{
			this.w = w; this.h = h;
		}
	}
}
