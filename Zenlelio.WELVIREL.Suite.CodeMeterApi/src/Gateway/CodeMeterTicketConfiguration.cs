/*
 * Keeps the ticket list in a JSON file that is read and written through the file service. Load
 * replaces Container with the file's content and Save writes Container back. Both use the same
 * serializer settings, so a saved file loads back into the same shape. Failures are logged and
 * reported as false rather than thrown.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway
{
    public class CodeMeterTicketConfiguration
    {
        /// <summary>
        /// Starts as an empty container, and Load never leaves it null.
        /// </summary>
        public CodeMeterTicketContainer Container { get; private set; } = new();

        private readonly string _Filename;
        private readonly IFileServiceContract _FileService;
        private readonly ILogger<CodeMeterTicketConfiguration> _Logger;

        public CodeMeterTicketConfiguration(string filename, IFileServiceContract fileService, ILoggerFactory loggerFactory)
        {
            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            _Filename = filename;
            _FileService = fileService;
            _Logger = new Logger<CodeMeterTicketConfiguration>(loggerFactory);
        }

        /// <summary>
        /// On a failed read, Container keeps its previous value because the assignment is skipped.
        /// A file whose JSON deserializes to null is replaced by an empty container in finally, and
        /// true is still returned.
        /// </summary>
        public bool Load()
        {
            try
            {
                using (StreamReader sr = _FileService.OpenText(_Filename))
                using (JsonReader reader = new JsonTextReader(sr))
                {
                    JsonSerializer serializer = CreateJsonSerializer();
                    Container = serializer.Deserialize<CodeMeterTicketContainer>(reader);
                }
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to load {filename}", _Filename);
                return false;
            }
            finally
            {
                Container ??= new CodeMeterTicketContainer();
            }

            return true;
        }

        public bool Save()
        {
            try
            {
                using (TextWriter textWriter = _FileService.OpenWrite(_Filename, false))
                using (JsonWriter writer = new JsonTextWriter(textWriter))
                {
                    JsonSerializer serializer = CreateJsonSerializer();
                    serializer.Serialize(writer, Container);
                }
            }
            catch (Exception e)
            {
                _Logger.LogError(e, "Failed to save ticket data to {filename}", _Filename);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Output is indented, and null properties are left out on save, so they come back as their
        /// defaults on load.
        /// </summary>
        private static JsonSerializer CreateJsonSerializer()
        {
            JsonSerializer serializer = new()
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
            };
            serializer.Converters.Add(new CodeMeterTicketEntryConverter());
            return serializer;
        }

        /// <summary>
        /// Tickets is typed as a list of the ICodeMeterTicketEntry interface, which Json.NET cannot
        /// instantiate; this converter makes each entry a CodeMeterTicketEntry.
        /// </summary>
        private sealed class CodeMeterTicketEntryConverter : CustomCreationConverter<ICodeMeterTicketEntry>
        {
            public override ICodeMeterTicketEntry Create(Type objectType)
            {
                return new CodeMeterTicketEntry();
            }
        }
    }
}
