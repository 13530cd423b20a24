/*
 * Describes a dialog's content: caption and icon, drag and activation flags, write-only Show,
 * Hide, Activate and Close delegates, lifecycle callbacks where OnClosing returns a bool, toolbar
 * items and a dimmed state.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    public interface IDialogViewModel
    {
        Enum CaptionIcon { get; }
        string Caption { get; }
        bool IsDragMoveAllowed { get; }
        bool ActivateMainWindowOnClose { get; }

        Action Show { set; }
        Action Hide { set; }
        Func<bool> Activate { set; }
        Action Close { set; }

        void OnActivated();
        void OnDeactivated();
        void OnClosed();
        bool OnClosing();

        IEnumerable<IUIToolBarItem> ToolBarItems { get; }
        bool IsDimmed { get; }
    }
}
