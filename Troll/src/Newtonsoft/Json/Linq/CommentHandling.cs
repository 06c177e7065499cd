/*
 * Two choices, Ignore at 0 and Load at 1; an unset value means Ignore.
 */
namespace Newtonsoft.Json.Linq
{
	public enum CommentHandling
	{
		Ignore,
		Load
	}
}
