/*
 * Four zone outcomes: Unspecified 0, then Utc, LocalWestOfUtc and LocalEastOfUtc.
 */
namespace Newtonsoft.Json.Utilities
{
	internal enum ParserTimeZone
	{
		Unspecified,
		Utc,
		LocalWestOfUtc,
		LocalEastOfUtc
	}
}
