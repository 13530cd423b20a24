/*
 * Tests ApplicationLauncherService, composed alone from a TypeCatalog with substitutes for its
 * imports. It should show a warning before starting a signed application only when that
 * application's metadata is not valid. The process should start only when no warning was shown,
 * since the warning here is answered No or closed without a choice.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Services;
using Zenlelio.WELVIREL.UI;

namespace Suite.Tests.Services;

/// <summary>
/// The launcher as the program composes it from SuiteModels, over the test's message box (which answers No or is closed) and process.
/// </summary>
public class ApplicationLauncherTests
{
    /// <summary>
    /// asked is the expected number of ShowDialog calls, and 1 - asked is the expected number of
    /// starts. Valid metadata gives 0 and one start; invalid metadata gives 1 and no start.
    /// </summary>
    [Theory]
    [InlineData(true, EUIMessageBoxResult.NO, 0)]
    [InlineData(false, EUIMessageBoxResult.NO, 1)]
    [InlineData(false, EUIMessageBoxResult.NONE, 1)]  // the warning closed without a choice
    public async Task SignedApplicationAsksOnlyWhenItsMetadataIsNotValid(bool isValid, EUIMessageBoxResult answer, int asked)
    {
        var messageBox = Substitute.For<IUIMessageBox>();
        messageBox.Result.Returns(answer);
        var messageBoxes = Substitute.For<ISuiteMessageBoxDialogServiceContract>();
        messageBoxes.CreateUIMessageBox().Returns(messageBox);
        var process = Substitute.For<ISuiteProcess>();
        process.StartInfo.Returns(new ProcessStartInfo("tool.exe"));
        // The certificate check passes, so only the metadata result decides whether the warning
        // appears.
        process.ValidateCertificate().Returns(true);
        var solution = Substitute.For<ISolution>();
        // The substitute answers the call made with a null argument.
        solution.CreateStartProcess(null).Returns(process);
        solution.Software.ValidateMetadataAsync().Returns((true, isValid));  // (isSigned, isValid)

        // DisableSilentRejection makes a missing import throw at GetExportedValue instead of
        // dropping the part, so the three values composed below must cover the launcher's imports.
        using var container = new CompositionContainer(new TypeCatalog(typeof(ApplicationLauncherService)), CompositionOptions.DisableSilentRejection);
        container.ComposeExportedValue(Substitute.For<IEnvironmentServiceContract>());
        container.ComposeExportedValue(messageBoxes);
        container.ComposeExportedValue<ILoggerFactory>(NullLoggerFactory.Instance);
        await container.GetExportedValue<IApplicationLauncherServiceContract>().StartSolutionAsync(solution);

        messageBox.Received(asked).ShowDialog();
        process.Received(1 - asked).StartUnsafe();
    }
}
