using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls {
  /// <summary>
  /// Represents a specialized version of the <see cref="System.Windows.Controls.UserControl" /> that 
  /// implements <see cref="System.ComponentModel.INotifyDataErrorInfo" />.
  /// </summary>
  public class UIUserControl : UserControl, INotifyDataErrorInfo, IDisposable {
    /// <summary>
    /// Initializes a new instance of the <see cref="UIUserControl" /> class.
    /// </summary>
    public UIUserControl() {
      // Dispose removes these three handlers again.
      Loaded           += OnLoaded;
      Unloaded         += OnUnloaded;
      DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Invoked when this object is initialized. Control authors can override this method to 
    /// react to the initialization event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected virtual void OnLoaded( object sender, RoutedEventArgs args ) {
      // The flag prevents a second subscription when Loaded fires repeatedly.
      if (!_IsErrorsChangedSubscribed && DataContext is INotifyDataErrorInfo notifier) {
        notifier.ErrorsChanged    += OnErrorsChanged;
        _IsErrorsChangedSubscribed = true;
      }
    }

    /// <summary>
    /// Invoked when this object is de-initialized. Control authors can override this method 
    /// to react to the de-initialization event.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected virtual void OnUnloaded( object sender, RoutedEventArgs args ) {
      // Only the current DataContext is detached. A context replaced earlier was already handled
      // in OnDataContextChanged.
      if (_IsErrorsChangedSubscribed && DataContext is INotifyDataErrorInfo notifier) {
        notifier.ErrorsChanged    -= OnErrorsChanged;
        _IsErrorsChangedSubscribed = false;
      }
    }

    #region IDisposable Implementation (IUILifeCycleManaged)

    public void Dispose()
      => Dispatcher.Invoke( () => {
        Loaded               -= OnLoaded;
        Unloaded             -= OnUnloaded;
        DataContextChanged -= OnDataContextChanged;
        // The call passes null args, so overrides of OnUnloaded must accept null.
        OnUnloaded( this, null );
      } );
    #endregion

    #region Implementation of the INotifyDataErrorInfo interface

    /// <summary>
    /// Return all errors for the specified property or entity. It will look for BindingExpressions on
    /// the current UI element first, if not found will use the DataContext as <see cref="INotifyDataErrorInfo"/> 
    /// to return the result.
    /// </summary>
    /// <param name="propertyName">The name of the property to retrieve validation errors for; or null or String.Empty, to 
    /// retrieve entity-level errors.</param>
    /// <returns>The validation errors for the property or entity.</returns>
    public virtual IEnumerable GetErrors(
      [CallerMemberName] string propertyName = null ) {
      // Null or whitespace names give null, so entity-level errors are not looked up here.
      if (String.IsNullOrWhiteSpace( propertyName ))
        return null;

      // The name is resolved as a dependency property of the runtime type. Names that are not
      // dependency properties give null without asking the DataContext.
      var descriptor = DependencyPropertyDescriptor.FromName(
        propertyName, GetType(), GetType() );
      if (null == descriptor)
        return null;

      var bindingExpression = BindingOperations.GetBindingExpression( this, descriptor.DependencyProperty );
      if (null != bindingExpression)
        return bindingExpression.ValidationErrors;

      var multiBindingExpression = BindingOperations.GetMultiBindingExpression( this, descriptor.DependencyProperty );
      if (null != multiBindingExpression)
        return multiBindingExpression.BindingExpressions[0]?.ValidationErrors;

      return ( DataContext as INotifyDataErrorInfo )?.GetErrors( propertyName );
    }

    /// <summary>
    /// Occurs when the validation errors have changed for a property or for the entire 
    /// object.
    /// </summary>
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    /// <summary>
    /// Invoked when the data context raises its <see cref="INotifyDataErrorInfo.ErrorsChanged"/> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A <see cref="System.ComponentModel.DataErrorsChangedEventArgs"/> that contains the event data.</param>
    protected virtual void OnErrorsChanged( object sender, DataErrorsChangedEventArgs e )
      => ErrorsChanged?.Invoke( sender, e );

    private void OnDataContextChanged( object sender, DependencyPropertyChangedEventArgs args ) {
      // The old context is detached first, which clears the flag so the new context can be
      // attached below.
      if (_IsErrorsChangedSubscribed && null != args.OldValue
        && args.OldValue is INotifyDataErrorInfo notifier) {
        notifier.ErrorsChanged    -= OnErrorsChanged;
        _IsErrorsChangedSubscribed = false;
      }

      if (!_IsErrorsChangedSubscribed && null != args.NewValue
        && ( notifier = args.NewValue as INotifyDataErrorInfo ) != null) {
        notifier.ErrorsChanged    += OnErrorsChanged;
        _IsErrorsChangedSubscribed = true;
      }
    }
    #endregion

    /// <summary>
    /// Gets a value that tells the binding engine whether there are validation errors.
    /// </summary>
    /// <returns>true if there are validation errors; otherwise, false.</returns>
    public bool HasErrors => DataContext is INotifyDataErrorInfo notifier && notifier.HasErrors;

    /// <summary>
    /// True while OnErrorsChanged is attached to exactly one DataContext.
    /// </summary>
    private bool        _IsErrorsChangedSubscribed;
  }
}
