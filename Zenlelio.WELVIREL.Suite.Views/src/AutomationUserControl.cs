/*
 * Base for views that, on construction, copy the automation ID found for the view's export
 * attribute onto the control; when the helper returns null, no ID is set.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

public abstract class AutomationUserControl : UserControl
{
	protected AutomationUserControl()
	{
		string? associatedAutomationId = ViewExportAttributeHelpers.GetAssociatedAutomationId(ViewExportAttribute.Get(this));
		if (associatedAutomationId != null)
		{
			AutomationProperties.SetAutomationId(this, associatedAutomationId);
		}
	}
}
