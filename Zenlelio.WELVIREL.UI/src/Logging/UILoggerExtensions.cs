/*
 * Adds logging extension methods that prefix each message with the caller's file path, member name
 * and line number, and in the threading variants also a thread label, all padded or cut to fixed
 * widths so log columns line up. Each public logging method checks IsEnabled first and then goes
 * through Log into MergeArgs. MergeArgs builds a message template whose leading placeholders match
 * the first entries of the returned argument array, followed by the caller's own args. Thread
 * labels come from descriptions registered through RegisterThreadDescription, falling back to the
 * numeric managed thread id.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;


namespace Zenlelio.WELVIREL.UI.Logging
{
	internal static class UILoggerExtensions
	{
		#region Properties and Fields

		/// <summary>
		/// Maps managed thread ids to labels already upper-cased and fitted to the thread column
		/// width; being a ConcurrentDictionary, registration and lookup may run on different
		/// threads without extra locking.
		/// </summary>
		private static readonly ConcurrentDictionary<int, string> _UIThreads = new ConcurrentDictionary<int, string>();

		// Note: these values have to be adjusted in case of a change in the file/property/line number formatting strings!!
		private const int _CALLER_FILE_PATH_STR_LEN = 40;
		private const int _CALLER_MEMBER_NAME_STR_LEN = 40;
		private const int _CALLER_MIN_LINE_NUMBER_STR_LEN = 5;

		/// <summary>
		/// Prefix for the caller layout; its three placeholders line up with the first three
		/// entries MergeArgs puts into the argument array.
		/// </summary>
		private const string _CALLER_INFO_FORMAT = "[{FilePath} | {MemberName} | {LineNumber}] ";

		// Note: these values have to be adjusted in case of changes in ThreadInfoFormat
		private const int _THREADING_FILE_PATH_STR_LEN = 40;
		private const int _THREADING_MEMBER_NAME_STR_LEN = 40;
		private const int _THREADING_MIN_LINE_NUMBER_STR_LEN = 5;
		private const int _THREADING_THREAD_ID_STR_LEN = 6;

		/// <summary>
		/// Same as the caller prefix plus a ThreadId column, filled by the fourth argument entry.
		/// </summary>
		private const string _THREADING_INFO_FORMAT = "[{FilePath} | {MemberName} | {LineNumber} | {ThreadId}] ";

		#endregion



		#region Methods

		public static void ThreadingLogTrace(this ILogger logger,
		                                     string message = null, object[] args = null,
		                                     [CallerMemberName] string memberName = null,
		                                     [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int))
		{
			// The level check comes first so the padding and array building in MergeArgs are
			// skipped for disabled levels; the current managed thread id, never negative, selects
			// the threading layout.
			if (logger.IsEnabled(LogLevel.Trace))
				Log(logger, LogLevel.Trace, null, message, args, memberName, filePath, lineNumber, Thread.CurrentThread.ManagedThreadId);
		}

		public static void ThreadingLogTrace(this ILogger logger, Exception exception,
		                                     string message = null, object[] args = null,
		                                     [CallerMemberName] string memberName = null,
		                                     [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int))
		{
			if (logger.IsEnabled(LogLevel.Trace))
				Log(logger, LogLevel.Trace, exception, message, args, memberName, filePath, lineNumber, Thread.CurrentThread.ManagedThreadId);
		}



		public static void CallerLogConditionalTrace(this ILogger logger,
		                                             string message = null, object[] args = null,
		                                             [CallerMemberName] string memberName = null,
		                                             [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int)) { }

		public static void CallerLogConditionalTrace(this ILogger logger, Exception exception,
		                                             string message = null, object[] args = null,
		                                             [CallerMemberName] string memberName = null,
		                                             [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int)) { }

		public static void CallerLogTrace(this ILogger logger,
		                                  string message = null, object[] args = null,
		                                  [CallerMemberName] string memberName = null,
		                                  [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int))
		{
			// No thread id is passed, so Log's default of -1 selects the caller-only layout.
			if (logger.IsEnabled(LogLevel.Trace))
				Log(logger, LogLevel.Trace, null, message, args, memberName, filePath, lineNumber);
		}

		public static void CallerLogTrace(this ILogger logger, Exception exception,
		                                  string message = null, object[] args = null,
		                                  [CallerMemberName] string memberName = null,
		                                  [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int))
		{
			if (logger.IsEnabled(LogLevel.Trace))
				Log(logger, LogLevel.Trace, exception, message, args, memberName, filePath, lineNumber);
		}



		public static void CallerLogConditionalDebug(this ILogger logger,
		                                             string message = null, object[] args = null,
		                                             [CallerMemberName] string memberName = null,
		                                             [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int)) { }

		public static void CallerLogConditionalDebug(this ILogger logger, Exception exception,
		                                             string message = null, object[] args = null,
		                                             [CallerMemberName] string memberName = null,
		                                             [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int)) { }

		public static void CallerLogDebug(this ILogger logger,
		                                  string message = null, object[] args = null,
		                                  [CallerMemberName] string memberName = null,
		                                  [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int))
		{
			if (logger.IsEnabled(LogLevel.Debug))
				Log(logger, LogLevel.Debug, null, message, args, memberName, filePath, lineNumber);
		}

		public static void CallerLogDebug(this ILogger logger, Exception exception,
		                                  string message = null, object[] args = null,
		                                  [CallerMemberName] string memberName = null,
		                                  [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int))
		{
			if (logger.IsEnabled(LogLevel.Debug))
				Log(logger, LogLevel.Debug, exception, message, args, memberName, filePath, lineNumber);
		}



		public static IDisposable CallerBeginScope(this ILogger logger,
		                                           string message = null, object[] args = null,
		                                           [CallerMemberName] string memberName = null,
		                                           [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = default(int))
		{
			// Passing -1 as thread id gives the caller-only prefix; there is no IsEnabled check
			// here, so the arguments are always built.
			return logger.BeginScope(MergeArgs(message, args, memberName, filePath, lineNumber, -1, out var result), result);
		}

		public static void RegisterThreadDescription(int id, string description)
		{
			// Negative ids and blank descriptions are ignored; a later call for the same id
			// replaces the earlier label.
			if (id >= 0 && !string.IsNullOrWhiteSpace(description))
			{
				// Labels are fitted to exactly six characters: "ui" becomes "    UI" and
				// "renderer" is cut to its first six letters, "RENDER".
				description = description.TrimEnd().ToUpper(CultureInfo.InvariantCulture).PadLeft(_THREADING_THREAD_ID_STR_LEN);

				if (description.Length > _THREADING_THREAD_ID_STR_LEN)
					description = description.Substring(0, _THREADING_THREAD_ID_STR_LEN);

				_UIThreads.AddOrUpdate(id, description, (key, value) => description);
			}
		}



		private static void Log(ILogger logger, LogLevel logLevel, Exception exception,
		                        string message, object[] args,
		                        string memberName, string filePath, int lineNumber,
		                        int managedThreadId = -1)
		{
			// Hands the level, exception, built template and combined arguments to the logger's
			// Log overload taking those four values.
			logger.Log(logLevel, exception, MergeArgs(message, args, memberName, filePath, lineNumber, managedThreadId, out var result), result);
		}

		private static string MergeArgs(string message, object[] args,
		                                string memberName, string filePath, int lineNumber,
		                                int managedThreadId,
		                                out object[] result)
		{
			// Null caller values become empty strings so the padding below never sees null.
			filePath = (filePath ?? string.Empty).Trim();
			memberName = (memberName ?? string.Empty).Trim();
			var lineNumberStr = lineNumber.ToString();

			// A negative thread id selects the caller-only layout; any id of zero or more selects
			// the threading layout.
			if (managedThreadId < 0)
			{
				// Paths are padded on the left to 40 characters and, when longer, cut from the
				// front so the end with the file name stays: a 55-character path keeps its last 40
				// characters.
				filePath = filePath.TrimEnd().PadLeft(_CALLER_FILE_PATH_STR_LEN);
				if (filePath.Length > _CALLER_FILE_PATH_STR_LEN)
					filePath = filePath.Substring(filePath.Length - _CALLER_FILE_PATH_STR_LEN, _CALLER_FILE_PATH_STR_LEN);

				// Member names are also left-padded to 40, but overlong ones keep their first 40
				// characters.
				memberName = memberName.PadLeft(_CALLER_MEMBER_NAME_STR_LEN);
				if (memberName.Length > _CALLER_MEMBER_NAME_STR_LEN)
					memberName = memberName.Substring(0, _CALLER_MEMBER_NAME_STR_LEN);

				// Line numbers get at least five characters and are never cut, so 42 becomes "
				// 42" while 123456 keeps all six digits.
				lineNumberStr = lineNumberStr.PadLeft(_CALLER_MIN_LINE_NUMBER_STR_LEN);

				// The order filePath, memberName, line must match the placeholders in the caller
				// prefix; the caller's args follow and serve the placeholders in message, which is
				// appended after the prefix.
				result = new object[] { filePath, memberName, lineNumberStr };
				if (args != null)
					result = result.Concat(args).ToArray();
				return _CALLER_INFO_FORMAT + (message ?? string.Empty);
			}
			else
			{
				// Thread information is cropped in case it exceeds the defined length
				filePath = filePath.TrimEnd().PadLeft(_THREADING_FILE_PATH_STR_LEN);
				if (filePath.Length > _THREADING_FILE_PATH_STR_LEN)
					filePath = filePath.Substring(filePath.Length - _THREADING_FILE_PATH_STR_LEN, _THREADING_FILE_PATH_STR_LEN);

				memberName = memberName.PadLeft(_THREADING_MEMBER_NAME_STR_LEN);
				if (memberName.Length > _THREADING_MEMBER_NAME_STR_LEN)
					memberName = memberName.Substring(0, _THREADING_MEMBER_NAME_STR_LEN);

				lineNumberStr = lineNumberStr.PadLeft(_THREADING_MIN_LINE_NUMBER_STR_LEN);

				// Unregistered threads fall back to their numeric id padded to six, so thread 12
				// shows as "    12"; longer ids are not cut.
				if (!_UIThreads.TryGetValue(managedThreadId, out var threadId))
					threadId = managedThreadId.ToString().PadLeft(_THREADING_THREAD_ID_STR_LEN);

				// The fourth entry matches the ThreadId placeholder of the threading prefix.
				result = new object[] { filePath, memberName, lineNumberStr, threadId };
				if (args != null)
					result = result.Concat(args).ToArray();
				return _THREADING_INFO_FORMAT + (message ?? string.Empty);
			}
		}
		#endregion
	}
}
