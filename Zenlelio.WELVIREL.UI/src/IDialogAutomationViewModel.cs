/*
 * A dialog view model that also exposes an automation identifier through AutomationId.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IDialogAutomationViewModel:IDialogViewModel
    {
        string AutomationId { get; }
    }
}
