using System;
using System.Globalization;
using System.Text;


namespace Zenlelio.WELVIREL.UI.Logging
{
	/// <summary>
	/// Writes messages through an <see cref="ILogger"/>. Messages are templates whose named holes,
	/// e.g. "{path}", take the arguments in order.
	/// </summary>
	public static class LoggerExtensions
	{
		#region Methods

		public static void LogWarning(this ILogger logger, string message, params object[] args)
		{
			logger.Log(LogLevel.Warning, (Exception)null, message, args);
		}

		public static void LogError(this ILogger logger, Exception exception, string message, params object[] args)
		{
			logger.Log(LogLevel.Error, exception, message, args);
		}

		public static void Log(this ILogger logger, LogLevel logLevel, string message, params object[] args)
		{
			logger.Log(logLevel, (Exception)null, message, args);
		}

		public static void Log(this ILogger logger, LogLevel logLevel, Exception exception, string message, params object[] args)
		{
			if (!logger.IsEnabled(logLevel))
				return;

			var text = Format(message, args);
			logger.Log(logLevel, default(EventId), text, exception, (state, _) => state);
		}

		public static IDisposable BeginScope(this ILogger logger, string messageFormat, params object[] args)
		{
			return logger.BeginScope(Format(messageFormat, args));
		}

		/// <summary>
		/// Turns the named holes of the template into numbered ones and formats it; braces doubled
		/// as "{{" and "}}" stay text.
		/// </summary>
		private static string Format(string message, object[] args)
		{
			if (string.IsNullOrEmpty(message) || args == null || args.Length == 0)
				return message ?? string.Empty;

			var format = new StringBuilder(message.Length);
			var index = 0;
			for (var i = 0; i < message.Length; i++)
			{
				var c = message[i];
				if (c == '{' && i + 1 < message.Length && message[i + 1] == '{')
				{
					format.Append("{{");
					i++;
				}
				else if (c == '{')
				{
					var end = message.IndexOf('}', i);
					if (end < 0)
					{
						format.Append("{{");
						continue;
					}

					// The name ends where an alignment or format part starts.
					var hole = message.Substring(i + 1, end - i - 1);
					var nameEnd = hole.IndexOfAny(new[] { ',', ':' });
					format.Append('{').Append(index++.ToString(CultureInfo.InvariantCulture));
					if (nameEnd >= 0)
						format.Append(hole.Substring(nameEnd));
					format.Append('}');
					i = end;
				}
				else if (c == '}')
				{
					format.Append("}}");
					if (i + 1 < message.Length && message[i + 1] == '}')
						i++;
				}
				else
				{
					format.Append(c);
				}
			}

			return string.Format(CultureInfo.InvariantCulture, format.ToString(), args);
		}

		#endregion
	}
}
