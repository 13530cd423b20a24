/*
 * Code-behind for a user control hidden from editor IntelliSense; its constructor only loads the
 * paired XAML content and adds no behaviour.
 */
using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Interaction logic for UISplashScreenView.xaml
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class UISplashScreenView : UIUserControl
    {
        #region constructor

        public UISplashScreenView()
        {
            // Builds the visual tree from the XAML, so its named elements exist only after this
            // call.
            this.InitializeComponent();
        }

        #endregion constructor
    }
}
