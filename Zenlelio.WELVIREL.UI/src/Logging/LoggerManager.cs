/*
 * Holds the process-wide logger provider and a cached default logger created from it under one
 * fixed category; replacing the provider disposes the old one and clears the cache.
 */
using System;


namespace Zenlelio.WELVIREL.UI.Logging
{
	public static class LoggerManager
	{
		#region Type Declarations

		private class DummyLogger : ILogger
		{
			#region Methods

			public IDisposable BeginScope<TState>(TState state)
			{
				return null;
			}

			public bool IsEnabled(LogLevel logLevel)
			{
				return false;
			}

			public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) { }
			#endregion
		}
		#endregion



		#region Properties

		internal static ILogger DefaultLogger
		{
			get
			{
				var defaultLogger = _DefaultLogger;

				if (defaultLogger == null)
				{
					defaultLogger = _LoggerProvider?.CreateLogger(_CATEGORY);
					_DefaultLogger = defaultLogger;

					// Without a provider a fresh no-op logger is returned but not cached, so a
					// provider set later is picked up on the next access.
					if (defaultLogger == null)
						defaultLogger = new DummyLogger();
				}

				return defaultLogger;
			}
		}



		public static ILoggerProvider LoggerProvider
		{
			get => _LoggerProvider;
			set
			{
				// Assigning the same instance again does nothing, so the current provider is not
				// disposed while still in use.
				if (!ReferenceEquals(_LoggerProvider, value))
				{
					(_LoggerProvider as IDisposable)?.Dispose();

					_LoggerProvider = value;
					_DefaultLogger = null;
				}
			}
		}
		#endregion

		#region Data

		private const string _CATEGORY = "NEOui";

		private static ILoggerProvider _LoggerProvider;
		private static ILogger _DefaultLogger;
		#endregion
	}
}
