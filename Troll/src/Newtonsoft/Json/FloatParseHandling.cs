/*
 * Two float parse choices, with Double at 0 and therefore the default.
 */
namespace Newtonsoft.Json
{
	public enum FloatParseHandling
	{
		Double,
		Decimal
	}
}
