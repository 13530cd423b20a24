/*
 * Creates a notification overlay window over a given owner window and toggles its visibility
 * afterward. InitializeOverlay resolves the overlay view model through the component model
 * service, asks for its view, and keeps that view only if it is a Window. HideOverlay and
 * ShowOverlay act on the stored window and do nothing until InitializeOverlay has succeeded.
 */
namespace Zenlelio.WELVIREL.Suite.Views.Services
{
  using System;
  using System.ComponentModel.Composition;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using Zenlelio.WELVIREL.Suite.Common.Services;
  using Zenlelio.WELVIREL.Suite.UiContracts;

  /// <summary>
  /// NotificationOverlayService
  /// </summary>
  [Export(typeof(INotificationOverlayServiceContract))]
  [Export(typeof(INotificationOverlayServiceExContract))]
  [ExcludeFromCodeCoverage]
  public class NotificationOverlayService : INotificationOverlayServiceExContract
  {
    private readonly ISimpleComponentModelServiceViewInternalContract _SimpleComponentModelService;
    private Window _NotificationOverlay;

    [ImportingConstructor]
    public NotificationOverlayService([Import(typeof(ISimpleComponentModelServiceViewInternalContract))] ISimpleComponentModelServiceViewInternalContract simpleComponentModelService)
    {
      _SimpleComponentModelService = simpleComponentModelService;
    }

    /// <summary>
    /// Initialize the notification overlay for UI in attraction tasks
    /// </summary>
    /// <param name="owner">owner window</param>
    /// <exception cref="Exception">The overlay view can not be instantiated.</exception>
    public void InitializeOverlay(Window owner)
    {
      var notificationOverlay = _SimpleComponentModelService.GetContractedViewModel<INotificationOverlayUiContract>();
      // A view that is missing or is not a Window raises an exception and leaves any previously
      // stored overlay unchanged.
      _NotificationOverlay = _SimpleComponentModelService.GetView(notificationOverlay) as Window ?? throw new Exception("NotificationOverlayView can not be instantiated");
      // Setting the owner keeps the overlay above the owner window and minimizes it along with
      // that window.
      _NotificationOverlay.Owner = owner;
      _NotificationOverlay.Show();
    }

    public void HideOverlay()
    {
      _NotificationOverlay?.Hide();
    }
    public void ShowOverlay()
    {
      _NotificationOverlay?.Show();
    }
  }
}
