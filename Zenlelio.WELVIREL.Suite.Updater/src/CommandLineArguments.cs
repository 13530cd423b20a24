/*
 * Holds the updater options that CommandLineParser binds from long-name switches such as
 * --culture=de. The options basePathToSetup, installationFilesContent, culture and processId are
 * required, and leaving any of them out makes parsing fail. ToString writes each public property
 * declared here as a "Name = value" line.
 */
using CommandLine;

using Microsoft.Extensions.Logging;

using System.Reflection;
using System.Text;

namespace Zenlelio.WELVIREL.Suite.Updater
{
    internal class CommandLineArguments
    {
        #region Public Properties

        /// <summary>
        /// This option is required, so the null default never survives a successful parse.
        /// </summary>
        [Option("basePathToSetup", Required = true, HelpText = "Base path to the setup", Default = null)]
        public string BasePathToSetup { get; init; }

        [Option("installationFilesContent", Required = true, HelpText = "Content of the installation files json", Default = null)]
        public string InstallationFileContent { get; init; }

        [Option("installerLogFile", Required = false, HelpText = "Path to the log file destination for the setup", Default = null)]
        public string InstallerLogFile { get; init; }

        /// <summary>
        /// Because the option is required, the "en" default applies only when the class is built
        /// directly rather than through the parser.
        /// </summary>
        [Option("culture", Required = true, HelpText = "The culture of the application to start", Default = "en")]
        public string Culture { get; init; } = "en";

        /// <summary>
        /// The property is nullable even though its default is true.
        /// </summary>
        [Option("useElevationService", Required = false, HelpText = "Flag whether to use the elevation service", Default = true)]
        public bool? UseElevationService { get; init; } = true;

        /// <summary>
        /// -1 serves as the value when no process id has been bound.
        /// </summary>
        [Option("processId", Required = true, HelpText = "Process id of the calling suite", Default = -1)]
        public int ProcessId { get; init; } = -1;

        [Option("stopSuite", Required = false, HelpText = "Flag whether to stop the currently running suite process", Default = true)]
        public bool StopSuite { get; init; } = true;

        /// <summary>
        ///    Gets the log level.
        /// </summary>
        [Option("loglevel", Required = false, HelpText = "Defines the logging level of the Suite. Possible values are \"Trace\", \"Debug\", \"Information\", \"Warning\", \"Error\", \"Critical\", \"None\". Default value is \"Information\".", Default = LogLevel.Information)]
        public LogLevel LogLevel { get; init; } = LogLevel.Information;

        #endregion

        #region Public Methods

        public override string ToString()
        {
            // DeclaredOnly limits the output to properties of this class and leaves out inherited
            // ones.
            var properties = GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);
            var sbResult = new StringBuilder();
            foreach (var prop in properties)
            {
                // A null value prints as empty, for example "InstallerLogFile = ".
                sbResult.AppendLine($"{prop.Name} = {prop.GetValue(this)}");
            }
            return sbResult.ToString();
        }

        #endregion
    }
}
