/*
 * Enumerates license lock criteria, some of which have fixed or shared values.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public enum LicenseLockCriteria 
    { 
        PC, 
        MAC,
        UUID, 
        Hostname, 
        Dongle, 
        Lease,
        Undefined,
        None,
        Machine,
        Fingerprint,
        /// <summary>
        /// Hardware and CustomDongle both equal Dongle (4), so all three compare equal. HardwareKey
        /// is 11 and DonglePass is 13, which leaves 10 and 12 unnamed, and ThisPc continues at 14.
        /// </summary>
        Hardware = Dongle,
        HardwareKey = 11,
        CustomDongle = Dongle,
        DonglePass = 13,
        ThisPc,
        Time,
        Volume,
        MachineBiosAndVolume,
        NetworkCount,
        ProductVersion,
        UserName,
        LockOnRemoteSessionLogon,
        Unknown
    }
}
