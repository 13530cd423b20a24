/*
 * Folder picker settings: root folder, selected path, description, new-folder button, and a
 * write-only HelpRequest callback that receives the dialog.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
  public interface IFolderBrowserDialog : ICommonDialog
  {
    bool ShowNewFolderButton { get; set; }
    string SelectedPath { get; set; }
    Environment.SpecialFolder RootFolder { get; set; }
    string Description { get; set; }
    Action<IFolderBrowserDialog> HelpRequest { set; }
  }
}
