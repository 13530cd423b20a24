using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

/// <summary>
/// The namespace for controls of the Windows UI.
/// </summary>
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a selectable item in a <see cref="UIComboBox"/> control.
    /// </summary>
    [TemplatePart(Name = _ICON_CONTROL_NAME, Type = typeof(UIIconControl))]
    public class UIComboBoxItem : ComboBoxItem, IUIComboBoxItem, IUIIconItem, IDisposable
    {
        private const string _ICON_CONTROL_NAME = "PART_Icon";

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(UIIconBase), typeof(UIComboBoxItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(nameof(IsHidden), typeof(Boolean), typeof(UIComboBoxItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsRender));

        private UIIconControl _IconControl;

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the icon")]
        public UIIconBase Icon
        {
            get { return (UIIconBase)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the item is hidden or not.
        /// </summary>
        public Boolean IsHidden
        {
            get { return (Boolean)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIComboBoxItem"/> class.
        /// </summary>
        public UIComboBoxItem()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIComboBoxItem"/> class with a specific icon.
        /// </summary>
        /// <param name="icon">An icon that represents the enum that is displayed.</param>
        public UIComboBoxItem(UIIconBase icon) : this(icon, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIComboBoxItem"/> class.
        /// </summary>
        /// <param name="icon">An icon that represents the enum that is displayed.</param>
        /// <param name="content">The content of the item.</param>
        public UIComboBoxItem(UIIconBase icon, Object content) : this()
        {
            Icon = icon;
            Content = content;
        }

        private void OnLoaded(Object sender, RoutedEventArgs routedEventArgs)
        {
            // The list appearance is set on every load, because unloading clears it.
            if (_IconControl != null) _IconControl.IconAppearance = UIIconAppearance.Create(EUIIconAppearances.ListIcon);
        }

        protected virtual void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            if (_IconControl != null) _IconControl.IconAppearance = null;
        }

        public void Dispose()
        {
            // Dispose must run on the item's thread. Removing the handler first keeps a later
            // unload from repeating the cleanup.
            Dispatcher.Invoke(new Action(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            }));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The icon part is optional. Without it, the icon appearance is never set.
            _IconControl = GetTemplateChild(_ICON_CONTROL_NAME) as UIIconControl;
        }

        public override string ToString()
        {
            // The content text is used for text search and display; without content, the base text
            // is used.
            return Content?.ToString() ?? base.ToString();
        }

        Enum IUIIconItem.Icon
        {
            // The icon exposes its reference as an enum. A null icon yields null.
            get { return (Enum)((IUIObjectReference)Icon)?.Reference; }
        }

        Object IUIContentItem.Content { get { return Content; } }

        Object IUIItem.ToolTip { get { return ToolTip; } }
    }
}
