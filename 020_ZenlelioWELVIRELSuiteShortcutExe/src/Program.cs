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

      string arguments = "";
      if (args != null)
      {
        // A single argument is passed through unchanged, and no arguments leave the string empty.
        if (args.Length == 1)
        {
          arguments = args[0];
        }
        else if (args.Length > 1)
        {
          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          for (int i = 0; i < args.Length; i++)
          {
            string arg = args[i];
            sb.Append(arg);
            // No trailing separator, so ["a", "b c"] becomes "a b c"; the inner space is not
            // quoted, so ZQS.exe sees three arguments.
            if (i < args.Length - 1)
            {
              sb.Append(' ');
            }
          }
          arguments = sb.ToString();
        }
      }
      psi.Arguments = arguments;

      // The launcher does not wait for the suite and exits right after starting it.
      Process.Start(psi);
    }

    #endregion
  }
}
