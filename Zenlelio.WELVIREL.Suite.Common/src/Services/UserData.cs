/*
 * User profile record; all members but TelemetryConsent are init-only, so changed copies come from
 * with-expressions.
 */
using System.Runtime.CompilerServices;
using System.Security;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

public record UserData
{
    public string Title { get; init; }
    public string FirstName { get; init; }
    public string LastName { get; init; }
    public string Name { get; init; }
    public string Email { get; init; }
    public string Company { get; init; }

    public string Department { get; init; }

    public string Application { get; init; }

    public string Phone { get; init; }

    public string Country { get; init; }

    public string UserId { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two copies with equal contents but
    /// separate arrays are unequal.
    /// </summary>
    public string[] BaseLicenses { get; init; }
    public bool IsCustomer { get; init; }

    /// <summary>
    /// Settable, unlike the other members, so consent can change on an existing instance.
    /// </summary>
    public TelemetryConsent TelemetryConsent { get; set; }

    public SecureString AccessToken { get; init; }
}
