/*
 * Flags enum where Ignore is 0, so Merge is the only set bit.
 */
using System;

namespace Newtonsoft.Json.Linq
{
	[Flags]
	public enum MergeNullValueHandling
	{
		Ignore = 0,
		Merge = 1
	}
}
