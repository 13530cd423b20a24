namespace Zenlelio.WELVIREL.UI.Windows.Controls;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

/// <summary>
/// A specialized MenuItem that represents a color button in its header, and a list of colors (as children) to pick from.
/// </summary>
public class UIBrushChooserItem : MenuItem, IUIGradientChooserHeaderItem, IUIGradientChooserItem, IUIItem, IUIHeaderItem, IUIGradientChooserBrushItem, IDisposable
{
    #region Dependency Properties

    /// <summary>
    /// Dependency property for <see cref="Brush"/>.
    /// </summary>
    public static readonly DependencyProperty BrushProperty =
             DependencyProperty.Register("Brush", typeof(Brush), typeof(UIBrushChooserItem),
             new PropertyMetadata(null, (d, e) =>
             {
                 if (d is UIBrushChooserItem item)
                 {
                     // Only a SolidColorBrush whose alpha is 0 counts as transparent. A null
                     // brush, a gradient brush or any other brush gives false.
                     item.IsTransparent = (e.NewValue as SolidColorBrush)?.Color.A == 0;
                 }
             }));

    /// <summary>
    /// Dependency property for <see cref="IsExpandable"/>.
    /// </summary>
    public static readonly DependencyProperty IsExpandableProperty =
                DependencyProperty.Register("IsExpandable", typeof(bool), typeof(UIBrushChooserItem),
                new PropertyMetadata(false));
            
    /// <summary>
    /// Dependency property for <see cref="IsExpanded"/>.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty =
                DependencyProperty.Register("IsExpanded", typeof(bool), typeof(UIBrushChooserItem),
                new FrameworkPropertyMetadata(false,
                                              FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender,
                                              (d, e) =>
                                              {
                                                  // The coerce callback keeps IsExpanded false
                                                  // whenever IsExpandable is false. When true is
                                                  // coerced to false, the change callback sees false
                                                  // and raises Collapsed instead of Expanded.
                                                  if ((bool) e.NewValue)
                                                  {
                                                      ((UIBrushChooserItem) d).RaiseExpandedEvent();
                                                  }
                                                  else
                                                  {
                                                      ((UIBrushChooserItem) d).RaiseCollapsedEvent();
                                                  }
                                              },
                                              (d, value) => ((UIBrushChooserItem) d).IsExpandable && (bool) value));

    /// <summary>
    /// Dependency property key for <see cref="IsSeparatorVisible"/> property.
    /// </summary>
    [SuppressMessage("Sonar_CodeSmell", "S2743:Static fields should not be used in generic types", Justification = "WPF design.")]
    internal static readonly DependencyPropertyKey IsSeparatorVisiblePropertyKey =
                DependencyProperty.RegisterReadOnly("IsSeparatorVisible", typeof(bool), typeof(UIBrushChooserItem), null);

    /// <summary>
    /// Dependency property for <see cref="IsSeparatorVisible"/>.
    /// </summary>
    [SuppressMessage("Sonar_CodeSmell", "S2743:Static fields should not be used in generic types", Justification = "WPF design.")]
    public static readonly DependencyProperty IsSeparatorVisibleProperty = IsSeparatorVisiblePropertyKey.DependencyProperty;

    /// <summary>
    /// Dependency property key for <see cref="IsTransparent"/> property.
    /// </summary>
    private static readonly DependencyPropertyKey IsTransparentPropertyKey =
                DependencyProperty.RegisterReadOnly("IsTransparent", typeof(bool), typeof(UIBrushChooserItem), new PropertyMetadata(false));

    /// <summary>
    /// Dependency property for <see cref="IsTransparent"/>.
    /// </summary>
    public static readonly DependencyProperty IsTransparentProperty = IsTransparentPropertyKey.DependencyProperty;

