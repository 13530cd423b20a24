/*
 * Holds the notifications view model for an overlay. It receives that view model through
 * composition and exposes it unchanged, with no behaviour of its own beyond logging its creation.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ViewModelExport(typeof(INotificationOverlayUiContract))]
[ExcludeFromCodeCoverage]
internal class NotificationOverlayViewModel : INotificationOverlayUiContract
{
    #region Fields

    private readonly ILogger<NotificationOverlayViewModel> _Logger;

    #endregion Fields

    #region Constructors

    [ImportingConstructor]
    public NotificationOverlayViewModel(
        [Import] ILoggerFactory loggerFactory,
        [ViewModelImport(typeof(INotificationsUiContract))]
        INotificationsUiContract notifications)
    {
        _Logger = new Logger<NotificationOverlayViewModel>(loggerFactory);

        // The same notifications instance is kept for the object's lifetime, because the property
        // has only a getter.
        Notifications = notifications;
        _Logger.LogTrace("ViewModel is created");
    }

    #endregion Constructors

    #region Properties

    public INotificationsUiContract Notifications
    {
        get;
    }

    #endregion Properties
}
