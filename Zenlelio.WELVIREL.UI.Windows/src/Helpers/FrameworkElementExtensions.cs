using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Extension methods for framework elements.
    /// To get more information about this topic see https://learn.microsoft.com/en-us/dotnet/csharp/programming-guide/classes-and-structs/extension-methods
    /// </summary>
    internal static class FrameworkElementExtensions
    {
        /// <summary>
        /// Updates a bound value.
        /// </summary>
        /// <remarks>This should be used when you set a propert combining <see cref="DependencyObject.GetValue(DependencyProperty)"/> Or 
        /// <see cref="DependencyObject.SetValue(DependencyProperty, object)"/> so information is
        /// transfered and synched between load and save events. Calling this should be considered exceptional!</remarks>
        /// <param name="element">Original element that has properties to bind to.</param>
        /// <param name="property">Property to be set.</param>
        /// <param name="newValue">Value for <paramref name="property"/>.</param>
        internal static void UpdateBoundValue(this FrameworkElement element, DependencyProperty property, object newValue)
        {
            // SetCurrentValue changes the value without replacing the binding on the property.
            element.SetCurrentValue(property, newValue);
            BindingExpressionBase bindingExpression = BindingOperations.GetBindingExpressionBase(element, property);
            // The source is pushed explicitly, because SetCurrentValue does not always update a
            // binding's source. When there is no binding, only the local value changes.
            bindingExpression?.UpdateSource();
        }
    }
}
