/*
 * Holds the authentication state as an immutable IAuthenticatedUserData, with every value set once
 * by the constructor; when only a timestamp is given, the id stays null and the user is not
 * personalized.
 */
using VelvoTro.TelemetryNetCommon.Contracts;

namespace VelvoTro.TelemetryNetCommon
{
    public class AuthenticatedUserData : IAuthenticatedUserData
    {
        public AuthenticatedUserData(long timestamp, string authenticationId = null, bool isPersonalized = false)
        {
            Timestamp = timestamp;
            AuthenticationId = authenticationId;
            IsPersonalized = isPersonalized;
        }

        public long Timestamp { get; }

        public string AuthenticationId { get; }

        public bool IsPersonalized { get; }
    }
}
