#region +--- Using-Directives ---+

using System;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// The UISignalLight control class.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Control" />
    /// <seealso cref="System.IDisposable" />
    public class UISignalLightControl : Control, IDisposable
    {
        #region +--- Properties ---+

        /// <summary>
        /// The dependency property object definition of the UISignalLightControls's appearance property.
        /// </summary>
        public static readonly DependencyProperty AppearanceProperty =
           DependencyProperty.RegisterAttached("Appearance",
                                               typeof(EUISignalLightAppearance),
                                               typeof(UISignalLightControl),
                                               new FrameworkPropertyMetadata(EUISignalLightAppearance.Controller,
                                                                             FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The dependency property object definition of the UISignalLightControls's IsActivatedProperty property.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty =
           DependencyProperty.RegisterAttached("IsActivated",
                                               typeof(bool),
                                               typeof(UISignalLightControl),
                                               new FrameworkPropertyMetadata(false,
                                                                             FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The dependency property object definition of the UISignalLightControl's State property.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("State",
                                                typeof(EUISignalLightState),
                                                typeof(UISignalLightControl),
                                                new FrameworkPropertyMetadata(default(EUISignalLightState),
                                                                              FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Gets or sets appearance of signal light control
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets appearance of signal light control")]
        public EUISignalLightAppearance Appearance
        {
            // Appearance, IsActivated and State inherit down the visual tree, so a value set on a
            // container reaches nested signal lights unless they set their own.
            get => ((EUISignalLightAppearance)GetValue(AppearanceProperty));
            set => SetValue(AppearanceProperty, value);
        }

        /// <summary>
        /// Get or set attached appearance of WELVIREL icons 
        /// </summary>
        /// <param name="element">The target element</param>
        /// <param name="value">Appearance value</param>
        public static void SetAppearance(UIElement element, EUIIconAppearances value)
        {
            if (element is null)
            {
                // A null element gets a NullReferenceException with this message rather than an
                // ArgumentNullException.
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            element.SetValue(AppearanceProperty, (EUISignalLightAppearance)value);
        }

        /// <summary>
        /// Get attached appearance of WELVIREL icons 
        /// </summary>
        /// <param name="element">The target element</param>
        /// <returns>The attached appearance of WELVIREL icons </returns>
        public static EUIIconAppearances GetAppearance(UIElement element)
        {
            if (element is null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            // The stored value is cast to EUIIconAppearances on the way out.
            return ((EUIIconAppearances)element.GetValue(AppearanceProperty));
        }

        /// <summary>
        /// Gets or sets is activated state of signal light control
        /// </summary>
        public bool IsActivated
        {
            get => ((bool)GetValue(IsActivatedProperty));
            set => SetValue(IsActivatedProperty, value);
        }

        /// <summary>
        /// Get or set attached activated state of signal light control
        /// </summary>
        /// <param name="obj">The target element</param>
        /// <returns>The attached activated state of signal light</returns>
        public static bool GetIsActivated(DependencyObject obj)
        {
            if (obj is null)
            {
                // The same null check is used by all the attached accessors in this class.
                throw new NullReferenceException("The passed parameter obj was a null reference.");
            }
            return (bool)obj.GetValue(IsActivatedProperty);
        }

        /// <summary>
        /// Set attached activated state of signal light control
        /// </summary>
        /// <param name="obj">The target element</param>
        /// <param name="value">Activated state value</param>
        public static void SetIsActivated(DependencyObject obj, bool value)
        {
            if (obj is null)
            {
                throw new NullReferenceException("The passed parameter obj was a null reference.");
            }

            obj.SetValue(IsActivatedProperty, value);
        }

        /// <summary>
        /// Gets or sets a state for a signal light
        /// </summary>
        [System.ComponentModel.Category("UI")]
        [System.ComponentModel.Description("Gets or sets a state for a signal light")]
        public EUISignalLightState State
        {
            get => ((EUISignalLightState)GetValue(StateProperty));
            set => SetValue(StateProperty, value);
        }

        /// <summary>
        /// Get or set attached signal light state
        /// </summary>
        /// <param name="element">The target element</param>
        /// <param name="value">Signal light state value</param>
        public static void SetState(UIElement element, EUISignalLightState value)
        {
            if (element is null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            element.SetValue(StateProperty, value);
        }

        /// <summary>
        /// Get attached signal light state
        /// </summary>
        /// <param name="element">The target element</param>
        /// <returns>The attached Signal light state</returns>
        public static EUISignalLightState GetState(UIElement element)
        {
            if (element is null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            return ((EUISignalLightState)element.GetValue(StateProperty));
        }

        #endregion

        #region +--- public-Types ---+

        /// <summary>
        /// The layer defaults for layer conditions.
        /// </summary>
        public enum LayerDefault
        {
            /// <summary>
            /// The layer defaults for Fill layer condition.
            /// </summary>
            IcnStopped,

            /// <summary>
            /// The layer defaults for text layer conditions.
            /// </summary>
            IcnReady,

            /// <summary>
            /// The layer defaults for icon layer conditions.
            /// </summary>
            IcnPaused,

            /// <summary>
            /// The layer defaults for background="Fill" layer condition.
            /// </summary>
            IcnSmallStopped,

            /// <summary>
            /// The layer defaults for background="Signal" layer condition.
            /// </summary>
            IcnSmallReady,

            /// <summary>
            /// The layer defaults for background="Connection" layer condition.
            /// </summary>
            IcnSmallPaused
        }

        #endregion

        #region +--- Constructors ---+

        /// <summary>
        /// Initializes a new instance of the <see cref="UISignalLightControl" /> class.
        /// </summary>
        public UISignalLightControl()
        {
            // Unloaded is handled by the virtual OnUnloaded hook, and derived controls put their
            // cleanup there.
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Also called from Dispose with a null RoutedEventArgs, so overrides must not read e.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e) { }

        #endregion

        /// <summary>
        /// Runs on the control's dispatcher thread because the handler and the override touch the
        /// UI element. Invoke blocks the caller until the work is done.
        /// </summary>
        public void Dispose()
        {
            Dispatcher.Invoke(() =>
                    {
                        // The handler is detached first so a later Unloaded event does not run the
                        // cleanup a second time.
                        Unloaded -= OnUnloaded;
                        OnUnloaded(this, null);
                    }
            );
        }
    }
}
