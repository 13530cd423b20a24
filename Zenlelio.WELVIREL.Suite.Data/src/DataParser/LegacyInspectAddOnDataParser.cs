/*
 * Reads one add-on description file as JSON and turns it into LegacyInspectAddOnData. Failures
 * come back as a localized text rather than as an exception. ParseAsync runs its stages in a fixed
 * order: open the stream, read it to a string, load it as a JToken, check it with
 * ValidateJsonAsync, then build the data object by hand in CreateLegacyInspectAddonData. Each
 * stage catches its own exceptions, logs them and returns at once, so a stage only runs on the
 * previous stage's output. ParseLicensesArray and ParseOrGroup turn the licensing section into
 * three nested string lists.
 */
using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.DataParser
{
    internal class LegacyInspectAddOnDataParser : FileDataParser, IFileDataParser
    {
        private readonly IFileStreamProvider _FileStreamProvider;
        private readonly ILoggerFactory _LoggerFactory;
        /// <summary>
        /// When true, a missing file is not an error, and ParseAsync returns an empty data object
        /// instead.
        /// </summary>
        private readonly bool _IsOptional;

        private const string _JSON_SCHEMA = "Zenlelio.WELVIREL.Suite.Data.Resources.JsonSchemas.schemas.software_addon_schema.json";

        /// <summary>
        /// The base class gets the schema name with supportJsonComment set to false. This class
        /// also keeps the provider and the factory for its own ParseAsync, and the null checks run
        /// only after the base constructor has received both arguments.
        /// </summary>
        public LegacyInspectAddOnDataParser(IFileStreamProvider fileStreamProvider, ILoggerFactory loggerFactory, bool isOptional = false)
            : base(fileStreamProvider, loggerFactory, _JSON_SCHEMA, supportJsonComment: false)
        {
            _FileStreamProvider = fileStreamProvider ?? throw new ArgumentNullException(nameof(fileStreamProvider));
            _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            _IsOptional = isOptional;
        }

        /// <summary>
        /// Every return fills exactly one tuple member: the data on success, or a
        /// StringLocalizationData that names the file through a lambda. An optional file that is
        /// missing counts as success and gives an empty object.
        /// </summary>
        public async Task<(LegacyInspectAddOnData? Data, ILocalizationData? Exception)> ParseAsync(string fileRelativePath)
        {
            Stream stream = null;

            // The log category comes from GetLoggerCategory for this path, or from the runtime
            // type name when that returns null.
            var logger = _LoggerFactory.CreateLogger(GetLoggerCategory(fileRelativePath) ?? GetType().ToString());

            try
            {
                logger.LogTrace("Opening stream from {fileName}", fileRelativePath);

                stream = await _FileStreamProvider.GetStreamAsync(fileRelativePath, true).ConfigureAwait(false);

                // A null stream is the provider's answer for a missing file, and _IsOptional alone
                // decides whether that is success or an error.
                if (stream is null)
                {
                    if (_IsOptional is true)
                    {
                        logger.LogInformation("File does not exists {fileRelativePath}", fileRelativePath);

                        return (new LegacyInspectAddOnData(), default);
                    }

                    logger.LogError("File does not exists {fileRelativePath}", fileRelativePath);

                    return (default, new StringLocalizationData(Texts.AddOnParse_File_NotFound, () => fileRelativePath));
                }
            }
            catch (Exception exception)
            {
                // The stream may still be null here, because the exception can come from the
                // provider call itself.
                stream?.Dispose();

                logger.LogError(exception, "Can not open {fileName}", fileRelativePath);

                return (default, new StringLocalizationData(Texts.AddOnParse_File_OpenFailed, () => fileRelativePath));
            }

            string data;

            // The finally below disposes the stream even if the StreamReader cannot be built or
            // reading fails.
            try
            {
                using (var reader = new StreamReader(stream))
                {
                    logger.LogTrace("Reading content from stream {fileName}", fileRelativePath);

                    data = await reader.ReadToEndAsync().ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Can not read {fileName}", fileRelativePath);

                return (default, new StringLocalizationData(Texts.AddOnParse_File_ReadFailed, () => fileRelativePath));
            }
            finally
            {
                stream.Dispose();
            }

            JToken token;

            try
            {
                logger.LogTrace("Parsing content from {fileName}", fileRelativePath);

                using (var stringReader = new StringReader(data))
                {
                    using (var jsonReader = new JsonTextReader(stringReader))
                    {
                        // Date-like strings stay as the text that was written and are not turned
                        // into DateTime. This way the schema check and the string reads below see
                        // the original text.
                        jsonReader.DateParseHandling = DateParseHandling.None;

                        token = await JToken.LoadAsync(jsonReader).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Can not parse {fileName}", fileRelativePath);

                // Malformed JSON is reported with the same ValidationFailed text as a failed
                // schema check.
                return (default, new StringLocalizationData(Texts.AddOnParse_File_ValidationFailed, () => fileRelativePath));
            }

            try
            {
                // Each validation error is logged as its own entry, and then a single
                // ValidationFailed result is returned.
                var (valid, validationErrors) = await ValidateJsonAsync(token).ConfigureAwait(false);

                if (!valid)
                {
                    logger.LogError("Can not validate {fileName}", fileRelativePath);

                    foreach (var validationError in validationErrors)
                    {
                        logger.LogError("Validation error: {validationError}", validationError);
                    }

                    return (default, new StringLocalizationData(Texts.AddOnParse_File_ValidationFailed, () => fileRelativePath));
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Can not validate {fileName}", fileRelativePath);

                return (default, new StringLocalizationData(Texts.AddOnParse_File_ValidationFailed, () => fileRelativePath));
            }

            try
            {
                logger.LogTrace("Deserializing {fileName} to {fileDataType}", fileRelativePath, typeof(LegacyInspectAddOnData));

                // Any exception thrown while building the object by hand becomes
                // DeserializeFailed.
                return (CreateLegacyInspectAddonData(token), default);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Can not deserialize {fileName} to {fileDataType}", fileRelativePath, typeof(LegacyInspectAddOnData));

                return (default, new StringLocalizationData(Texts.AddOnParse_File_DeserializeFailed, () => fileRelativePath));
            }
        }

        /// <summary>
        /// Lets callers that hold only IFileDataParser use this parser. The typed data widens to
        /// IFileData and the error passes through unchanged.
        /// </summary>
        async Task<(IFileData? Data, ILocalizationData? Error)> IFileDataParser.ParseAsync(string fileRelativePath)
        {
            var (data, data2) = await ParseAsync(fileRelativePath).ConfigureAwait(false);

            return (data, data2);
        }

        /// <summary>
        /// Keys that are missing leave the matching string property null. Licensing is always set,
        /// with empty lists when there is no licensing object, so readers need not check it for
        /// null.
        /// </summary>
        private static LegacyInspectAddOnData CreateLegacyInspectAddonData(JToken token)
        {
            var data = new LegacyInspectAddOnData
            {
                Id = token.Value<string>("uuid"),
                Title = token.Value<string>("title"),
                Description = token.Value<string>("description"),
                Version = token.Value<string>("version"),
                SoftwareVersion = token.Value<string>("software-version"),
                Author = token.Value<string>("author")
            };

            var licensing = new LegacyInspectAddOnDataLicensing
            {
                Licenses = new ListData<ListData<ListData<string>>>(),
                ProductCodes = new ListData<ListData<string>>()
            };

            if (token["licensing"] is JObject licensingObject)
            {
                // Parse licencing, backward with product codes
                var licenses = licensingObject["licenses"];

                // Any present token, a JSON null included, goes to ParseLicensesArray, which gives
                // an empty list for anything that is neither an array nor a string.
                if (licenses is not null)
                {
                    licensing.Licenses = ParseLicensesArray(licenses);
                }

                // Only array entries are read, and each one becomes a list of its elements' text;
                // other entries are dropped. Example: [["A","B"],"C"] gives [[A,B]].
                if (licensingObject["product-codes"] is JArray productcodes)
                {
                    foreach (var productcode in productcodes)
                    {
                        if (productcode is JArray productcodeArray)
                        {
                            licensing.ProductCodes.Add(new([.. productcodeArray.Select(pc => pc.ToString())]));
                        }
                    }
                }
            }

            data.Licensing = licensing;

            return data;
        }

        /// <summary>
        /// Builds three levels: one group for each outer entry, each group a list of alternatives,
        /// and each alternative a list of strings. Example: ["A", ["B", ["C","D"]]] gives [[[A]],
        /// [[B],[C,D]]]. A number or an object gives an empty result.
        /// </summary>
        private static ListData<ListData<ListData<string>>> ParseLicensesArray(JToken licensesArray)
        {
            var result = new ListData<ListData<ListData<string>>>();

            if (licensesArray is JArray outerArray)
            {
                foreach (var andEntry in outerArray)
                {
                    result.Add(ParseOrGroup(andEntry));
                }
            }
            else if (licensesArray.Type == JTokenType.String)
            {
                // A lone string is wrapped into one group holding one single-item alternative, so
                // "A" gives [[[A]]].
                result.Add(new() { new() { licensesArray.ToString() } });
            }

            return result;
        }

        /// <summary>
        /// A string becomes one single-item alternative. In an array, string items become
        /// single-item alternatives and array items become multi-item ones, while items of any
        /// other type are dropped.
        /// </summary>
        private static ListData<ListData<string>> ParseOrGroup(JToken token)
        {
            var orGroup = new ListData<ListData<string>>();

            if (token is JArray orArray)
            {
                foreach (var entry in orArray)
                {
                    if (entry.Type == JTokenType.String)
                    {
                        orGroup.Add(new() { entry.ToString() });
                    }
                    else if (entry is JArray arrayEntry)
                    {
                        // Elements are turned to text with ToString, so a string gives its plain
                        // value and a deeper array gives its JSON text.
                        orGroup.Add(new([.. arrayEntry.Select(x => x.ToString())]));
                    }
                }
            }
            else if (token.Type == JTokenType.String)
            {
                orGroup.Add(new() { token.ToString() });
            }

            return orGroup;
        }
    }
}
