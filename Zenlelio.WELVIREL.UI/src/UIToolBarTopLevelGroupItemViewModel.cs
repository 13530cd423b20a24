using System;

namespace Zenlelio.WELVIREL.UI
{
	/// <summary>
	/// Top-level group; it adds an icon and an expanded state to a plain group.
	/// </summary>
	public class UIToolBarTopLevelGroupItemViewModel : UIToolBarGroupItemViewModel, IUIToolBarTopLevelGroupItem
	{
		private System.Enum _Icon;
		private bool _IsExpanded;
		public System.Enum Icon { get => _Icon; set => SetProperty(ref _Icon, value, nameof(Icon)); }
		public bool IsExpanded { get => _IsExpanded; set => SetProperty(ref _IsExpanded, value, nameof(IsExpanded)); }
	}
}
