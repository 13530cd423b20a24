using System.Windows;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A navigation step of the main window. Steps are ordered by Index.
    /// </summary>
    public interface IStep : IHeadered, IUINavigationBarItem, IRegionLifecycleManagement
    {
        int Index { get; }

        StepGroup StepGroup { get; }

        string RegionName { get; }

        IMainAreaItem MainAreaContent { get; }

        bool IsMainAreaVerticallyScrollable { get; }

        string BadgeText { get; }

        Visibility BadgeVisibility { get; }

        IStep GetSelectedStep();

        void ResetView();
    }
}
