/*
 * Four array merge choices numbered 0 to 3, with Concat as zero.
 */
namespace Newtonsoft.Json.Linq
{
	public enum MergeArrayHandling
	{
		Concat,
		Union,
		Replace,
		Merge
	}
}
