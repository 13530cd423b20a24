/*
 * A save file dialog adds prompts for creating a new file and overwriting an existing one.
 */
namespace Zenlelio.WELVIREL.UI
{
    public interface ISaveFileDialog : IFileDialog
    {
        bool CreatePrompt { get; set; }
        bool OverwritePrompt { get; set; }
    }
}
