/*
 * Four parse outcomes; None is 0, so an unset result is not Success.
 */
namespace Newtonsoft.Json.Utilities
{
	internal enum ParseResult
	{
		None,
		Success,
		Overflow,
		Invalid
	}
}
