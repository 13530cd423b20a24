using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls {
  /// <summary>
  /// Represents the base class for all UI controls that display a collection of items. For example, 
  /// <see cref="UIItemsSourceControl{TItemsSource}"/>.
  /// </summary>
  [DefaultProperty( "Items" )]
  [ContentProperty( "Items" )]
  public abstract class UIBaseItemsSourceControl<TItemsContainer, TItemsSource>
    : Control, IUIItemsControl, IUIControl, IDisposable, IUILifeCycleManagedControl
    where TItemsContainer : FrameworkElement
    where TItemsSource    : class, IEnumerable {

    #region DependencyProperties

    /// <summary>
    /// Identifies the <see cref="HasItems"/> dependency property.
    /// </summary>
    /// <see cref="HasItems"/>
    public static readonly DependencyProperty HasItemsProperty =
      DependencyProperty.Register(
        nameof( HasItems ), typeof( bool ),
        typeof( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> ),
        new FrameworkPropertyMetadata( default( bool ),
          FrameworkPropertyMetadataOptions.NotDataBindable,
          null, ( o, value ) => ( ( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> )o )._HasItemsLocked
          ? ( ( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> )o ).HasItems
          : value ) );

    /// <summary>
    /// Identifies the <see cref="ItemsSource"/> dependency property.
    /// </summary>
    /// <see cref="ItemsSource"/>
    public static readonly DependencyProperty ItemsSourceProperty =
      DependencyProperty.Register(
        nameof( ItemsSource ), typeof( TItemsSource ),
        typeof( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> ),
        new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsMeasure,
          ( o, args ) =>
            ( ( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> )o )
              .OnItemsSourceChanged( args.OldValue as TItemsSource, args.NewValue as TItemsSource ) ) );

    /// <summary>
    /// Identifies the <see cref="ItemTemplate"/> dependency property.
    /// </summary>
    /// <see cref="ItemTemplate"/>
    public static readonly DependencyProperty ItemTemplateProperty =
      DependencyProperty.Register(
        nameof( ItemTemplate ), typeof( DataTemplate ),
        typeof( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> ),
        new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsMeasure,
          ( o, args ) =>
            ( ( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> )o )
              .OnItemTemplateChanged( args.OldValue as DataTemplate, args.NewValue as DataTemplate ) ) );

    /// <summary>
    /// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
    /// </summary>
    /// <see cref="ItemTemplateSelector"/>
    public static readonly DependencyProperty ItemTemplateSelectorProperty =
      DependencyProperty.Register(
        nameof( ItemTemplateSelector ), typeof( DataTemplateSelector ),
        typeof( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> ),
        new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsMeasure,
          ( o, args ) =>
            ( ( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> )o )
              .OnItemTemplateSelectorChanged( args.OldValue as DataTemplateSelector,
                args.NewValue as DataTemplateSelector ) ) );

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="UIBaseItemsSourceControl{TItemsContainer,TItemsSource}"/> class.
    /// </summary>
    protected UIBaseItemsSourceControl() {
      // OnApplyTemplate forwards to this object. After Dispose sets it to null, OnApplyTemplate no
      // longer forwards anything.
      LifeCycleManagement = new UILifeCycleManagement<UIBaseItemsSourceControl<TItemsContainer, TItemsSource>>( this );
    }

    #endregion

    // Initializes the UI elements specific to UIItemsSourceControl
    protected virtual void Initialize() {
      // Runs its setup only while no container is held. Release clears _ItemsControl, so the next
      // Initialize builds everything again.
      var itemsControlInt = _ItemsControl;
      if (null == itemsControlInt) {
        _ItemsControl  = itemsControlInt = GetItemsContainer();

        // These three bindings are OneWay from this control to the inner container, so this
        // control's ItemsSource, ItemTemplate and ItemTemplateSelector drive the container. A
        // derived class returns null from a GetItemsContainer* method to skip that binding.
        var itemsContainerItemsSource = GetItemsContainerItemsSource();
        if (null != itemsContainerItemsSource)
          BindingOperations.SetBinding(
            itemsControlInt,
            itemsContainerItemsSource,
            new Binding {
              Source = this,
              Path   = new PropertyPath( ItemsSourceProperty ),
              Mode   = BindingMode.OneWay
            });

        var itemsContainerItemTemplate = GetItemsContainerItemTemplate();
        if (null != itemsContainerItemTemplate)
          BindingOperations.SetBinding(
            itemsControlInt,
            itemsContainerItemTemplate,
            new Binding {
              Source = this,
              Path   = new PropertyPath( ItemTemplateProperty ),
              Mode   = BindingMode.OneWay
            });

        var itemsContainerItemTemplateSelector = GetItemsContainerItemTemplateSelector();
        if (null != itemsContainerItemTemplateSelector)
          BindingOperations.SetBinding(
            itemsControlInt,
            itemsContainerItemTemplateSelector,
            new Binding {
              Source = this,
              Path   = new PropertyPath( ItemTemplateSelectorProperty ),
              Mode   = BindingMode.OneWay
            });

        // If the ItemsSource property is bound in XAML it cannot be changes via code-behind, so that
        // we convert items added to code-behind Items collection to the ones added via ItemsControl.Items
        if (null == ItemsSource && null != _Items) {
          // Items added before a container existed were kept in the local _Items list. They are
          // copied, then moved into the container's Items. For example, three items declared in
          // XAML end up as three container items. This is only done when ItemsSource is null,
          // because ItemsControl.Items cannot be changed while an ItemsSource is in use.
          var itemsList = _Items.Cast<object>().ToList();
          _Items.Clear();
          // With _Items null, the Items getter returns the container's collection from now on.
          _Items = null;
          var itemsControlItems = GetItemsContainerItems();
          itemsList.ForEach( item => itemsControlItems.Add( item ) );
        }

        // HasItems tracking and the delegated IUIItemsControl members only work when the container
        // implements IUIItemsControl. A plain ItemsControl leaves them inactive.
        _ItemsControlInt = itemsControlInt as IUIItemsControl;
        if (null != _ItemsControlInt) {
          _ItemsControlInt.CollectionChanged += OnItemsControlCollectionChanged;
          // The Reset call syncs HasItems with items already in the container, including the ones
          // just moved in.
          OnItemsControlCollectionChanged( _ItemsControlInt,
            new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ));
        }
      }
    }

    // Releases all UI elements.
    protected virtual void Release() {
      // The handler is removed before the reference is dropped, so a released container no longer
      // updates HasItems.
      var itemsControlInt = _ItemsControlInt;
      if (null != itemsControlInt) {
        itemsControlInt.CollectionChanged -= OnItemsControlCollectionChanged;
        _ItemsControlInt = null;
      }

      var itemsControl = _ItemsControl;
      if (null != itemsControl) {
        // The same property keys are fetched as in Initialize, so each GetItemsContainer* method
        // must return the same value on every call, or a binding is left in place.
        var itemsContainerItemsSource = GetItemsContainerItemsSource();
        if (null != itemsContainerItemsSource)
          BindingOperations.ClearBinding( itemsControl, itemsContainerItemsSource );

        var itemsContainerItemTemplate = GetItemsContainerItemTemplate();
        if (null != itemsContainerItemTemplate)
          BindingOperations.ClearBinding( itemsControl, itemsContainerItemTemplate );

        var itemsContainerItemTemplateSelector = GetItemsContainerItemTemplateSelector();
        if (null != itemsContainerItemTemplateSelector)
          BindingOperations.ClearBinding( itemsControl, itemsContainerItemTemplateSelector );

        _ItemsControl = null;
      }
    }

    #region IDisposable Implementation (IUILifeCycleManaged)

    /// <summary>
    /// Disposes the element.
    /// </summary>
    public void Dispose()
      => Dispatcher.Invoke( () => {
        ( LifeCycleManagement as IDisposable )?.Dispose();
        // Dispatcher.Invoke runs the disposal on the control's UI thread and blocks the caller
        // until it is done.
        LifeCycleManagement = null;
      });
    #endregion

    #region LifeCycle (IUILifeCycleManaged)

    /// <summary>
    /// The method is sealed so that derived classes cannot skip forwarding to LifeCycleManagement.
    /// The base template is applied first.
    /// </summary>
    public sealed override void OnApplyTemplate() {
      base.OnApplyTemplate();
      ( LifeCycleManagement as UILifeCycleManagement<UIBaseItemsSourceControl<TItemsContainer, TItemsSource>> )
        ?.OnApplyTemplate();
    }

    #endregion

    #region OnXxxChanged

    // Called when ItemsSource property is changed.
    protected virtual void OnItemsSourceChanged( TItemsSource oldValue, TItemsSource newValue ) { }

    /// <summary>
    /// Called when ItemTemplate property is changed.
    /// </summary>
    /// <param name="oldValue">The old value of ItemTemplate property.</param>
    /// <param name="newValue">The new value of ItemTemplate property.</param>
    protected virtual void OnItemTemplateChanged( DataTemplate oldValue, DataTemplate newValue ) { }

    /// <summary>
    /// Called when ItemTemplateSelector property is changed.
    /// </summary>
    /// <param name="oldValue">The old value of ItemTemplateSelector property.</param>
    /// <param name="newValue">The new value of ItemTemplateSelector property.</param>
    protected virtual void OnItemTemplateSelectorChanged(
      DataTemplateSelector oldValue, DataTemplateSelector newValue ) { }
    #endregion

    /// <summary>
    /// When overridden in a derived class, 
    /// returns class-specific <see cref="AutomationPeer"/> subclass to associate with the 
    /// <see cref="UIBaseItemsSourceControl{TItemsContainer,TItemsSource}"/> subclass.
    /// </summary>
    /// <returns>The class-specific subclass that is associated with the 
    /// <see cref="UIBaseItemsSourceControl{TItemsContainer,TItemsSource}"/> subclass.</returns>
    protected override AutomationPeer OnCreateAutomationPeer()
      => new UIBaseItemsSourceControlAutomationPeer( this );

    #region Interface: IUILifeCycleManagedControl

    /// <summary>
    /// Both methods map to the virtual methods, so derived overrides run when the life-cycle
    /// management calls through the interface.
    /// </summary>
    void IUILifeCycleManagedControl.Initialize() => Initialize();

    void IUILifeCycleManagedControl.Release() => Release();

    #endregion

    #region GetTemplateChild<T>()

    /// <summary>
    /// Retrieves the named element in the instantiated ControlTemplate visual tree.
    /// </summary>
    /// <typeparam name="T">Expected type of the named element.</typeparam>
    /// <param name="controlName">Name of the element to return.</param>
    /// <returns>The named element, or null if no element with the provided name is found in the 
    /// template.</returns>
    protected T GetTemplateChild<T>( string controlName ) where T : FrameworkElement
    => GetTemplateChild( controlName ) as T ?? throw UIExceptions.ThrowUITemplateKeyException(
      controlName, typeof( T ), null);
    #endregion

    /// <summary>
    /// HasItemsProperty's coerce callback returns the current value while _HasItemsLocked is true,
    /// so SetValue from anywhere else has no effect. Only this method unlocks the callback for a
    /// single write and then locks it again.
    /// </summary>
    private void SetHasItems( bool value ) {
      _HasItemsLocked = false;
      SetValue( HasItemsProperty, value );
      _HasItemsLocked = true;
    }

    #region IUIItemsControl Events and Event Handlers Implementation

    /// <summary>
    /// Subscriptions go straight to the inner container. A handler added while no container is
    /// attached is not stored anywhere.
    /// </summary>
    event NotifyCollectionChangedEventHandler IUIItemsControl.CollectionChanged {
      add {
        if (_ItemsControlInt != null)
          _ItemsControlInt.CollectionChanged += value;
      }
      remove {
        if (_ItemsControlInt != null)
          _ItemsControlInt.CollectionChanged -= value;
      }
    }

    /// <summary>
    /// HasItems is written only when it differs from the container's value, which avoids a
    /// redundant property change on every collection change.
    /// </summary>
    private void OnItemsControlCollectionChanged( object sender, NotifyCollectionChangedEventArgs args ) {
      if (_ItemsControlInt != null)
        if (HasItems != _ItemsControlInt.HasItems)
          SetHasItems( _ItemsControlInt.HasItems );
    }

    #endregion

    /// <summary>
    /// Starts locked, so HasItems stays false until the first SetHasItems.
    /// </summary>
    private bool                   _HasItemsLocked = true;
    private TItemsContainer        _ItemsControl;
    private IUIItemsControl        _ItemsControlInt;
    private System.Collections.IList  _Items;

    #region DependencyProperty default values

    /// <summary>
    /// Gets a value that indicates whether an area contains items.
    /// </summary>
    /// <returns>true if the area contains items; otherwise, false. The default is false.</returns>
    [Category( "UI" )]
    [Description( "Gets a value that indicates whether an area contains items." )]
    public bool HasItems {
      get => (bool)GetValue( HasItemsProperty );
      // The setter always throws. The value changes only through SetHasItems.
      set => throw new Exception( $"An attempt to modify read-only property {nameof( HasItems )}" );
    }

    /// <summary>
    ///  Gets or sets a collection used to generate the content of the UIItemsSourceControl.
    /// </summary>
    /// <returns>A collection object used to generate the content of the UIItemsSourceControl. The default value is null.</returns>
    [Category( "UI" )]
    [Description( "Gets or sets a collection used to generate the content of the UIItemsSourceControl." )]
    public TItemsSource ItemsSource {
      get => (TItemsSource)GetValue( ItemsSourceProperty );
      set => SetValue( ItemsSourceProperty, value );
    }

    /// <summary>
    /// Gets or sets the System.Windows.DataTemplate used to display each item.
    /// </summary>
    /// <returns>A System.Windows.DataTemplate that specifies the visualization of the UIItemsSourceControl object. The default value is null.</returns>
    [Category( "UI" )]
    [Description( "Gets or sets the System.Windows.DataTemplate used to display each item." )]
    public DataTemplate ItemTemplate {
      get => (DataTemplate)GetValue( ItemTemplateProperty );
      set => SetValue( ItemTemplateProperty, value );
    }

    /// <summary>
    /// Gets or sets the custom logic for choosing a template used to display each item.
    /// </summary>
    /// <returns>The template selector. The default value is null.</returns>
    [Category( "UI" )]
    [Description( "Gets or sets the custom logic for choosing a template used to display each item." )]
    public DataTemplateSelector ItemTemplateSelector {
      get => (DataTemplateSelector)GetValue( ItemTemplateSelectorProperty );
      set => SetValue( ItemTemplateSelectorProperty, value );
    }
  
    #endregion

    #region IUIItemsControl Implementation (Delegate to UIItemsControl)

    /// <summary>
    /// Without an attached container, these members return null or false.
    /// </summary>
    IEnumerator IUIControl.LogicalChildrenInt
      => _ItemsControlInt?.LogicalChildrenInt;

    ItemCollection IUIItemsControl.Items
      => _ItemsControlInt?.Items;

    bool IUIItemsControl.HasItems
      => _ItemsControlInt?.HasItems ?? false;

    ItemContainerGenerator IUIItemsControl.ItemContainerGenerator
      => _ItemsControlInt?.ItemContainerGenerator;

    void IUIItemsControl.RemoveChild( FrameworkElement child )
      => _ItemsControlInt?.RemoveChild( child );

    /// <summary>
    /// The handler setters forward to the container. A value set before Initialize or after Release
    /// is dropped.
    /// </summary>
    Action<Action<DependencyObject, object>, DependencyObject, object>
      IUIItemsControl.PrepareContainerForItemOverrideHandler {
      get => _ItemsControlInt?.PrepareContainerForItemOverrideHandler;
      set {
        if (_ItemsControlInt != null)
          _ItemsControlInt.PrepareContainerForItemOverrideHandler = value;
      }
    }

    Action<Action<DependencyObject, object>, DependencyObject, object>
      IUIItemsControl.ClearContainerForItemOverrideHandler {
      get => _ItemsControlInt?.ClearContainerForItemOverrideHandler;
      set {
        if (_ItemsControlInt != null)
          _ItemsControlInt.ClearContainerForItemOverrideHandler = value;
      }
    }

    Func<Func<DependencyObject>, DependencyObject>
      IUIItemsControl.GetContainerForItemOverrideHandler {
      get => _ItemsControlInt?.GetContainerForItemOverrideHandler;
      set {
        if (_ItemsControlInt != null)
          _ItemsControlInt.GetContainerForItemOverrideHandler = value;
      }
    }

    Func<Func<object, bool>, object, bool>
      IUIItemsControl.IsItemItsOwnContainerOverrideHandler {
      get => _ItemsControlInt?.IsItemItsOwnContainerOverrideHandler;
      set {
        if (_ItemsControlInt != null)
          _ItemsControlInt.IsItemItsOwnContainerOverrideHandler = value;
      }
    }

    /// <summary>
    /// Gets The collection used to generate the content of the control.
    /// </summary>
    /// <returns>A collection object used to generate the content of the itemsControl. The default value is null.</returns>
    public virtual System.Collections.IList Items => GetItemsContainerItems() ?? 
                                                     _Items ?? ( _Items = new List<object>() );

    /// <summary>
    /// Gives an empty enumerator while no container is attached.
    /// </summary>
    protected override IEnumerator LogicalChildren => _ItemsControlInt?.LogicalChildrenInt ?? 
                                                      EmptyEnumerator.Instance;

    #endregion

    /// <summary>
    /// GetItemsContainerItems may return null, and Items then falls back to the local list.
    /// </summary>
    protected abstract TItemsContainer                     GetItemsContainer();
    protected abstract System.Collections.IList               GetItemsContainerItems();
    protected abstract DependencyProperty GetItemsContainerItemsSource();
    protected abstract DependencyProperty GetItemsContainerItemTemplate();
    protected abstract DependencyProperty GetItemsContainerItemTemplateSelector();
    /// <summary>
    /// Set only in the constructor and in Dispose.
    /// </summary>
    protected         IUILifeCycleManagement LifeCycleManagement { get; private set; }

    #region Nested Types

    // Provides the automation peer of the control
    private class UIBaseItemsSourceControlAutomationPeer : UIFrameworkElementAutomationPeer {
      public UIBaseItemsSourceControlAutomationPeer( UIBaseItemsSourceControl<TItemsContainer, TItemsSource> owner )
        : base( owner ) { }
    }

    #endregion
  }

  /// <summary>
  /// <para>Extended <see cref="ContentControl"/> that can be used EditorBrowser</para>
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class UIContentControl : ContentControl, IUIControl {
    #region Interface: IUIControl

    IEnumerator IUIControl.LogicalChildrenInt => base.LogicalChildren;
    #endregion
  }

  /// <summary>
  /// <para>Extended <see cref="ItemsControl"/> that can be used EditorBrowser</para>
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class UIItemsControl : ItemsControl, IUIItemsControl, IUIControl {
    /// <summary>
    /// The event is private and can only be reached through the explicit
    /// IUIItemsControl.CollectionChanged.
    /// </summary>
    private event NotifyCollectionChangedEventHandler CollectionChanged;

    #region InheritedItemsControl

    /// <summary>
    /// The event is raised after the base call, so Items and HasItems already reflect the change.
    /// The sender is the Items collection.
    /// </summary>
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs args) {
      base.OnItemsChanged(args);
      CollectionChanged?.Invoke( Items, args );
    }

    /// <summary>
    /// A handler receives the base implementation as a callback, so it can run code around it or
    /// skip it. The same pattern applies to the next three overrides.
    /// </summary>
    protected override void PrepareContainerForItemOverride(DependencyObject element, Object item) {
      if (((IUIItemsControl)this).PrepareContainerForItemOverrideHandler != null)
        ((IUIItemsControl)this).PrepareContainerForItemOverrideHandler(
          (elementInt, itemInt) => base.PrepareContainerForItemOverride(elementInt, itemInt), element, item);
      else
        base.PrepareContainerForItemOverride(element, item);
    }

    protected override void ClearContainerForItemOverride(DependencyObject element, Object item) {
      if (((IUIItemsControl)this).ClearContainerForItemOverrideHandler != null)
        ((IUIItemsControl)this).ClearContainerForItemOverrideHandler(
          (elementInt, itemInt) => base.ClearContainerForItemOverride(elementInt, itemInt), element, item);
      else
        base.ClearContainerForItemOverride(element, item);
    }

    protected override DependencyObject GetContainerForItemOverride()
      => ((IUIItemsControl)this).GetContainerForItemOverrideHandler != null
      ? ((IUIItemsControl)this).GetContainerForItemOverrideHandler(() => base.GetContainerForItemOverride())
      : base.GetContainerForItemOverride();

    protected override bool IsItemItsOwnContainerOverride(Object item)
      => ((IUIItemsControl)this).IsItemItsOwnContainerOverrideHandler != null
      ? ((IUIItemsControl)this).IsItemItsOwnContainerOverrideHandler(
          itemInt => base.IsItemItsOwnContainerOverride(itemInt), item)
      : base.IsItemItsOwnContainerOverride(item);
    #endregion

    #region IUIItemsControl Implementation

    event NotifyCollectionChangedEventHandler IUIItemsControl.CollectionChanged {
      add { CollectionChanged += value; }
      remove { CollectionChanged -= value; }
    }

    ItemCollection IUIItemsControl.Items => Items;

    bool IUIItemsControl.HasItems => HasItems;

    ItemContainerGenerator IUIItemsControl.ItemContainerGenerator => ItemContainerGenerator;

    /// <summary>
    /// Exposes the protected base LogicalChildren to IUIControl callers.
    /// </summary>
    IEnumerator IUIControl.LogicalChildrenInt => base.LogicalChildren;

    /// <summary>
    /// Only a child whose Parent is this control is removed, from both the logical and the visual
    /// tree. Null or foreign children are ignored.
    /// </summary>
    void IUIItemsControl.RemoveChild( FrameworkElement child ) {
      if (child?.Parent == this) {
        RemoveLogicalChild( child );
        RemoveVisualChild( child );
      }
    }

    Action<Action<DependencyObject, object>, DependencyObject, object>
    IUIItemsControl.PrepareContainerForItemOverrideHandler { get; set; }
    Action<Action<DependencyObject, object>, DependencyObject, object>
    IUIItemsControl.ClearContainerForItemOverrideHandler   { get; set; }
    Func<Func<DependencyObject>, DependencyObject>
    IUIItemsControl.GetContainerForItemOverrideHandler     { get; set; }
    Func<Func<object, bool>, object, bool>
    IUIItemsControl.IsItemItsOwnContainerOverrideHandler   { get; set; }
    #endregion
  }

  /// <summary>
  /// The control template must contain an ItemsControl named PART_ItemsControl.
  /// </summary>
  [TemplatePart( Name = ITEMS_CONTROL_NAME, Type = typeof( ItemsControl ) )]
  public abstract class UIItemsSourceControl<TItemsSource>
    : UIBaseItemsSourceControl<ItemsControl, TItemsSource>
    where TItemsSource : class, IEnumerable {

    #region Constants (Templates)

    /// <summary>
    /// Identifies the protected ItemsControl part of Template by Name and Type.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected internal const string ITEMS_CONTROL_NAME = "PART_ItemsControl";
    #endregion

    /// <summary>
    /// This field is separate from the base class's private _ItemsControl. The base reads it
    /// through GetItemsContainer.
    /// </summary>
    private ItemsControl _ItemsControl;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="UIItemsSourceControl{TItemsSource}"/> class.
    /// </summary>
    protected UIItemsSourceControl() { }
    #endregion

    protected override void Initialize() {
      if (null == _ItemsControl) {
        // GetTemplateChild<T> throws when the part is missing or of another type, so Initialize
        // needs the template applied.
        _ItemsControl = GetTemplateChild<ItemsControl>( ITEMS_CONTROL_NAME );
      }
      // The part is fetched first because base.Initialize calls GetItemsContainer, which returns
      // this field.
      base.Initialize();
    }

    protected override void Release() {
      // The base clears its bindings and handler before the part reference is dropped.
      base.Release();
      _ItemsControl = null;
    }

    protected override ItemsControl GetItemsContainer()
      => _ItemsControl;

    /// <summary>
    /// Returns null before Initialize, so the base Items getter falls back to its local list.
    /// </summary>
    protected override System.Collections.IList GetItemsContainerItems()
      => _ItemsControl?.Items;

    protected override DependencyProperty GetItemsContainerItemsSource()
      => ItemsControl.ItemsSourceProperty;

    protected override DependencyProperty GetItemsContainerItemTemplate()
      => ItemsControl.ItemTemplateProperty;

    protected override DependencyProperty GetItemsContainerItemTemplateSelector()
      => ItemsControl.ItemTemplateSelectorProperty;
  }
}
