using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelvoTro.TelemetryNetCommon.Contracts;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Represents the contract for managing user authentication, session management, and telemetry operations.
    /// </summary>
    /// <remarks>
    /// This interface abstracts the login and logout behavior of the Suite application, including browser-based authentication,
    /// token-based login, user context updates, and telemetry tracking. It also exposes properties for tracking the state
    /// of login operations and interactive session behavior.
    /// </remarks>
    public interface ILoginServiceContract : INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Initiates a user login flow using a browser or token-based authentication method and updates
        /// the login-related properties upon success.
        /// </summary>
        /// <param name="browser">The browser instance handling user interaction and navigation during the login process.</param>
        /// <param name="errorCallback">An asynchronous delegate called once upon encountering any login error.</param>
        /// <returns>A <see cref="bool"/> indicating success of the login operation.</returns>
        Task<bool> LoginAsync(IWebBrowser browser, System.Func<LoginResultType, Task> errorCallback);

        /// <summary>
        /// Creates a browser object for login purposes, deactivates the InPrivateMode, sets the StartPageUrl and navigates to it.
        /// </summary>
        /// <param name="browser">The browser object to initialize for login and refresh token handling.</param>
        Task InitializeBrowserAndRefreshTokenAsync(IWebBrowser browser);

        /// <summary>
        /// Initiates the user logout process asynchronously and cleans up authentication and telemetry state.
        /// </summary>
        /// <returns>A <see cref="Task"/> that represents the asynchronous logout operation.</returns>
        Task LogoutAsync();

        /// <summary>
        /// Retrieves the data required to perform interactive login using the Proof Key for Code Exchange (PKCE) flow.
        /// </summary>
        /// <returns>An <see cref="OpenIdLoginData"/> object containing the necessary parameters for the login flow.</returns>
        OpenIdLoginData GetLoginData();

        /// <summary>
        /// Retrieves the timestamp range and authenticated user data from the telemetry service, starting at the specified timestamp.
        /// </summary>
        /// <param name="startTimestamp">The timestamp to start retrieving data from.</param>
        /// <returns>A <see cref="Task{TResult}"/> containing a <see cref="System.ValueTuple{Int64, IReadOnlyList{IAuthenticatedUserData}}"/> with the latest log timestamp and user data.</returns>
        Task<(long, IReadOnlyList<IAuthenticatedUserData>)> GetTelemetryTimestampRangeAsync(long startTimestamp);

        /// <summary>
        /// Changes the telemetry consent for the current login session.
        /// </summary>
        /// <param name="telemetryConsent">The telemetry consent to be applied to the current login session.</param>
        Task ChangeTelemetryConsentAsync(TelemetryConsent telemetryConsent);

        /// <summary>
        /// Evaluates the current login state asynchronously to determine if a verified login session is active.
        /// </summary>
        /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
        /// <returns>A <see cref="Task{TResult}"/> representing the asynchronous operation, with a result of <c>true</c> if the login state is valid and online; otherwise, <c>false</c>.</returns>
        Task<bool> GetLoginStateAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieves the current user type based on the authenticated user's configuration and authorization status.
        /// </summary>
        /// <returns>A <see cref="UserType"/> value indicating whether the user is a standard user, an online activation user, or an offline activation user.</returns>
        UserType GetUserType();

        /// <summary>
        /// Forces the active login signal to return a failure by cancelling the active login task.
        /// </summary>
        void CancelLogin();

        /// <summary>
        /// Evaluates whether the specified URL indicates a login or logout state.
        /// </summary>
        /// <param name="urlToCheck">The URL string to evaluate for logout intent.</param>
        /// <returns><see langword="true"/> if the URL is a logout redirect; otherwise, <see langword="false"/>.</returns>
        bool IsLogoutUrl(string urlToCheck);

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the authenticated user data, including roles derived from the identity token claims.
        /// </summary>
        UserData User { get; }

        /// <summary>
        /// Gets a value indicating whether the configuration data is currently being updated.
        /// </summary>
        bool UpdatingConfiguration { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the next interactive login prompt should
        /// bypass the silent login attempts and start interactive login immediately.
        /// </summary>
        bool StartInteractiveLoginOnNextSelection { get; set; }

        #endregion Properties
    }
}
