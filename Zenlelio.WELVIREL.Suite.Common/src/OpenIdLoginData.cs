/*
 * Immutable record holding the outcome of an OpenID login: error state, result type, tokens with
 * expirations, authentication time and user claims.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Common
{
    public record OpenIdLoginData
    {
        public bool IsError { get; init; } = false;

        public string? Error { get; init; } = null;

        public LoginResultType ResultType { get; init; }

        public string? RefreshToken { get; init; } = null;

        public string? IdentityToken { get; init; } = null;

        public string? AccessToken { get; init; } = null;

        /// <summary>
        /// Unless set, this stays at DateTimeOffset.MinValue, which compares as already past.
        /// </summary>
        public DateTimeOffset AccessTokenExpiration { get; init; } = DateTimeOffset.MinValue;

        public DateTimeOffset RefreshTokenExpiration { get; init; } = DateTimeOffset.MinValue;

        public DateTimeOffset? AuthenticationTime { get; init; } = default;

        /// <summary>
        /// Has no initializer, so it is null unless set at creation.
        /// </summary>
        public IReadOnlyDictionary<string, object?> UserClaims { get; init; }
    }
}
