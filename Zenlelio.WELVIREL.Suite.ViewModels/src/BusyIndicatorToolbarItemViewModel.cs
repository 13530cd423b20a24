/*
 * Shows a toolbar button that swaps its idle icon for an activity rectangle while its command
 * cannot execute. The constructor stores the command and icon, then hands creation of the
 * rectangle to the main thread service at lowest priority, and that callback also subscribes to
 * the command's CanExecuteChanged. Each such event reruns the state check on the main thread, so
 * the idle icon stays until the first event arrives.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ExcludeFromCodeCoverage]
internal abstract class BusyIndicatorToolbarItemViewModel : UIToolBarButtonItemViewModel
{
    #region Fields

    private const double _INDICATOR_SIZE = 16;

    private readonly IMainThreadServiceContract _MainThreadService;

    private readonly Enum _IdleIcon;
    /// <summary>
    /// Built in the main-thread callback rather than in the constructor, because a WPF element
    /// belongs to the thread that creates it.
    /// </summary>
    private Rectangle _BusyIndicator;

    #endregion

    #region Constructors

    protected BusyIndicatorToolbarItemViewModel(IMainThreadServiceContract mainThreadService, ICommand command, Enum idleIcon, bool isPrimary = true)
    {
        _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));

        Command = command ?? throw new ArgumentNullException(nameof(command));
        _IdleIcon = idleIcon ?? throw new ArgumentNullException(nameof(idleIcon));

        Icon = _IdleIcon;
        IsEnabled = true;

        _MainThreadService.Invoke(() => CreateBusyIndicator(isPrimary), MainThreadPriority.Lowest);
    }

    #endregion

    #region Methods

    private void CreateBusyIndicator(bool isPrimary)
    {
        _BusyIndicator = new Rectangle()
        {
            Width = _INDICATOR_SIZE,
            Height = _INDICATOR_SIZE,
            Fill = Brushes.Transparent
        };

        _BusyIndicator.SetValue(ActivityIndicatorEffectBehaviours.IsActiveProperty, true);
        _BusyIndicator.SetValue(ActivityIndicatorEffectBehaviours.IsPrimaryProperty, isPrimary);
        _BusyIndicator.SetValue(ActivityIndicatorEffectBehaviours.IsCancellingProperty, false);

        // Subscribing only after the rectangle is assigned means UpdateVisualState never puts a
        // null indicator into Content.
        Command.CanExecuteChanged += Command_CanExecuteChanged;
    }

    private void Command_CanExecuteChanged(object? sender, EventArgs e) => UpdateVisualState();

    private void UpdateVisualState()
    {
        _MainThreadService.Invoke(
            () =>
            {
                // CanExecute true means idle, so the icon returns and Content is cleared. False
                // removes the icon and shows the rectangle instead.
                if (Command.CanExecute(null))
                {
                    Icon = _IdleIcon;
                    Content = null;
                    return;
                }

                Icon = null;
                Content = _BusyIndicator;
            },
            MainThreadPriority.Lowest);
    }

    #endregion
}
