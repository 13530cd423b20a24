using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Interaction logic for UIWizardView.xaml
    /// </summary>
    public partial class UIWizardView : UIUserControl
    {
        #region constructor

        public UIWizardView()
        {
            // The view has no content of its own; InitializeComponent loads the empty XAML on top
            // of the UIUserControl base.
            this.InitializeComponent();
        }

        #endregion constructor
    }
}
