
/*
 * Describes a named color-scale template with its display brush, a settable base brush, and flags
 * saying whether it can be renamed or deleted.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IUIColorScaleTemplate
    {
        string Name
        {
            get;
            set;
        }

        UIBrushData Brush
        {
            get;
        }

        bool CanRename
        {
            get;
        }

        bool CanDelete
        {
            get;
        }

        UIBrushData BaseBrush
        {
            get;
            set;
        }

    } // interface IUIColorScaleTemplate

} // namespace Zenlelio.WELVIREL.UI
