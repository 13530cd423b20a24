/*
 * Code-behind for the view exported for IAssignLicenseWizardItemUiContract; its constructor only
 * loads the content declared in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ViewExport(typeof(IAssignLicenseWizardItemUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class AssignLicenseWizardItemView
    {
        #region Constructors

        public AssignLicenseWizardItemView()
        {
            InitializeComponent();
        }

        #endregion
    }

}
