/*
 * Fixed unsigned codes for dongle, subscription and trial, visible only inside this assembly.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    internal static class FirmCode
    {
        public static UInt32 Dongle { get; } = 100473;
        public static UInt32 Subscription { get; } = 6000449;
        public static UInt32 Trial { get; } = 6000817;
    }
}
