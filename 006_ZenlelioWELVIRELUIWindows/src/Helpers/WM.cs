namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Window messages.
    /// </summary>
    internal enum WM : uint
    {
        NCACTIVATE = 0x0086,
        SYSCOMMAND = 0x0112
    }
}
