using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    ///     A converter to convert true to Visible and false (or null) to Collapsed; the string parameter "negate" swaps the result.
    /// </summary>
    public sealed class BoolToVisibilityCollapsed : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides a converter that converts true into Visible and false into Collapsed. </summary>
        /// <param name="serviceProvider"> The service provider. </param>
        /// <returns> Always Instance. </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance;
        }

        /// <summary> Gets an instance of the markup extension. </summary>
        /// <value> An instance of the markup extension. </value>
        public static IValueConverter Instance
        {
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : BoolToValueBase<Visibility>
        {
            public Converter() : base(Visibility.Visible, Visibility.Collapsed)
            {
            }
        }
    }
}
