/*
 * Implements a text-only button that records when it has been clicked and defers its command
 * through lifecycle management. Content is coerced so that anything other than a string or null
 * throws. A click sets IsVisited before the base click logic runs. Command and CommandParameter
 * are coerced through PushDeferredValue on the lifecycle manager, and Initialize calls
 * ApplyAndPopAllDeferredValues. LinkType and Mode are plain dependency properties whose changes
 * trigger a re-measure and a re-render respectively. Dispose tears the manager down on the
 * dispatcher thread.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a button similar to <see cref="UIButton"/> control which can have text only.
    /// Use this control when you want a type of the way of communication with customer that appears as a hypertext link.
    /// </summary>
    public class UITextLink : Button, System.IDisposable, IUILifeCycleManagedControl
    {
        #region Dependency properties

        /// <summary>
        /// The underlying dependency property for <see cref="IsVisited"/> property.
        /// </summary>
        public static readonly DependencyProperty IsVisitedProperty;

        /// <summary>
        /// The underlying dependency property for <see cref="LinkType"/> property.
        /// </summary>
        public static readonly DependencyProperty LinkTypeProperty;

        /// <summary>
        /// The underlying dependency property for <see cref="Mode"/> property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the link is visited or not.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets whether the link is visited or not.")]
        public bool IsVisited
        {
            // IsVisited binds two-way by default, so a binding on it writes the visited state back
            // to its source without Mode being set.
            get { return (bool)GetValue(IsVisitedProperty); }
            set { SetValue(IsVisitedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a type of the <see cref="UITextLink"/>.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets a type of the UITextLink.")]
        public EUITextLinkType LinkType
        {
            get { return (EUITextLinkType)GetValue(LinkTypeProperty); }
            set { SetValue(LinkTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a mode for the <see cref="UITextLink"/>
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets a mode for the UITextLink.")]
        public EUITextLinkMode Mode
        {
            get { return (EUITextLinkMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        } 

        #endregion

        public enum LayerDefault
        {
            TxtDefault,
            TxtSubtle,
            TxtHighlight,
            TxtPrimaryHighlight
        }

        public enum LayerVisited
        {
            TxtDefault,
            TxtSubtle,
            TxtHighlight,
            TxtPrimaryHighlight
        }

        /// <summary>
        /// LinkType defaults to TextLink and Mode to Default; a LinkType change invalidates
        /// measure, while Mode and IsVisited changes only invalidate render.
        /// </summary>
        static UITextLink()
        {
            //Register & Metadata
            IsVisitedProperty = DependencyProperty.Register("IsVisited", typeof(bool), typeof(UITextLink),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            LinkTypeProperty = DependencyProperty.Register("LinkType", typeof(EUITextLinkType), typeof(UITextLink),
                new FrameworkPropertyMetadata(EUITextLinkType.TextLink, FrameworkPropertyMetadataOptions.AffectsMeasure));

            ModeProperty = DependencyProperty.Register("Mode", typeof(EUITextLinkMode), typeof(UITextLink),
                new FrameworkPropertyMetadata(EUITextLinkMode.Default, FrameworkPropertyMetadataOptions.AffectsRender));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UITextLink), new FrameworkPropertyMetadata(typeof(UITextLink)));

            // Every Content value passes through CoerceContent, including values set in XAML.
            ContentControl.ContentProperty.OverrideMetadata(typeof(UITextLink),
                new FrameworkPropertyMetadata(null, CoerceContent));

            // Both command coerce callbacks return PushDeferredValue's result, so the effective
            // Command and CommandParameter are decided by the lifecycle manager.
            ButtonBase.CommandParameterProperty.OverrideMetadata(typeof(UITextLink),
                new FrameworkPropertyMetadata(null, (o, v) => ((UITextLink)o).LifeCycleManagement.PushDeferredValue<object>(ButtonBase.CommandParameterProperty, v, 1)));

            ButtonBase.CommandProperty.OverrideMetadata(typeof(UITextLink),
                new FrameworkPropertyMetadata(null, (o, v) => ((UITextLink)o).LifeCycleManagement.PushDeferredValue(ButtonBase.CommandProperty, (ICommand)v, 2)));
        }

        public UITextLink()
        {
            // The manager must exist before Command or CommandParameter is set, because their
            // coerce callbacks dereference it.
            LifeCycleManagement = new UILifeCycleManagement<UITextLink>(this);
        }

        public void Dispose()
        {
            // Dispatcher.Invoke runs synchronously on the control's thread, so Dispose returns
            // only after the manager is disposed and cleared.
            Dispatcher.Invoke(() =>
            {
                (LifeCycleManagement as System.IDisposable)?.Dispose();
                LifeCycleManagement = null;
            });
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public sealed override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            (LifeCycleManagement as UILifeCycleManagement<UITextLink>)?.OnApplyTemplate();
        }

        protected virtual void Initialize()
        {
            // Gives the lifecycle manager the chance to apply the Command and CommandParameter
            // values queued during coercion.
            LifeCycleManagement.ApplyAndPopAllDeferredValues();
        }

        /// <summary>
        /// Left empty so that subclasses can override it; the base has nothing to undo.
        /// </summary>
        protected virtual void Release()
        {
        }

        protected override void OnClick()
        {
            // Set before base.OnClick, which raises Click and executes Command, so handlers and
            // the command already see IsVisited true. It is never reset here, so later clicks
            // leave it true.
            IsVisited = true;

            base.OnClick();
        }

        private static object CoerceContent(DependencyObject o, object value)
        {
            // Example: null and "Help" are returned unchanged, while a TextBlock or an integer
            // throws NotSupportedException.
            if (value != null && !(value is string) && value != DependencyProperty.UnsetValue)
            {
                throw new System.NotSupportedException("UITextLink supports only text content.");
            }

            return value;
        }

        #region IUILifeCycleManagedControl Members

        /// <summary>
        /// The explicit interface members forward to the protected virtuals, so subclass overrides
        /// run when the lifecycle manager calls through the interface.
        /// </summary>
        void IUILifeCycleManagedControl.Initialize()
        {
            Initialize();
        }

        void IUILifeCycleManagedControl.Release()
        {
            Release();
        }

        #endregion

        #region Properties
        protected IUILifeCycleManagement LifeCycleManagement { get; private set; } 
        #endregion
    }
}
