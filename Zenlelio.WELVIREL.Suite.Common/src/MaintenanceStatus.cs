/*
 * Maintenance status values. Serializers that honor EnumMember write them in upper case, for
 * example Warning as WARNING.
 */
using System.Runtime.Serialization;

namespace Zenlelio.WELVIREL.Suite.Common
{
    public enum MaintenanceStatus
    {
        [EnumMember(Value = "OK")]
        Ok,
        [EnumMember(Value = "WARNING")]
        Warning,
        [EnumMember(Value = "ERROR")]
        Error,
    }
}
