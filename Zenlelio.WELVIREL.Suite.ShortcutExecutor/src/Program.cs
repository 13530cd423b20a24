/*
 * Starts the program named by _EXECUTABLE and forwards this launcher's own command-line arguments
 * to it unchanged.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.ShortcutExecutor
{
  public static class Program
  {
    #region Fields

    const string _EXECUTABLE = "ZQS.exe";

    #endregion

    #region Methods

    [STAThread, ExcludeFromCodeCoverage]
    private static void Main(string[] args)
    {
      ProcessStartInfo psi = new ProcessStartInfo(_EXECUTABLE);

      // Each argument is handed on as one argument, whatever spaces it holds.
      foreach (string arg in args ?? Array.Empty<string>())
      {
        psi.ArgumentList.Add(arg);
      }

      // The returned Process is discarded, so this launcher exits immediately without waiting for
      // the child or seeing its exit code.
      Process.Start(psi);
    }

    #endregion
  }
}
