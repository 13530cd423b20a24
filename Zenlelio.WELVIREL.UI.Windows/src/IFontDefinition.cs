using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// The FontDefinition interface.
    /// </summary>
    public interface IFontDefinition : IEquatable<IFontDefinition>
    {
        /// <summary>
        /// Gets the font family.
        /// </summary>
        /// <value>The font family.</value>
        FontFamily FontFamily { get; }
        /// <summary>
        /// Gets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        double FontSize { get; }
        /// <summary>
        /// Gets the font weight.
        /// </summary>
        /// <value>The font weight.</value>
        FontWeight FontWeight { get; }
        /// <summary>
        /// Gets the font style.
        /// </summary>
        /// <value>The font style.</value>
        FontStyle FontStyle { get; }
        /// <summary>
        /// Gets the font stretch.
        /// </summary>
        /// <value>The font stretch.</value>
        FontStretch FontStretch { get; }
        /// <summary>
        /// Gets the font casing.
        /// </summary>
        /// <value>The font casing.</value>
        CharacterCasing FontCasing { get; }
    }
}
