#if _CLSLOGGER || _CLSRC
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Extensions;
using Zenlelio.WELVIREL.UI.Windows.Properties;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Bar graph derived from RangeBase.
    /// </summary>
    public class UIBarGraph : RangeBase, IDisposable
    {
        /// <summary>
        /// Enum for all layers.
        /// </summary>
        public enum LayerDefault
        {
            /// <summary>
            /// Bar fill control.
            /// </summary>
            BarFill,

            /// <summary>
            /// Loader fill control.
            /// </summary>
            LoaderFill,

            /// <summary>
            /// Text control.
            /// </summary>
            Txt
        }

        /// <summary>
        /// Enum for all spacing.
        /// </summary>
        public enum Spacing
        {
            /// <summary>
            /// ActualHeight.
            /// </summary>
            Height
        }

        #region DependencyProperties

        /// <summary>
        /// DependencyProperty ProgressState as EBarGraphMode.
        /// </summary>
        public static readonly DependencyProperty ProgressStateProperty =
            DependencyProperty.Register("ProgressState", typeof(EBarGraphMode), typeof(UIBarGraph), new FrameworkPropertyMetadata(EBarGraphMode.DataAvailable, SetProgressText));

        /// <summary>
        /// DependencyProperty ProgressStateText as string.
        /// </summary>
        public static readonly DependencyProperty ProgressStateTextProperty =
            DependencyProperty.Register("ProgressStateText", typeof(string), typeof(UIBarGraph), new PropertyMetadata(string.Empty));

        /// <summary>
        /// DependencyProperty TextArea Visibility.
        /// </summary>
        public static readonly DependencyProperty TextAreaVisibilityProperty =
            DependencyProperty.Register("TextAreaVisibility", typeof(Visibility), typeof(UIBarGraph), new PropertyMetadata(Visibility.Visible));

        #endregion DependencyProperties

        /// <summary>
        /// Gets or sets a value indicating the actualState according to the active EBarGraphMode.
        /// </summary>
        [Description("Gets or sets a value indicating the actualState according to the active EBarGraphMode")]
        [Category("UI")]
        public EBarGraphMode ProgressState { get => (EBarGraphMode)GetValue(ProgressStateProperty); set { SetValue(ProgressStateProperty, value); ProgressStateText = GetTextFromState(); } }

        /// <summary>
        /// Gets or sets a value indicating the ProgressStateText depending on actual State.
        /// </summary>
        [Description("Gets or sets a value indicating the ProgressStateText depending on actual State")]
        [Category("UI")]
        public string ProgressStateText { get => (string)GetValue(ProgressStateTextProperty); protected set => SetValue(ProgressStateTextProperty, GetTextFromState()); }

        /// <summary>
        /// Gets or sets Visibility of the ProgressStateText.
        /// </summary>
        [Description("Gets or sets the Visibility of the ProgressStateText")]
        [Category("UI")]
        public Visibility TextAreaVisibility { get => (Visibility)GetValue(TextAreaVisibilityProperty); set => SetValue(TextAreaVisibilityProperty, value); }

        /// <summary>
        /// Handles the Unloaded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RoutedEventArgs.</param>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// IDispose-methode for disposing.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(new Action(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            }));
        }

        /// <summary>
        /// Overwritten OnRenderSizeChanged.
        /// </summary>
        /// <param name="sizeInfo">New RenderSize.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ActualizeValues();
        }

        /// <summary>
        /// Overwritten OnValueChanged.
        /// </summary>
        /// <param name="oldValue">.</param>
        /// <param name="newValue">.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            ActualizeValues();
        }

        /// <summary>
        /// Sets the ProgressStateText.
        /// </summary>
        /// <param name="d">DependencyObject.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private static void SetProgressText(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var bargraph = d as UIBarGraph;
                bargraph?.ActualizeValues();
            }
        }

        /// <summary>
        /// Actualize ProgressBar-Values, ProgressStateTest.
        /// </summary>
        private void ActualizeValues()
        {
            ProgressStateText = GetTextFromState();
        }

        /// <summary>
        /// Get the right Text depending on actual ProgressState.
        /// </summary>
        /// <returns>State-Text.</returns>
        private string GetTextFromState()
        {
            double ratio = Math.Round((Value - Minimum) * 100 / (Maximum - Minimum), 0, MidpointRounding.ToEven);

            switch (ProgressState)
            {
                case EBarGraphMode.DataAvailable: return ratio.ToString(CultureInfo.CurrentUICulture) + Resources.UIBarGraphProgressStateText;
                case EBarGraphMode.NoData:
                default: return Resources.UIBarGraphProgressStateTextNoData;
            };
        }
    }
}
#endif //_CLSLOGGER || _CLSRC
