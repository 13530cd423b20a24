/*
 * Loads a JSON data file through an IFileStreamProvider and turns it into a typed data object,
 * returning either that object or a localizable error instead of throwing. Subclasses call the
 * protected ParseIntAsync, which builds a logger for the file and then runs fixed stages in order:
 * open the stream, read all the text, load a JToken, pass it to ValidateJsonAsync, and deserialize
 * it. Each stage has its own catch, so a failure at any stage is logged and mapped to a message
 * naming that stage and the path, with Data left as default. An empty or whitespace path throws
 * ArgumentNullException instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.DataParser;

/// <summary>
/// Data file parser
/// </summary>
internal abstract class FileDataParser
{
    private readonly IFileStreamProvider _FileStreamProvider;
    private readonly ILoggerFactory _LoggerFactory;
    /// <summary>
    /// When true, a missing file (a null stream) counts as success and yields a fresh empty
    /// TFileData; when false, it is an error. Defaults to false, and the dependencies parser passes
    /// true.
    /// </summary>
    private readonly bool _IsOptional;
    /// <summary>
    /// Sets the comment policy for the parse stage. True drops JSON comments while loading, and
    /// false makes any comment fail the parse. Defaults to true.
    /// </summary>
    private readonly bool _SupportJsonComment;

    #region Utils

    /// <summary>
    /// Initializes a new instance of the <see cref="FileDataParser"/> class.
    /// </summary>
    /// <param name="fileStreamProvider">The file stream provider.</param>
    /// <param name="loggerFactory">The logger factory.</param>
    /// <param name="jsonSchemaName">JSON schema name</param>
    /// <param name="isOptional">An optional property, which determines if this json file is being optional or mandatory</param>
    /// <param name="supportJsonComment">Whether comments in the JSON are accepted</param>
    protected FileDataParser(IFileStreamProvider fileStreamProvider, ILoggerFactory loggerFactory, 
        string jsonSchemaName, bool isOptional = false, bool supportJsonComment = true)
    {
        _FileStreamProvider = fileStreamProvider ?? throw new System.ArgumentNullException(nameof(fileStreamProvider));
        _LoggerFactory = loggerFactory ?? throw new System.ArgumentNullException(nameof(loggerFactory));

        if (string.IsNullOrWhiteSpace(jsonSchemaName))
        {
            throw new System.ArgumentNullException(nameof(jsonSchemaName));
        }

        _IsOptional = isOptional;
        _SupportJsonComment = supportJsonComment;
    }

    #endregion

    #region Implementation detail

    /// <summary>
    /// Returns logger category based on full type name
    /// </summary>
    /// <param name="fileRelativePath">Relative file path</param>
    /// <returns></returns>
    protected virtual string? GetLoggerCategory(string fileRelativePath)
    {
        // For "config/configuration.json" this yields "configuration", which is combined with the
        // runtime type, so each file gets its own log category for each parser type.
        var fileName = Path.GetFileNameWithoutExtension(fileRelativePath);
        return LoggerCategoryHelper.GetLoggerCategoryFromFullTypePath(GetType(), fileName);
    }

    /// <summary>
    /// Parses data from the underlying resource
    /// </summary>
    /// <typeparam name="TFileData">Resulting data type</typeparam>
    /// <param name="fileRelativePath">Resource path</param>        
    /// <returns></returns>
    protected Task<(TFileData Data, ILocalizationData? Error)> ParseIntAsync<TFileData>(string fileRelativePath)
        where TFileData : class, IFileDataExt, new()
    {
        if (string.IsNullOrWhiteSpace(fileRelativePath))
        {
            throw new ArgumentNullException(nameof(fileRelativePath));
        }

        // An override may return null, and the runtime type name is then used as the category.
        var loggerCategory = GetLoggerCategory(fileRelativePath) ?? GetType().ToString();
        var logger = _LoggerFactory.CreateLogger(loggerCategory);

        return ParseIntAsync<TFileData>(fileRelativePath, logger);
    }

    /// <summary>
    /// Error results carry default Data, which is null because of the class constraint, so callers
    /// must check Error before using Data.
    /// </summary>
    private async Task<(TFileData Data, ILocalizationData? Error)> ParseIntAsync<TFileData>(string fileRelativePath, 
        ILogger logger)
        where TFileData : class, IFileDataExt, new()
    {
        Stream? stream = null;

        try
        {
            logger.LogTrace("Opening stream from {fileName}", fileRelativePath);

            // A null stream is not treated as an exception; the code takes it as a missing file
            // and handles it just below rather than in the catch.
            stream = await _FileStreamProvider.GetStreamAsync(fileRelativePath, true).ConfigureAwait(false);

            if (stream is null)
            {
                if (_IsOptional)
                { 
                    logger.LogInformation("File does not exists {fileRelativePath}", fileRelativePath);
                    // Returns a new default-constructed TFileData, which is why the new()
                    // constraint exists, with no error, so an optional missing file behaves as
                    // empty data.
                    return (new TFileData(), null);
                }
                
                logger.LogError("File does not exists {fileRelativePath}", fileRelativePath);
                // The path is passed as a delegate for the {0} placeholder in the message.
                return (default, new StringLocalizationData("File does not exists {0}", () => fileRelativePath));
            }
        }
        catch (Exception ex)
        {
            // Stream is still null unless the exception came after GetStreamAsync returned, in
            // which case the opened stream is released here.
            stream?.Dispose();
            logger.LogError(ex, "Can not open {fileName}", fileRelativePath);

            return (default, new StringLocalizationData("Can not open {0}", () => fileRelativePath));
        }

        string content;
        try
        {
            using (var reader = new StreamReader(stream))
            {
                logger.LogTrace("Reading content from stream {fileName}", fileRelativePath);

                content = await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Can not read {fileName}", fileRelativePath);

            return (default, new StringLocalizationData("Can not read {0}", () => fileRelativePath));
        }
        finally
        {
            // The finally disposes the stream on both success and failure, including when the
            // StreamReader constructor throws before it owns the stream.
            stream.Dispose();
        }

        JToken token;
        try
        {
            logger.LogTrace("Parsing content from {fileName}", fileRelativePath);

            using (var stringReader = new StringReader(content))
            await using (var jsonReader = new JsonTextReader(stringReader))
            {
                // DateParseHandling.None keeps date-like strings as plain string tokens instead of
                // converting them, so the values reach deserialization exactly as written.
                jsonReader.DateParseHandling = DateParseHandling.None;
#pragma warning disable CC0021
                // When comments are allowed, they are skipped while loading; otherwise they are
                // loaded as Comment tokens so that the check below can find them.
                token = await JToken.LoadAsync(jsonReader, new JsonLoadSettings { CommentHandling = _SupportJsonComment ? CommentHandling.Ignore : CommentHandling.Load }).ConfigureAwait(false);
#pragma warning restore CC0021
            }

            // Checks the root and, for objects and arrays, every descendant. Throwing here routes
            // a comment into the same "Can not parse" error as malformed JSON.
            if (!_SupportJsonComment && (token.Type == JTokenType.Comment || token is JContainer container && container.Descendants().Any(t => t.Type == JTokenType.Comment)))
            {
                throw new JsonReaderException("Comments are not supported");
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Can not parse {fileName}", fileRelativePath);

            return (default, new StringLocalizationData("Can not parse {0}", () => fileRelativePath));
        }

        try
        {
            // A result with IsValid false is logged one error per line and stops the parse before
            // deserialization; an exception from validation maps to the same error.
            var (isValid, errors) = await ValidateJsonAsync(token).ConfigureAwait(false);

            if (!isValid)
            {
                logger.LogError("Can not validate {fileName}", fileRelativePath);

                foreach (var error in errors)
                {
                    logger.LogError("Validation error: {validationError}", error);
                }

                return (default, new StringLocalizationData("Can not validate {0}", () => fileRelativePath));
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Can not validate {fileName}", fileRelativePath);
            return (default, new StringLocalizationData("Can not validate {0}", () => fileRelativePath));
        }

        try
        {
            // The serializer repeats DateParseHandling.None so that ToObject does not reinterpret
            // strings either.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None
            });

            logger.LogTrace("Deserializing {fileName} to {fileDataType}", fileRelativePath, typeof(TFileData));

            var data = token.ToObject<TFileData>(serializer);
            // Keeps the exact file text on the object. DataJsonSerializer writes RawContent back
            // unchanged when it is not blank, which preserves comments and layout.
            data.RawContent = content;

            return (data, null);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Can not deserialize {fileName} to {fileDataType}", fileRelativePath, typeof(TFileData));

            return (default, new StringLocalizationData("Can not deserialize {0}", () => fileRelativePath));
        }
    }

    protected Task<(bool IsValid, IList<string> Errors)> ValidateJsonAsync(JToken token)
    {
        return Task.FromResult((true, Array.Empty<string>() as IList<string>));
    }

    #endregion
}
