using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a simple <see cref="IEnumerable"/> which categorizes or sorts its contents.
    /// </summary>
    [TemplatePart(Name = HEADER_NAME, Type = typeof(UITextBlock))]
    public abstract partial class UIArea : UIItemsSourceControl<IEnumerable>
    {
        /// <summary>
        /// Use in control templates to enable them to be usable by derived types.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal const string HEADER_NAME = "PART_Header";
        #region FIELDS
        private UITextBlock _Header;
        private UIItemsControl _ItemsControl;
        /// <summary>
        /// Created once on first use of LayoutAreaConverter and kept for the lifetime of the area,
        /// so every binding shares one converter bound to this instance.
        /// </summary>
        private IValueConverter _LayoutAreaConverter;
        #endregion
        #region PUBLIC PROPERTIES
        /// <summary>
        /// Gets or sets a value, that defines the header.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value, that defines the header.")]
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value, that defines the header area background brush.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value, that defines the header area background brush.")]
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }
        #endregion
        #region PROTECTED METHODS
        /// <summary>
        /// Called when the area is initialized.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // ReSharper disable VirtualMemberCallInConstructor

            _Header = GetTemplateChild(HEADER_NAME) as UITextBlock;

            // The header part is optional; a template without it simply shows no header text.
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
                // A null Header collapses the header element, so an area without a header takes no
                // header space.
                BindingOperations.SetBinding(
                    target: _Header,
                    dp: UIElement.VisibilityProperty,
                    binding: new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(HeaderProperty),
                        Mode = BindingMode.OneWay,
                        Converter = UI.Windows.Helpers.NullToVisibilityCollapsed.Instance,
                    });
            }

            // Unlike the header, the items control is fetched with the generic helper and bound
            // without a null check, so templates are expected to provide it.
            _ItemsControl = this.GetTemplateChild<UIItemsControl>(ITEMS_CONTROL_NAME);

            // The items control gets this area's layout area, passed through GetItemsLayoutArea by
            // the converter, so derived types decide where their items are laid out.
            BindingOperations.SetBinding(
                target: _ItemsControl,
                dp: UISettings.LayoutAreaProperty,
                binding: new Binding
                {
                    Source = this,
                    Path = new PropertyPath(UISettings.LayoutAreaProperty),
                    Mode = BindingMode.OneWay,
                    Converter = LayoutAreaConverter
                });

            // ReSharper restore VirtualMemberCallInConstructor
        }

        /// <summary>
        /// Called when the area instance is disposing.
        /// </summary>
        protected override void Release()
        {
            // Bindings are cleared before the fields are dropped, so the old template parts no
            // longer follow this area after release.
            if (_Header != null)
            {
                BindingOperations.ClearBinding(_Header, TextBlock.TextProperty);
                BindingOperations.ClearBinding(_Header, UIElement.VisibilityProperty);
                _Header = null;
            }

            if (_ItemsControl != null)
            {
                BindingOperations.ClearBinding(_ItemsControl, UISettings.LayoutAreaProperty);
                _ItemsControl = null;
            }

            // The base release runs last so derived state is torn down before the base type
            // releases its own.
            base.Release();
        }

        /// <summary>
        /// Gets a value, that serves controls within their templates to communicate the layout areas of own associated controls.
        /// </summary>
        protected IValueConverter LayoutAreaConverter => _LayoutAreaConverter ?? (_LayoutAreaConverter = new LayoutAreaConverterInt(this));
    
        /// <summary>
        /// Gets the horizontal layout where the items of this area are shown.
        /// </summary>
        /// <param name="initial">When assigned, this property has no impact on the resulting value.</param>
        protected abstract EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = null);
        #endregion
    }
}
