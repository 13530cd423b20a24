/*
 * Message codes that the window hook casts its raw message number to before choosing a handler.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Window messages.
    /// </summary>
    internal enum WM : uint
    {
        GETMINMAXINFO = 0x0024,
        NCCALCSIZE = 0x0083,
        NCHITTEST = 0x0084,
        NCACTIVATE = 0x0086,
        SYSCOMMAND = 0x0112
    }
}
