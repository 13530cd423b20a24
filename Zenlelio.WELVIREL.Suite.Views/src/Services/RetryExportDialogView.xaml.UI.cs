/*
 * Code-behind for the retry export dialog, exported under IRetryExportDialogUiContract. The
 * container builds it through the importing constructor, which supplies an ILoggerFactory used to
 * create a typed logger.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views.Services;

/// <summary>
/// Interaction logic for RetryExportDialogView.xaml
/// </summary>
[ViewExportAttribute(typeof(IRetryExportDialogUiContract))]
[ExcludeFromCodeCoverage]
public partial class RetryExportDialogView : AutomationUserControl
{
    /// <summary>
    /// The logger's category is taken from this view's type.
    /// </summary>
    private readonly ILogger<RetryExportDialogView> _Logger;

    /// <summary>
    /// constructor
    /// </summary>
    [ImportingConstructor]
    public RetryExportDialogView([Import] ILoggerFactory loggerFactory)
    {
        InitializeComponent();
        _Logger = new Logger<RetryExportDialogView>(loggerFactory);
        // This entry is written at trace level, so it appears only where logging enables that
        // level.
        _Logger.LogTrace("View is created");
    }
}
