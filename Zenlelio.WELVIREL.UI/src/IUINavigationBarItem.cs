/*
 * Navigation-bar entry that combines the toolbar, icon, content, header, selection and command
 * contracts. It adds a subheader, a group id, a description, a backstage flag, a selectable flag
 * and its own toolbar items.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI
{
	public interface IUINavigationBarItem : IUIToolBarItem, IUIHideableItem, IUIItem, IUIIconItem, IUIContentItem, IUISelectableItem, IUIHeaderItem, IUICommandItem, INotifyPropertyChanged
	{

		object SubHeader
		{
			get;
		}

		object GroupId
		{
			get;
		}

		string Description
		{
			get;
		}

		bool IsBackstage
		{
			get;
		}

		bool IsSelectable
		{
			get;
		}

		IEnumerable<IUIToolBarItem> ToolBarItems
		{
			get;
		}

	} // interface IUINavigationBarItem

} // namespace Zenlelio.WELVIREL.UI
