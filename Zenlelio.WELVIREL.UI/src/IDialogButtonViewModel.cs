/*
 * Adds a list of dialog buttons to an automation-enabled dialog view model.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    public interface IDialogButtonViewModel : IDialogAutomationViewModel
    {
        IList<IUIDialogButton> Buttons { get; }
    }
}
