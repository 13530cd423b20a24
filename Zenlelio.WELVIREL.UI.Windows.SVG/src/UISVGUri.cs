using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.SVG
{
    /// <summary>
    /// Implements the <see cref="Uri"/> to support TypeConversion from a String to a Uri.
    /// </summary>
    [TypeConverter(typeof(FilePathTypeConverter))]
    [Serializable]
    public class UISVGUri : System.Uri
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="UISVGUri"/> class.
        /// </summary>
        /// <param name="uriString">A string that identifies the resource to be represented by the <see cref="Uri"/> instance.</param>
        public UISVGUri(string uriString)
            : base(uriString: uriString)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UISVGUri"/> class.
        /// </summary>
        /// <param name="uriString">A string that identifies the resource to be represented</param>
        /// <param name="uriKind">The type of the Uri, absolute or relative</param>
        public UISVGUri(string uriString, UriKind uriKind)
            : base(uriString: uriString,
                  uriKind: uriKind)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UISVGUri"/> class.
        /// </summary>
        /// <param name="baseUri">A Uri object that represents the base Uri that is used to resolve the Uri specified on the relativeUri parameter.</param>
        /// <param name="relativeUri">A string representing an absolute Uri or a relative Uri.</param>
        public UISVGUri(Uri baseUri, string relativeUri)
            : base(baseUri: baseUri,
                  relativeUri: relativeUri)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UISVGUri"/> class.
        /// </summary>
        /// <param name="baseUri">A Uri object that represents the base Uri that is used to resolve the Uri specified on the relativeUri parameter.</param>
        /// <param name="relativeUri">A Uri that identifies the resource to be represented.</param>
        public UISVGUri(Uri baseUri, Uri relativeUri)
            : base(baseUri: baseUri,
                 relativeUri: relativeUri)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="UISVGUri"/> class.
        /// </summary>
        /// <param name="serializationInfo"> The parameter is the object that holds the serialized object data.</param>
        /// <param name="streamingContext"> The parameter is the contextual information about the source or destination.</param>
        protected UISVGUri(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo: serializationInfo,
                  streamingContext: streamingContext)
        {
        }

        #endregion Construction

        #region Classes

        /// <summary>
        /// Implements the <see cref="TypeConverter"/> to convert from a <see langword="string"/> to an <see cref="Uri"/>.
        /// </summary>
        private class FilePathTypeConverter : TypeConverter
        {
            #region TypeConverter

            /// <inheritdoc />
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(string) || sourceType == typeof(Uri) || base.CanConvertFrom(context: context, sourceType: sourceType);

            /// <inheritdoc />
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            => context?.Instance is null;

            /// <inheritdoc />
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // A null or empty string gives null; a Uri instance passes through unchanged.
                if (value is string stringValue && !string.IsNullOrEmpty(value: stringValue) || value is Uri)
                {
                    // RelativeOrAbsolute accepts both forms, so a relative path such as
                    // "Icons/a.svg" is not rejected here.
                    Uri source = value is string stringUriValue
                        ? new UISVGUri(uriString: stringUriValue, uriKind: UriKind.RelativeOrAbsolute)
                        : (Uri)value;

                    Uri result = source;

                    // Relative URIs are resolved against the markup's base URI when one is
                    // available; without one the URI stays relative, and CreateItems will later
                    // fail on Scheme for it.
                    if (!source.IsAbsoluteUri)
                    {
                        // context is dereferenced without a null check on this path.
                        if (context.GetService(serviceType: typeof(IUriContext)) is IUriContext uriContext && !(uriContext.BaseUri is null))
                        {
                            result = new UISVGUri(baseUri: uriContext.BaseUri,
                                relativeUri: source);
                        }
                    }
                    return result;
                }
                return null;
            }

            /// <inheritdoc />
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    // value is dereferenced directly, so a null value throws.
                    return value.ToString();
                }

                if (destinationType == typeof(Uri))
                {
                    if (value is string stringValue)
                    {
                        return new Uri(uriString: stringValue);
                    }
                }

                // Falls through to here for a Uri target whenever the value was not a string.
                if (destinationType == typeof(Uri))
                {
                    if (value is Uri uriValue)
                    {
                        return uriValue;
                    }
                }

                // Returns an empty string for any other target type, or when the value does not
                // match the target.
                return string.Empty;
            }
            #endregion TypeConverter
        }

        #endregion Classes
    }
}
