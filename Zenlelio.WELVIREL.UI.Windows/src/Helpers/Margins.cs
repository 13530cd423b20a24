/*
 * Field order Left, Right, Top, Bottom sets the sequential memory layout.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal struct Margins
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;
    }
}
