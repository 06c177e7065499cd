/*
 * IDictionary that also exposes an UnderlyingDictionary object, in the same way as
 * IWrappedCollection.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	internal interface IWrappedDictionary : IDictionary, ICollection, IEnumerable
	{
		object UnderlyingDictionary { get; }
	}
}
