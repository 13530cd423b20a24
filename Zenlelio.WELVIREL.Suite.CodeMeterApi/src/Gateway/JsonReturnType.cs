/*
 * Outcome codes for gateway calls; Ok is zero, the enum's default value.
 */
namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

public enum JsonReturnType
{
    Ok = 0,
    ClientError = 1,
    TemporarilyUnreachable = 2,
    ServerError = 3,
    ServerNotFound = 4,
    ServerFormatError = 5,
    UnknownError = 6
}
