namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents the possible outcomes of validating an access token.
/// </summary>
public enum AccessTokenValidationResult
{
    /// <summary>
    /// Indicates that the access token is valid and can be used for authorization.
    /// </summary>
    Valid,

    /// <summary>
    /// Indicates that the access token is expired or otherwise invalid according to the token validation rules.
    /// </summary>
    ValidationFailed,

    /// <summary>
    /// Indicates that the access token's 'not before' claim specifies a time in the future, making it unusable until that time is reached.
    /// </summary>
    ValidationFailedSecurityTokenNotYetValid,
}
