/*
 * Sends form-encoded POST requests to the license central's PHP endpoints and turns the JSON
 * replies into typed objects plus a JsonReturnType. Each public method builds a fresh query list
 * and passes it, with an endpoint name, to CreateAndParseRequest. That method appends language,
 * mode and required version, calls DoHttpRequest, and deserializes the body into the caller's
 * type. DoHttpRequest posts synchronously with a 10-second timeout and classifies the reply by the
 * return code inside its JSON body, not by the HTTP status. Calls share only the injected HTTP
 * service, the base URL and the logger.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway
{
    /// <summary>
    /// This class wraps the http commands to provide an entry point for the caller with references to the used http requests.
    /// </summary>
    public class CodeMeterGatewayWrapper : ICodeMeterGatewayWrapper
    {
        /// <summary>
        /// Form field names sent to the license central.
        /// </summary>
        private static class QueryParts
        {
            public const string ID = "id";
            public const string FIRM_CODE = "firmcode";
            public const string CONTEXT = "context";
            public const string TICKET_LICENSE_IDS = "ticketlicenseids";
            public const string LC_ACTION = "lcaction";
            public const string CM_SERIAL = "cmserial";
            public const string OLD_CMACT_SERIAL = "oldcmactserial";
            public const string CMACT_ID = "cmactid";
            public const string COMMENT = "comment";
            public const string LANG = "lang";
            public const string MODUS = "modus";
            public const string REQUIRED_VERSION = "requiredversion";
            public const string XDEBUG_SESSION_START = "XDEBUG_SESSION_START";
        }

        private static class LicenseUpdateTypes
        {
            public const string AUTO_UPDATE = "autoupdate";
            public const string GET = "get";
        }

        /// <summary>
        /// Timeout in milliseconds, handed to the HTTP service each time a client is created.
        /// </summary>
        private const int _TIMEOUT_MS = 10000;
        private readonly Suite.Contracts.Services.IHttpServiceContract _HttpService;

        /// <summary>
        /// The one reply-body return code that maps to ServerError; 0 maps to Ok and every other
        /// code maps to ClientError.
        /// </summary>
        private const uint _RETURN_CODE_SERVER_ERROR = 403046401;
        private const uint _RETURN_CODE_OK = 0;
        private const string _LANGUAGE = "en";
        private const string _MODUS = "gateway";
        /// <summary>
        /// Endpoint names are appended to this string with no separator, so it must end with a path
        /// separator for the result to address the endpoint.
        /// </summary>
        private readonly string _UrlServer;

        private const string _URL_CONFIRM_LICENSE_UPDATE = "doConfirmLicenseUpdate2.php";
        private const string _URL_GET_AUTO_UPDATE_INFORMATION = "doGetAutoUpdateInformation2.php";
        private const string _URL_GET_LICENSE_INFORMATION_FILE = "doGetLicenseInformationFile2.php";
        private const string _URL_GET_TICKET_INFORMATION = "doGetTicketInformation2.php";
        private const string _URL_LICENSE_UPDATE = "doLicenseUpdate2.php";
        private const string _REQUIRED_VERSION = "2002";

        private readonly ILogger<CodeMeterGatewayWrapper> _Logger;

        /// <summary>
        /// Throws ArgumentNullException for a null logger factory, HTTP service or URL, and
        /// ArgumentException when the URL is empty or not absolute.
        /// </summary>
        public CodeMeterGatewayWrapper(Suite.Contracts.Services.IHttpServiceContract httpService, string urlServer, ILoggerFactory loggerFactory)
        {
            ArgumentNullException.ThrowIfNull(loggerFactory);
            _Logger = new Logger<CodeMeterGatewayWrapper>(loggerFactory);
            _HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
            _UrlServer = urlServer ?? throw new ArgumentNullException(nameof(urlServer));
            if (string.IsNullOrEmpty(_UrlServer) || !Uri.TryCreate(_UrlServer, UriKind.Absolute, out _))
            {
                throw new ArgumentException("Invalid url format.");
            }
        }

        public JsonReturnType GetTicketInformation(string ticket, out JsonTicketInformation? ticketInformation)
        {
            List<KeyValuePair<string?, string?>> query =
            [
                new(QueryParts.ID, ticket),
            ];

            return CreateAndParseRequest(_URL_GET_TICKET_INFORMATION, query, out ticketInformation);
        }

        /// <summary>
        /// Queries by container serial only; the literal key is the same as QueryParts.CM_SERIAL.
        /// </summary>
        public JsonReturnType GetAutoUpdateInformation(string? containerSerial,
                                                       out JsonTicketInformation? autoUpdateInformation)
        {
            List<KeyValuePair<string?, string?>> query =
            [
                new("cmserial", containerSerial),
            ];

            return CreateAndParseRequest(_URL_GET_AUTO_UPDATE_INFORMATION, query, out autoUpdateInformation);
        }

        /// <summary>
        /// Activation goes through the license update endpoint with action "get", sending the
        /// ticket, license ids, context and CmActId, with an empty serial and an empty old CmAct
        /// serial.
        /// </summary>
        public JsonReturnType DoActivation(string ticket, uint firmCode, string context, string licensesIds,
                                           string cmActId, string? comment, out JsonUpdate? getLicenses)
        {
            return DoLicenseUpdate(ticket, firmCode, context, licensesIds, cmActId, string.Empty, string.Empty,
                                   "get", comment, out getLicenses);
        }

        /// <summary>
        /// Auto update uses the same endpoint with action "autoupdate" and an empty ticket and
        /// license ids, so firm code, context, CmActId and comment are the only values that
        /// identify the request.
        /// </summary>
        public JsonReturnType DoAutoUpdate(uint firmCode, string context, string? cmActId,
                                           string comment, out JsonUpdate? getLicenses)
        {
            return DoLicenseUpdate("", firmCode, context, "", cmActId, string.Empty, string.Empty,
                                   "autoupdate", comment, out getLicenses);
        }

        /// <summary>
        /// Confirms an applied update by sending the ticket, the container serial and the context.
        /// </summary>
        public JsonReturnType ConfirmLicenseUpdate(string context, string ticket, string serial, out JsonStatus? confirmation)
        {
            List<KeyValuePair<string?, string?>> query =
            [
                new(QueryParts.ID, ticket),
                new(QueryParts.CM_SERIAL, serial),
                new(QueryParts.CONTEXT, context),
            ];

            return CreateAndParseRequest(_URL_CONFIRM_LICENSE_UPDATE, query, out confirmation);
        }

        public JsonReturnType GetLicenseInformationFile(uint firmCode, string? cmActId, out JsonUpdate? update)
        {
            List<KeyValuePair<string?, string?>> query =
            [
                new(QueryParts.FIRM_CODE, firmCode.ToString()),
                new(QueryParts.CMACT_ID, cmActId),
            ];

            return CreateAndParseRequest(_URL_GET_LICENSE_INFORMATION_FILE, query, out update);
        }

        /// <summary>
        /// All nine fields are always sent, empty or null ones included, along with the three
        /// fields that CreateAndParseRequest appends.
        /// </summary>
        private JsonReturnType DoLicenseUpdate(string? ticket, uint firmCode, string? context,
                                               string? licenseIds, string? cmActId, string? serial,
                                               string? oldCmActSerial, string licenseUpdateType,
                                               string? comment, out JsonUpdate? update)
        {
            List<KeyValuePair<string?, string?>> query =
            [
                new(QueryParts.ID, ticket),
                new(QueryParts.FIRM_CODE, firmCode.ToString()),
                new(QueryParts.CONTEXT, context),
                new(QueryParts.TICKET_LICENSE_IDS, licenseIds),
                new(QueryParts.LC_ACTION, licenseUpdateType),
                new(QueryParts.CM_SERIAL, serial),
                new(QueryParts.OLD_CMACT_SERIAL, oldCmActSerial),
                new(QueryParts.CMACT_ID, cmActId),
                new(QueryParts.COMMENT, comment),
            ];

            return CreateAndParseRequest(_URL_LICENSE_UPDATE, query, out update);
        }

        /// <summary>
        /// Adds lang, modus and requiredversion to the caller's list, changing it in place, so a
        /// reused list would carry those fields twice. jsonObject stays default when the request
        /// ends in TemporarilyUnreachable, ClientError or ServerError. Any other result, including
        /// ServerNotFound and ServerFormatError, still goes on to deserialize whatever text
        /// response holds. That original result is returned unless parsing throws, in which case
        /// the result is UnknownError.
        /// </summary>
        private JsonReturnType CreateAndParseRequest<T>(string? function, IList<KeyValuePair<string?, string?>> query, out T? jsonObject)
        {
            string url = _UrlServer + function;

            query.Add(new KeyValuePair<string?, string?>(QueryParts.LANG, _LANGUAGE));
            query.Add(new KeyValuePair<string?, string?>(QueryParts.MODUS, _MODUS));
            query.Add(new KeyValuePair<string?, string?>(QueryParts.REQUIRED_VERSION, _REQUIRED_VERSION));
            jsonObject = default;

            JsonReturnType result = DoHttpRequest(url, query, out string response);
            if (result is JsonReturnType.TemporarilyUnreachable or JsonReturnType.ClientError or JsonReturnType.ServerError)
            {
                _Logger.LogDebug("Http request to CodeMeter license central failed with \"{result}\". Function was \"{function}\"", result, function);
                return result;
            }

            try
            {
                // Removes an empty-string firmcode pair, e.g. {"firmcode":"","cmactid":"2000"}
                // becomes {"cmactid":"2000"}, so the empty string never reaches a numeric FirmCode
                // property. The pattern only matches when a comma follows, so an empty firmcode
                // that is the last member stays in place.
                string fixedResponse = response.Replace("\"firmcode\":\"\",", "");
                jsonObject = JsonConvert.DeserializeObject<T?>(fixedResponse);
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to convert received http response \"{response}\" to usable data", response);
                return JsonReturnType.UnknownError;
            }

            return result;
        }

        /// <summary>
        /// Blocks on the async post and read through Result. Any exception while posting gives
        /// ServerNotFound and leaves response as "". Otherwise response holds the raw body, which
        /// the caller then parses into its own type.
        /// </summary>
        private JsonReturnType DoHttpRequest(string url, IEnumerable<KeyValuePair<string?, string?>> query, out string response)
        {
            response = "";
            ISuiteHttpClient httpClient = _HttpService.CreateClient(HttpClientType.Simple, _TIMEOUT_MS);
            FormUrlEncodedContent content = new(query);
            ISuiteHttpResponseMessage responsetask;

            try
            {
                responsetask = httpClient.PostAsync(url, content).Result;
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to post http request to CodeMeter license central");
                return JsonReturnType.ServerNotFound;
            }

            try
            {
                response = responsetask.Content.ReadAsStringAsync().Result;
                JsonMessage? responseObject = JsonConvert.DeserializeObject<JsonMessage>(response);
                // A body that parses but carries no return message gives ServerFormatError; a body
                // that fails to parse gives the same result through the general catch below.
                if (responseObject?.ReturnMessage == null)
                {
                    _Logger.LogError("No message extracted from http response \"{response}\"", response);
                    return JsonReturnType.ServerFormatError;
                }

                _Logger.LogDebug("Result of http request was {result}", responseObject.ReturnMessage.ReturnCode);
                return responseObject.ReturnMessage.ReturnCodeInt switch
                {
                    _RETURN_CODE_OK => JsonReturnType.Ok,
                    _RETURN_CODE_SERVER_ERROR => JsonReturnType.ServerError,
                    _ => JsonReturnType.ClientError,
                };
            }
            catch (WebException webException)
            {
                _Logger.LogError(webException, "Failed to process http response");
                // A 503 status on the exception's response is reported as ServerNotFound, the same
                // result as a failed post; any other WebException is a ClientError.
                return (webException.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.ServiceUnavailable ? JsonReturnType.ServerNotFound : JsonReturnType.ClientError;
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to process http response with some general error");
                return JsonReturnType.ServerFormatError;
            }
        }
    }
}
