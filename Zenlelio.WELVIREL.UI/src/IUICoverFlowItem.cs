/*
 * Cover-flow entry with settable content and a settable selection state.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUICoverFlowItem
	{
		object Content
		{
			get;
			set;
		}

		bool IsSelected
		{
			get;
			set;
		}

	} // interface IUICoverFlowItem

} // namespace Zenlelio.WELVIREL.UI
