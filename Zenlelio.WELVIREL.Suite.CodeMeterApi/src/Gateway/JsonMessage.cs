/*
 * Base for gateway replies: JsonStatus, JsonTicketInformation and JsonUpdate derive from it and
 * inherit returnmessage.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using Newtonsoft.Json;

// Ignore Spelling: errortext internalerrorcode internalerrortext

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

public class JsonMessage
{
    [JsonProperty("returnmessage")]
    public JsonReturnMessage ReturnMessage { get; set; }

    public class JsonReturnMessage
    {
        [JsonProperty("returncode")]
        public string ReturnCode { get; set; }
        [JsonProperty("errortext")]
        public string ErrorText { get; set; }
        [JsonProperty("internalerrorcode")]
        public string InternalErrorCode { get; set; }
        [JsonProperty("internalerrortext")]
        public string InternalErrorText { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        /// <summary>
        /// Parses ReturnCode as hexadecimal on every read, so "1A" gives 26. A null code gives 0,
        /// and non-hex text throws FormatException.
        /// </summary>
        public uint ReturnCodeInt { get { return Convert.ToUInt32(ReturnCode, 16); } }
    }

}
