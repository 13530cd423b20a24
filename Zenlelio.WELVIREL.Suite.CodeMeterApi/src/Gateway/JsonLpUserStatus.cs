/*
 * Three states; Confirmed is zero and therefore the enum's default value.
 */
namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

public enum JsonLpUserStatus
{
    Confirmed = 0,
    Pending = 1,
    Expired = 2
}
