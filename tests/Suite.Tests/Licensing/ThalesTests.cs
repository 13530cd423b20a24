/*
 * Composes the licence service from its own assembly and drives activation, import and revocation
 * jobs against a connector that refuses every call. The component model builds a real connector
 * wrapper on request and keeps it in _Wrapper. Each test then checks that the job failed, that the
 * wrapper's last error code is the refusal code, and that the job log holds an error entry with
 * the expected localization key.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Extensions.Logging;
using NSubstitute;
using NSubstitute.Extensions;
using Xunit;
using Zenlelio.Licensing.EnforcementNet;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.SuiteThalesApi;

namespace Suite.Tests.Licensing;

// SuiteThalesApi's licence service composed from its own assembly as the program does; it takes its connector
// wrapper from the component model, over the refusing SWL connector stand-in.
public class ThalesTests : IDisposable
{
    private readonly CompositionContainer _Container = new(new AssemblyCatalog(typeof(ThalesLicenseService).Assembly));
    private readonly IThalesLicenseServiceContract _Service;
    /// <summary>
    /// Set when the service first asks the component model for a wrapper; it is null until then.
    /// </summary>
    private IThreadSafeSwlConnectorWrapper _Wrapper;

    public ThalesTests()
    {
        var componentModel = Substitute.For<ISimpleComponentModelServiceContract>();
        var loggerFactory = Substitute.For<ILoggerFactory>();
        // The wrapper over a connector made ready beforehand (the settings and file services carry
        // WPF types, so neither they nor the connect step can run here).
        componentModel.ReturnsForAll<IThreadSafeSwlConnectorWrapper>(_ => _Wrapper = new ThreadSafeSwlConnectorWrapper(
            new SwlConnector(_ => { }, _ => { }, _ => { }, SwlEnvironment.Production, "no-net", null), null,
            Substitute.For<ICommandLineOptionsServiceContract>(), Substitute.For<IRegistryServiceContract>(),
            Substitute.For<IEnvironmentServiceContract>(), null, loggerFactory));
        _Container.ComposeExportedValue(componentModel);
        // Null exports satisfy these imports without building the services.
        _Container.ComposeExportedValue<ISettingsServiceContract>(null!);
        _Container.ComposeExportedValue(Substitute.For<ICommandLineOptionsServiceContract>());
        _Container.ComposeExportedValue<IFileServiceContract>(null!);
        _Container.ComposeExportedValue(Substitute.For<IEnvironmentServiceContract>());
        _Container.ComposeExportedValue(Substitute.For<IDirectoryServiceContract>());
        _Container.ComposeExportedValue(Substitute.For<IHttpServiceContract>());
        _Container.ComposeExportedValue(loggerFactory);
        _Container.ComposeExportedValue(Substitute.For<ITelemetryLoggerFactory>());
        _Container.ComposeExportedValue(Substitute.For<ISuiteDialogServiceContract>());
        // Resolving the service composes it with the exports above.
        _Service = _Container.GetExportedValue<IThalesLicenseServiceContract>();
    }

    public void Dispose() => _Container.Dispose();

    /// <summary>
    /// A new job context of the requested interface with a fresh id and a real log collection, so
    /// entries the service adds can be read back.
    /// </summary>
    private static T Context<T>() where T : class, ILicenseJobContext
    {
        var context = Substitute.For<T>();
        context.Id.Returns(Guid.NewGuid());
        context.Log.Returns(new ThreadSafeObservableCollection<LicenseJobContextLogEntry>());
        return context;
    }

    /// <summary>
    /// Passes only if the connector's last call failed with the refusal code and the log holds an
    /// entry with the given state whose message uses the given key.
    /// </summary>
    private void AssertRefused(ILicenseJobContext context, LicenseJobState state, LocalizationKey key)
    {
        Assert.Equal(SwlRefusal, _Wrapper.LastCallErrorCode);
        // Compares key names as text, since the log entry holds its message as localization data.
        Assert.Contains(context.Log, entry => entry.State == state && ((IResourcesLocalizationData)entry.Message).TextFormatKeyStr == key.ToString());
    }

    private const string SwlRefusal = SwlConnector.REFUSED_ERROR_CODE;

    [Fact]
    public async Task OnlineActivationIsRefused()
    {
        var context = Context<IActivateAndInstallLicenseJobContext>();
        var activatableId = Substitute.For<ILicenseActivatableId>();
        // One activatable product locked to the PC.
        context.GetActivatableItems().Returns([new Activatable(Guid.NewGuid(), activatableId, "product-1", "Product", "1.0", LicenseLockCriteria.PC)]);

        Assert.Equal(LicenseProcessingResult.Failed, await _Service.ActivateAndInstallAsync(context, 1));
        AssertRefused(context, LicenseJobState.Error, LocalizationKey.ActivateLicenseDialogLogTextConnectionFailed);
        // The connection-failed entry carries the connector's own message.
        var entry = context.Log.Single(e => e.State == LicenseJobState.Error);
        // The second element of the localized result must contain the connector's error text.
        Assert.Contains(_Wrapper.LastCallErrorMessage, entry.Message.GetLocalized().Item2);
    }

    [Fact]
    public async Task ImportOfAnActivationFileIsRefused()
    {
        // A new temporary directory holds an activation file whose licence list is empty.
        string file = Path.Combine(Directory.CreateTempSubdirectory("swl").FullName, "activation.json");
        File.WriteAllText(file, "{\"licenses\":[]}");
        var context = Context<IImportActivatedInformationAndInstallLicenseJobContext>();
        // Each import file is paired with an id.
        context.ImportFileNames.Returns([(Guid.NewGuid(), file)]);

        Assert.Equal(LicenseProcessingResult.Failed, await _Service.ImportActivatedInformationAndInstallAsync(context, 1));
        AssertRefused(context, LicenseJobState.Error, LocalizationKey.Thales_Import_ErrorInterface);
    }

    [Fact]
    public async Task RevocationIsRefused()
    {
        var product = Substitute.For<ILicenseProduct>();
        product.Id.Returns("product-1");
        // An activation id in GUID form, so revocation reaches the connector call.
        product.ActivationId.Returns("11111111-2222-3333-4444-555555555555");
        product.LockCriteria.Returns(LicenseLockCriteria.PC);
        var context = Context<IRevokeAndUninstallLicenseJobContext>();
        context.ProductsToRevoke.Returns([product]);

        Assert.Equal(LicenseProcessingResult.Failed, await _Service.RevokeAndUninstallAsync(context, 1));
        // The expected key is the one logged when activated products cannot be found, after the
        // refused call.
        AssertRefused(context, LicenseJobState.Error, LocalizationKey.LicenseDialogUninstallLogEntryCouldNotFindActivatedProducts);
    }
}
