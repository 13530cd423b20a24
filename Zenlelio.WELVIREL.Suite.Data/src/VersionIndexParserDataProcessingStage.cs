/*
 * Binds the shared parser stage to VersionIndexDataParser and exports it under its interface
 * through MEF. A new instance is created for each import, as set by NonShared.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IVersionIndexParserDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class VersionIndexParserDataProcessingStage : BaseParserDataProcessingStage<VersionIndexDataParser>, IVersionIndexParserDataProcessingStage
{
	[ImportingConstructor]
	public VersionIndexParserDataProcessingStage([Import] ILoggerFactory loggerFactory)
        : base(loggerFactory)
	{
	}
}
