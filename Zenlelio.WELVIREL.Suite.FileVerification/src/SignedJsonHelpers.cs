/*
 * Checks a JSON object that carries "timestamp" and "signature" properties against a set of X509
 * certificates. The object is rebuilt without the signature, with the timestamp moved last, and
 * canonicalized against a schema by JsonHelpers.ToCanonicalJsonString. The result is hashed with
 * SHA-256 over its UTF-8 bytes. Certificates valid at the timestamp are then tried oldest first
 * through VerifySignature, and the first RSA key that verifies the hash ends the search with
 * success.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Zenlelio.WELVIREL.Suite.FileVerification;

internal static class SignedJsonHelpers
{
    /// <summary>
    /// Both names are reserved: they are stripped from the rebuilt object, and only the timestamp
    /// is put back.
    /// </summary>
    public const string TIMESTAMP_NAME = "timestamp";
    public const string SIGNATURE_NAME = "signature";

    /// <summary>
    /// The result is (true, null) on success; the failures handled below come back as (false,
    /// message) rather than as exceptions.
    /// </summary>
    public static (bool isValid, string? errorMessage) ValidateSignedJson(string? jsonString, string? jsonSchemaString, IReadOnlyCollection<X509Certificate2> certificates, ILogger? logger = default)
    {
        // With a no-op logger in place, the logging calls below need no null checks.
        logger ??= NullLogger.Instance;

        if (string.IsNullOrWhiteSpace(jsonString))
        {
            return (false, "The provided JSON file is empty.");
        }

        if (string.IsNullOrWhiteSpace(jsonSchemaString))
        {
            return (false, "The provided JSON schema file is empty.");
        }

        if (certificates == null || certificates.Count == 0)
        {
            return (false, "The provided Certificates list is empty.");
        }

        // Preserves the knowledge ordering of the original 'JsonObject', since that would otherwise be lost by switching into strongly typed objects.
        JsonObject? rootObject;

        try
        {
            // Read original JSON into a JSON document object representation.
            rootObject = JsonNode.Parse(jsonString) as JsonObject;
            logger.LogInformation("Original JSON string to validate: {JsonString}", jsonString);
        }
        catch (JsonException)
        {
            return (false, "Signed JSON file could not be parsed.");
        }

        // Check JSON document object representation for needed metadata.
        if (rootObject == null || !rootObject.TryGetPropertyValue(TIMESTAMP_NAME, out JsonNode? timestampNode) || !rootObject.TryGetPropertyValue(SIGNATURE_NAME, out JsonNode? signatureNode))
        {
            // A top-level array or scalar parses without error but becomes null through the 'as'
            // cast, so it is rejected here together with a missing property.
            return (false, "Signed JSON file has wrong format.");
        }

        // A string value yields its text without quotes; a property set to JSON null leaves the
        // node null, so the check below rejects it.
        var timestampString = timestampNode?.ToString();
        if (string.IsNullOrWhiteSpace(timestampString))
        {
            return (false, "The 'timestamp' property is invalid.");
        }

        var signatureString = signatureNode?.ToString();
        if (string.IsNullOrWhiteSpace(signatureString))
        {
            return (false, "The 'signature' property is invalid.");
        }

        try
        {
            // Build JSON document object representation, that contains only the former JSON object, PLUS the timestamp.
            var originalWithOnlyTimestampRootObject = new JsonObject();
            // Input order is kept, and the two reserved properties are skipped wherever they
            // appear.
            foreach (var property in rootObject)
            {
                if (!string.Equals(property.Key, TIMESTAMP_NAME, StringComparison.InvariantCulture) && !string.Equals(property.Key, SIGNATURE_NAME, StringComparison.InvariantCulture))
                {
                    // DeepClone is needed because a node still attached to rootObject cannot be
                    // given a second parent.
                    originalWithOnlyTimestampRootObject[property.Key] = property.Value?.DeepClone();
                }
            }
            // For example, {"b":1,"timestamp":"T","a":2,"signature":"S"} becomes
            // {"b":1,"a":2,"timestamp":"T"} before canonicalization; a non-string timestamp is
            // re-added as its text in string form.
            originalWithOnlyTimestampRootObject[TIMESTAMP_NAME] = timestampString;
            logger.LogInformation("Generated JSON string to validate: {JsonString}", originalWithOnlyTimestampRootObject.ToJsonString(new JsonSerializerOptions { WriteIndented = false }));

            // Make the new JSON document object representation canonical.
            var canonicalCompleteJsonString = JsonHelpers.ToCanonicalJsonString(originalWithOnlyTimestampRootObject, jsonSchemaString);
            logger.LogInformation("Canonicalized JSON string to validate: {JsonString}", canonicalCompleteJsonString);

            // Pick only certificates which are valid at the signature creation time.
            DateTime signatureCreationTime;
            // A timestamp without an offset is parsed as unspecified and treated as local time by
            // ToUniversalTime.
            if (DateTime.TryParse(timestampString, CultureInfo.InvariantCulture, out var parsedDateTime))
            {
                signatureCreationTime = parsedDateTime.ToUniversalTime();
            }
            else
            {
                // An unparsable timestamp still takes part in the hash; only certificate selection
                // falls back to the current time.
                signatureCreationTime = DateTime.UtcNow;
            }

            // Both bounds are inclusive, and ordering by NotBefore means the oldest certificate is
            // tried first.
            var validCertificates = certificates.Where(
                certificate => signatureCreationTime >= certificate.NotBefore.ToUniversalTime() && signatureCreationTime <= certificate.NotAfter.ToUniversalTime()
                ).OrderBy(
                    certificate => certificate.NotBefore
                ).ToList();
            if (validCertificates.Count == 0)
            {
                return (false, $"No suitable certificates found, which are valid at the signature creation time '{signatureCreationTime}'.");
            }

            foreach (var certificate in validCertificates)
            {
                logger.LogInformation("Available for validation certificate '{CertificateSubject}', '{Name}', '{Version}' - with thumbprint '{Thumbprint}'",
                    certificate.Subject,
                    certificate.FriendlyName,
                    certificate.Version,
                    certificate.Thumbprint);
            }

            // Calculate the hash of the new canonicalized JSON document object representation.
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(canonicalCompleteJsonString));
            logger.LogInformation("Hash of canonicalized JSON string to validate: {Hash}", Convert.ToBase64String(hash));

            // The check rejects bad input with a specific message, where Convert.FromBase64String
            // would throw a FormatException.
            if (!Base64.IsValid(signatureString))
            {
                return (false, "The 'signature' property is not a valid base64 string.");
            };

            // Validate the signature against the new hash.
            var signature = Convert.FromBase64String(signatureString);
            logger.LogInformation("Signature to validate: {Signature}", Convert.ToBase64String(signature));

            // The first certificate that verifies wins; the remaining ones are not tried.
            foreach (var certificate in validCertificates)
            {
                if (VerifySignature(hash, signature, certificate))
                {
                    logger.LogInformation("Successfully validated with certificate '{CertificateSubject}', '{Name}', '{Version}' - with thumbprint '{Thumbprint}'",
                        certificate.Subject,
                        certificate.FriendlyName,
                        certificate.Version,
                        certificate.Thumbprint);

                    return (true, default);
                }
            }
        }
        catch (Exception exception)
        {
            // Failures such as canonicalization errors or certificate property access end up here,
            // with the exception message embedded.
            return (false, $"Signed JSON verification failed: {exception.Message}.");
        }

        // This is reached only when every time-valid certificate failed to verify the signature.
        return (false, "Signed JSON verification failed.");
    }

    /// <summary>
    /// Any exception thrown while loading or using the key counts as a mismatch, so the caller's
    /// loop moves on to the next certificate.
    /// </summary>
    private static bool VerifySignature(byte[] hash, byte[] signature, X509Certificate2 certificate)
    {
        try
        {
            using var publicKey = certificate.GetRSAPublicKey();
            // A certificate with no RSA key gives null and so false. The signature must be PKCS#1
            // v1.5 over this exact SHA-256 hash.
            return publicKey?.VerifyHash(hash, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1) ?? false;
        }
        catch
        {
            return false;
        }
    }
}
