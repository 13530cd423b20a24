/*
 * Resolves the file name and arguments for starting an installer, uninstaller or tool, and
 * classifies each request with a FileVerificationResult and a message. Installer requests, and
 * uninstaller requests that include installation files, first go through
 * ValidateInstallationFilesAsync. It parses the JSON and checks the signature and timestamp
 * against the embedded schema and the public signing certificates, and it still returns the inner
 * object for unsigned or badly signed documents. An installer is then confined to its base path
 * and compared with its signed SHA-256 hash. An uninstaller comes from the registry entry of the
 * software, and a tool must be a binary signed by a trusted certificate. A result other than
 * Success can still come with a path, so callers must check the result and not only the path.
 */
using System.ComponentModel.Composition;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

/// <summary>
/// Decides which installer, uninstaller or tool may be started: the installation files must carry a
/// valid signature of a public signing certificate, the installer must lie below its base path with
/// the signed hash, and a tool must be a binary signed by one of those certificates.
/// </summary>
[Export(typeof(IFileVerificationServiceContract))]
internal class FileVerificationService : IFileVerificationServiceContract
{
    /// <summary>
    /// Manifest resource name of the JSON schema for signed installation files; the schema is read
    /// again on every validation.
    /// </summary>
    private const string _INSTALLATION_FILES_SCHEMA = "Zenlelio.WELVIREL.Suite.FileVerification.Resources.JsonSchemas.installation-files_schema.json";
    private readonly IPublicSigningCertificateServiceContract _PublicSigningCertificateService;
    private readonly ISignedBinaryServiceContract _SignedBinaryService;
    private readonly IRegistrySoftwareServiceContract _RegistrySoftwareService;
    private readonly IEmbeddedResourceFactoryServiceContract _EmbeddedResourceFactoryService;
    private readonly Logger<FileVerificationService> _Logger;

    [ImportingConstructor]
    public FileVerificationService([Import] IPublicSigningCertificateServiceContract publicSigningCertificateService,
        [Import] ISignedBinaryServiceContract signedBinaryService, [Import] IRegistrySoftwareServiceContract registrySoftwareService,
        [Import] IEmbeddedResourceFactoryServiceContract embeddedResourceFactoryService, [Import] ILoggerFactory loggerFactory)
    {
        _PublicSigningCertificateService = publicSigningCertificateService;
        _SignedBinaryService = signedBinaryService;
        _RegistrySoftwareService = registrySoftwareService;
        _EmbeddedResourceFactoryService = embeddedResourceFactoryService;
        _Logger = new Logger<FileVerificationService>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    public async Task<(string fileName, string arguments, FileVerificationResult result, string signerErrorMessage)> GetValidInstallerPathAsync(string basePath, string installationFilesContent)
    {
        // Only a document that cannot be parsed, lacks installationFiles or meets a missing schema
        // stops here; OldFormatError and SignatureValidationError go on, so the path can still be
        // resolved and reported.
        var (installationFiles, result, details) = await ValidateInstallationFilesAsync(installationFilesContent).ConfigureAwait(false);
        if (installationFiles is null)
            return (null, null, result, details);

        var installer = installationFiles["installer"]?.GetValue<string>();
        // Missing installer options give an empty argument string rather than null.
        var arguments = installationFiles["installerCommandLineOptions"]?.GetValue<string>() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(basePath) || string.IsNullOrWhiteSpace(installer))
            return (null, null, FileVerificationResult.FilePathError, "No installer or base path is given.");

        // The installer has to stay inside the base path, so "..\" or a rooted name cannot point elsewhere.
        var root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(basePath)) + Path.DirectorySeparatorChar;
        // With base "C:\Setup" the root is "C:\Setup\"; the installer "..\x.exe" resolves to
        // "C:\x.exe" and fails the prefix test. The appended separator keeps "C:\Setup2\x.exe"
        // from passing as being inside "C:\Setup".
        var path = Path.GetFullPath(Path.Combine(root, installer));
        if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            return (null, null, FileVerificationResult.FilePathError, $"The installer '{installer}' is outside of '{basePath}'.");

        // Existence is checked before the verification result, so every path returned from here on
        // names an existing file.
        if (!File.Exists(path))
            return (null, null, FileVerificationResult.FileAvailabilityError, $"The installer '{path}' does not exist.");

        // An unsigned or unverified document has no hash to trust; the file goes back with the failure for the user to decide.
        if (result != FileVerificationResult.Success)
            return (path, arguments, result, details);

