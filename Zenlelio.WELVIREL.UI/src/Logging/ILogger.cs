using System;


namespace Zenlelio.WELVIREL.UI.Logging
{
	/// <summary>
	/// Writes log entries of the UI library.
	/// </summary>
	public interface ILogger
	{
		IDisposable BeginScope<TState>(TState state);

		bool IsEnabled(LogLevel logLevel);

		void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter);
	}
}
