/*
 * Gives every logger a path to one shared provider that filters entries by a minimum level and
 * queues them on a lazily created AsyncDataUpdater. Each accepted Log call stores the time, level,
 * event id and message in a LogNotification. The updater's batch lambda turns queued notifications
 * into timestamped lines and appends them to an optional file. Dispose sets the level to None,
 * which rejects later entries, and disposes the updater; the third lambda handed to it flushes and
 * closes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;


namespace Zenlelio.WELVIREL.UI.Logging
{
	public class BasicLoggerProvider : ILoggerProvider, IDisposable
	{
		#region Type Declarations

		private class BasicLogger : ILogger
		{
			#region Construction and Destruction

			public BasicLogger(BasicLoggerProvider parent)
			{
				_Parent = parent;
			}

			#endregion



			#region Methods

			public IDisposable BeginScope<TState>(TState state)
			{
				return _Parent?.BeginScope(state);
			}

			public bool IsEnabled(LogLevel logLevel)
			{
				return _Parent?.IsEnabled(logLevel) ?? false;
			}

			public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
			{
				_Parent?.Log(logLevel, eventId, state, exception, formatter);
			}
			#endregion

			#region Data

			private readonly BasicLoggerProvider _Parent;

			#endregion
		}

		private class LogNotification : IAsyncDataUpdaterNotification
		{
			#region Construction and Destruction

			public LogNotification(DateTime dateTime, LogLevel logLevel, EventId eventId, string message)
			{
				DateTime = dateTime;
				LogLevel = logLevel;
				EventId = eventId;
				Message = message;

				Timestamp = Stopwatch.GetTimestamp();
			}

			#endregion



			#region Properties

			public DateTime DateTime { get; }

			public LogLevel LogLevel { get; }
			public EventId EventId { get; }
			public string Message { get; }

			public long Timestamp { get; }

			#endregion
		}
		#endregion



		#region Construction and Destruction

		public BasicLoggerProvider(LogLevel logLevel, int idleDuration = -1000)
			: this(logLevel, null, idleDuration) { }


		public BasicLoggerProvider(LogLevel logLevel, string targetFilePath, int idleDuration = -1000)
		{
			// A null or blank path means no file; any other path is made absolute once here, so a
			// later change of working directory does not move the log.
			_TargetFilePath = string.IsNullOrWhiteSpace(targetFilePath) ? null : Path.GetFullPath(targetFilePath);

			_LogLevel = logLevel;
			_IdleDuration = idleDuration;
		}

		public void Dispose()
		{
			// Setting the level to None makes IsEnabled false for every level, so Log never
			// recreates the updater, and a second Dispose call does nothing.
			if (_LogLevel != LogLevel.None)
			{
				_LogLevel = LogLevel.None;

				_DataUpdater?.Dispose();
				_DataUpdater = null;
			}
		}

		#endregion



		#region ILoggerProvider

		public ILogger CreateLogger(string categoryName)
		{
			// The category name is ignored; all loggers share this provider's level and output.
			return new BasicLogger(this);
		}

		#endregion



		#region Methods

		private IDisposable BeginScope<TState>(TState state)
		{
			return null;
		}

		private bool IsEnabled(LogLevel logLevel)
		{
			// An entry passes only when the provider level is not None and the entry's level
			// compares at or above that threshold.
			return !(_LogLevel == LogLevel.None || logLevel < _LogLevel);
		}

		private void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{
			if (IsEnabled(logLevel))
			{
				// The updater and its file are created on the first accepted entry, so a provider
				// that never logs opens no file.
				if (_DataUpdater == null)
				{
					_DataUpdater = new AsyncDataUpdater<Tuple<StreamWriter, StringBuilder>, LogNotification>
					(
					          token =>
					          {
						          StreamWriter writer = null;
						          if (_TargetFilePath != null)
						          {
							          // Opens in append mode with UTF-16 encoding and AutoFlush,
							          // so each write reaches the file instead of waiting in the
							          // writer's buffer.
							          writer = new StreamWriter(_TargetFilePath, true, Encoding.Unicode, 512);
							          writer.AutoFlush = true;
						          }

						          var sb = new StringBuilder();

						          return Tuple.Create(writer, sb);
					          },
					          async (token, data, notifications) =>
					          {
						          var streamWriter = data.Item1;
						          var sb = data.Item2;

						          foreach (var notification in notifications)
						          {
							          sb.Append($"{notification.DateTime.Year:D4}-");
							          sb.Append($"{notification.DateTime.Month:D2}-");
							          sb.Append($"{notification.DateTime.Day:D2} ");

							          sb.Append($"{notification.DateTime.Hour:D2}:");
							          sb.Append($"{notification.DateTime.Minute:D2}:");
							          sb.Append($"{notification.DateTime.Second:D2}.");
							          sb.Append($"{notification.DateTime.Millisecond:D3} ");

							          // The tag is the first three letters of the level's name in
							          // upper case, so a Debug entry is tagged [DEB].
							          sb.Append("[" + notification.LogLevel.ToString().Substring(0, 3).ToUpperInvariant() + "] ");

							          sb.AppendLine(notification.Message);
						          }

						          // The builder is reused across batches and cleared after each
						          // ToString; with no target file the text is built but not
						          // written.
						          if (sb.Length > 0)
						          {
							          var message = sb.ToString();
							          sb.Clear();

							          if (streamWriter != null)
								          await streamWriter.WriteAsync(message).ConfigureAwait(false);
						          }
					          },
					          data =>
					          {
						          var streamWriter = data.Item1;

						          if (streamWriter != null)
						          {
							          streamWriter.Flush();
							          streamWriter.Dispose();
						          }
					          },
					          _IdleDuration, EUIThreadIdleType.Asynchronous);
				}

				// The text is the formatter's result, else state.ToString(), else an empty string;
				// the exception appears only if the formatter puts it in.
				_DataUpdater.EnqueueNotification(new LogNotification(DateTime.Now, logLevel, eventId, formatter?.Invoke(state, exception) ?? state?.ToString() ?? string.Empty));
			}
		}
		#endregion

		#region Data

		private readonly int _IdleDuration;
		private readonly string _TargetFilePath;

		private LogLevel _LogLevel;

		private AsyncDataUpdater<Tuple<StreamWriter, StringBuilder>, LogNotification> _DataUpdater;

		#endregion
	}
}
