namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;
using System.ComponentModel.Composition;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;

/// <summary>
/// Represents the view model for the data acquisition dialog.
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[ViewModelExportAttribute(typeof(IDataAcquisitionDialogUiContract))]
internal sealed class DataAcquisitionDialogViewModel : SuiteModalDialogViewModel<bool>, IDataAcquisitionDialogUiContract
{
    private readonly ILogger<DataAcquisitionDialogViewModel> _Logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataAcquisitionDialogViewModel"/> class.
    /// </summary>
    /// <param name="dialogService">
    /// The dialog service used to show dialogs.
    /// </param>
    /// <param name="loggerFactory">
    /// The logger factory used for creating the logger instance.
    /// </param>
    [ImportingConstructor]
    public DataAcquisitionDialogViewModel(
        ISuiteDialogServiceExContract dialogService,
        ILoggerFactory loggerFactory)
        : base(dialogService)
    {
        // The logger is built here from the factory rather than imported, so the category name is
        // this type.
        _Logger = new Logger<DataAcquisitionDialogViewModel>(loggerFactory);
        _Logger.LogTrace("ViewModel is created");
    }

    /// <summary>
    /// Gets the dialog buttons.
    /// </summary>
    /// <value>
    /// The dialog buttons.
    /// </value>
    /// <remarks>
    /// The first button is the Yes button and the second button is the No button.
    /// </remarks>
    public override IList<IUIDialogButton> Buttons =>
        new IUIDialogButton[]
        {
            new UIDialogButton(
                ResourcesLocalization.Localize(Yes),
                _ =>
                {
                    // Yes sets the dialog result to true before closing, so the caller reads the
                    // choice once the dialog is closed.
                    Result = true;
                    Close();
                },
                false,
                true),
            new UIDialogButton(
                ResourcesLocalization.Localize(No),
                _ =>
                {
                    // No yields false; by the order of the flags passed, this is the button that
                    // differs from Yes in the last two arguments.
                    Result = false;
                    Close();
                },
                true,
                false)
        };
}
