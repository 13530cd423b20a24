/*
 * Chooses a button template for a notification action: any item implementing the action contract
 * gets the external or internal link template, picked by its IsExternalAction flag, and any other
 * item gets no template.
 */
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.NotificationCenter;

public class CtaButtonDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
{
    public System.Windows.DataTemplate InternalLinkTemplate { get; set; }
    public System.Windows.DataTemplate ExternalLinkTemplate { get; set; }

    public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
    {
        // Returning null gives no template, so non-action items fall back to default content
        // presentation.
        if (item is not INotificationActionUiContract action)
            return null;

        return action.IsExternalAction ? ExternalLinkTemplate : InternalLinkTemplate;
    }
}
