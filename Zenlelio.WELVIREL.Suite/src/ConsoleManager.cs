using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

namespace Zenlelio.WELVIREL.Suite
{
	/// <summary>
	/// The suite is a windows application and has no console of its own. When it is started from a
	/// console, its output (for example the command line help) is redirected to that console.
	/// </summary>
	[ExcludeFromCodeCoverage]
	internal static class ConsoleManager
	{
		#region Constants

		private const int _ATTACH_PARENT_PROCESS = -1;

		#endregion

		#region Methods

		/// <summary>
		/// Attaches the process to the console of its parent process, if there is one, and writes
		/// the standard output and error streams to it.
		/// </summary>
		public static void Redirect()
		{
			if (!AttachConsole(_ATTACH_PARENT_PROCESS))
			{
				return;
			}

			Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
			Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool AttachConsole(int dwProcessId);

		#endregion
	}
}
