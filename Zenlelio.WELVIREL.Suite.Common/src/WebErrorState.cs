namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Error state of a web browser navigation; None when the error is not one of the others.
/// </summary>
public enum WebErrorState
{
    None,
    CertificateCommonNameIsIncorrect,
    CertificateExpired,
    ClientCertificateContainsErrors,
    CertificateRevoked,
    CertificateIsInvalid,
    ServerUnreachable,
    Timeout,
    ErrorHttpInvalidServerResponse,
    ConnectionAborted,
    ConnectionReset,
    Disconnected,
    CannotConnect,
    HostNameNotResolved,
    OperationCanceled,
    RedirectFailed,
    UnexpectedError,
    ValidAuthenticationCredentialsRequired,
    ValidProxyAuthenticationCredentialsRequired,
}
