// Stand-in for IBootstrapperCommand, BootstrapperCommand and IMbaCommand of
// WixToolset.BootstrapperApplicationApi: the command the installer engine starts the
// bootstrapper application with. Only the members callers use.
using System;
using System.Collections.Generic;
using System.Text;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IBootstrapperCommand
    {
        LaunchAction Action { get; }

        Display Display { get; }

        string CommandLine { get; }

        int CmdShow { get; }

        ResumeType Resume { get; }

        IntPtr SplashScreen { get; }

        RelationType Relation { get; }

        bool Passthrough { get; }

        string LayoutDirectory { get; }

        string BootstrapperWorkingFolder { get; }

        string BootstrapperApplicationDataPath { get; }

        /// <summary>
        /// Parses <see cref="CommandLine"/>: each argument NAME=value that is no switch is a variable.
        /// </summary>
        IMbaCommand ParseCommandLine();
    }

    public interface IMbaCommand
    {
        KeyValuePair<string, string>[] Variables { get; }
    }

    public sealed class BootstrapperCommand : IBootstrapperCommand
    {
        /// <param name="scope">Not kept: no caller reads it back.</param>
        public BootstrapperCommand(
            LaunchAction action,
            Display display,
            BundleScope scope,
            string commandLine,
            int cmdShow,
            ResumeType resume,
            IntPtr splashScreen,
            RelationType relation,
            bool passthrough,
            string layoutDirectory,
            string bootstrapperWorkingFolder,
            string bootstrapperApplicationDataPath)
        {
            Action = action;
            Display = display;
            CommandLine = commandLine;
            CmdShow = cmdShow;
            Resume = resume;
            SplashScreen = splashScreen;
            Relation = relation;
            Passthrough = passthrough;
            LayoutDirectory = layoutDirectory;
            BootstrapperWorkingFolder = bootstrapperWorkingFolder;
            BootstrapperApplicationDataPath = bootstrapperApplicationDataPath;
        }

        public LaunchAction Action { get; }

        public Display Display { get; }

        public string CommandLine { get; }

        public int CmdShow { get; }

        public ResumeType Resume { get; }

        public IntPtr SplashScreen { get; }

        public RelationType Relation { get; }

        public bool Passthrough { get; }

        public string LayoutDirectory { get; }

        public string BootstrapperWorkingFolder { get; }

        public string BootstrapperApplicationDataPath { get; }

        public IMbaCommand ParseCommandLine()
        {
            var variables = new List<KeyValuePair<string, string>>();

            foreach (var arg in SplitArguments(CommandLine))
            {
                int index = arg.IndexOf('=');
                // Switches and arguments with no '=' or with a leading '=' are dropped, so A=1 x
                // -b=2 yields only the pair (A, 1). The library's IMbaCommand also returns such
                // leftovers as unknown arguments; this stub keeps none.
                if (arg.StartsWith("-", StringComparison.Ordinal) || arg.StartsWith("/", StringComparison.Ordinal) || index <= 0)
                {
                    continue;
                }

                variables.Add(new KeyValuePair<string, string>(arg.Substring(0, index), arg.Substring(index + 1)));
            }

            return new MbaCommand(variables.ToArray());
        }

        /// <summary>
        /// Splits like the Windows command line: blanks separate arguments, double quotes group
        /// blanks into one argument and are removed.
        /// </summary>
        private static IEnumerable<string> SplitArguments(string commandLine)
        {
            var current = new StringBuilder();
            bool inQuotes = false;
            bool hasArgument = false;

            foreach (char c in commandLine ?? string.Empty)
            {
                // Each quote only toggles grouping, with no backslash escape, so x=\"1 2\" gives
                // one argument x=\1 2\ here. Windows rules give two, x="1 and 2", because \" is a
                // literal quote there.
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    hasArgument = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (hasArgument)
                    {
                        yield return current.ToString();
                        current.Clear();
                        hasArgument = false;
                    }
                }
                else
                {
                    current.Append(c);
                    hasArgument = true;
                }
            }

            if (hasArgument)
            {
                yield return current.ToString();
            }
        }

        private sealed class MbaCommand : IMbaCommand
        {
            public MbaCommand(KeyValuePair<string, string>[] variables)
            {
                Variables = variables;
            }

            public KeyValuePair<string, string>[] Variables { get; }
        }
    }
}
