// Stand-in for the outside CodeMeter .NET API: the handle type HCMSysEntry. The stand-in Api never
// grants a handle (its access calls return null), so no instance is ever made outside this
// library.

namespace CodeMeter
{
    public class HCMSysEntry : IDisposable
    {
        internal HCMSysEntry()
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
