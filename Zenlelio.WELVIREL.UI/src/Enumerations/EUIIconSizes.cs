namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Icon sizes of the theme; Custom keeps the size set on the control.
    /// </summary>
    public enum EUIIconSizes
    {
        Custom,
        Size12x12,
        Size16x16,
        Size16px,
        Size24x24,
        Size32x32,
        Size48x48,
        IconSizeMAX,

    } // enum EUIIconSizes

} // namespace Zenlelio.WELVIREL.UI.Enumerations
