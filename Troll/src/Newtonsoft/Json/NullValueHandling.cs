/*
 * Two choices, Include at 0 and Ignore at 1; an unset value means Include.
 */
namespace Newtonsoft.Json
{
	public enum NullValueHandling
	{
		Include,
		Ignore
	}
}
