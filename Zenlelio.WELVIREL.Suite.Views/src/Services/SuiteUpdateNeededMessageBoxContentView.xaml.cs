/*
 * Code-behind for the message box content shown when a suite update is needed, exported under
 * ISuiteUpdateNeededMessageBoxContentUiContract; the composition container calls the importing
 * constructor with a logger factory, and the constructor loads the XAML content.
 */
using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    [ViewExport(typeof(ISuiteUpdateNeededMessageBoxContentUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class SuiteUpdateNeededMessageBoxContentView : AutomationUserControl
    {
        [ImportingConstructor]
        public SuiteUpdateNeededMessageBoxContentView([Import] ILoggerFactory loggerFactory)
        {
            InitializeComponent();
        }
    }
}
