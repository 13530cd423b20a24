/*
 * WPF view exported for the applications step contract. Once loaded, it asks its data context to
 * refresh, but only when that context implements the contract.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Application;
/// <summary>
/// Interaction logic for ApplicationsStepView.xaml
/// </summary>
[ViewExport(typeof(IApplicationsStepUiContract))]
[ExcludeFromCodeCoverage]
public partial class ApplicationsStepView: AutomationUserControl
{
    ////////////////////////////////////////////////////////////////
    // private members

    private readonly ILogger<ApplicationsStepView> _Logger;

    ////////////////////////////////////////////////////////////////
    // construction and destruction

    [ImportingConstructor]
    public ApplicationsStepView([Import] ILoggerFactory loggerFactory)
    {
        this.InitializeComponent();
        this.Loaded += OnLoaded;

        // The logger is built directly from the imported factory and is used here only for the
        // creation trace.
        _Logger = new Logger<ApplicationsStepView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }

    ////////////////////////////////////////////////////////////////
    // implementation of workflow

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // If the DataContext is not the contract when the control loads, no refresh is attempted
        // for this load.
        if (this.ViewModel is null)
        {
            return;
        }

        // The await inside an async void handler means the Loaded handler returns to WPF before
        // the refresh has finished.
        await this.ViewModel.RefreshAsync();
    }

    ////////////////////////////////////////////////////////////////
    // private methods

    private IApplicationsStepUiContract? ViewModel => this.DataContext as IApplicationsStepUiContract;
}
