/*
 * Internal four-value enum: None is 0, then Object, Array and Constructor.
 */
using System;

namespace Newtonsoft.Json
{
	internal enum JsonContainerType
	{
		None,
		Object,
		Array,
		Constructor
	}
}
