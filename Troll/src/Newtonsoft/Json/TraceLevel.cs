/*
 * Five levels ordered from Off at 0 up to Verbose at 4.
 */
namespace Newtonsoft.Json
{
	public enum TraceLevel
	{
		Off,
		Error,
		Warning,
		Info,
		Verbose
	}
}
