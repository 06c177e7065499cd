/*
 * Three loop choices numbered from 0: Error, Ignore, then Serialize.
 */
namespace Newtonsoft.Json
{
	public enum ReferenceLoopHandling
	{
		Error,
		Ignore,
		Serialize
	}
}
