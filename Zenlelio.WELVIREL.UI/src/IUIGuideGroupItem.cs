/*
 * Guide-group entry with a header, a tooltip, a state value and a settable highlight, and it
 * raises property changes.
 */
using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
	public interface IUIGuideGroupItem : INotifyPropertyChanged
	{
		string Header { get; }

		object ToolTip { get; }

		EUIGuideGroupItemState State { get; }

		bool IsHighlighted { get; set; }

	} // interface IUIGuideGroupItem

} // namespace Zenlelio.WELVIREL.UI
