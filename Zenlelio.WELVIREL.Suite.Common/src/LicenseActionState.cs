/*
 * States of a license action, with implicit values from NotStarted (0) to Cancelled (7).
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
    public enum LicenseActionState
    {
        NotStarted,
        InProgress,
        Failed,
        Successful,
        Available,
        Busy,
        Unavailable,
        Cancelled
    }
}
