using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UIButton : UIButtonBase,         // custom default-ui button that supports all kinds of behaviour (e.g. toggling). uses predefined button templates (EButtonMode)
                                    IUIToolBarButtonItem, // IUIItem-Extension: UIButton can be part of UIToolBar-items.
                                    IUIHideableItem       // IUIItem-Extension: UIButton is be hideable.

    {
        #region Constructor

        /// <summary>
        /// Static constructor.
        /// </summary>
        static UIButton()
        {
            // Registered as attached and inheritable so a Mode set on a container such as a
            // toolbar flows down to every UIButton inside it, unless a button sets its own.
            // AffectsMeasure forces a new layout pass because modes can change the button's size.
            ModeProperty = DependencyProperty.RegisterAttached("Mode", typeof(EButtonMode), typeof(UIButton), new FrameworkPropertyMetadata(EButtonMode.DefaultSmall, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));
            // Without this override the button would take the base class style; templates are
            // looked up by the UIButton type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIButton), new FrameworkPropertyMetadata(typeof(UIButton)));
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the mode of the <see cref="UIButton"/>. The mode is used to identify the visual layout of the <see cref="UIButton"/>
        /// (selected by the <see cref="UIButton"/>-ControlTemplate) using trigger mechanism (build into the <see cref="UIButton"/>-ControlTemplates). To correctly set up an 
        /// <see cref="UIButton"/>-ControlTemplate to be used with the <see cref="UIButton"/> the trigger (using a property that is bound to this <see cref="Mode"/>-property) needs to
        /// be set up accordingly. So please have a look at the build in <see cref="UIButton"/>-ControlTemplates to see how that works. 
        /// </summary>
        /// <value>
        /// The mode of the <see cref="UIButton"/> to be used to identify the visual layout that will be used.
        /// </value>
        public EButtonMode Mode
        {
            // Reads the effective value, which may come from an ancestor through inheritance
            // rather than from this button.
            get { return (EButtonMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Holds the dependency-property for identifying the actual mode of the <see cref="UIButton"/>.
        /// </summary>
        public static readonly DependencyProperty ModeProperty;

        /// <summary>
        /// Sets the value of the <see cref="UIButton.ModeProperty"/> attached property to a given <see cref="UIElement"/>.
        /// </summary>
        /// <param name="element">The <see cref="UIElement"/> to set the value for.</param>
        /// <param name="value">The new value for the attached property.</param>
        /// <exception cref="System.NullReferenceException">Is thrown if one of the passed parameters is a null reference.</exception>
        public static void SetMode(UIElement element, EButtonMode value)
        {
            // Null is reported as NullReferenceException, not ArgumentNullException, as the
            // documentation states; callers catching by type rely on that.
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            // Any UIElement can carry the mode, not only buttons, so a parent can pass it on to
            // the buttons below it.
            element.SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Returns the value of the <see cref="UIButton.ModeProperty"/> attached property for a given <see cref="UIElement"/>.
        /// </summary>
        /// <param name="element">The <see cref="UIElement"/> to get the value for.</param>
        /// <returns>
        /// The current value of the specified <see cref="UIButton.ModeProperty"/> attached property for the given <see cref="UIElement"/>.
        /// </returns>
        /// <exception cref="System.NullReferenceException">Is thrown if one of the passed parameters is a null reference.</exception>
        public static EButtonMode GetMode(UIElement element)
        {
            // Same null rule as SetMode.
            if (element == null)
            {
                throw new NullReferenceException("The passed parameter element was a null reference.");
            }

            // Returns DefaultSmall when neither the element nor any ancestor sets a value.
            return (EButtonMode)element.GetValue(ModeProperty);
        }

        #endregion

        #region Interface IUIHideableItem
        /// <summary>
        /// Gets and sets a value indicating whether the item is hidden or visible (hiding the IUIItem without removing it from it's parent).
        /// </summary>
        /// <value>
        /// <c>true</c> if the item is hidden; otherwise, <c>false</c>.
        /// </value>
        bool IUIHideableItem.IsHidden
        {
            // Hidden and Collapsed both count as hidden, so a button set to Hidden elsewhere still
            // reports true.
            get { return Visibility != Visibility.Visible; }
            // Hiding always uses Collapsed, so the button frees its layout space; showing always
            // resets to Visible.
            set { Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }
        #endregion

        #region Interface IUIIconItem
        /// <summary>
        /// Gets the icon for that item. Shortcut for ((IUIIconItem)item).Icon.Reference as Enum.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        Enum IUIIconItem.Icon
        {
            // Null when there is no icon or its Reference is not an enum value.
            get { return Icon?.Reference as Enum; }
        }

        #endregion

        #region Interface IUIContentItem
        /// <summary>
        /// Explicit implementations expose read-only views; setting still goes through the
        /// control's own properties.
        /// </summary>
        object IUIContentItem.Content
        {
            get { return Content; }
        }
        #endregion

        #region Interface IUIItem

        object IUIItem.ToolTip
        {
            get { return ToolTip; }
        }

        #endregion
    }
}
