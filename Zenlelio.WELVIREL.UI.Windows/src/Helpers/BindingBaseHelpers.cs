/*
 * Builds a snapshot of a WPF Binding's source, path, converter and converter parameter. Callers
 * can then resolve the binding through IBindingInfo and tell whether two bindings refer to the
 * same thing.
 */
using System;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class BindingBaseHelpers
    {
        internal static IBindingInfo GetBindingInfo(this BindingBase bindingBase)
        {
            var binding = bindingBase as Binding;
            // Only a plain Binding qualifies. A MultiBinding, a PriorityBinding or a Binding with
            // neither Path nor Source yields null.
            return binding?.Path != null || binding?.Source != null ? new BindingInfo(binding) : null;
        }

        private class BindingInfo : IBindingInfo, IEquatable<IBindingInfo>
        {
            public BindingInfo(Binding binding)
            {
                Source = binding.Source;
                Path = binding.Path;
                Converter = binding.Converter;
                ConverterParameter = binding.ConverterParameter;
            }

            public override bool Equals(object other)
            {
                if (other == null)
                {
                    return false;
                }

                return this == other || Equals(other as IBindingInfo);
            }

            /// <summary>
            /// All instances share one hash code, so hashed lookups always fall through to Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return 0;
            }

            /// <summary>
            /// Members are compared with object.Equals, so converters or sources match only when
            /// their own Equals agrees, which by default means the same instance.
            /// </summary>
            public bool Equals(IBindingInfo other)
            {
                return other != null
                    && Equals(Source, other.Source)
                    && Equals(Path, other.Path)
                    && Equals(Converter, other.Converter)
                    && Equals(ConverterParameter, other.ConverterParameter);
            }

            public object Source { get; }
            public System.Windows.PropertyPath Path { get; }
            public IValueConverter Converter { get; }
            public object ConverterParameter { get; }
        }
    }
}
