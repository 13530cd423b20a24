/*
 * Code-behind for the notification list, which filters the NotificationViewSource view by the view
 * model's ShowOnlyUnread flag. It listens to the current view model's property changes and
 * refreshes the view when that flag changes. OnFilterNotificationViewSource decides for each item
 * whether it is shown.
 */
namespace Zenlelio.WELVIREL.Suite.Views.Steps.NotificationCenter
{
    using System.ComponentModel;
    using System.Windows.Data;

    using Zenlelio.WELVIREL.Suite.UiContracts;
    using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

    /// <summary>
    /// Interaction logic for NotificationsListView.xaml
    /// </summary>

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class NotificationsListView : AutomationUserControl
    {
        #region Constructors
        public NotificationsListView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }
        #endregion

        #region Private

        /// <summary>
        /// Follows the view model, so the unread-only switch filters the list again.
        /// </summary>
        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old view model stops a stale one from refreshing this list.
            if (e.OldValue is INotifyPropertyChanged oldValue)
            {
                oldValue.PropertyChanged -= OnViewModelPropertyChanged;
            }

            if (e.NewValue is INotifyPropertyChanged newValue)
            {
                newValue.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other properties are ignored. Refresh reruns the filter over every item, and View
            // may be null if the source has produced no view yet.
            if (e.PropertyName == nameof(INotificationCenterStepUiContract.ShowOnlyUnread))
            {
                ((CollectionViewSource)Resources["NotificationViewSource"]).View?.Refresh();
            }
        }

        private void OnFilterNotificationViewSource(object sender, FilterEventArgs e)
        {
            if (e.Item is IExtendedNotificationUiContract extendedNotificationUIContract)
            {
                // The direct cast assumes DataContext is the notification center contract.
                // Example: with ShowOnlyUnread false, every notification passes; with it true, a
                // notification whose IsRead is true is hidden.
                e.Accepted = !((INotificationCenterStepUiContract)this.DataContext).ShowOnlyUnread || extendedNotificationUIContract.IsRead == false;
            }
            else
            {
                // Items that are not notifications are always shown.
                e.Accepted = true;
            }
        }

        #endregion
    }
}
