#if _CLSLOGGER || _CLSRC
#region SWBase

using System;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Extensions;
using Zenlelio.WELVIREL.UI.Windows.Properties;

#endregion SWBase Header

#region UI

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// UIBadge extends a ContentControl that has a badge in it.
    /// </summary>
    [TemplatePart(Name = CONTENHOST_NAME, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = BADGE_NAME, Type = typeof(Border))]
    public class UIBadge : ContentControl, IDisposable, IUILifeCycleManagedControl, IUIBadgeItem
    {
        #region Nested Enums

        /// <summary>
        /// Defines the UIBadge LayerDefault Enum
        /// </summary>
        public enum LayerDefault
        {
            /// <summary>
            /// Defines the UIBadge UILayerDefault BgFill
            /// </summary>
            BgFill,

            /// <summary>
            /// Defines the UIBadge UILayerDefault Txt
            /// </summary>
            Txt
        }

        #endregion Nested Enums

        #region Parts

        /// <summary>
        /// Defines the CONTENHOST_NAME
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string CONTENHOST_NAME = "PART_ContentHost";

        /// <summary>
        /// Defines the BADGE_NAME
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string BADGE_NAME = "PART_Badge";

        #endregion Parts

        #region Members

        /// <summary>
        /// Defines the _ContentPresenter
        /// </summary>
        private ContentPresenter _ContentPresenter;

        /// <summary>
        /// Defines the _BadgeBorder
        /// </summary>
        private Border _BadgeBorder;

        #endregion Members

        #region DependencyProperties

        /// <summary>
        /// Defines the BadgeBackgroundProperty
        /// </summary>
        public static readonly DependencyProperty BadgeBackgroundProperty = DependencyProperty.Register("BadgeBackground", typeof(Brush), typeof(UIBadge), new PropertyMetadata(null));

        /// <summary>
        /// Defines the BadgeForegroundProperty
        /// </summary>
        public static readonly DependencyProperty BadgeForegroundProperty = DependencyProperty.Register("BadgeForeground", typeof(Brush), typeof(UIBadge), new PropertyMetadata(null));

        /// <summary>
        /// Defines the BadgeTextProperty
        /// </summary>
        public static readonly DependencyProperty BadgeTextProperty = DependencyProperty.Register("BadgeText", typeof(string), typeof(UIBadge), new PropertyMetadata(null));

        /// <summary>
        /// Defines the BadgeVisibilityProperty
        /// </summary>
        public static readonly DependencyProperty BadgeVisibilityProperty = DependencyProperty.Register(
            "BadgeVisibility", typeof(Visibility), typeof(UIBadge), new FrameworkPropertyMetadata(Visibility.Visible,
                    (o, args) =>
                    {
                        (o as UIBadge)?.ClipContent();
                    }));

        #endregion DependencyProperties

        #region Constructor

        /// <summary>
        /// Initializes static members of the <see cref="UIBadge"/> class.
        /// </summary>
        static UIBadge()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIBadge), new FrameworkPropertyMetadata(typeof(UIBadge)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIBadge"/> class.
        /// </summary>
        public UIBadge()
        {
            LifeCycleManagement = new UILifeCycleManagement<UIBadge>(this);
        }

        #endregion Constructor

        #region Dispose

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            Dispatcher.Invoke((Action)(() =>
            {
                (LifeCycleManagement as IDisposable)?.Dispose();
                LifeCycleManagement = null;
            }));
        }

        #endregion Dispoase

        #region Overwritten Methods

        /// <summary>
        /// The OnApplyTemplate
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            (LifeCycleManagement as UILifeCycleManagement<UIBadge>)?.OnApplyTemplate();
        }

        #endregion Overwritten Methods

        #region Initialize and Release

        /// <summary>
        /// The Initialize
        /// </summary>
        protected virtual void Initialize()
        {
            if (_ContentPresenter is null)
            {
                _ContentPresenter = (GetTemplateChild(CONTENHOST_NAME) as ContentPresenter) ?? throw UIExceptions.ThrowUITemplateKeyException(CONTENHOST_NAME, typeof(ContentPresenter));
                _ContentPresenter.SizeChanged += OnBadgeSizeChanged;
            }
            if (_BadgeBorder is null)
            {
                _BadgeBorder = (GetTemplateChild(BADGE_NAME) as Border) ?? throw UIExceptions.ThrowUITemplateKeyException(BADGE_NAME, typeof(Border));
                _BadgeBorder.SizeChanged += OnBadgeSizeChanged;
            }
        }

        /// <summary>
        /// The Release
        /// </summary>
        protected virtual void Release()
        {
            if (_ContentPresenter != null)
            {
                _ContentPresenter.SizeChanged -= OnBadgeSizeChanged;
                _ContentPresenter = null;
            }
            if (_BadgeBorder != null)
            {
                _BadgeBorder.SizeChanged -= OnBadgeSizeChanged;
                _BadgeBorder = null;
            }
        }

        #endregion Initialize and Release

        #region IUILifeCycleManagedControl Members

        /// <summary>
        /// IUILifeCycleManagedControl.Initialize
        /// </summary>
        void IUILifeCycleManagedControl.Initialize()
        {
            Initialize();
        }

        /// <summary>
        /// IUILifeCycleManagedControl.Release
        /// </summary>
        void IUILifeCycleManagedControl.Release()
        {
            Release();
        }

        #endregion IUILifeCycleManagedControl Members

        #region Methods

        /// <summary>
        /// The OnBadgeSizeChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="SizeChangedEventArgs"/></param>
        private void OnBadgeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ClipContent();
        }

        /// <summary>
        /// The ClipContent
        /// </summary>
        private void ClipContent()
        {
            if (_BadgeBorder is null || _ContentPresenter is null)
            {
                return;
            }
            System.Windows.Media.CombinedGeometry content = null;
            if (BadgeVisibility == Visibility.Visible)
            {
                var border = _BadgeBorder.TranslatePoint(new Point(0, 0), this);
                var badgeborder = new System.Windows.Media.RectangleGeometry(
                    new Rect(border.X, border.Y, _BadgeBorder.ActualWidth, _BadgeBorder.ActualHeight), _BadgeBorder.CornerRadius.TopLeft, _BadgeBorder.CornerRadius.TopLeft);
                var rect = new System.Windows.Media.RectangleGeometry(new Rect(0, 0, _ContentPresenter.ActualWidth, _ContentPresenter.ActualHeight));
                content = new System.Windows.Media.CombinedGeometry(System.Windows.Media.GeometryCombineMode.Exclude, rect, badgeborder);
            }
            ((UIElement)_ContentPresenter).Clip = content;
        }

        #endregion Methods

        #region Additional Properties

        /// <summary>
        /// Gets or sets the BadgeBackground
        /// </summary>
        public Brush BadgeBackground
        {
            get => (Brush)GetValue(BadgeBackgroundProperty);
            set => SetValue(BadgeBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the BadgeForeground
        /// </summary>
        public Brush BadgeForeground
        {
            get => (Brush)GetValue(BadgeForegroundProperty);
            set => SetValue(BadgeForegroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the BadgeText
        /// </summary>
        public string BadgeText
        {
            get => (string)GetValue(BadgeTextProperty);
            set => SetValue(BadgeTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the BadgeVisibility
        /// </summary>
        public Visibility BadgeVisibility
        {
            get => (Visibility)GetValue(BadgeVisibilityProperty);
            set => SetValue(BadgeVisibilityProperty, value);
        }

        /// <summary>
        /// Gets the LifeCycleManagement
        /// </summary>
        protected IUILifeCycleManagement LifeCycleManagement { get; private set; }

        #endregion Additional Properties
    }
}
#endregion UI

#endif //_CLSLOGGER || _CLSRC
