/*
 * Delegate receiving an object and the StreamingContext it is handled in.
 */
using System.Runtime.Serialization;

namespace Newtonsoft.Json.Serialization
{
	public delegate void SerializationCallback(object o, StreamingContext context);
}
