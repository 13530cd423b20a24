namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// What a license is bound to; Unknown is the last value and covers unrecognized criteria.
    /// </summary>
    public enum LicenseLockCriteria 
    { 
        Pc, 
        Mac,
        Uuid, 
        Hostname, 
        Dongle, 
        Lease,
        Unknown
    }
}
