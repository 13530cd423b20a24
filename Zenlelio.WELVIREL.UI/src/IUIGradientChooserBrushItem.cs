/*
 * Gradient-chooser entry that exposes the brush it offers.
 */
namespace Zenlelio.WELVIREL.UI
{

	public interface IUIGradientChooserBrushItem : IUIGradientChooserItem, IUIItem
	{

		UIBrushData Brush
		{
			get;
		}

	} // interface IUIGradientChooserBrushItem

} // namespace Zenlelio.WELVIREL.UI