    /// <summary>
    /// Dependency property for <see cref="SeparatorMargin"/>.
    /// </summary>
    public static readonly DependencyProperty SeparatorMarginProperty =
                DependencyProperty.Register("SeparatorMargin", typeof(Thickness), typeof(UIBrushChooserItem), new PropertyMetadata(new Thickness(1, 5, 6, 10)));

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a <see cref="System.Windows.Media.Brush"/>.
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets a System.Windows.Media.Brush.")]
    public Brush Brush
    {
        get => (Brush) GetValue(BrushProperty);
        set => SetValue(BrushProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the item is expandable or not.
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets a value indicating whether the item is expandable or not.")]
    public bool IsExpandable
    {
        get => (bool) GetValue(IsExpandableProperty);
        set => SetValue(IsExpandableProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether a group item is expanded or not.
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets a value indicating whether a group item is expanded or not.")]
    public bool IsExpanded
    {
        get => (bool) GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    /// <summary>
    /// Gets a value that indicates whether a separator is visible or not.
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets a value that indicates whether a separator is visible or not.")]
    public bool IsSeparatorVisible
    {
        get => (bool) GetValue(IsSeparatorVisibleProperty);
        internal set => SetValue(IsSeparatorVisiblePropertyKey, value);
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the <see cref="Brush"/> is transparent or not.
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets a value that indicates whether the UIGradientChooserItem.Brush is transparent or not.")]
    public bool IsTransparent
    {
        get => (bool) GetValue(IsTransparentProperty);
        set => SetValue(IsTransparentPropertyKey, value);
    }

    /// <summary>
    /// Gets or sets a margin for the separator.
    /// </summary>
    [Category("UI")]
    [Description("Gets or sets a margin for the separator.")]
    public Thickness SeparatorMargin
    {
        get => (Thickness) GetValue(SeparatorMarginProperty);
        set => SetValue(SeparatorMarginProperty, value);
    }

    #endregion

    #region Routed Events

    /// <summary>
    /// Identifies the <see cref="Expanded"/> routed event.
    /// </summary>
    public static readonly RoutedEvent ExpandedEvent = EventManager.RegisterRoutedEvent("Expanded",
                                                        RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UIBrushChooserItem));

    /// <summary>
    /// Occurs when group item expanded.
    /// </summary>
    public event RoutedEventHandler Expanded
    {
        add => AddHandler(ExpandedEvent, value);
        remove => RemoveHandler(ExpandedEvent, value);
    }

    /// <summary>
    /// Identifies the <see cref="Collapsed"/> routed event.
    /// </summary>
    public static readonly RoutedEvent CollapsedEvent = EventManager.RegisterRoutedEvent("Collapsed",
                                                        RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UIBrushChooserItem));

    /// <summary>
    /// Occurs when group item collapsed.
    /// </summary>
    public event RoutedEventHandler Collapsed
    {
        add => AddHandler(CollapsedEvent, value);
        remove => RemoveHandler(CollapsedEvent, value);
    }

    #endregion
    
    private Type _ContainerType;

    #region Constructors and Destructors

    /// <summary>
    /// Initializes static members of the <see cref="UIBrushChooserItem"/> class.
    /// </summary>
    static UIBrushChooserItem()
    {
        // Shared by every instance. Leaf containers use it as the converter for their Foreground
        // binding.
        CheckMarkBrushCalculator = new CheckMarkBrushCalculatorInt();
        
        SubmenuHeaderTemplateKey = new ComponentResourceKey(typeof(UIBrushChooserItem), "UIGradientChooserHeaderTemplate");
        SubmenuItemTemplateKey = new ComponentResourceKey(typeof(UIBrushChooserItem), "UIGradientChooserItemTemplate");
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UIBrushChooserItem"/> class.
    /// </summary>
    public UIBrushChooserItem()
    {
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// Release resources on unloading
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event argument</param>
    protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Dispose allocated resources.
    /// </summary>
    public void Dispose()
    {
        // The unhooking and cleanup run on the element's dispatcher thread. OnUnloaded then
        // receives null event arguments, so overrides must allow for that.
        Dispatcher?.Invoke(() =>
        {
            Unloaded -= OnUnloaded;
            // Called directly because removing the handler above means Unloaded will no longer
            // trigger it.
            OnUnloaded(this, null);
        });
    }

    #endregion

    /// <summary>
    /// Handles the <see cref="UIElement.PreviewMouseLeftButtonUp"/> event of the MenuItem.
    /// </summary>
    /// <param name="e">Event argument</param>
    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        var isOriginalFromExtendedContent = false;
        if (e.OriginalSource is DependencyObject dependencyObject)
        {
            // Walks up from the clicked element and stops at the first ancestor whose exact type
            // is UIBrushChooserItem; subclasses do not stop the walk. A ContentPresenter named
            // "ExtendedContentHost" found on the way marks the click as coming from extended
            // content.
            for (var parent = ExtendedVisualTreeHelper.GetParent(dependencyObject); parent != null && parent.GetType() != typeof(UIBrushChooserItem); parent = ExtendedVisualTreeHelper.GetParent(parent))
            {
                if (parent is not ContentPresenter contentPresenter || contentPresenter.Name != "ExtendedContentHost")
                    continue;

                isOriginalFromExtendedContent = true;
                break;
            }
        }

        base.OnPreviewMouseLeftButtonUp(e);

        // After the base handling, a checked item swallows the mouse-up so that clicking the
        // current selection does nothing further. A click that started inside the extended content
        // is still let through, so controls hosted there keep working.
        e.Handled = IsChecked && !isOriginalFromExtendedContent;
    }

    /// <summary>
    /// Instantiate new item container for an item.
    /// </summary>
    /// <param name="element">New container element</param>
    /// <param name="item">Item</param>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);

        // Nothing is bound when the item is its own container or is not a chooser item. Otherwise
        // the container would bind to itself.
        if (element is not UIBrushChooserItem container || item is not IUIGradientChooserItem gradientItem || container.Equals(item))
            return;

        var header = gradientItem as IUIGradientChooserHeaderItem;
        var brushItem = gradientItem as IUIGradientChooserBrushItem;

        // The flag is set while the bindings below are attached and cleared at the end of the
        // method. UIGradientChooser can read it while it is set.
        UIGradientChooser._UpdateInternally = true;

        if (header != null)
        {
            BindingOperations.SetBinding(container, ItemsSourceProperty,
                                         new Binding { Source = header, Path = new PropertyPath("ItemsSource") });
            BindingOperations.SetBinding(container, HeaderProperty,
                                         new Binding { Source = header, Path = new PropertyPath("Header") });
            BindingOperations.SetBinding(container, IsExpandableProperty,
                                         new Binding { Source = header, Path = new PropertyPath("IsExpandable") });
            BindingOperations.SetBinding(container, IsExpandedProperty,
                                         new Binding { Source = header, Path = new PropertyPath("IsExpanded") });
            // Group headers are never checkable, so only brush entries can show a check mark.
            container.IsCheckable = false;
        }

        if (brushItem != null)
        {
            // The converter turns the item's brush data into a WPF Brush. That in turn updates
            // IsTransparent through the Brush change callback.
            BindingOperations.SetBinding(container, BrushProperty,
                                         new Binding
                                         {
                                             Source = brushItem,
                                             Path = new PropertyPath("Brush"),
                                             Converter = UIBrushDataToBrush.Instance
                                         });

            BindingOperations.SetBinding(container, IsEnabledProperty,
                                         new Binding
                                         {
                                             Source = gradientItem,
                                             Path = new PropertyPath("IsEnabled"),
                                         });

            // ExtendedContent is bound only for items that provide it. Those items always get a
            // UIGradientChooserItem container.
            if (brushItem is IUIGradientChooserBrushExtendedContentItem)
            {
                BindingOperations.SetBinding(container, UIGradientChooserItem.ExtendedContentProperty,
                                             new Binding
                                             {
                                                 Source = brushItem,
                                                 Path = new PropertyPath("ExtendedContent"),
                                             });
            }
        }

        // TwoWay, so a ToolTip set on the container is written back to the data item.
        BindingOperations.SetBinding(container, ToolTipProperty,
                                     new Binding
                                     {
                                         Source = gradientItem,
                                         Path = new PropertyPath("ToolTip"),
                                         Mode = BindingMode.TwoWay
                                     });

        if (container.Role == MenuItemRole.TopLevelHeader ||
                       container.Role == MenuItemRole.SubmenuHeader)
        {
            // Pressing a header is marked handled, and a header cannot be checked. Expanding a
            // group therefore never counts as picking a colour.
            container.MouseDown += (sender, e) => e.Handled = true;
            container.IsCheckable = false;
        }

        // Every entry except the first shows a separator, so separators appear only between
        // entries. An item that is not in Items gives -1 and gets no separator.
        if (Items.IndexOf(gradientItem) > 0)
        {
            container.IsSeparatorVisible = true;
        }

        // Only leaf entries get the computed check mark colour. ColorScheme is bound only so that
        // the colour is worked out again when the scheme changes. The converter reads just the
        // brush.
        if (container.Role == MenuItemRole.SubmenuItem)
        {
            var binding = new MultiBinding { Converter = CheckMarkBrushCalculator };

            binding.Bindings.Add(new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self), Path = new PropertyPath(BrushProperty) });
            binding.Bindings.Add(new Binding { RelativeSource = new RelativeSource(RelativeSourceMode.Self), Path = new PropertyPath(ApplicationResources.ColorSchemeProperty) });

            BindingOperations.SetBinding(container, ForegroundProperty, binding);
        }

        UIGradientChooser._UpdateInternally = false;
    }

    /// <summary>
    /// Release container after using.
    /// </summary>
    /// <param name="element">Container element</param>
    /// <param name="item">Item</param>
    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
        if (element is UIBrushChooserItem container)
        {
            // Clears only the bindings that preparation attaches for this item kind. ToolTip is
            // cleared for every kind.
            if (item is IUIGradientChooserHeaderItem)
            {
                BindingOperations.ClearBinding(container, IsExpandableProperty);
                BindingOperations.ClearBinding(container, IsExpandedProperty);
                BindingOperations.ClearBinding(container, HeaderProperty);
            }
            else if (item is IUIGradientChooserBrushItem)
            {
                BindingOperations.ClearBinding(container, BrushProperty);
                BindingOperations.ClearBinding(container, IsEnabledProperty);

                if (item is IUIGradientChooserBrushExtendedContentItem)
                {
                    BindingOperations.ClearBinding(container, UIGradientChooserItem.ExtendedContentProperty);
                }
            }

            BindingOperations.ClearBinding(container, ToolTipProperty);
        }

        base.ClearContainerForItemOverride(element, item);
    }

    /// <summary>
    /// Create a new container element.
    /// </summary>
    /// <returns>New container element.</returns>
    protected override DependencyObject GetContainerForItemOverride()
    {
        DependencyObject container;

        // Uses the type recorded by the preceding IsItemItsOwnContainerOverride call. When that
        // value is null, a plain container from the base class is created.
        if (_ContainerType == typeof(UIBrushChooserItem))
        {
            container = new UIBrushChooserItem();
        }
        else if (_ContainerType == typeof(UIGradientChooserItem))
        {
            container = new UIGradientChooserItem();
        }
        else
        {
            container = base.GetContainerForItemOverride();
        }

        return container;
    }

    /// <summary>
    /// Check item type and determinate its own container or not.
    /// </summary>
    /// <param name="item">Item</param>
    /// <returns>Its own container or not</returns>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        if (item is UIBrushChooserItem)
            return true;

        if (item is not IUIGradientChooserItem)
            throw new ArgumentException("Wrong item type. Item must be type of 'IUIGradientChooserItem'");

        // The chosen container type is kept in a field that GetContainerForItemOverride reads on
        // the next call, so this check must run first for the same item. Extended content items
        // are tested before the other kinds so that they get a UIGradientChooserItem even when
        // they also implement the header or brush interfaces.
        _ContainerType = item is IUIGradientChooserBrushExtendedContentItem ? typeof(UIGradientChooserItem) :
                         item is IUIGradientChooserHeaderItem ? typeof(UIBrushChooserItem) :
                         item is IUIGradientChooserBrushItem ? typeof(UIBrushChooserItem) :
                         null;

        return false;
    }

