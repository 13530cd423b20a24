/*
 * Describes a histogram region by its start value, an optional base color that may be null, and a
 * highlight flag.
 */
namespace Zenlelio.WELVIREL.UI.Charts
{
    public interface IUIHistogramRegion
    {
        float StartValue
        {
            get;
        }

        UIColorData? BaseColor
        {
            get;
        }

        bool IsHighlighted
        {
            get;
        }

    } // interface IUIHistogramRegion

} // namespace Zenlelio.WELVIREL.UI.Charts
