namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Mouse selection helper of a <see cref="UITable"/>.
    /// </summary>
    internal interface IUITableSelector
    {
    }
}
