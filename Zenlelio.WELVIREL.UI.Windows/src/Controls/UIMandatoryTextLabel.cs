/*
 * Hosts a content control with three dependency properties, IsPrimary, Text and Mode, whose
 * changes only mark the control for re-render or re-measure. Its lifecycle is handed to a
 * UILifeCycleManagement object created in the constructor. OnApplyTemplate forwards to that object
 * after the base template is applied, and Dispose tears it down on the control's dispatcher
 * thread. The explicit IUILifeCycleManagedControl members route to the protected virtual
 * Initialize and Release hooks, which do nothing here, so derived classes can override them
 * without exposing them publicly.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a control that displays a read-only mandatory text with a custom mark.
    /// </summary>
    public class UIMandatoryTextLabel : ContentControl, IDisposable, IUILifeCycleManagedControl
    {
        public enum LayerDefault
        {
            IcnAsterisk,
            IcnAsteriskSubHeadline,
            IcnAsteriskPrimary,
        }

        /// <summary>
        /// Identifies the <see cref="IsPrimary" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPrimaryProperty = DependencyProperty.Register(
            nameof(IsPrimary), typeof(bool), typeof(UIMandatoryTextLabel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender)
        );

        /// <summary>
        /// Identifies the <see cref="Text" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(UIMandatoryTextLabel),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.AffectsMeasure)
        );

        /// <summary>
        /// Identifies the <see cref="Mode" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            nameof(Mode), typeof(EUITextLabelMode), typeof(UIMandatoryTextLabel),
            new FrameworkPropertyMetadata(EUITextLabelMode.Label, FrameworkPropertyMetadataOptions.AffectsMeasure)
        );

        //---------------------------------------------------------------------
        
        public bool IsPrimary
        {
            // Defaults to false; a change only triggers re-render (AffectsRender), so the control
            // is not re-measured.
            get => (bool) GetValue(IsPrimaryProperty);
            set => SetValue(IsPrimaryProperty, value);
        }

        [Category("UI")]
        [Description(
            "The text contents of this control. Note that all non-text content is stripped out, resulting in a plain text representation of the control contents. The default is String.Empty."
        )]
        public string Text
        {
            // Defaults to string.Empty and flags both measure and render, because new text can
            // change the desired size as well as what is drawn.
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <inheritdoc cref="EUITextLabelMode" />
        [Category("UI")]
        [Description("Gets or sets appearance mode of control.")]
        public EUITextLabelMode Mode
        {
            // Defaults to EUITextLabelMode.Label; a change triggers re-measure only.
            get => (EUITextLabelMode) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }
        
        //-----------------------------------------------------------------

        static UIMandatoryTextLabel()
        {
            // Points the default style key at this type, so WPF resolves the theme style declared
            // for UIMandatoryTextLabel rather than the one for ContentControl.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIMandatoryTextLabel), new FrameworkPropertyMetadata(typeof(UIMandatoryTextLabel))
            );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIMandatoryTextLabel" /> class.
        /// </summary>
        public UIMandatoryTextLabel()
        {
            // The management object receives this instance; only Dispose replaces it afterwards,
            // because the setter is private.
            LifeCycleManagement = new UILifeCycleManagement<UIMandatoryTextLabel>(this);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Dispatcher.Invoke runs the teardown synchronously on the thread that owns the
            // control, so Dispose can be called from another thread; a second call finds a null
            // reference and does nothing.
            Dispatcher.Invoke(() =>
            {
                (LifeCycleManagement as IDisposable)?.Dispose();
                LifeCycleManagement = null;
            });
        }

        //---------------------------------------------------------------------

        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed override void OnApplyTemplate()
        {
            // After Dispose, LifeCycleManagement is null and the conditional call is skipped, so
            // applying a template then only runs the base behavior.
            base.OnApplyTemplate();
            (LifeCycleManagement as UILifeCycleManagement<UIMandatoryTextLabel>)?.OnApplyTemplate();
        }

        //---------------------------------------------------------------------

        protected virtual void Initialize() { }

        //---------------------------------------------------------------------

        protected virtual void Release() { }

        //---------------------------------------------------------------------

        void IUILifeCycleManagedControl.Initialize() => Initialize();

        //---------------------------------------------------------------------

        void IUILifeCycleManagedControl.Release() => Release();

        //---------------------------------------------------------------------

        protected IUILifeCycleManagement LifeCycleManagement { get; private set; }
    }
}
