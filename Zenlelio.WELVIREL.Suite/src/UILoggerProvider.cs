/*
 * Adapts a Microsoft.Extensions.Logging factory to the UI logging provider interface so UI code
 * can log through it. CreateLogger asks the factory for a logger for the given category and wraps
 * it in a private adapter. The adapter forwards scope, enabled checks and log calls, converting
 * the UI level and event id types on the way.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.UI.Logging;

namespace Zenlelio.WELVIREL.Suite
{
    #region ClassUILoggerProvider

    [ExcludeFromCodeCoverage]
    public class UILoggerProvider : ILoggerProvider
    {
        #region Fields

        private readonly Microsoft.Extensions.Logging.ILoggerFactory _LoggerFactory;

        #endregion

        #region Creation

        public UILoggerProvider(Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
        {
            // A null factory is rejected here, so CreateLogger can use the field without checking.
            _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        }

        #endregion

        #region ILoggerProvider

        public ILogger CreateLogger(string categoryName)
        {
            // Every call builds a new wrapper around whatever logger the factory returns for the
            // category.
            return new LoggerWrapper(_LoggerFactory.CreateLogger(categoryName));
        }

        #endregion

        #region Private types

        private class LoggerWrapper : ILogger
        {
            #region Fields

            private readonly Microsoft.Extensions.Logging.ILogger _Logger;

            #endregion

            #region Creation

            public LoggerWrapper(Microsoft.Extensions.Logging.ILogger logger)
            {
                _Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            }

            #endregion

            #region ILogger

            public IDisposable BeginScope<TState>(TState state)
            {
                return _Logger.BeginScope(state);
            }

            public bool IsEnabled(LogLevel logLevel)
            {
                // An enum cast maps by underlying integer, so each UI level must share its numeric
                // value with the matching Microsoft level.
                return _Logger.IsEnabled((Microsoft.Extensions.Logging.LogLevel)logLevel);
            }

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // The event id is rebuilt from its Id and Name, while state, exception and
                // formatter pass through unchanged.
                _Logger.Log((Microsoft.Extensions.Logging.LogLevel)logLevel, new Microsoft.Extensions.Logging.EventId(eventId.Id, eventId.Name), state, exception, formatter);
            }

            #endregion
        }

        #endregion
    }

    #endregion
}
