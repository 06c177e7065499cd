/*
 * Two choices, Ignore at 0 and Error at 1; an unset value means Ignore.
 */
namespace Newtonsoft.Json
{
	public enum MissingMemberHandling
	{
		Ignore,
		Error
	}
}
