/*
 * Read-only UI settings that look up a font definition or an icon size by enumeration key, using
 * two dictionaries supplied at construction.
 */
using System.Collections.Generic;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
  internal class Settings : IUISettings
  {
    private readonly IReadOnlyDictionary<Enumerations.EFontSetting, IFontDefinition> _Fonts;
    private readonly IReadOnlyDictionary<EUIIconSizes, double> _IconSizes;

    public Settings( IReadOnlyDictionary<Enumerations.EFontSetting, IFontDefinition> fonts,
                     IReadOnlyDictionary<EUIIconSizes, double> iconSizes )
    {
      _Fonts = fonts;
      _IconSizes = iconSizes;
    }

    public IFontDefinition this[ Enumerations.EFontSetting fontSetting ]
    {
      get
      {
        // A null dictionary or a missing key yields null rather than throwing.
        if ( !( _Fonts?.ContainsKey( fontSetting ) ?? false ) )
        {
          return null;
        }

        return _Fonts[fontSetting];
      }
    }

    public double this[ EUIIconSizes iconSize ]
    {
      get
      {
        // A missing size or a null dictionary gives NaN, so callers must test with double.IsNaN,
        // because NaN compares unequal to every value, itself included.
        if ( !( _IconSizes?.ContainsKey( iconSize ) ?? false ) )
        {
          return double.NaN;
        }

        return _IconSizes[iconSize];
      }
    }
  }
}
