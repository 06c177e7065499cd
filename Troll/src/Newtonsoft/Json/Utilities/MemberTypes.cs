/*
 * Internal five-value enum, with Property first at 0 and Other last.
 */
namespace Newtonsoft.Json.Utilities
{
	internal enum MemberTypes
	{
		Property,
		Field,
		Event,
		Method,
		Other
	}
}
