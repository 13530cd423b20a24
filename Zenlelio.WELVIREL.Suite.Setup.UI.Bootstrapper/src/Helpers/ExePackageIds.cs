/*
 * Holds two string constants used as executable package identifiers.
 */
namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers
{
    internal static class ExePackageIds
    {
        public const string WEB_VIEW2 = "WebView2";

        public const string CODEMETER = "CodeMeter";
    }
}
