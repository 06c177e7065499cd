/*
 * Four requirement levels numbered 0 to 3, with Default as the zero value.
 */
namespace Newtonsoft.Json
{
	public enum Required
	{
		Default,
		AllowNull,
		Always,
		DisallowNull
	}
}
