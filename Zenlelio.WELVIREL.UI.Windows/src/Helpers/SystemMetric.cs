namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Indexes of GetSystemMetrics.
    /// </summary>
    internal enum SystemMetric
    {
        SM_REMOTESESSION = 0x1000,
        SM_REMOTECONTROL = 0x2001
    }
}
