/*
 * Binds the shared parser stage to InstallationFilesDataParser and exports it under its interface
 * through MEF. A new instance is created for each import, as set by NonShared.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IInstallationFilesParserDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class InstallationFilesParserDataProcessingStage : BaseParserDataProcessingStage<InstallationFilesDataParser>, IInstallationFilesParserDataProcessingStage
{
	[ImportingConstructor]
	public InstallationFilesParserDataProcessingStage([Import] ILoggerFactory loggerFactory)
		: base(loggerFactory)
	{
	}
}
