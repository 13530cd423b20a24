namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// How a numeric box keeps its bounds symmetric.
    /// </summary>
    public enum EUINumericBoxSymmetricMode
    {
        DEFAULT,
        SYMMETRIC_POSITIVE,
        SYMMETRIC_NEGATIVE,
        UpperPositive,
        LowerNegative,

    } // enum EUINumericBoxSymmetricMode

} // namespace Zenlelio.WELVIREL.UI.Enumerations
