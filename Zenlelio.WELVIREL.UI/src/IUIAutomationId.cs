/*
 * Exposes a read-only AutomationId string that identifies an element for UI automation.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIAutomationId
    {
        string AutomationId { get; }
    }
}
