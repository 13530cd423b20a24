/*
 * Binds the shared parser stage to SoftwareIndexDataParser and exports it under its interface
 * through MEF. A new instance is created for each import, as set by NonShared.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(ISoftwareIndexParserDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class SoftwareIndexParserDataProcessingStage : BaseParserDataProcessingStage<SoftwareIndexDataParser>, ISoftwareIndexParserDataProcessingStage
{
	[ImportingConstructor]
	public SoftwareIndexParserDataProcessingStage([Import] ILoggerFactory loggerFactory)
		: base(loggerFactory)
	{
	}
}
