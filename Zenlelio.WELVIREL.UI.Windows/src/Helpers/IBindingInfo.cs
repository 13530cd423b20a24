using System;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Used to store calculated or converted information about a binding expression. It helps to work with source objects and paths.
    /// </summary>
    internal interface IBindingInfo : IEquatable<IBindingInfo>
    {
        /// <summary>
        /// Gets the source of the binding
        /// </summary>
        object Source {get;}

        /// <summary>
        /// Gets the current path of the binding
        /// </summary>
        PropertyPath Path {get;}

        /// <summary>
        /// Converter applied to the bound value, if any.
        /// </summary>
        IValueConverter Converter { get; }

        /// <summary>
        /// Parameter passed to Converter.
        /// </summary>
        object ConverterParameter { get; }
    }
}
