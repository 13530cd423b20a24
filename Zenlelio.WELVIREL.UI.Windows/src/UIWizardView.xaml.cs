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
            // The XAML shows the wizard's title, the view of its selected item, the view of that
            // item's secondary content and the backward/forward commands.
            this.InitializeComponent();
        }

        #endregion constructor
    }
}
