namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    using System;
    using Zenlelio.WELVIREL.Suite.Common.Services;

    /// <summary>
    /// Recognizes and decodes the window messages that carry requests between application
    /// instances.
    /// </summary>
    internal interface IWindowRemoteProcedureCallServiceExContract : IWindowRemoteProcedureCallServiceContract
    {
        #region Methods

        bool IsRequestBringIntoViewMessage(string message);

        bool IsRequestCollapseToTrayMessage(string message);

        bool IsRequestQuitApplicationMessage(string message);

        /// <summary>
        /// On success executionInfo receives the shortcut details taken from the message.
        /// </summary>
        bool IsRequestShortcutExecution(string message, out string executionInfo);

        /// <summary>
        /// Extracts the message information.
        /// </summary>
        /// <param name="lParam">Parameter intptr.</param>
        /// <returns>Message as string.</returns>
        string ExtractWindowMessage(IntPtr lParam);

        /// <summary>
        /// Determines whether the given message contains a command.
        /// </summary>
        /// <param name="message">Number of the message.</param>
        /// <returns>True for valid command string, false otherwise.</returns>
        bool IsCommandMessage(int message);

        /// <summary>
        /// Determines whether the given message contains a settings information
        /// </summary>
        /// <param name="message">Number of the message.</param>
        /// <returns>True for valid settings string, false otherwise.</returns>
        bool IsSettingsChangeMessage(int message);

        /// <summary>
        /// On success uri receives the address to process.
        /// </summary>
        bool IsRequestProtocolProcessing(string message, out string uri);

        #endregion
    }
}
