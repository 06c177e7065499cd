/*
 * Three choices numbered 0 to 2 with Default first, so zero means Default.
 */
namespace Newtonsoft.Json
{
	public enum MetadataPropertyHandling
	{
		Default,
		ReadAhead,
		Ignore
	}
}
