/*
 * An open file dialog adds multi-selection and a read-only checkbox option.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface IOpenFileDialog : IFileDialog
    {
        bool Multiselect { get; set; }
        bool ShowReadOnly { get; set; }
    }
}
