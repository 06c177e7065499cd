/*
 * Two date format choices, with IsoDateFormat at 0 and therefore the default value.
 */
namespace Newtonsoft.Json
{
	public enum DateFormatHandling
	{
		IsoDateFormat,
		MicrosoftDateFormat
	}
}
