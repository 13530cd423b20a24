/*
 * Adds a ZQS product token carrying this assembly's version to the User-Agent of each request that
 * passes through, then forwards the request to the inner handler.
 */
namespace Zenlelio.WELVIREL.Suite.Models.Services;

internal sealed class UserAgentDelegatingHandler : DelegatingHandler
{
    #region Fields

    /// <summary>
    /// Built once for the type from the assembly version. A missing version gives a token with no
    /// version part.
    /// </summary>
    private static readonly ProductInfoHeaderValue _UserAgentHeader = CreateUserAgentHeader();

    #endregion

    #region Construction

    public UserAgentDelegatingHandler(HttpMessageHandler innerHandler)
        : base(innerHandler)
    {
    }

    #endregion

    #region Methods

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The Contains check keeps a request that is sent through this handler again from getting
        // a second copy of the token.
        if (!request.Headers.UserAgent.Contains(_UserAgentHeader))
        {
            request.Headers.UserAgent.Add(_UserAgentHeader);
        }

        return base.SendAsync(request, cancellationToken);
    }

    private static ProductInfoHeaderValue CreateUserAgentHeader()
    {
        string version = typeof(UserAgentDelegatingHandler).Assembly.GetName().Version?.ToString();
        return new ProductInfoHeaderValue("ZQS", version);
    }

    #endregion
}
