/*
 * Holds the bundle scope used by default, which is set to per-machine.
 */
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers
{
    internal static class SetupConstants
    {
        public const BundleScope DEFAULT_BUNDLE_SCOPE = BundleScope.PerMachine;
    }
}
