/*
 * Parses command line arguments into an options object and exports that object through the
 * component model service so other parts can import it. Parsing accepts enum values in any case
 * and writes help and version text to the console. The method returns -1 after a successful parse,
 * 0 when help or version was requested, and 1 for any other parse error.
 */
using System.ComponentModel.Composition;

using CommandLine;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    [Export(typeof(ICommandLineOptionsFactoryServiceContract))]
    internal class CommandLineOptionsFactoryService : ICommandLineOptionsFactoryServiceContract
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ILogger<CommandLineOptionsFactoryService> _Logger;

        [ImportingConstructor]
        public CommandLineOptionsFactoryService([Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ILoggerFactory loggerFactory)
        {
            _SimpleComponentModelService = simpleComponentModelService;
            _Logger = loggerFactory.CreateLogger<CommandLineOptionsFactoryService>();
            _Logger.LogTrace("Service is started");
        }

        public int ExportService(IReadOnlyList<string> options)
        {
            ICommandLineOptionsServiceContract? parsedOptions = null;
            // The using declaration disposes the parser when the method returns.
            using var parser = new CommandLine.Parser(settings =>
            {
                settings.CaseInsensitiveEnumValues = true;
                settings.HelpWriter = Console.Out;
            });
            
            // MapResult calls exactly one of the two functions; only the success branch sets
            // parsedOptions.
            var result = parser.ParseArguments<CommandLineOptionsService>(options)
            .MapResult(
                commandLineOptions => 
                { 
                    parsedOptions = commandLineOptions; 
                    return HandleParseResult(commandLineOptions); 
                },
                HandleErrors
                );
            
            // When parsing failed, a default CommandLineOptionsService is exported instead, so
            // every path that reaches this line exports an instance.
            _SimpleComponentModelService.ExportReplaceableValue(parsedOptions ?? new CommandLineOptionsService());
            _Logger.LogTrace("CommandLineOptionsService is exported.");
            return result;
        }

        private static int HandleParseResult(CommandLineOptionsService options)
        {
            // -1 marks a parsed run, distinct from the 0 and 1 returned by HandleErrors; the
            // options argument is not read.
            return -1;
        }

        private static int HandleErrors(IEnumerable<Error> errors)
        {
            // Materialized once so IsHelp and IsVersion both read the same list rather than
            // enumerating the errors twice.
            var errorList = errors.ToList();

            if (errorList.IsHelp() || errorList.IsVersion())
            {
                return 0;
            }
            return 1;
        }
    }
}
