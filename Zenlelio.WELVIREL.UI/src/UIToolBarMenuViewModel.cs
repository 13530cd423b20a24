/*
 * Toolbar menu whose items come from an untyped ItemsSource, a plain auto-property set without
 * SetProperty.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarMenuViewModel : UIToolBarItemViewModel, IUIToolBarMenu
	{
		public System.Collections.IEnumerable ItemsSource { get; set; }
	}
}
