/*
 * Three member choices: OptOut 0, OptIn 1, Fields 2; OptOut is the default.
 */
namespace Newtonsoft.Json
{
	public enum MemberSerialization
	{
		OptOut,
		OptIn,
		Fields
	}
}
