/*
 * Gradient-chooser header that groups child entries and has an expandable flag and a settable
 * expanded state.
 */
using System.Collections.Generic;
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIGradientChooserHeaderItem : IUIGradientChooserItem, IUIItem, IUIHeaderItem
	{

		bool IsExpandable
		{
			get;
		}

		bool IsExpanded
		{
			get;
			set;
		}

		IEnumerable<IUIGradientChooserItem> ItemsSource
		{
			get;
		}

	} // interface IUIGradientChooserHeaderItem

} // namespace Zenlelio.WELVIREL.UI
