/*
 * Numeric toolbar field with a settable double value and read-only bounds and precision. It also
 * has options for showing the sign and allowing an empty value, empty and right-hand labels, a
 * read-only flag and a format string.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIToolBarNumericItem : IUIToolBarItem
    {
        double Value
        {
            get;
            set;
        }

        double Minimum
        {
            get;
        }

        double Maximum
        {
            get;
        }

        /// <summary>
        /// Unsigned, so the precision can't be negative.
        /// </summary>
        uint Precision
        {
            get;
        }

        bool IsSignAlwaysVisible
        {
            get;
        }

        bool IsEmptyAllowed
        {
            get;
        }

        string EmptyLabel
        {
            get;
        }

        string RightLabel
        {
            get;
        }

        bool IsReadOnly
        {
            get;
        }

        string ValueStringFormat
        {
            get;
        }

    } // interface IUIToolBarNumericItem

} // namespace Zenlelio.WELVIREL.UI
