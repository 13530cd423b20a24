/*
 * Turns a start-button contract into a small primary toolbar button whose tooltip, icon and
 * command come from that contract. Property listeners follow the contract's IsStarting and
 * StartIcon changes and the settings culture. Through them the button swaps between its icon and a
 * busy indicator and re-localizes its tooltip. The busy indicator and the command are set up
 * through the main thread service during construction, and UpdateButtonIconBusyState applies its
 * changes there too.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Shapes;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ExcludeFromCodeCoverage]
internal class ToolbarStartButtonItemViewModel : UIToolBarPrimarySmallButtonItemViewModel
{
    #region Constructors

    /// <summary>
    /// The tooltip and icon are set from the contract right away. The command is assigned later, in
    /// CreateBusyIndicator.
    /// </summary>
    public ToolbarStartButtonItemViewModel(IStartButtonUiContract startButton, IMainThreadServiceContract mainThreadService, IUIWeakEventListenerService weakEventListenerService, ISettingsServiceContract settingsService)
    {
        ArgumentNullException.ThrowIfNull(weakEventListenerService);
        _StartButton = startButton ?? throw new ArgumentNullException("startButton");
        _MainThreadService = mainThreadService ?? throw new ArgumentNullException("mainThreadService");
        _SettingsService = settingsService ?? throw new ArgumentNullException("settingsService");

        ToolTip = _StartButton.StartTitle.GetLocalizedAndFormatted(_SettingsService.CultureInfo);
        Icon = _StartButton.StartIcon;
        IsEnabled = true;

        _StartButtonEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // Registered with an empty property name, so the filtering is left to
        // OnStartButtonPropertyChanged, which acts only on IsStarting and StartIcon.
        _StartButtonEventListener.Register(_StartButton, string.Empty);
        _StartButtonEventListener.PropertyChanged += OnStartButtonPropertyChanged;

        _SettingsEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
        // Only Culture is registered, which lets the handler re-localize the tooltip without
        // checking the property name.
        _SettingsEventListener.Register(_SettingsService, nameof(ISettingsServiceContract.Culture));
        _SettingsEventListener.PropertyChanged += OnSettingsServicePropertyChanged;

        // The Rectangle is a WPF element, so it is created through the main thread service, and
        // Command is assigned in the same call.
        mainThreadService.Invoke(() => { CreateBusyIndicator(); }, MainThreadPriority.Normal);
    }

    #endregion

    #region Methods

    private void OnSettingsServicePropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        ToolTip = _StartButton.StartTitle.GetLocalizedAndFormatted(_SettingsService.CultureInfo);
    }

    private void OnStartButtonPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        // These literals must match the contract's property names exactly; any other change is
        // ignored.
        if (args.PropertyName == "IsStarting")
        {
            UpdateButtonIconBusyState();
        }
        else if (args.PropertyName == "StartIcon")
        {
            Icon = _StartButton.StartIcon;
        }
    }

    private void CreateBusyIndicator()
    {
        // A transparent rectangle whose visible animation comes from the activity indicator
        // attached properties set below.
        _BusyIndicator = new Rectangle
        {
            Width = 16,
            Height = 16,
            Margin = new Thickness(0),
            Fill = System.Windows.Media.Brushes.Transparent
        };

        _BusyIndicator.SetValue(ActivityIndicatorEffectBehaviours.IsActiveProperty, true);
        _BusyIndicator.SetValue(ActivityIndicatorEffectBehaviours.IsPrimaryProperty, true);
        _BusyIndicator.SetValue(ActivityIndicatorEffectBehaviours.IsCancellingProperty, false);

        Command = _StartButton.StartCommand;
    }

    private void UpdateButtonIconBusyState()
    {
        _MainThreadService.Invoke(() =>
        {
            if (_StartButton.IsStarting)
            {
                // While the contract is starting, the busy rectangle takes the Content slot and
                // the icon is cleared, so only one of them shows. When starting ends, the icon is
                // restored from the contract and Content is cleared.
                Content = _BusyIndicator;
                Icon = null;
            }
            else
            {
                Icon = _StartButton.StartIcon;
                Content = null;
            }
        }, MainThreadPriority.Normal);
    }

    #endregion

    #region Fields

    private readonly IStartButtonUiContract _StartButton;
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ISettingsServiceContract _SettingsService;
    /// <summary>
    /// Null until CreateBusyIndicator runs.
    /// </summary>
    private Rectangle? _BusyIndicator;
    private readonly IUIWeakPropertyEventListener _StartButtonEventListener;
    private readonly IUIWeakPropertyEventListener _SettingsEventListener;

    #endregion
}
