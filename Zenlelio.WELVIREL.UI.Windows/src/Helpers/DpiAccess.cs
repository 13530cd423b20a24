/*
 * Returns a visual's DPI scale through IDpiAccess by delegating to DpiHelper.GetDpi.
 */
using System.Windows;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class DpiAccess : IDpiAccess
    {
        public DpiScale GetDpi(Visual window)
        {
            return DpiHelper.GetDpi(window);
        }
    }
}
