/*
 * Tests signed installation-file documents and FileVerificationService's installer and tool
 * checks. Each test instance gets a new temporary directory, RSA key and self-signed certificate.
 * The container holds only the service, with its imports supplied from this class: the certificate
 * list, a binary check that trusts nothing, an empty software list and resource reading. Sign
 * builds documents as the verifier expects, and each test passes them to the helper or the service
 * and checks the result code.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.FileVerification;

namespace Suite.Tests.Data;

/// <summary>
/// Signed installation files and the installer/tool checks of FileVerificationService, signed with a
/// key and certificate the test makes itself.
/// </summary>
public sealed class FileVerificationTests : IDisposable
{
    /// <summary>
    /// Manifest resource name of the schema used both for canonical signing and for validation.
    /// </summary>
    private const string _SCHEMA = "Zenlelio.WELVIREL.Suite.FileVerification.Resources.JsonSchemas.installation-files_schema.json";
    /// <summary>
    /// Deleted with everything in it in Dispose.
    /// </summary>
    private readonly string _Directory = Directory.CreateTempSubdirectory().FullName;
    private readonly RSA _Key = RSA.Create(2048);
    private readonly X509Certificate2 _Certificate;
    /// <summary>
    /// Only FileVerificationService is in the catalog, so every import it has must be met by the
    /// exported values composed in the constructor.
    /// </summary>
    private readonly CompositionContainer _Container = new(new TypeCatalog(typeof(FileVerificationService)));

    public FileVerificationTests()
    {
        // Valid from a day before to a day after now, so small clock differences cannot put it
        // outside its validity.
        _Certificate = new CertificateRequest("CN=Suite.Tests", _Key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        // The verifier's certificate list holds only this test certificate, so only documents
        // signed with _Key pass.
        _Container.ComposeExportedValue<IPublicSigningCertificateServiceContract>(new Certificates([_Certificate]));
        // Every binary reports as unsigned, so any tool check fails on its signature.
        _Container.ComposeExportedValue<ISignedBinaryServiceContract>(new UnsignedBinaries());
        _Container.ComposeExportedValue<IRegistrySoftwareServiceContract>(new NoRegistry());
        _Container.ComposeExportedValue<IEmbeddedResourceFactoryServiceContract>(new Resources());
        _Container.ComposeExportedValue<ILoggerFactory>(NullLoggerFactory.Instance);
    }

    public void Dispose()
    {
        _Container.Dispose();
        // Recursive delete removes the files the tests wrote.
        Directory.Delete(_Directory, true);
    }

    private IFileVerificationServiceContract Service => _Container.GetExportedValue<IFileVerificationServiceContract>();

    /// <summary>
    /// The null-forgiving operator assumes the resource exists; a wrong name fails when the stream
    /// is read.
    /// </summary>
    private static string Schema => new StreamReader(typeof(FileVerificationService).Assembly.GetManifestResourceStream(_SCHEMA)!).ReadToEnd();

    /// <summary>
    /// A minimal document listing one file, which is also the installer, run with "/quiet".
    /// </summary>
    private static JsonObject InstallationFiles(string installer, string hash) => new()
    {
        ["installationFiles"] = new JsonObject
        {
            ["files"] = new JsonArray(new JsonObject { ["name"] = installer, ["hash"] = hash }),
            ["installer"] = installer,
            ["installerCommandLineOptions"] = "/quiet",
        },
    };

    /// <summary>Signs the document the way the signer does: canonical JSON with the timestamp, SHA-256, PKCS#1.</summary>
    private string Sign(JsonObject document)
    {
        // One timestamp goes into both the signed clone and the returned document, so the verifier
        // rebuilds the same canonical text.
        var timestamp = DateTime.UtcNow.ToString("O");
        // The clone has no "signature" key, so the signature covers everything except itself.
        var signed = (JsonObject)document.DeepClone();
        signed["timestamp"] = timestamp;
        // Canonical form follows the schema, so key order and spacing in the sent JSON do not
        // change the signed bytes.
        var canonical = signed.ToCanonicalJsonString(Schema);
        document["timestamp"] = timestamp;
        // SHA-256 with PKCS#1 padding over the UTF-8 bytes of the canonical text.
        document["signature"] = Convert.ToBase64String(_Key.SignData(Encoding.UTF8.GetBytes(canonical), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        return document.ToJsonString();
    }

    [Fact]
    public void SignedJson_OwnSignatureIsAccepted_AlteredDocumentIsRefused()
    {
        var signed = Sign(InstallationFiles("setup.exe", "00"));

        Assert.True(SignedJsonHelpers.ValidateSignedJson(signed, Schema, [_Certificate]).isValid);
        // Changing a value after signing changes the canonical text, so the signature no longer
        // matches.
        Assert.False(SignedJsonHelpers.ValidateSignedJson(signed.Replace("setup.exe", "other.exe"), Schema, [_Certificate]).isValid);
    }

    [Fact]
    public void SignedJson_TopLevelNullValue_IsAccepted()
    {
        var document = InstallationFiles("setup.exe", "00");
        document["fileVersion"] = null;

        // A top-level property set to null is part of the signed content and still validates.
        Assert.True(SignedJsonHelpers.ValidateSignedJson(Sign(document), Schema, [_Certificate]).isValid);
    }

    [Fact]
    public async Task GetValidInstallerPath_SignedInstallerWithMatchingHash_IsValid()
    {
        var installer = Path.Combine(_Directory, "setup.exe");
        await File.WriteAllTextAsync(installer, "installer");
        // Upper-case hex of the SHA-256 of the file's UTF-8 content, matching what was written to
        // setup.exe.
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("installer")));

        // The fourth element of the result is not checked here.
        var (fileName, arguments, result, _) = await Service.GetValidInstallerPathAsync(_Directory, Sign(InstallationFiles("setup.exe", hash)));

        Assert.Equal(FileVerificationResult.Success, result);
        Assert.Equal(installer, fileName);
        Assert.Equal("/quiet", arguments);
    }

    [Fact]
    public async Task GetValidInstallerPath_RefusesMissingUnsignedTamperedOrOutsideInstallers()
    {
        await File.WriteAllTextAsync(Path.Combine(_Directory, "setup.exe"), "installer");
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("installer")));

        // The installer named in the document does not exist in the directory.
        Assert.Equal(FileVerificationResult.FileAvailabilityError, (await Service.GetValidInstallerPathAsync(_Directory, Sign(InstallationFiles("missing.exe", hash)))).result);
        // A document without a signature is reported as the old format.
        Assert.Equal(FileVerificationResult.OldFormatError, (await Service.GetValidInstallerPathAsync(_Directory, InstallationFiles("setup.exe", hash).ToJsonString())).result);
        // The hash is changed after signing. The result is a signature error and not a hash error,
        // so the signature is checked first.
        Assert.Equal(FileVerificationResult.SignatureValidationError, (await Service.GetValidInstallerPathAsync(_Directory, Sign(InstallationFiles("setup.exe", hash)).Replace(hash, "00"))).result);
        // Correctly signed, but "00" does not match the file's hash.
        Assert.Equal(FileVerificationResult.HashValidationError, (await Service.GetValidInstallerPathAsync(_Directory, Sign(InstallationFiles("setup.exe", "00")))).result);
        // A name that leads out of the directory is reported as a path error rather than a missing
        // file.
        Assert.Equal(FileVerificationResult.FilePathError, (await Service.GetValidInstallerPathAsync(_Directory, Sign(InstallationFiles("../setup.exe", hash)))).result);
    }

    [Fact]
    public async Task GetValidInstallerPath_UnsignedDocument_GivesInstallerWithOldFormatError()
    {
        var installer = Path.Combine(_Directory, "setup.exe");
        await File.WriteAllTextAsync(installer, "installer");

        // The file exists and the document is unsigned.
        var (fileName, arguments, result, _) = await Service.GetValidInstallerPathAsync(_Directory, InstallationFiles("setup.exe", "00").ToJsonString());

        // The old-format result still returns the installer path and its options, so the caller
        // chooses what to do.
        Assert.Equal(FileVerificationResult.OldFormatError, result);
        Assert.Equal(installer, fileName);
        Assert.Equal("/quiet", arguments);
    }

    [Fact]
    public async Task GetValidToolPath_RefusesMissingAndUnsignedTools()
    {
        var tool = Path.Combine(_Directory, "tool.exe");
        await File.WriteAllTextAsync(tool, "tool");

        // A missing tool fails on availability before any signature check.
        Assert.Equal(FileVerificationResult.FileAvailabilityError, (await Service.GetValidToolPathAsync(Path.Combine(_Directory, "missing.exe"), "")).result);
        // The tool exists, but UnsignedBinaries rejects it.
        Assert.Equal(FileVerificationResult.ToolSignatureValidationError, (await Service.GetValidToolPathAsync(tool, "")).result);
    }

    /// <summary>
    /// Hands out the same list on every call.
    /// </summary>
    private sealed class Certificates(IReadOnlyList<X509Certificate2> certificates) : IPublicSigningCertificateServiceContract
    {
        public Task<IReadOnlyList<X509Certificate2>> CreatePublicSigningCertificateListAsync() => Task.FromResult(certificates);
    }

    private sealed class UnsignedBinaries : ISignedBinaryServiceContract
    {
        public bool IsSignedAndTrusted(string signedBinaryFilePath, IReadOnlyCollection<X509Certificate2> trustedCertificates) => false;
    }

    private sealed class NoRegistry : IRegistrySoftwareServiceContract
    {
        public Task<IReadOnlyList<IReadOnlyDictionary<string, string>>> GetInstalledSoftwareRegistryInfoAsync() => Task.FromResult<IReadOnlyList<IReadOnlyDictionary<string, string>>>([]);

        /// <summary>
        /// No installation is ever found.
        /// </summary>
        public SoftwareRegistryInfo GetRegistryInstallationVersionAndInstallationLocation(IReadOnlyList<IReadOnlyDictionary<string, string>> installedSoftwareRegistryInfo, string majorVersion, string installerDisplayName, string versionInformationInRegistry) => null;
    }

    private sealed class Resources : IEmbeddedResourceFactoryServiceContract
    {
        /// <summary>
        /// Reads the named resource from the assembly that defines the given type.
        /// </summary>
        public Stream CreateManifestResourceStream(Type resourceType, string resourceName) => resourceType.Assembly.GetManifestResourceStream(resourceName);
    }
}
