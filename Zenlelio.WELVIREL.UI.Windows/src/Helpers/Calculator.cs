/*
 * A converter that evaluates the arithmetic expression given as the parameter, with the bound
 * value standing for "a". A new Parser is made for each conversion, so its read position is never
 * shared between calls. The parser works by recursive descent: ParseSum handles + and -,
 * ParseProduct handles * and /, and ParseFactor handles signs, parentheses, "a" and numbers. Each
 * level calls the next one, so * and / bind tighter than + and -.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    ///     A converter that evaluates the arithmetic expression given as the parameter, such as "(a-8)/2",
    ///     where "a" stands for the bound value. Supports + - * /, parentheses and unary signs; both "," and "."
    ///     are taken as decimal separator. An invalid expression throws a <see cref="FormatException"/>.
    /// </summary>
    public sealed class Calculator : MarkupExtension
    {
        private static Converter _Converter;

        /// <summary> Provides the calculating converter. </summary>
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
            // One converter is created on first use and reused by every binding.
            get { return _Converter ?? (_Converter = new Converter()); }
        }

        class Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // UnsetValue arrives when the source has no value yet; the target keeps what it
                // shows.
                if (value == DependencyProperty.UnsetValue)
                    return Binding.DoNothing;

                // A null value counts as 0, and strings are read in the invariant culture whatever
                // the UI culture is.
                var a = value == null ? 0.0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                var expression = parameter as string;
                // With no expression the bound value itself comes back as a double.
                if (string.IsNullOrWhiteSpace(expression))
                    return a;

                // For example, with value 20 and "(a-8)/2", the parenthesised sum gives 12, and
                // dividing by 2 gives 6.
                return new Parser(expression, a).Evaluate();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private sealed class Parser
        {
            private readonly string _Text;
            private readonly double _A;
            private int _Position;

            public Parser(string text, double a)
            {
                _Text = text;
                _A = a;
            }

            public double Evaluate()
            {
                var result = ParseSum();
                SkipBlanks();
                // Text left after a complete expression, such as "a 2", throws instead of being
                // ignored.
                if (_Position != _Text.Length)
                    throw new FormatException($"Unexpected '{_Text[_Position]}' in expression '{_Text}'.");
                return result;
            }

            private double ParseSum()
            {
                var result = ParseProduct();
                while (true)
                {
                    // The loop makes the operators left-associative: "10-2-3" gives (10-2)-3 = 5.
                    if (Take('+')) result += ParseProduct();
                    else if (Take('-')) result -= ParseProduct();
                    else return result;
                }
            }

            private double ParseProduct()
            {
                var result = ParseFactor();
                while (true)
                {
                    // Dividing by zero follows double rules and gives infinity or NaN, not an
                    // exception.
                    if (Take('*')) result *= ParseFactor();
                    else if (Take('/')) result /= ParseFactor();
                    else return result;
                }
            }

            private double ParseFactor()
            {
                // Signs recurse, so "--a" gives a and "-(a)" negates.
                if (Take('+')) return ParseFactor();
                if (Take('-')) return -ParseFactor();
                if (Take('('))
                {
                    var inner = ParseSum();
                    if (!Take(')'))
                        throw new FormatException($"Missing ')' in expression '{_Text}'.");
                    return inner;
                }

                SkipBlanks();
                // "a" and "A" both stand for the bound value.
                if (_Position < _Text.Length && (_Text[_Position] == 'a' || _Text[_Position] == 'A'))
                {
                    _Position++;
                    return _A;
                }

                var start = _Position;
                // Digits, '.' and ',' are gathered, so "1,5" becomes "1.5", which is 1.5. A run
                // such as "1.2.3" fails to parse.
                while (_Position < _Text.Length && (char.IsDigit(_Text[_Position]) || _Text[_Position] == '.' || _Text[_Position] == ','))
                    _Position++;

                var number = _Text.Substring(start, _Position - start).Replace(',', '.');
                // An empty run, as at the end of "2*", fails here. Signs and exponents are not
                // accepted because ParseFactor handles signs itself.
                if (!double.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var result))
                    throw new FormatException($"No number at position {start} in expression '{_Text}'.");
                return result;
            }

            private bool Take(char c)
            {
                // Blanks are skipped before each token, so spaces anywhere between tokens are
                // ignored.
                SkipBlanks();
                if (_Position < _Text.Length && _Text[_Position] == c)
                {
                    _Position++;
                    return true;
                }
                return false;
            }

            private void SkipBlanks()
            {
                while (_Position < _Text.Length && char.IsWhiteSpace(_Text[_Position]))
                    _Position++;
            }
        }
    }
}
