/*
 * Code-behind for the result step; its constructor only builds the XAML-defined content.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Views.Steps
{
    [ExcludeFromCodeCoverage]
    public partial class ResultStepView
    {
        public ResultStepView()
        {
            InitializeComponent();
        }
    }
}
