namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers
{
    /// <summary>
    /// Button sets of a Win32 message box (MB_*), as the engine passes them in an error's UI hint.
    /// </summary>
    internal static class MessageBehaviorFlags
    {
        public const int MB_OK = 0x0;

        public const int MB_OKCANCEL = 0x1;

        public const int MB_ABORTRETRYIGNORE = 0x2;

        public const int MB_YESNOCANCEL = 0x3;

        public const int MB_YESNO = 0x4;

        /// <summary>
        /// The bits of the hint that hold the button set.
        /// </summary>
        public const int MB_TYPE_MASK = 0xF;
    }
}
