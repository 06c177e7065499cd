/*
 * Delegate mapping one object to a sequence of object key and value pairs.
 */
using System.Collections.Generic;

namespace Newtonsoft.Json.Serialization
{
	public delegate IEnumerable<KeyValuePair<object, object>> ExtensionDataGetter(object o);
}
