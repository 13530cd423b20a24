/*
 * Named-pipe tokens for talking to the update service: the pipe name, a handshake request with its
 * reply, an error response, and command names. Each side compares these exact strings, so changing
 * one breaks every exchange that uses it.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
    public static class UpdateServiceConstants
    {
        public const string PIPE_NAME = @"ZQSUpdateServicePipe";
        /// <summary>
        /// The request is sent first, and PIPE_SHAKE_HANDS_RESP is the reply paired with it.
        /// </summary>
        public const string PIPE_SHAKE_HANDS_REQ = "ZQSHello";
        public const string PIPE_SHAKE_HANDS_RESP = "UpdateServiceHello";

        public const string PIPE_ERROR_RESP = "Error";

        /// <summary>
        /// These command names are plain strings, so the spelling and case must match exactly.
        /// </summary>
        public const string INSTALLATION_COMMAND = @"Installation";
        public const string UNINSTALLATION_COMMAND = @"Uninstallation";
        public const string TOOL_EXECUTION_COMMAND = @"ToolExecution";
        public const string WAIT_FOR_PROCESS_COMMAND = @"WaitForProcess";
        public const string NO_RESPONSE_COMMAND = @"NoResponse";
    }
}