    /// <summary>
    /// Get <see cref="DependencyObject"/> container.
    /// </summary>
    /// <param name="dataItem">Data item.</param>
    /// <param name="itemsControl">Items control.</param>
    /// <returns><see cref="ItemsControl"/> container.</returns>
    private DependencyObject GetContainerFromItem(object dataItem, ItemsControl itemsControl)
    {
        // If the item was its own container, the dataItem will be the DependencyObject
        // we're looking for, so cast it and return it.
        // Otherwise, the dataItem will be in the collection, so return its container.

        if (dataItem is DependencyObject doContainer)
            return doContainer;

        var container = itemsControl.ItemContainerGenerator.ContainerFromItem(dataItem);

        if (container != null)
            return container;

        // Searches nested header items depth-first when the item has no container at this level.
        // It returns the first match, or null when no header holds the item.
        var childItems = itemsControl.Items.OfType<IUIGradientChooserHeaderItem>().ToList();

        if (!childItems.Any())
            return container;

        foreach (var childItem in childItems)
        {
            // A nested header is either its own container or has a container generated by this
            // control. Headers with neither are skipped.
            ItemsControl childControl = childItem as UIBrushChooserItem ??
                            ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;

            if (childControl == null) continue;

            container = GetContainerFromItem(dataItem, childControl);

            if (container != null) break;
        }

        return container;
    }

