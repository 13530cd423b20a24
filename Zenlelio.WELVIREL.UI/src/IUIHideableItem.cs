namespace Zenlelio.WELVIREL.UI
{

	/// <summary>
	/// Settable so a view can hide an item without taking it out of its collection.
	/// </summary>
	public interface IUIHideableItem : IUIItem
	{

		bool IsHidden
		{
			get;
			set;
		}

	} // interface IUIHideableItem

} // namespace Zenlelio.WELVIREL.UI
