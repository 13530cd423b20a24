/*
 * Defines a WPF control for an empty state, with no content of its own, that exposes a title, a
 * description and an icon as dependency properties for its template to show. Its only behaviour is
 * a cleanup hook. The constructor subscribes the protected virtual OnUnloaded to the Unloaded
 * event. Dispose detaches that handler and calls the hook once more on the control's dispatcher
 * thread, so derived classes keep their teardown in one override.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// view with no content but with an header where description and icon can be set
    /// </summary>
    public class UINoContentControl : Control, IDisposable
    {
        #region Nested Types  

        public enum Layer
        {
            BgFill, HeaderTxt, DescTxt, Icn
        }

        public enum Spacing
        {
            Padding, 
        }

        #endregion

        #region Bindable Properties 

        /// <summary>
        /// Gets or sets a string value for displaying description.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets a string value for displaying description.")]
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }
        /// <summary>
        /// Gets or sets the icon to be displayed.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets the icon to be displayed.")]
        public UIIconBase Icon
        {
            get => (UIIconBase)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(UINoContentControl), new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// The default icon is created once, when the property is registered, so every instance
        /// that never sets Icon shares that same object. Changing Icon invalidates arrangement.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(UIIconBase), typeof(UINoContentControl), new FrameworkPropertyMetadata(UIIcon.Create(EUIIconsInternal.MissingIcon), FrameworkPropertyMetadataOptions.AffectsArrange));


        /// <summary>
        /// Gets or sets a string value for displaying title.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets a string value for displaying title.")]
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(UINoContentControl), new FrameworkPropertyMetadata(string.Empty));

        #endregion     

        #region contructor 

        public UINoContentControl()
        {
            // A derived override therefore runs each time the control leaves the visual tree, and
            // WPF can raise Unloaded more than once for one control.
            Unloaded += OnUnloaded;
        }

        #endregion

        #region derived methods 

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region IDisposable Support 

        public void Dispose()
        {
            Dispatcher?.Invoke(() =>
            {
                Unloaded -= OnUnloaded;
                // The event args are null on this path, so overrides must not dereference e. The
                // handler is removed first so that a later Unloaded event does not also trigger
                // the hook.
                OnUnloaded(this, null);
            });
        }

        #endregion
    }
}
