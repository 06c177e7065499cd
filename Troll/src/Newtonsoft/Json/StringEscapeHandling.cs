/*
 * Three escaping choices numbered 0 to 2; Default is the zero value.
 */
namespace Newtonsoft.Json
{
	public enum StringEscapeHandling
	{
		Default,
		EscapeNonAscii,
		EscapeHtml
	}
}
