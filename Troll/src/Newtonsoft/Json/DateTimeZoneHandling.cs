/*
 * Four zone choices numbered 0 to 3, with Local as the zero default.
 */
namespace Newtonsoft.Json
{
	public enum DateTimeZoneHandling
	{
		Local,
		Utc,
		Unspecified,
		RoundtripKind
	}
}
