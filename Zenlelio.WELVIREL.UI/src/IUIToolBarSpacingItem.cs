namespace Zenlelio.WELVIREL.UI
{

	/// <summary>
	/// An interface representing a spacing tool bar item. 
	/// </summary>
	public interface IUIToolBarSpacingItem : IUIToolBarItem
	{

		/// <summary>
		/// Gets the weight.
		/// </summary>
		/// <value>The weight of the spacing.</value>
		uint Weight
		{
			get;
		}

	} // interface IUIToolBarSpacingItem

} // namespace Zenlelio.WELVIREL.UI
