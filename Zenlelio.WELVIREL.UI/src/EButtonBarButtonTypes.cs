/*
 * Kinds of button a button bar can hold: simple, toggle or radio.
 */
namespace Zenlelio.WELVIREL.UI
{
    public enum EButtonBarButtonTypes
    {
        Simple,
        Toggle,
        Radio,
    }
}
