/*
 * Binds the shared parser stage to DependenciesDataParser and exports it under its interface
 * through MEF. A new instance is created for each import, as set by NonShared.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IDependenciesParserDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class DependenciesParserDataProcessingStage : BaseParserDataProcessingStage<DependenciesDataParser>, IDependenciesParserDataProcessingStage
{
	[ImportingConstructor]
	public DependenciesParserDataProcessingStage([Import] ILoggerFactory loggerFactory)
		: base(loggerFactory)
	{
	}
}
