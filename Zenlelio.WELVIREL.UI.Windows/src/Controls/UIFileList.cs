/*
 * Shows a file list with an optional header and forwards its ItemsSource and selection to a
 * templated UIListBox. Once the template is applied, OnLoaded binds PART_Header and PART_ListBox
 * to this control's properties. It also hooks the list box's container preparation so that
 * double-clicking an item runs that item's command. OnUnloaded removes those bindings and the
 * hook, and it runs both on unload and at the start of each OnApplyTemplate, so a new template
 * never keeps links to the old parts. IsTemplateApplied records whether OnLoaded may bind to
 * template parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [TemplatePart(Name = HeaderName, Type = typeof(TextBlock))]
    [TemplatePart(Name = ListBoxName, Type = typeof(UIListBox))]
    public class UIFileList : Control, IDisposable
    {
        #region Constants

        /// <summary>
        /// Public automation ids for UI tests; their use is not shown in this class.
        /// </summary>
        public const string AUTOMATIONID_CLEAR = "UIFileListClearButton";
        public const string AUTOMATIONID_INFOITEM = "UIFileListInfoItem";

        #endregion Constants

        #region Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal const string HeaderName = "PART_Header";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal const string ListBoxName = "PART_ListBox";

        /// <summary>
        /// Read once in the constructor; when true, OnApplyTemplate does not bind the template
        /// parts.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected readonly bool _IsInDesignMode;

        private TextBlock _Header;
        private UIListBox _ListBox;

        #endregion

        #region Constructors

        static UIFileList()
        {
            #region Dependency Properties

            // Inherits lets elements inside the template read the clear command without their own
            // binding.
            ClearListCommandProperty = DependencyProperty.Register(
                name: nameof(ClearListCommand),
                propertyType: typeof(ICommand),
                ownerType: typeof(UIFileList),
                typeMetadata: new FrameworkPropertyMetadata(
                    defaultValue: null,
                    flags: FrameworkPropertyMetadataOptions.Inherits
                )
            );

            ClearListCommandParameterProperty = DependencyProperty.Register(
                name: nameof(ClearListCommandParameter),
                propertyType: typeof(object),
                ownerType: typeof(UIFileList),
                typeMetadata: new FrameworkPropertyMetadata(
                    defaultValue: null,
                    flags: FrameworkPropertyMetadataOptions.Inherits
                )
            );

            HeaderProperty = DependencyProperty.Register(
                name: nameof(Header),
                propertyType: typeof(string),
                ownerType: typeof(UIFileList),
                typeMetadata: new FrameworkPropertyMetadata(
                    defaultValue: null,
                    flags: FrameworkPropertyMetadataOptions.AffectsMeasure
                )
            );

            ItemsSourceProperty = DependencyProperty.Register(
                name: nameof(ItemsSource),
                propertyType: typeof(IEnumerable<IUIFileListItem>),
                ownerType: typeof(UIFileList),
                typeMetadata: new FrameworkPropertyMetadata(
                    defaultValue: null,
                    flags: FrameworkPropertyMetadataOptions.AffectsMeasure
                )
            );

            // Two-way by default, so a plain binding on SelectedItem also receives selection
            // changes made in the list box.
            SelectedItemProperty = DependencyProperty.Register(
                name: nameof(SelectedItem),
                propertyType: typeof(IUIFileListItem),
                ownerType: typeof(UIFileList),
                typeMetadata: new FrameworkPropertyMetadata(
                    defaultValue: null,
                    flags: FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

            #endregion Dependency Properties

            #region Converters

            // Created once and shared by all instances through the static DeleteButtonConverter
            // property.
            DeleteButtonConverter = new DeleteButtonConverterInt();

            #endregion Converters

            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIFileList), new FrameworkPropertyMetadata(typeof(UIFileList)));
        }

        public UIFileList() 
        {
            #region Events

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            #endregion Events

            #region Helpers

            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);

            #endregion Helpers
        }

        #endregion Constructors

        #region DependencyProperty Members

        public static readonly DependencyProperty ClearListCommandProperty;

        public ICommand ClearListCommand
        {
            get { return (ICommand)GetValue(ClearListCommandProperty); }
            set { SetValue(ClearListCommandProperty, value); }
        }

        public static readonly DependencyProperty ClearListCommandParameterProperty;

        public object ClearListCommandParameter
        {
            get { return GetValue(ClearListCommandParameterProperty); }
            set { SetValue(ClearListCommandParameterProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty;

        [Category("UI")]
        [Description("Gets or sets a value, that defines the header.")]
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty;

        [Category("UI")]
        [Description("Gets or sets a collection used to generate the content of the file list.")]
        public IEnumerable<IUIFileListItem> ItemsSource
        {
            get { return (IEnumerable<IUIFileListItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty;

        public IUIFileListItem SelectedItem
        {
            get { return (IUIFileListItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion DependencyProperty Members

        #region Events

        protected virtual void OnLoaded(object sender, RoutedEventArgs args)
        {
            // IsTemplateApplied is set by OnApplyTemplate, or by the deferred fallback below when
            // Loaded comes before any template was applied.
            if (IsTemplateApplied)
            {
                // The header is optional (as-cast), while the list box is required:
                // GetTemplateChild<T> throws if PART_ListBox is missing or of the wrong type.
                _Header = GetTemplateChild(HeaderName) as TextBlock;
                if (_Header != null)
                {
                    BindingOperations.SetBinding(
                        target: _Header,
                        dp: TextBlock.TextProperty,
                        binding: new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(HeaderProperty),
                            Mode = BindingMode.OneWay
                        });
                    // The header's Visibility follows Header through the NullToVisibilityCollapsed
                    // converter.
                    BindingOperations.SetBinding(
                        target: _Header,
                        dp: VisibilityProperty,
                        binding: new Binding
                        {
                            Source = this,
                            Path = new PropertyPath(HeaderProperty),
                            Mode = BindingMode.OneWay,
                            Converter = Helpers.NullToVisibilityCollapsed.Instance
                        });
                }

                _ListBox = GetTemplateChild<UIListBox>(ListBoxName);
                BindingOperations.SetBinding(
                    target: _ListBox,
                    dp: ItemsControl.ItemsSourceProperty,
                    binding: new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(ItemsSourceProperty),
                        Mode = BindingMode.OneWay
                    });
                // TwoWay, so a selection made in the list box is written back to SelectedItem, and
                // setting SelectedItem selects the row.
                BindingOperations.SetBinding(
                    target: _ListBox,
                    dp: Selector.SelectedItemProperty,
                    binding: new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(SelectedItemProperty),
                        Mode = BindingMode.TwoWay
                    });
                (_ListBox as IUIItemsControl).PrepareContainerForItemOverrideHandler = PrepareContainerForItemOverride;
            }
            else
            {
                if (Dispatcher is not null)
                {
                    // Runs at Send priority, ahead of other queued work. If ApplyTemplate applies
                    // a template, OnApplyTemplate already sets the flag and binds. Otherwise, for
                    // example in design mode, the flag is forced and OnLoaded is called again to
                    // bind.
                    Dispatcher.InvokeAsync(() =>
                    {
                        ApplyTemplate();
                        if (!IsTemplateApplied)
                        {
                            IsTemplateApplied = true;
                            OnLoaded(this, new RoutedEventArgs());
                        }
                    }, System.Windows.Threading.DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly: each part is cleared only if present and then set to null, so
        /// later calls do nothing until OnLoaded binds again.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs args)
        {
            // Das Control "debindet" sich beim Unloaded selbst!
            if (_Header != null)
            {
                BindingOperations.ClearBinding(
                    target: _Header,
                    dp: TextBlock.TextProperty
                );
                BindingOperations.ClearBinding(
                    target: _Header,
                    dp: VisibilityProperty
                );
                _Header = null;
            }

            if (_ListBox != null)
            {
                (_ListBox as IUIItemsControl).PrepareContainerForItemOverrideHandler = null;
                BindingOperations.ClearBinding(
                    target: _ListBox,
                    dp: ItemsControl.ItemsSourceProperty
                );
                BindingOperations.ClearBinding(
                    target: _ListBox,
                    dp: Selector.SelectedItemProperty
                );
                _ListBox = null;
            }
            // Forces the next OnLoaded to re-resolve template parts instead of binding stale
            // references.
            IsTemplateApplied = false;
        }

        #endregion Events

        #region Methods

        #region IDisposable Members

        /// <summary>
        /// Unhooks Unloaded, then runs the cleanup once with null args, on the calling thread if it
        /// owns the dispatcher, otherwise synchronously through Dispatcher.Invoke.
        /// </summary>
        public void Dispose()
        {
            if (Dispatcher is null)
                return;

            if (Dispatcher.CheckAccess())
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            }
            else
                Dispatcher.Invoke(() =>
                {
                    Unloaded -= OnUnloaded;
                    OnUnloaded(this, null);
                });
        }

        #endregion IDisposable Members

        public override sealed void OnApplyTemplate()
        {
            // Drops bindings and the handler on parts from any previous template before the new
            // template's parts are looked up.
            OnUnloaded(this, new RoutedEventArgs());

            base.OnApplyTemplate();

            // In design mode the method stops here, so IsTemplateApplied stays false and no parts
            // are bound.
            if (_IsInDesignMode)
                return;

            base.ApplyTemplate();
            IsTemplateApplied = true;
            OnLoaded(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Typed variant of GetTemplateChild that throws the exception built by UIExceptions when
        /// the part is absent or not a T, instead of returning null.
        /// </summary>
        protected T GetTemplateChild<T>(string controlName) where T : FrameworkElement
        {
            T result = GetTemplateChild(controlName) as T;
            if (result is null)
                throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T));

            return result;
        }

        /// <summary>
        /// arg1 is the list box's own preparation step and runs first. Removing the handler before
        /// adding it keeps a reused container at exactly one subscription, so one double-click runs
        /// the command once.
        /// </summary>
        private void PrepareContainerForItemOverride(Action<DependencyObject, object> arg1, DependencyObject arg2, object arg3)
        {
            arg1(arg2, arg3);
            if (arg2 is ListBoxItem itemContainer)
            {
                itemContainer.MouseDoubleClick -= OnMouseDoubleClick;
                itemContainer.MouseDoubleClick += OnMouseDoubleClick;
            }
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The container's DataContext is the file item. Other data contexts, or a null sender,
            // make content null and nothing runs.
            IUIFileListItem content = (sender as ListBoxItem)?.DataContext as IUIFileListItem;

            // The command runs only if CanExecute accepts the item's CommandParameter; both calls
            // receive the same parameter.
            if (content?.Command != null && content.Command.CanExecute(content.CommandParameter))
                content.Command.Execute(content.CommandParameter);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Multi-value converter exposed for bindings that build a clear/delete button from a
        /// command, a parameter, an icon and a tool tip.
        /// </summary>
        public static System.Windows.Data.IMultiValueConverter DeleteButtonConverter { get; }

        /// <summary>
        /// True from a successful OnApplyTemplate, or the deferred fallback in OnLoaded, until the
        /// next OnUnloaded.
        /// </summary>
        protected bool IsTemplateApplied { get; private set; }

        #endregion Properties

        #region Classes

        private class DeleteButtonConverterInt : IMultiValueConverter
        {
            #region IMultiValueConverter Members
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Fewer than four inputs yield Binding.DoNothing, which leaves the target's
                // current value unchanged.
                if (values == null || values.Length < 4)
                    return Binding.DoNothing;

                // A missing or non-ICommand first value yields null, so the target gets no button
                // items.
                if (!(values[0] is ICommand command))
                    return null;

                // Example: values {cmd, "x", SomeEnum.Value, "Clear"} give a one-element array
                // whose view model runs cmd with "x". A non-Enum icon value becomes a null Icon.
                return new IUIIconButtonItem[]
                    {
                        new UIIconButtonItemViewModel()
                        {
                            Command = command,
                            CommandParameter = values[1],
                            Icon = values[2] as Enum,
                            ToolTip = values[3]
                        }
                    };
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
                => throw new NotSupportedException();
            #endregion IMultiValueConverter Members
        }

        #endregion Classes

        #region Enums

        #region LayerDefault

        public enum LayerDefault
        {
            TxtClearList = 0,
            TxtMain = 1
        }

        #endregion LayerDefault

        #region Spacing

        public enum Spacing
        {
            ItemPadding = 0
        }

        #endregion Spacing

        #region SpacingClearButton

        public enum SpacingClearButton
        {
            Margin = 0
        }

        #endregion SpacingClearButton

        #endregion Enums
    }
}
