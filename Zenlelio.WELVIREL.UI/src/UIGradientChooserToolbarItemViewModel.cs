namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Represents a view model for the <see cref="UIGradientChooserToolbarViewModel"/> item.
    /// </summary>
    /// <seealso cref="UIToolBarButtonItemViewModel" />
    public class UIGradientChooserToolbarItemViewModel : UIToolBarButtonItemViewModel
    {
    }
}
