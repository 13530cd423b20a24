/*
 * Implements a content control for a tag that carries a close command and its parameter, and that
 * takes part in the library's lifecycle management. Values given to CloseCommand and
 * CloseCommandParameter are coerced through PushDeferredValue on the lifecycle manager. Initialize
 * calls ApplyAndPopAllDeferredValues, then binds the tag's layout area one-way to its logical
 * parent's, or to its own when it has none, through a converter that adds the UITag flag. Release
 * removes that binding, and Dispose tears the manager down on the dispatcher thread.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UITag : ContentControl, IDisposable, IUILifeCycleManagedControl
    {
        public static readonly DependencyProperty CloseCommandProperty;
        public static readonly DependencyProperty CloseCommandParameterProperty;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public const string AUTOMATIONID_CLOSE_BUTTON = "UITagCloseButton";

        public enum Spacing
        {
            Height,
            CornerRadius
        }

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Txt,
            CloseIcn
        }

        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public object CloseCommandParameter
        {
            get { return GetValue(CloseCommandParameterProperty); }
            set { SetValue(CloseCommandParameterProperty, value); }
        }

        static UITag()
        {
            // The coerce callback returns whatever PushDeferredValue returns, so the effective
            // CloseCommand is decided by the lifecycle manager rather than stored directly.
            CloseCommandProperty = DependencyProperty.Register(
                    "CloseCommand",
                    typeof(ICommand),
                    typeof(UITag),
                    new FrameworkPropertyMetadata(
                        null,
                        FrameworkPropertyMetadataOptions.AffectsRender,
                        null,
                        (o, v) => ((UITag)o).LifeCycleManagement.PushDeferredValue(CloseCommandProperty, (ICommand)v, 2)));

            CloseCommandParameterProperty = DependencyProperty.Register(
                    "CloseCommandParameter",
                    typeof(object),
                    typeof(UITag),
                    new FrameworkPropertyMetadata(
                        null,
                        FrameworkPropertyMetadataOptions.AffectsRender,
                        null,
                        (o, v) => ((UITag)o).LifeCycleManagement.PushDeferredValue(CloseCommandParameterProperty, v, 1)));

            // Pointing DefaultStyleKey at UITag makes the theme style keyed by this type apply
            // instead of the ContentControl style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UITag), new FrameworkPropertyMetadata(typeof(UITag)));
        }

        public UITag()
        {
            // The manager must exist before either close property is set, because both coerce
            // callbacks dereference it.
            LifeCycleManagement = new UILifeCycleManagement<UITag>(this);
        }

        public void Dispose()
        {
            // Dispatcher.Invoke runs the body synchronously on the control's thread, so Dispose
            // can be called from another thread and returns only after the manager is disposed and
            // cleared.
            Dispatcher.Invoke(() =>
            {
                (LifeCycleManagement as IDisposable)?.Dispose();
                LifeCycleManagement = null;
            });
        }

        protected virtual void Initialize()
        {
            LifeCycleManagement.ApplyAndPopAllDeferredValues();
            // Bound one-way from Parent, or from this tag when Parent is null, so the tag's layout
            // area follows its container with the UITag flag added by the converter.
            BindingOperations.SetBinding(this, UISettings.LayoutAreaProperty,
                new Binding()
                {
                    Source = Parent ?? this,
                    Path = new PropertyPath(UISettings.LayoutAreaProperty),
                    Mode = BindingMode.OneWay,
                    Converter = LayoutAreaConverter
                });
        }

        protected virtual void Release()
        {
            // Clears just the LayoutArea binding set in Initialize; deferred values are left with
            // the manager.
            BindingOperations.ClearBinding(this, UISettings.LayoutAreaProperty);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public sealed override void OnApplyTemplate()
        {
            // Template application is forwarded to the lifecycle manager; the method is sealed, so
            // subclasses cannot bypass that step.
            base.OnApplyTemplate();

            (LifeCycleManagement as UILifeCycleManagement<UITag>)?.OnApplyTemplate();
        }

        #region IUILifeCycleManagedControl Members

        /// <summary>
        /// The explicit interface members forward to the protected virtuals, letting subclasses
        /// extend Initialize and Release while the manager calls them through the interface.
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

        private static IValueConverter LayoutAreaConverter
        {
            // A new converter instance is returned on every read.
            get { return new LayoutAreaConverterInt(); }
        }

        #endregion

        private class LayoutAreaConverterInt : IValueConverter
        {
            #region Functions

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                EUILayoutAreaType layoutArea;
                // An unset or non-enum source value returns Binding.DoNothing, which leaves the
                // target's current layout area unchanged.
                if (value != DependencyProperty.UnsetValue && value is EUILayoutAreaType)
                {
                    layoutArea = (EUILayoutAreaType)value;
                }
                else
                {
                    return Binding.DoNothing;
                }

                // Any enum flag passed as ConverterParameter is ORed in as well; the binding in
                // Initialize sets no parameter, so for it only UITag is added.
                EUILayoutAreaType newLayoutArea = LayoutAreaHelpers.SetFlags(layoutArea, EUILayoutAreaType.UITag);
                if (parameter is EUILayoutAreaType)
                {
                    EUILayoutAreaType flag = (EUILayoutAreaType)parameter;
                    newLayoutArea |= flag;
                }

                return newLayoutArea;
                
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The binding in Initialize is OneWay, so WPF does not call ConvertBack for it.
                throw new NotImplementedException();
            }

            #endregion
        }
    }
}
