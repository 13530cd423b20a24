namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Edge, bounds and auto-hide state of the taskbar.
    /// </summary>
    internal struct TaskBarInfo
    {
        public ABEdge Edge;
        public RECT Bounds;
        public bool AutoHide;
    }
}
