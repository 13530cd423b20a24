/*
 * Binds the shared parser stage to SoftwareDataParser and exports it through MEF under its
 * interface. A new instance is created for each import.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(ISoftwareParserDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class SoftwareParserDataProcessingStage : BaseParserDataProcessingStage<SoftwareDataParser>, ISoftwareParserDataProcessingStage
{
	[ImportingConstructor]
	public SoftwareParserDataProcessingStage([Import] ILoggerFactory loggerFactory)
		: base(loggerFactory)
	{
	}
}
