/*
 * Keeps this window laid over its owner window, following the owner's position, size and window
 * state. Work starts on the first activation: the overlay subscribes to the owner's location,
 * state, size and close events, copies the owner's state and takes the owner's position and size.
 * Each later owner event updates only what it concerns. When the owner is maximized, its
 * ActualBounds supply the geometry, because in WPF a maximized window's Top and Left keep its
 * restore position. When the owner closes, the handlers are removed and the overlay closes itself.
 * Owner must be a UIWindow and must be set before the first activation.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Controls;


using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.Views;

[ViewExport(typeof(INotificationOverlayUiContract))]
[ExcludeFromCodeCoverage]
public partial class NotificationOverlayView
{
    #region Fields

    /// <summary>
    /// Guards InitializeOverlayWindow so the owner handlers are attached only once; OnOwnerClosed
    /// resets it.
    /// </summary>
    private bool _IsOverlayInitialized;
    private readonly ILogger<NotificationOverlayView> _Logger;

    #endregion

    #region Constructors

    [ImportingConstructor]
    public NotificationOverlayView( [ Import ] ILoggerFactory loggerFactory )
    {
        // A null factory throws ArgumentNullException before the automation id is set or the XAML
        // is loaded.
        _Logger = new Logger<NotificationOverlayView>( loggerFactory ?? throw new ArgumentNullException( nameof( loggerFactory ) ) );

        var automationId = ViewExportAttributeHelpers.GetAssociatedAutomationId( ViewExportAttribute.Get( this ) );

        // The id comes from the ViewExport attribute on this type; when there is none, the element
        // keeps its default automation id.
        if( automationId != null )
        {
            AutomationProperties.SetAutomationId(this, automationId);
        }

        InitializeComponent();

        _Logger.LogTrace("View is created");
    }

    #endregion

    #region Methods

    #region Overrides of Window


    /// <inheritdoc />
    protected override void OnActivated( EventArgs e )
    {
        // OnActivated runs on every activation, so the guard flag inside InitializeOverlayWindow
        // keeps repeated activations from subscribing again.
        base.OnActivated( e );

        InitializeOverlayWindow();
    }

    #endregion

    private void InitializeOverlayWindow()
    {
        if( _IsOverlayInitialized )
        {
            return;
        }

        // The flag is set before subscribing, so a later activation returns early even while this
        // one is still running.
        _IsOverlayInitialized = true;

        var owner = ( UIWindow ) Owner;
        owner.LocationChanged += OnOwnerLocationChanged;
        owner.StateChanged += OnOwnerStateChanged;
        owner.SizeChanged += OnOwnerSizeChanged;
        owner.Closed += OnOwnerClosed;

        SetWindowState( );

        // When maximized, the owner's Top and Left hold its restore position, so the full
        // ActualBounds rectangle is copied instead.
        if( owner.WindowState == WindowState.Maximized )
        {
            Top = owner.ActualBounds.Top;
            Left = owner.ActualBounds.Left;
            Width = owner.ActualBounds.Width;
            Height = owner.ActualBounds.Height;
        }
        else
        {
            Top = owner.Top;
            Left = owner.Left;
            Width = owner.ActualWidth;
            Height = owner.ActualHeight;
        }

        _Logger.LogTrace( "Overlay window initialized" );
    }
    
    /// <summary>
    /// Maximized maps to Normal because a maximized owner is covered by copying its bounds;
    /// Minimized and Normal are copied as they are, so the overlay minimizes with its owner.
    /// </summary>
    private void SetWindowState() =>
        WindowState = Owner.WindowState == WindowState.Maximized ? WindowState.Normal : Owner.WindowState;

    private void OnOwnerClosed( object sender, EventArgs e )
    {
        // Each handler attached in InitializeOverlayWindow is removed, so the closed owner no
        // longer holds references to this overlay.
        Owner.LocationChanged -= OnOwnerLocationChanged;
        Owner.StateChanged -= OnOwnerStateChanged;
        Owner.SizeChanged -= OnOwnerSizeChanged;
        Owner.Closed -= OnOwnerClosed;

        Close();
        // Clearing the flag after Close lets a later activation run the setup again.
        _IsOverlayInitialized = false;

        _Logger.LogTrace( "Overlay window closed" );
    }

    private void OnOwnerSizeChanged( object sender, SizeChangedEventArgs e )
    {
        var owner = ( UIWindow ) Owner;

        // A maximized owner changes position as well as size, so all four values come from
        // ActualBounds.
        if( owner.WindowState == WindowState.Maximized )
        {
            Top = owner.ActualBounds.Top;
            Left = owner.ActualBounds.Left;
            Width = owner.ActualBounds.Width;
            Height = owner.ActualBounds.Height;
            return;
        }

        // For a normal owner only the size is copied here; OnOwnerLocationChanged handles
        // position.
        Width = owner.ActualWidth;
        Height = owner.ActualHeight;
    }

    /// <summary>
    /// A state change only re-maps the window state; the geometry follows from the size and
    /// location events.
    /// </summary>
    private void OnOwnerStateChanged( object sender, EventArgs e ) => SetWindowState();

    private void OnOwnerLocationChanged(object sender, EventArgs e)
    {
        var owner = ( UIWindow ) Owner;
        
        if( owner.WindowState == WindowState.Maximized )
        {
            Top = owner.ActualBounds.Top;
            Left = owner.ActualBounds.Left;
            return;
        }

        Top = owner.Top;
        Left = owner.Left;
    }

    #endregion
}
