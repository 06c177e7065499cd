/*
 * Interface with a LevelFilter getter and a Trace method that takes a level, a message and an
 * exception.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
	public interface ITraceWriter
	{
		TraceLevel LevelFilter { get; }

		void Trace(TraceLevel level, string message, Exception ex);
	}
}
