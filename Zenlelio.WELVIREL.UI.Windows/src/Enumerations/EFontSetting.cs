using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    /// <summary>
    /// Provides font settings
    /// </summary>
    public enum EFontSetting : byte
    {
        /// <summary>
        /// The font setting will be taken from explicit values.
        /// </summary>
        [Description("Custom setting")]
        Custom,
        /// <summary>
        /// Takes font settings from style H0, even if only FontSize will be changed.
        /// </summary>
        H0,
        /// <summary>
        /// Takes font settings from style H1, even if only FontSize will be changed.
        /// </summary>
        H1,
        /// <summary>
        /// Takes font settings from style H2, even if only FontSize will be changed.
        /// </summary>
        H2,
        /// <summary>
        /// Takes font settings from style H3, even if only FontSize will be changed.
        /// </summary>
        H3,
        /// <summary>
        /// Takes font settings from style H4, even if only FontSize will be changed.
        /// </summary>
        H4,
        /// <summary>
        /// Takes font settings from style Subtitle1, even if only FontSize will be changed.
        /// </summary>
        Subtitle1,
        /// <summary>
        /// Takes font settings from style Subtitle2, even if only FontSize will be changed.
        /// </summary>
        Subtitle2,
        /// <summary>
        /// Takes font settings from style Body1, even if only FontSize will be changed.
        /// </summary>
        Body1,
        /// <summary>
        /// Takes font settings from style Caption, even if only FontSize will be changed.
        /// </summary>
        Caption,
        /// <summary>
        /// Takes font settings from style Label1, even if only FontSize will be changed.
        /// </summary>
        Label1,
        /// <summary>
        /// Takes font settings from style Label2, even if only FontSize will be changed.
        /// </summary>
        Label2,
        ColorScaleEditor,
    }
}
