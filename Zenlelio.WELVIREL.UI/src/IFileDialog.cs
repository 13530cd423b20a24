/*
 * Options shared by open and save file dialogs: extension handling, existence and name checks,
 * filter text and index, initial directory, title and custom places. FileName is settable, while
 * FileNames, SafeFileName and SafeFileNames are read-only results.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    public interface IFileDialog : ICommonDialog
    {
        bool AddExtension { get; set; }
        bool CheckFileExists { get; set; }
        bool CheckPathExists { get; set; }
        IList<UIFileDialogCustomPlace> CustomPlaces { get; set; }
        string DefaultExt { get; set; }
        bool DereferenceLinks { get; set; }
        string FileName { get; set; }
        string[] FileNames { get; }
        string Filter { get; set; }
        int FilterIndex { get; set; }
        string InitialDirectory { get; set; }
        bool RestoreDirectory { get; set; }
        string SafeFileName { get; }
        string[] SafeFileNames { get; }
        string Title { get; set; }
        bool ValidateNames { get; set; }
    }
}