        // The expected hash is taken from the first files entry whose name equals the installer
        // text exactly, case-sensitively and with the same relative spelling. If no entry matches,
        // expectedHash is null, the comparison below cannot succeed, and the result is
        // HashValidationError.
        var expectedHash = (installationFiles["files"] as JsonArray)?
            .FirstOrDefault(file => string.Equals(file?["name"]?.GetValue<string>(), installer, StringComparison.InvariantCulture))?["hash"]?.GetValue<string>();
        await using (var stream = File.OpenRead(path))
        {
            // Convert.ToHexString produces upper-case hex; the case-insensitive comparison lets
            // lower-case hashes in the document match as well.
            var hash = Convert.ToHexString(await SHA256.HashDataAsync(stream).ConfigureAwait(false));
            if (!string.Equals(hash, expectedHash, StringComparison.OrdinalIgnoreCase))
            {
                _Logger.LogWarning("Hash of installer {path} is {hash}, expected {expectedHash}", path, hash, expectedHash);
                return (path, arguments, FileVerificationResult.HashValidationError, $"The hash of '{path}' does not match the installation files.");
            }
        }

        return (path, arguments, FileVerificationResult.Success, null);
    }

    public async Task<(string fileName, string arguments, FileVerificationResult result, string signerErrorMessage)> GetValidUninstallerPathAsync(string softwareContent, string dependenciesContent, string installationFilesContent = null)
    {
        JsonNode software, dependencies;
        try
        {
            // Null software content is parsed as an empty string, which makes the parser throw and
            // ends in WrongFormatError.
            software = JsonNode.Parse(softwareContent ?? string.Empty)?["software"];
            // Blank dependencies content is allowed and simply means there is no dependency entry.
            dependencies = string.IsNullOrWhiteSpace(dependenciesContent) ? null : JsonNode.Parse(dependenciesContent)?["dependencies"];
        }
        catch (JsonException ex)
        {
            _Logger.LogError(ex, "Software or dependencies content could not be parsed");
            return (null, null, FileVerificationResult.WrongFormatError, ex.Message);
        }

        if (software is null)
            return (null, null, FileVerificationResult.WrongFormatError, "The software content has no software entry.");

        var uninstallerArguments = string.Empty;
        // Without installation files the outcome stays Success with no details; when they are
        // given, their verification result is passed back with the uninstaller.
        var (verificationResult, verificationDetails) = (FileVerificationResult.Success, (string)null);
        if (!string.IsNullOrWhiteSpace(installationFilesContent))
        {
            var (installationFiles, result, details) = await ValidateInstallationFilesAsync(installationFilesContent).ConfigureAwait(false);
            // Unlike the installer, the uninstaller does not require valid installation files;
            // only unparsable ones, or ones without installationFiles, stop the lookup.
            if (installationFiles is null)
                return (null, null, result, details);
            (verificationResult, verificationDetails) = (result, details);
            uninstallerArguments = installationFiles["uninstallerCommandLineOptions"]?.GetValue<string>() ?? string.Empty;
        }

        // A dependency may name the entry that uninstalls it, as the software data service does.
        var displayName = dependencies?["uninstallerDisplayName"]?.GetValue<string>();
        if (string.IsNullOrWhiteSpace(displayName))
            displayName = software["installerDisplayName"]?.GetValue<string>();

        var registryInfo = await _RegistrySoftwareService.GetInstalledSoftwareRegistryInfoAsync().ConfigureAwait(false);
        // The registry entry is chosen by the software's majorVersion, the display name picked
        // above and versionInformationInRegistry; a missing entry or an empty UninstallString
        // gives FilePathError.
        var uninstallString = _RegistrySoftwareService.GetRegistryInstallationVersionAndInstallationLocation(registryInfo,
            software["majorVersion"]?.GetValue<string>(), displayName, software["versionInformationInRegistry"]?.GetValue<string>())?.UninstallString;
        if (string.IsNullOrWhiteSpace(uninstallString))
            return (null, null, FileVerificationResult.FilePathError, $"No uninstaller of '{displayName}' is registered.");

        var (fileName, arguments) = SplitCommandLine(uninstallString);
        // A bare name such as "msiexec.exe" is resolved in the Windows system directory.
        if (!Path.IsPathRooted(fileName))
            fileName = Path.Combine(Environment.SystemDirectory, fileName);
        if (!File.Exists(fileName))
            return (null, null, FileVerificationResult.FileAvailabilityError, $"The uninstaller '{fileName}' does not exist.");

        // The registered arguments come first, then uninstallerCommandLineOptions, joined by a
        // single space with blank parts left out; for example "/S" and "/quiet" become "/S
        // /quiet".
        return (fileName, string.Join(' ', new[] { arguments, uninstallerArguments }.Where(s => !string.IsNullOrWhiteSpace(s))), verificationResult, verificationDetails);
    }

    public async Task<(string fileName, string arguments, FileVerificationResult result, string signerErrorMessage)> GetValidToolPathAsync(string toolFileName, string toolArguments)
    {
        if (string.IsNullOrWhiteSpace(toolFileName))
            return (null, null, FileVerificationResult.FilePathError, "No tool is given.");

        // Tools are looked up beside the program unless a full path is given.
        var path = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, toolFileName));
        if (!File.Exists(path))
            return (null, null, FileVerificationResult.FileAvailabilityError, $"The tool '{path}' does not exist.");

        // A null or empty certificate list rejects every tool, just as a binary not signed by one
        // of the certificates is rejected.
        var certificates = await _PublicSigningCertificateService.CreatePublicSigningCertificateListAsync().ConfigureAwait(false);
        if (certificates is not { Count: > 0 } || !_SignedBinaryService.IsSignedAndTrusted(path, certificates.ToList()))
        {
            _Logger.LogError("Tool {path} is not signed by a trusted certificate", path);
            return (null, null, FileVerificationResult.ToolSignatureValidationError, $"The tool '{path}' is not signed by a trusted certificate.");
        }

        // The caller's tool arguments are passed back unchanged.
        return (path, toolArguments, FileVerificationResult.Success, null);
    }

    /// <summary>
    /// Returns the "installationFiles" object of a signed installation files document; unsigned
    /// documents are the old format. For the old format and an invalid signature the object still
    /// comes back with that result, so the caller can name the file it refuses.
    /// </summary>
    private async Task<(JsonObject installationFiles, FileVerificationResult result, string details)> ValidateInstallationFilesAsync(string installationFilesContent)
    {
        JsonObject root;
        try
        {
            // Valid JSON whose root is not an object, such as an array, gives null here and is
            // reported as WrongFormatError below.
            root = JsonNode.Parse(installationFilesContent ?? string.Empty) as JsonObject;
        }
        catch (JsonException ex)
        {
            _Logger.LogError(ex, "Installation files could not be parsed");
            return (null, FileVerificationResult.WrongFormatError, ex.Message);
        }

        if (root?["installationFiles"] is not JsonObject installationFiles)
            return (null, FileVerificationResult.WrongFormatError, "The installation files have no installationFiles entry.");

        // Both the signature and the timestamp member must be present at the root; if either is
        // missing, the document counts as the old unsigned format.
        if (!root.ContainsKey(SignedJsonHelpers.SIGNATURE_NAME) || !root.ContainsKey(SignedJsonHelpers.TIMESTAMP_NAME))
            return (installationFiles, FileVerificationResult.OldFormatError, "The installation files are not signed.");

        var certificates = await _PublicSigningCertificateService.CreatePublicSigningCertificateListAsync().ConfigureAwait(false);
        var schemaStream = _EmbeddedResourceFactoryService.CreateManifestResourceStream(typeof(FileVerificationService), _INSTALLATION_FILES_SCHEMA);
        // A missing schema resource is reported as UnknownError and, unlike a bad signature,
        // returns no object, so both callers stop.
        if (schemaStream is null)
        {
            _Logger.LogError("Could not load the schema from the embedded resource stream: '{resourcePath}'", _INSTALLATION_FILES_SCHEMA);
            return (null, FileVerificationResult.UnknownError, "The installation files schema is missing.");
        }

        string schema;
        // Disposing the reader also disposes the resource stream.
        using (var reader = new StreamReader(schemaStream))
            schema = await reader.ReadToEndAsync().ConfigureAwait(false);

        // The validator receives the whole original text, not the parsed object, and a null
        // certificate list is passed as an empty collection.
        var (isValid, errorMessage) = SignedJsonHelpers.ValidateSignedJson(installationFilesContent, schema, (IReadOnlyCollection<X509Certificate2>)certificates ?? [], _Logger);
        if (!isValid)
        {
            _Logger.LogError("Signature of installation files is not valid: {error}", errorMessage);
            return (installationFiles, FileVerificationResult.SignatureValidationError, errorMessage);
        }

        return (installationFiles, FileVerificationResult.Success, null);
    }

    /// <summary>
    /// Splits a registered command line into the executable and its arguments, e.g.
    /// "\"C:\\A b\\un.exe\" /S" gives ("C:\\A b\\un.exe", "/S").
    /// </summary>
    private static (string fileName, string arguments) SplitCommandLine(string commandLine)
    {
        commandLine = commandLine.Trim();
        if (commandLine.StartsWith('"'))
        {
            // Without a closing quote, the whole line with its quotes trimmed becomes the file
            // name and there are no arguments.
            var end = commandLine.IndexOf('"', 1);
            return end < 0 ? (commandLine.Trim('"'), string.Empty) : (commandLine[1..end], commandLine[(end + 1)..].Trim());
        }

        var exe = commandLine.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
        return exe < 0 ? (commandLine, string.Empty) : (commandLine[..(exe + 4)], commandLine[(exe + 4)..].Trim());
    }
}
