/*
 * Interface exposing HasLineInfo plus read-only LineNumber and LinePosition integers.
 */
namespace Newtonsoft.Json
{
	public interface IJsonLineInfo
	{
		bool HasLineInfo();

		int LineNumber { get; }

		int LinePosition { get; }
	}
}
