/*
 * Two choices in the System namespace: Simple is 0 and Full is 1.
 */
namespace System.Runtime.Serialization.Formatters
{
	public enum FormatterAssemblyStyle
	{
		Simple,
		Full
	}
}
