// A float point; a class, so null means no point.
namespace welleren.troll
{
	public class PointF
	{
		public float x = 0;
		public float y = 0;

		public PointF(float x, float y)
		{
			this.x = x; this.y = y;
		}
	}
}
