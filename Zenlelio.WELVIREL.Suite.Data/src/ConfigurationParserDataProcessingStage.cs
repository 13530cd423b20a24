/*
 * Binds the shared parser stage to ConfigurationDataParser and exports it under its interface
 * through MEF. A new instance is created for each import, as set by NonShared.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IConfigurationParserDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class ConfigurationParserDataProcessingStage : BaseParserDataProcessingStage<ConfigurationDataParser>, IConfigurationParserDataProcessingStage
{
	[ImportingConstructor]
	public ConfigurationParserDataProcessingStage([Import] ILoggerFactory loggerFactory)
		: base(loggerFactory)
	{
	}
}
