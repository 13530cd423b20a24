/*
 * Defines a WPF control that shows one notification, held in NotificationInfo, and hands its
 * lifecycle to a helper object created per instance. OnApplyTemplate forwards to that helper after
 * the base call. The explicit IUILifeCycleManagedControl members forward to the protected virtual
 * Initialize and Release hooks, which derived classes override. Dispose disposes the helper on the
 * dispatcher thread and drops it, after which template application no longer reaches it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a control displays a notification toast.
    /// </summary>
    public class UINotificationToast : System.Windows.Controls.Control, IDisposable, IUILifeCycleManagedControl
    {

        #region Nested Types  

        public enum LayerDefault
        {
            Bg,
            Border,
            Icn,
            TxtInstruction,
            Txt,
            BtnBg,
            BtnTxtPrimary,
        }

        public enum Spacing
        {
            Margin,
        }

        #endregion

        #region Constant and static fields 

        /// <summary>
        /// Automation ID of the primary action button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string AUTOMATIONID_PRIMARY_ACTION_BUTTON = "UINotificationToastPrimaryActionButton";
        /// <summary>
        /// Automation ID of the secondary action button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string AUTOMATIONID_SECONDARY_ACTION_BUTTON = "UINotificationToastSecondaryActionButton";
        /// <summary>
        /// Automation ID of the close button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string AUTOMATIONID_CLOSE_BUTTON = "UINotificationToastCloseButton";

        public static readonly DependencyProperty NotificationInfoProperty;       

        #endregion

        #region Bindable properties 

        /// <summary>
        /// Get or sets an object containing information to display.
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Get or set an object containing information to display.")]
        public IUINotification NotificationInfo
        {
            get => (IUINotification)GetValue(NotificationInfoProperty);
            set => SetValue(NotificationInfoProperty, value);
        }

        #endregion

        #region Static Constructor 

        static UINotificationToast()
        {
            // Setting NotificationInfo triggers a new measure pass, so the toast's size is
            // recomputed. The default is null, so a fresh toast has nothing to display until the
            // property is assigned.
            NotificationInfoProperty = DependencyProperty.Register("NotificationInfo", typeof(IUINotification), typeof(UINotificationToast), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
            // Overriding the default style key makes WPF look up the theme style keyed by this
            // type, so the control takes its template from there and not from the base Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UINotificationToast), new FrameworkPropertyMetadata(typeof(UINotificationToast)));
        }

        #endregion

        #region Contructor 

        /// <summary>
        /// Default constructor
        /// </summary>
        public UINotificationToast()
        {
            // The helper is stored as the interface type, so OnApplyTemplate and Dispose reach its
            // concrete or disposable members by casting.
            LifeCycleManagement = new Helpers.UILifeCycleManagement<UINotificationToast>(this);
        }

        #endregion    

        #region IDisposable Member 

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Invoke runs synchronously on the thread that owns the control, so Dispose can be
            // called from any thread. Because the property is cleared afterwards, a second Dispose
            // skips the helper through the null-conditional call.
            Dispatcher.Invoke(() =>
            {
                (LifeCycleManagement as IDisposable)?.Dispose();
                LifeCycleManagement = null;
            });
        }

        #endregion

        #region Override 

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override sealed void OnApplyTemplate()
        {
            // The method is sealed, so derived classes customise through Initialize and Release
            // instead. After Dispose the cast yields null and the helper call is skipped.
            base.OnApplyTemplate();
            (LifeCycleManagement as Helpers.UILifeCycleManagement<UINotificationToast>)?.OnApplyTemplate();
        }

        #region Derived Member 

        protected virtual void Initialize()
        {

        }

        protected virtual void Release()
        {

        }

        /// <summary>
        /// Explicit implementation keeps these members off the public surface while the interface
        /// still reaches the overridable hooks.
        /// </summary>
        void IUILifeCycleManagedControl.Initialize()
        {
            Initialize();
        }

        void IUILifeCycleManagedControl.Release()
        {
            Release();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UIFrameworkElementAutomationPeer(this);
        }

        #endregion

        #endregion

        #region Properties   

        protected IUILifeCycleManagement LifeCycleManagement { get; private set; }

        #endregion
    }
}
