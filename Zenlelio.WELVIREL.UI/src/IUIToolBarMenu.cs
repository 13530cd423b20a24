/*
 * Toolbar menu whose untyped items source may be null.
 */
using System.Collections;
using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{

    public interface IUIToolBarMenu : IUIToolBarItem
    {

        [CanBeNull]
        IEnumerable ItemsSource { get; }

    } // interface IUIToolBarMenu

} // namespace Zenlelio.WELVIREL.UI
