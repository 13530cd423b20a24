namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Unscrambling of the texts the suite keeps scrambled (the API server's configuration payload, the
    /// SSL server certificate key). Its scheme is not part of this build: every call refuses.
    /// </summary>
    public static class InformationScrambling
    {
        public static string Unscramble(this string scrambledText)
        {
            throw new NotSupportedException("Unscrambling is not available in this build.");
        }
    }
}