    /// <summary>
    /// Raise the <see cref="Expanded"/> routed event.
    /// </summary>
    private void RaiseExpandedEvent()
    {
        RaiseEvent(new RoutedEventArgs(ExpandedEvent));
    }

    /// <summary>
    /// Raise the <see cref="Collapsed"/> routed event.
    /// </summary>
    private void RaiseCollapsedEvent()
    {
        RaiseEvent(new RoutedEventArgs(CollapsedEvent));
    }

    /// <summary>
    /// Resource key for a header submenu template.
    /// </summary>
    public static ResourceKey SubmenuHeaderTemplateKey { get; }

    /// <summary>
    /// Resource key for an item submenu template.
    /// </summary>
    public static ResourceKey SubmenuItemTemplateKey { get; }

    /// <summary>
    /// Multi value converter to calculate check mark brush.
    /// </summary>
    internal static IMultiValueConverter CheckMarkBrushCalculator { get; }
        
    /// <summary>
    /// IUIGradientChooserHeaderItem implementation
    /// </summary>
    IEnumerable<IUIGradientChooserItem>? IUIGradientChooserHeaderItem.ItemsSource => ItemsSource?.Cast<IUIGradientChooserItem>();

    /// <summary>
    /// IUIGradientChooserBrushItem.Brush implementation
    /// </summary>
    UIBrushData? IUIGradientChooserBrushItem.Brush => Brush?.ToUIBrushData();

    /// <summary>
    /// IUIHeaderItem.Header implementation
    /// </summary>
    object? IUIHeaderItem.Header => Header;

    /// <summary>
    /// IUIItem.ToolTip implementation
    /// </summary>
    object? IUIItem.ToolTip => ToolTip;

    private class CheckMarkBrushCalculatorInt : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With fewer than two bound values, Foreground keeps its current value.
            if (values == null || values.Length < 2)
                return Binding.DoNothing;

            var transparentCheckBrush = values[0] as Brush;
            var checkBrush = UIColorsHelpers.GetAsBrush(EUIColors.UISecondaryBackgroundColor);
            var materialBrush = UIColorsHelpers.GetAsBrush(EUIColors.SeparatorColor);

            // A swatch with brightness 195 or more gets the secondary background colour, and a
            // darker or null swatch gets the separator colour. For example, a white swatch takes
            // the first branch.
            return transparentCheckBrush != null && UIColorsHelpers.GetBrightness(transparentCheckBrush) >= 195 ? checkBrush : materialBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
