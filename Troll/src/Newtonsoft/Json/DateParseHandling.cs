/*
 * Three parse choices; None is 0, so default(DateParseHandling) is None.
 */
namespace Newtonsoft.Json
{
	public enum DateParseHandling
	{
		None,
		DateTime,
		DateTimeOffset
	}
}
