/*
 * Delegate that receives a target object plus one string key and an object value.
 */
namespace Newtonsoft.Json.Serialization
{
	public delegate void ExtensionDataSetter(object o, string key, object value);
}
