/*
 * Code-behind for the notification details view; all it does is load its XAML.
 */
namespace Zenlelio.WELVIREL.Suite.Views.Steps.NotificationCenter
{
    using System.Windows.Controls;
    using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
    using Zenlelio.WELVIREL.Suite.UiContracts;

    /// <summary>
    /// Interaction logic for NotificationDetailsView
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class NotificationDetailsView : AutomationUserControl
    {
        #region Constructors
        /// <summary>
        /// Has no export attribute and takes no parameters, unlike the exported step views.
        /// </summary>
        public NotificationDetailsView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
