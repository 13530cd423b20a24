using System.Windows.Media.Imaging;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// System dialogs that are not part of the suite's own dialog service.
    /// </summary>
    public interface ISystemDialogServiceContract
    {
        /// <summary>
        /// Opens an icon picker dialog, if pathToFile and iconIndex are set, that icon will be selected initially, otherwise the first icon of the file will be selected.
        /// </summary>
        /// <param name="pathToIconFile">An optional file containing icons (*.ico, *.exe, *.dll, etc.)</param>
        /// <param name="iconIndex">An optional index of the icon. Can be negative. IcondIndex -1 => First icon of the file with an ID of 1 etc...</param>
        /// <returns>Selected BitmapImageSource with corresponding file path and index if successfull.</returns>
        (BitmapSource, string, int) OpenIconPickerDialog(string pathToIconFile = null, int iconIndex = 0);
    }
}
