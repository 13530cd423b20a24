namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
	/// <summary>
	/// Represents a color chooser item.
	/// </summary>
	public class UIColorChooserItem : UIBrushChooserItem
	{

	}
}
