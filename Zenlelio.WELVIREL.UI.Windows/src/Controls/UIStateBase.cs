using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Implementes some status information control.
    /// </summary>
    public abstract class UIStateBase : Control, IDisposable, IUILifeCycleManagedControl
    {
        #region [DependencyProperty]

        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(EUIStateColor), typeof(UIStateBase), new FrameworkPropertyMetadata(EUIStateColor.Default, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion [DependencyProperty]

        #region .ctor, dtor
        public UIStateBase()
        {
            // The lifecycle helper is made in the constructor so deferred values set before the
            // template applies can be stored and replayed later.
            LifeCycleManagement = new UILifeCycleManagement<UIStateBase>(this);
        }

        public void Dispose()
        {
            // Disposal is marshalled to the control's dispatcher thread, so Dispose can be called
            // from any thread; Invoke blocks the caller until it completes.
            Dispatcher.Invoke(() =>
            {
                (LifeCycleManagement as IDisposable)?.Dispose();
                LifeCycleManagement = null;
            });
        }
        #endregion .ctor, dtor

        #region Properties

        /// <summary>
        /// Gets or sets state of control.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets state of control.")]
        public EUIStateColor State
        {
            get { return (EUIStateColor)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        #endregion Properties

        #region Methods
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            (LifeCycleManagement as UILifeCycleManagement<UIStateBase>)?.OnApplyTemplate();
        }

        protected virtual void Initialize()
        {
            // Deferred values are applied during Initialize; an override that does not call the
            // base loses them.
            LifeCycleManagement.ApplyAndPopAllDeferredValues();
        }

        protected virtual void Release()
        {
            ;
        }
        #endregion Methods

        #region Interface implementation

        void IUILifeCycleManagedControl.Initialize()
        {
            Initialize();
        }

        void IUILifeCycleManagedControl.Release()
        {
            Release();
        }

        #endregion Interface implementation

        #region Internal properties

        protected IUILifeCycleManagement LifeCycleManagement { get; private set; }
        #endregion Internal properties

        #region Internals
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            // Important note: values are used for representing index of default control theme. It is looking for resources with key e.g. "UIStateBase.Default-" where postfix is an index. So any change of values could have influence theme representation and may result in invalid theme or crash.
            BgDefault,
            BgGrey,
            BgGreen,
            BgRed,
            BgYellow,
            BgBlue
        }
        #endregion Internals
    }
}
