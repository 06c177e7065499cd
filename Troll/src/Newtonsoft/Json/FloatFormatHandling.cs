/*
 * Three float output choices: String is 0, Symbol is 1, DefaultValue is 2.
 */
namespace Newtonsoft.Json
{
	public enum FloatFormatHandling
	{
		String,
		Symbol,
		DefaultValue
	}
}
