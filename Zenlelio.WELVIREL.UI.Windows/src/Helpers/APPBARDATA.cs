namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// App bar data passed by reference to SHAppBarMessage.
    /// </summary>
    internal struct APPBARDATA
    {
        #region fields        

        /// <summary>
        /// Must hold the struct size before the call.
        /// </summary>
        public int cbSize;
        public System.IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public RECT rc;

        /// <summary>
        /// This member is not used, alwas FALSE
        /// </summary>
        public bool lParam;

        #endregion
    }
}
