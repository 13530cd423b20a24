/*
 * When its routed event fires on a FrameworkElement, applies a binding written as a XAML string to
 * a chosen dependency property. The string is parsed once into a BindingBase: a small XAML snippet
 * is built around the sender's type, and the binding is read back from the parsed element. The
 * binding is applied either inline after an optional delay or through the element's dispatcher at
 * a given priority. It is applied only when the property's current value source does not outrank
 * the allowed one, unless a Handler callback takes over. Data binding tracing is switched off
 * meanwhile and restored afterwards.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Security;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Threading;

    internal class UIEventSetter : EventSetter
    {
        private bool _IsParsed;
        private BindingBase _Binding;

        public UIEventSetter()
            : this(null)
        {
        }

        /// <summary>
        /// Invalid means no dispatcher hop: the binding is applied on the thread that resumes after
        /// the optional delay.
        /// </summary>
        public DispatcherPriority Priority { get; set; } = DispatcherPriority.Invalid;
        /// <summary>
        /// Upper bound on the property's current value source for the binding to be applied;
        /// Unknown, the zero value, disables the setter.
        /// </summary>
        public BaseValueSource AllowedPropertyBaseValueSource { get; set; } = BaseValueSource.Default;

        public UIEventSetter(RoutedEvent routedEvent)
        {
            if (routedEvent != null)
            {
                Event = routedEvent;
            }

            // base.Handler is the routed event handler WPF attaches. The Handler property declared
            // in this class hides it and is a separate callback invoked from SetBinding.
            base.Handler = new RoutedEventHandler(OnEvent);
        }

        private async void OnEvent(object sender, RoutedEventArgs args)
        {
            if (sender is FrameworkElement element && Property != null && AllowedPropertyBaseValueSource > 0)
            {
                BaseValueSource allowedBaseValueSource = AllowedPropertyBaseValueSource;
                SourceLevels oldLevel = TraceSourceListener.GetLevel();
                // The data binding trace source stays off until the binding has been applied, so
                // the parse and apply steps below emit no binding trace output; the previous level
                // is then restored.
                TraceSourceListener.SetLevel(SourceLevels.Off);

                // The binding is parsed once, from the type of the first sender, and the cached
                // result, null included, is reused for every later event and sender.
                if (!_IsParsed)
                {
                    _Binding = GetBinding(element.GetType(), Property, BindingXamlStr);
                    _IsParsed = true;
                }

                if (IsSetToHandled)
                {
                    args.Handled = true;
                }

                if (Priority == DispatcherPriority.Invalid)
                {
                    if (MillisecondsDelay > 0)
                    {
                        // ConfigureAwait(true) resumes on the captured UI context, so SetBinding
                        // can touch the element directly.
                        await Task.Delay(MillisecondsDelay).ConfigureAwait(true);
                    }

                    SetBinding(element, Property, allowedBaseValueSource, _Binding, Handler);

                    await element.Dispatcher.InvokeAsync(() => TraceSourceListener.SetLevel(oldLevel), DispatcherPriority.Send);
                }
                else
                {
                    if (MillisecondsDelay > 0)
                    {
                        // Here the continuation may run on a pool thread, which is why the binding
                        // is applied through the element's Dispatcher at Priority.
                        await Task.Delay(MillisecondsDelay).ConfigureAwait(false);
                    }

                    await element.Dispatcher.InvokeAsync(
                        delegate
                        {
                            SetBinding(element, Property, allowedBaseValueSource, _Binding, Handler);
                            TraceSourceListener.SetLevel(oldLevel);
                        },
                        Priority);
                }
            }
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty property, BaseValueSource allowedBaseValueSource, BindingBase binding, Action<FrameworkElement, DependencyProperty, BaseValueSource, BindingBase> handler)
        {
            BaseValueSource currentValueSource = DependencyPropertyHelper.GetValueSource(element, property).BaseValueSource;
            // A Handler replaces the built-in rule: it receives the current value source and the
            // parsed binding, which may be null, and nothing is applied here.
            if (handler != null)
            {
                handler.Invoke(element, property, currentValueSource, binding);
            }
            else if (binding != null && currentValueSource <= allowedBaseValueSource)
            {
                // Reached when the current source ranks no higher than the allowed one. With the
                // default allowed source Default, a property still at its default value gets the
                // binding, while a locally set one (Local, the highest source) keeps its value.
                element.SetBinding(property, binding);
            }
        }

        private static BindingBase GetBinding(Type controlType, DependencyProperty property, string bindingXamlStr)
        {
            bindingXamlStr = bindingXamlStr?.Trim() ?? string.Empty;
            // Only two forms are accepted: a property element body such as <Binding Path='Name'/>
            // and a markup extension such as {Binding Name}. Anything else, including an empty
            // string, yields null.
            bool isXamlElement = bindingXamlStr.StartsWith("<", StringComparison.InvariantCulture) && bindingXamlStr.EndsWith(">", StringComparison.InvariantCulture);
            bool isXamlExtension = !isXamlElement && bindingXamlStr.StartsWith("{", StringComparison.InvariantCulture) && bindingXamlStr.EndsWith("}", StringComparison.InvariantCulture);
            if (!isXamlElement && !isXamlExtension)
            {
                return null;
            }

            string controlName = controlType.Name;
            string controlNamespacePrefix = GetNamespacePrefix(controlType);
            string propertyName = property.Name;
            string xamlStr;
            // A property owned by the control type or one of its bases is written with the
            // control's own name; otherwise the attached syntax Owner.Property is used with the
            // owner's prefix. For example, Button with Content and {Binding Name} becomes <Button
            // ... Content='{Binding Name}'/>.
            if (property.OwnerType.IsAssignableFrom(controlType))
            {
                xamlStr = isXamlElement
                    ? $"<{controlNamespacePrefix}{controlName} xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:windows='clr-namespace:Zenlelio.WELVIREL.UI.Windows;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:helpers='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:controls='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Controls;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:xamlHidden='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:system='clr-namespace:System;assembly=mscorlib' ><{controlNamespacePrefix}{controlName}.{propertyName}>{bindingXamlStr}</{controlNamespacePrefix}{controlName}.{propertyName}></{controlNamespacePrefix}{controlName}>"
                    : $"<{controlNamespacePrefix}{controlName} xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:windows='clr-namespace:Zenlelio.WELVIREL.UI.Windows;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:helpers='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:controls='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Controls;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:xamlHidden='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:system='clr-namespace:System;assembly=mscorlib'  {propertyName}='{SecurityElement.Escape(bindingXamlStr)}'/>";
            }
            else
            {
                string ownerName = property.OwnerType.Name;
                string ownerNamespacePrefix = GetNamespacePrefix(property.OwnerType);

                // The extension form goes into an attribute, so SecurityElement.Escape turns
                // quotes, ampersands and angle brackets into entities that the XAML parser turns
                // back.
                xamlStr = isXamlElement
                    ? $"<{controlNamespacePrefix}{controlName} xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:windows='clr-namespace:Zenlelio.WELVIREL.UI.Windows;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:helpers='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:controls='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Controls;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:xamlHidden='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:system='clr-namespace:System;assembly=mscorlib' ><{ownerNamespacePrefix}{ownerName}.{propertyName}>{bindingXamlStr}</{ownerNamespacePrefix}{ownerName}.{propertyName}></{controlNamespacePrefix}{controlName}>"
                    : $"<{controlNamespacePrefix}{controlName} xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:windows='clr-namespace:Zenlelio.WELVIREL.UI.Windows;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:helpers='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:controls='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Controls;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:xamlHidden='clr-namespace:Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden;assembly=Zenlelio.WELVIREL.UI.Windows' xmlns:system='clr-namespace:System;assembly=mscorlib'  {ownerNamespacePrefix}{ownerName}.{propertyName}='{SecurityElement.Escape(bindingXamlStr)}'/>";
            }

            // XamlReader instantiates the control type while parsing. The binding is read off that
            // throwaway element, and ParentBindingBase is the BindingBase the expression came
            // from, ready to apply to other elements.
            if (XamlReader.Parse(xamlStr) is FrameworkElement validationElement)
            {
                return BindingOperations.GetBindingExpressionBase(validationElement, property)?.ParentBindingBase;
            }

            return null;
        }

        private static string GetNamespacePrefix(Type type)
        {
            // Maps the four library namespaces to the prefixes declared in the snippet; a type
            // from any other namespace gets no prefix and is resolved against the default WPF
            // presentation namespace.
            string namespaceStr = type.Namespace;

            if (string.IsNullOrWhiteSpace(namespaceStr))
            {
                return string.Empty;
            }

            if (namespaceStr == "Zenlelio.WELVIREL.UI.Windows.Helpers.XamlHidden")
            {
                return "xamlHidden:";
            }

            if (namespaceStr == "Zenlelio.WELVIREL.UI.Windows.Helpers")
            {
                return "helpers:";
            }

            if (namespaceStr == "Zenlelio.WELVIREL.UI.Windows.Controls")
            {
                return "controls:";
            }

            if (namespaceStr == "Zenlelio.WELVIREL.UI.Windows")
            {
                return "windows:";
            }

            return string.Empty;
        }

        public bool IsSetToHandled { get; set; }

        public DependencyProperty Property { get; set; }

        public string BindingXamlStr { get; set; }

        /// <summary>
        /// Applied before the binding on both paths; zero or less means no delay.
        /// </summary>
        public int MillisecondsDelay { get; set; }

        public Action<FrameworkElement, DependencyProperty, BaseValueSource, BindingBase> Handler { get; set; }
    }
}
