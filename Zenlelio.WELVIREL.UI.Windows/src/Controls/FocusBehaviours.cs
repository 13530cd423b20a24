namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// This class contains dependency properties ensuring a UI element will retrieve focus under certain conditions.
    /// </summary>
    [Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class FocusBehaviours
    {
        #region Properties

        /// <summary>
        /// Defines the keyboard focus of an UI element that might raise the <see cref="UIElement.GotFocus"/> event
        /// when focusing an element through a <see cref="FocusScope"/>. The value should be true when the UI element 
        /// has been programatically focused on, and false later on for the next element that should retreive focus.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached(
            "IsFocused",
            typeof(bool),
            typeof(FocusBehaviours),
            new FrameworkPropertyMetadata(
                false,
                (o, args) =>
                {
                    // Only a change to true acts. Setting it back to false leaves logical focus
                    // where it is.
                    if ((bool)args.NewValue)
                    {
                        var uiElement = o as UIElement;
                        if (uiElement != null)
                        {
                            // This sets logical focus within the element's focus scope. It does
                            // not by itself move keyboard focus.
                            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(uiElement), uiElement);
                        }
                    }
                },
                (o, value) =>
                {
                    // Coercion turns any non-bool value into false. True is also turned into
                    // false on an element that is not Focusable,
                    // so the flag never claims focus that cannot be given.
                    return !(value is bool) || ((bool)value && o is UIElement && !((UIElement)o).Focusable) ? false : value;
                }));

        /// <summary>
        /// Defines the keyboard focus of an UI element that will be automatically transfered using the 
        /// <see cref="Keyboard"/> of WPF. This type of focus ensures that the keyboard focus is always set on element
        /// until it is transfered explicitely.
        /// </summary>
        public static readonly DependencyProperty IsKeyboardFocusedProperty = DependencyProperty.RegisterAttached(
            "IsKeyboardFocused",
            typeof(bool),
            typeof(FocusBehaviours),
            new FrameworkPropertyMetadata(
                false,
                (o, args) =>
                {
                    var uiElement = o as UIElement;
                    if (uiElement != null)
                    {
                        // True always requests keyboard focus. False clears keyboard focus only
                        // when this element holds it, so other elements keep their focus.
                        if ((bool)args.NewValue)
                        {
                            Keyboard.Focus(uiElement);
                        }
                        else if (uiElement.IsKeyboardFocused)
                        {
                            Keyboard.ClearFocus();
                        }
                    }
                },
                (o, value) =>
                {
                    // This uses the same coercion as IsFocused. Null or non-bool becomes false,
                    // and true on a non-focusable element becomes false.
                    return !(value is bool) || ((bool)value && o is UIElement && !((UIElement)o).Focusable) ? false : value;
                }));

        /// <summary>
        /// Gets the value of the <see cref="IsFocusedProperty"/> property for the UI element specified.
        /// </summary>
        public static bool? GetIsFocused(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Coercion keeps the stored value a bool, so this nullable result is never null for a
            // registered element.
            return (bool?)element.GetValue(IsFocusedProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="IsFocusedProperty"/> property for the UI element specified.
        /// </summary>
        public static void SetIsFocused(UIElement element, bool? value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // A null value is accepted here but stored as false.
            element.SetValue(IsFocusedProperty, value ?? false);
        }

        /// <summary>
        /// Gets the value of the <see cref="IsKeyboardFocusedProperty"/> property for the UI element specified.
        /// </summary>
        public static bool? GetIsKeyboardFocused(UIElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool?)element.GetValue(IsKeyboardFocusedProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="IsKeyboardFocusedProperty"/> property for the UI element specified.
        /// </summary>
        public static void SetIsKeyboardFocused(UIElement element, bool? value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Passing null is stored as false. If this element currently has keyboard focus, that
            // clears it.
            element.SetValue(IsKeyboardFocusedProperty, value ?? false);
        }
        #endregion
    }
}
