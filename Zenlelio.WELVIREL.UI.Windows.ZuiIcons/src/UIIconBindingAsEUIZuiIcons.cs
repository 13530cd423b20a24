/*
 * Derives an icon binding whose only constructor takes an EUIZuiIcons value and hands it unchanged
 * to the UIIconBinding base constructor.
 */
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.ZuiIcons.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.ZuiIcons
{
    public class UIIconBindingAsEUIZuiIcons : UIIconBinding
    {
        public UIIconBindingAsEUIZuiIcons(EUIZuiIcons iconType)
            : base(iconType)
        {
        }
    }
}
