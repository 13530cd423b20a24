using System.Collections;
using System.ComponentModel;
using System.IO;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Provides application information.
    /// </summary>
    public interface IApplicationServiceContract : INotifyPropertyChanged
    {
        /// <summary>
        /// Brings the widows to the front
        /// </summary>
        void BringToFront();

        /// <summary>
        /// This method will shutdown the dalnetro Suite
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Checks if the application was started in tray or in a window
        /// </summary>
        /// <returns></returns>
        bool GetIsInTray();

        /// <summary>
        /// Returns the name of the application.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Returns the version of the application (by assembly file version)
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Returns the product version of the application (by assembly information version)
        /// </summary>
        string ProductVersion { get; }

        /// <summary>
        /// Returns the creation date/time of the application.
        /// </summary>
        DateTime CreationDate { get; }

        /// <summary>
        /// Returns the application icon stream.
        /// </summary>
        Stream IconStream { get; }

        /// <summary>
        /// Included common resources in executing assembly application.
        /// </summary>
        IDictionary? CommonResources { get; }

        /// <summary>
        /// The absolute path to the currently running executable.
        /// </summary>
        string PathToExecutable { get; }

        /// <summary>
        /// UTC time of the application start
        /// </summary>
        DateTimeOffset StartTimeUtc { get; }
    }
}
