/*
 * Icon choices for a system message box, several of them sharing a visual meaning.
 */
namespace Zenlelio.WELVIREL.UI
{
    public enum ESystemMessageBoxImage
    {
        None,
        Error,
        Hand,
        Stop,
        Question,
        Exclamation,
        Warning,
        Information,
        Asterisk
    }
}
