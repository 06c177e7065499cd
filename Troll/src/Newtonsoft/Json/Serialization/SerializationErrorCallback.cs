/*
 * Same shape as SerializationCallback, plus an ErrorContext argument.
 */
using System.Runtime.Serialization;

namespace Newtonsoft.Json.Serialization
{
	public delegate void SerializationErrorCallback(object o, StreamingContext context, ErrorContext errorContext);
}
