/*
 * Two constructor options; Default is 0, AllowNonPublicDefaultConstructor is 1.
 */
namespace Newtonsoft.Json
{
	public enum ConstructorHandling
	{
		Default,
		AllowNonPublicDefaultConstructor
	}
}
