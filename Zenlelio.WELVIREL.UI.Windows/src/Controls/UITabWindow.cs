/*
 * Hosts a list of items inside a window by handing them to an ItemsControl found in the template,
 * and blocks ordinary Content. Items added before that template part exists, such as XAML children
 * routed through the Items content property, are buffered in a local list and moved into the
 * ItemsControl by Initialize. Release drops the reference to the part again. HasItems is read-only
 * for callers and is driven by a binding to the ItemsControl. Initialize looks the part up only
 * while the life cycle object reports that it is initializing, so the template must be applied by
 * then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// ContentProperty makes child elements written in XAML go to Items rather than Content, which
    /// CoerceContent rejects.
    /// </summary>
    [DefaultProperty("Items")]
    [ContentProperty("Items")]
    [TemplatePart(Type = typeof(ItemsControl), Name = _ITEMS_CONTROL_NAME)]
    public class UITabWindow : UIWindow, IUILifeCycleManagedControl
    {
        /// <summary>
        /// Must match the name of the ItemsControl in the control template; Initialize throws when
        /// no element of that name and type is found.
        /// </summary>
        private const string                         _ITEMS_CONTROL_NAME = "PART_ItemsControl";
        /// <summary>
        /// Null until Initialize finds the template part and again after Release; while it is set,
        /// Items returns this control's item collection.
        /// </summary>
        private       System.Windows.Controls.ItemsControl _ItemsControl;
        /// <summary>
        /// Buffer for items added while no ItemsControl is available; Items creates it lazily, and
        /// Initialize sets it back to null once its contents are moved.
        /// </summary>
        private       IList                          _Items;

        #region public enum LayerTabWindow : int
        public enum LayerTabWindow : int
        {
            HeaderBg
        }

        #endregion

        #region public static readonly DependencyProperty ItemsSourceProperty

        /// <summary>
        /// Initialize moves the buffered items only while this is null, so with a source set they
        /// stay in the buffer.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(UITabWindow),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        [Category("UI")]
        [Description("Specifies a collection used to generate the content for this element.")]
        public IEnumerable ItemsSource
        {
            // The getter returns the source as IEnumerable, whatever its element type.
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        #region public static readonly DependencyProperty SelectedItemProperty

        /// <summary>
        /// Binds two-way by default, so a binding on it also receives selections written back to
        /// this property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(UITabWindow),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender |
                                                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion

        #region public static readonly DependencyProperty HasItemsProperty

        /// <summary>
        /// No public write path exists; the value comes only from the binding that Initialize
        /// attaches to the ItemsControl's HasItems.
        /// </summary>
        public static readonly DependencyProperty HasItemsProperty =
            DependencyProperty.Register("HasItems", typeof(bool), typeof(UITabWindow),
                                        new FrameworkPropertyMetadata(false, null));

        [Category("UI")]
        [Description("Gets a value that indicates whether this element contains items.")]
        public bool HasItems
        {
            get { return (bool)GetValue(HasItemsProperty); }
            // Any assignment through the CLR property throws, which keeps it read-only for callers
            // even though the dependency property is registered as writable.
            set { throw UIExceptions.ThrowUIAccessReadonlyDependencyPropertyException(HasItemsProperty); }
        }

        #endregion

        #region public static readonly DependencyProperty ItemTemplateProperty

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(UITabWindow),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        [Category("UI")]
        [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        #endregion

        #region public static readonly DependencyProperty ItemTemplateSelectorProperty

        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyProperty.Register("ItemTemplateSelector", typeof(System.Windows.Controls.DataTemplateSelector), typeof(UITabWindow),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        [Category("UI")]
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        public System.Windows.Controls.DataTemplateSelector ItemTemplateSelector
        {
            get { return (System.Windows.Controls.DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        #endregion

        static UITabWindow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UITabWindow),
                                                                      new FrameworkPropertyMetadata(typeof(UITabWindow)));


            // Takes ContentProperty over with a coerce callback, so every value set on Content
            // passes through CoerceContent.
            ContentProperty.AddOwner(typeof(UITabWindow),
                                     new FrameworkPropertyMetadata(null, null, (d, e) => ((UITabWindow)d).CoerceContent(e)));

        }

        /// <summary>
        /// The life cycle object is created here with the window itself; OnApplyTemplate forwards
        /// to it, and Initialize reads its IsInitializing flag.
        /// </summary>
        public UITabWindow() : base(typeof(UITabWindow))
        {
            LifeCycleManagement = new UILifeCycleManagement<UITabWindow>(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            (LifeCycleManagement as UILifeCycleManagement<UITabWindow>)?.OnApplyTemplate();
        }

        public void Initialize()
        {

            // The template part is looked up while the life cycle initializes the control, and
            // only once until Release clears it. Missing the part is an error.
            if (LifeCycleManagement.IsInitializing && _ItemsControl == null)
            {
                _ItemsControl = GetTemplateChild(_ITEMS_CONTROL_NAME) as System.Windows.Controls.ItemsControl;
                if (_ItemsControl == null)
                {
                    throw UIExceptions.ThrowUITemplateKeyException(_ITEMS_CONTROL_NAME, typeof(System.Windows.Controls.ItemsControl));
                }
                // HasItems follows the ItemsControl, which holds the items or shows ItemsSource.
                SetBinding(HasItemsProperty, new Binding(nameof(System.Windows.Controls.ItemsControl.HasItems)) { Source = _ItemsControl });
            }

            // Moves the buffered items once the part exists and no ItemsSource is set. The buffer
            // is copied first, then cleared and dropped, so Items from here on returns the
            // ItemsControl's collection; for example three items added in XAML before the template
            // loads end up, in the same order, in _ItemsControl.Items.
            if (_ItemsControl != null && ItemsSource == null && _Items != null)
            {
                List<object> vItems = _Items.Cast<object>().ToList();
                _Items.Clear();
                _Items = null;
                vItems.ForEach(item => _ItemsControl.Items.Add(item));
            }
        }

        /// <summary>
        /// Only forgets the template part. After this, Items hands out a new empty local list if
        /// the buffer was already moved, and a later Initialize during initialization looks the
        /// part up again.
        /// </summary>
        public void Release()
        {
            _ItemsControl = null;
        }

        /// <summary>
        /// Allows only null or the current DataContext, and in both cases stores null, so Content
        /// always ends up null; any other value throws.
        /// </summary>
        protected override object CoerceContent(object newValue)
        {
            if (newValue != null && newValue != DataContext)
            {
                throw new NotSupportedException("Property 'Content' is not supported for 'UITabWindow'.");
            }
            return null;
        }

        /// <summary>
        /// Returns the ItemsControl's collection when the part is present, otherwise the buffer,
        /// creating it on first access.
        /// </summary>
        public IList Items
        {
            get { return _ItemsControl?.Items ?? _Items ?? (_Items = new List<object>()); }
        }

        private IUILifeCycleManagement LifeCycleManagement { get; }
    }
}
