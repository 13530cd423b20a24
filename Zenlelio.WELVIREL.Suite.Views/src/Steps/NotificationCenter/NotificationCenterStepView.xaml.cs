/*
 * Code-behind for the notification center step, which closes the details panel by animation rather
 * than directly. The mouse back button and removal of the selected notification both go through
 * OnCloseNotificationDetailsButtonClick, which moves three elements' animation state to Forward.
 * When the grid's animation completes, CloseAnimationCompleted runs the view model's
 * CloseDetailsCommand.
 */
namespace Zenlelio.WELVIREL.Suite.Views.Steps.NotificationCenter
{
    using Microsoft.Extensions.Logging;

    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using System.ComponentModel.Composition;

    using Zenlelio.WELVIREL.Suite.UiContracts;
    using Zenlelio.WELVIREL.UI.Windows.Controls;
    using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

    /// <summary>
    /// Interaction logic for NotificationCenterStepView
    /// </summary>
    [ViewExport(typeof(INotificationCenterStepUiContract), typeof(IHeadered))]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class NotificationCenterStepView : AutomationUserControl
    {
        #region Fields

        private readonly ILogger<NotificationCenterStepView> _Logger;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public NotificationCenterStepView([Import] ILoggerFactory loggerFactory)
        {
            // Must run first, because it creates NotificationsGird and the other named elements
            // used below.
            InitializeComponent();

            // The details close once the grid's close animation has played.
            UIAnimationBehaviours.SetCompletedCallback(NotificationsGird, CloseAnimationCompleted);
            MouseDown += OnMouseDown;
            // Subscribing to DataContext changes lets the view follow a view model that is set or
            // replaced later.
            this.DataContextChanged += this.OnDataContextChanged;

            _Logger = new Logger<NotificationCenterStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }
        #endregion

        #region Private

        /// <summary>
        /// Unsubscribing from the old collection stops a replaced view model from still driving
        /// this view and from holding it alive through the event.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotificationCenterStepUiContract oldValue)
            {
                oldValue.NotificationCenterItems.CollectionChanged -= this.OnNotificationCenterItemsCollectionChanged;
            }

            if (e.NewValue is INotificationCenterStepUiContract newValue)
            {
                newValue.NotificationCenterItems.CollectionChanged += this.OnNotificationCenterItemsCollectionChanged;
            }
        }

        private void OnNotificationCenterItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // OldItems is filled for Remove and Replace but is null for Reset, which yields an
            // empty sequence, so a cleared collection closes nothing. Example: removing the
            // selected notification starts the close animation, while removing any other
            // notification leaves the details open.
            foreach (IExtendedNotificationUiContract notification in e.OldItems?.Cast<IExtendedNotificationUiContract>() ?? [])
            {
                if (notification == this.ViewModel.SelectedNotification)
                {
                    this.OnCloseNotificationDetailsButtonClick(null, null);
                }
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.XButton1)
            {
                this.OnCloseNotificationDetailsButtonClick(null, null);
            }
        }

        private void OnCloseNotificationDetailsButtonClick(object _1, System.Windows.RoutedEventArgs _2)
        {
            // Both parameters are unused, so callers pass nulls. The guard stops a second trigger
            // from restarting a close that is already Forward. SetCurrentValue changes the state
            // without replacing a binding on the property.
            if ((EUIAnimationBehavioursExecutionState)CloseNotificationDetailsButton.GetValue(UITargetAnimationBehaviours.ExecutionStateProperty) != EUIAnimationBehavioursExecutionState.Forward)
            {
                CloseNotificationDetailsButton.SetCurrentValue(UITargetAnimationBehaviours.ExecutionStateProperty, EUIAnimationBehavioursExecutionState.Forward);
                NotificationsGird.SetCurrentValue(UITargetAnimationBehaviours.ExecutionStateProperty, EUIAnimationBehavioursExecutionState.Forward);
                CloseButtonBorder.SetCurrentValue(UITargetAnimationBehaviours.ExecutionStateProperty, EUIAnimationBehavioursExecutionState.Forward);
            }
        }

        private void CloseAnimationCompleted(string e)
        {
            // The string argument is unused. The details close only if the grid is still Forward
            // when its animation ends.
            if ((EUIAnimationBehavioursExecutionState)NotificationsGird.GetValue(UITargetAnimationBehaviours.ExecutionStateProperty) == EUIAnimationBehavioursExecutionState.Forward)
            {
                this.ViewModel.CloseDetailsCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Null whenever DataContext is not the notification center contract.
        /// </summary>
        private INotificationCenterStepUiContract ViewModel => this.DataContext as INotificationCenterStepUiContract;

        #endregion
    }
}
