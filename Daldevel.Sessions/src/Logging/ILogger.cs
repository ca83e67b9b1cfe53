/*
 * Logging contract with a helper per severity, a general Log method that takes a LogLevel, and a
 * Name. It also has an OnLog event for subscribers and can be disposed.
 */
using System;

namespace Daldevel.Sessions.Logging
{
	public interface ILogger : IDisposable
	{
		string Name { get; }

		event LogEventHandler OnLog;

		void Trace(string message, Exception ex = null);
		void Debug(string message, Exception ex = null);
		void Info(string message, Exception ex = null);
		void Warning(string message, Exception ex = null);
		void Error(string message, Exception ex = null);
		void Fatal(string message, Exception ex = null);

		void Log(LogLevel level, string message, Exception ex = null);
    }
}
