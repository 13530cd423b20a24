/*
 * Holds the per-area spacing definitions of one UI layer and resolves a Thickness or IUISettings
 * for a spacing scheme and layout area. Both lookups take the first non-null definition whose Area
 * passes area.CheckFlags and read the member for the scheme. When nothing is found, they follow
 * BasedOn to another layer fetched from ApplicationResources.Instance as IUILayersStorage and
 * repeat the lookup there. The public getters throw when the whole chain yields nothing, and
 * equality ignores the order of Definitions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using System.Linq;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
  [ContentProperty( "Definitions" )]
  [DefaultProperty( "Definitions" )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  internal sealed class UILayerSpacing : IEquatable<UILayerSpacing>
  {
    public UILayerSpacing()
    {
      Definitions = new List<UISpacingDefinition>();
    }

    /// <summary>
    /// Pre-fills Definitions with count null slots (0 to 255), which the lookups and equality skip
    /// over or tolerate.
    /// </summary>
    public UILayerSpacing( byte count )
      : this()
    {
      for ( var i = 0; i < count; i++ )
      {
        Definitions.Add( null );
      }
    }

    public List<UISpacingDefinition> Definitions { get; }

    public Enum BasedOn { get; set; }

    public bool Equals( UILayerSpacing other )
    {
      // Both lists are sorted by Area, with null entries first, then compared element by element
      // using each definition's own equality, so lists of different length are unequal.
      return other != null &&
             Definitions.OrderBy( definition => definition?.Area ).ToList().SequenceEqual( other.Definitions.OrderBy( definition => definition?.Area ).ToList() );
    }

    public static bool operator ==( UILayerSpacing a, UILayerSpacing b )
    {
      return Equals( a, b );
    }

    public static bool operator !=( UILayerSpacing a, UILayerSpacing b )
    {
      return !Equals( a, b );
    }

    public override bool Equals( object other )
    {
      return Equals( other as UILayerSpacing );
    }

    /// <summary>
    /// A constant hash stays consistent with the order-insensitive Equals, and every instance lands
    /// in the same hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
      return 0;
    }

    public Thickness? GetThickness( EUISpacingScheme scheme, EUILayoutAreaType area )
    {
      var thickness = GetThicknessInt( scheme, area );

      if ( !thickness.HasValue )
      {
        throw new Exception( $"Can not find {scheme} spacing definition of {area} for retrieving Thickness." );
      }

      return thickness.Value;
    }

    public IUISettings GetSettings( EUISpacingScheme scheme, EUILayoutAreaType area )
    {
      return GetSettingsInt( scheme, area ) ?? throw new Exception( $"Can not find {scheme} spacing definition of {area} for retrieving IUISettings." );
    }

    private Thickness? GetThicknessInt( EUISpacingScheme scheme, EUILayoutAreaType area )
    {
      // Only the first matching definition is considered. If its member for the scheme is null,
      // later matches are not tried and the base layer is consulted instead.
      var definition = Definitions.FirstOrDefault( d => ( d != null ) && area.CheckFlags( d.Area ) );
      Thickness? value = null;

      if ( definition != null )
      {
        switch ( scheme )
        {
          case EUISpacingScheme.NeoUI:
            value = definition.NeoUI;
            break;
          case EUISpacingScheme.Compact:
            value = definition.Compact;
            break;
          // Any scheme other than NeoUI and Compact reads the Large values.
          default:
            value = definition.Large;
            break;
        }
      }

      if ( value == null )
      {
        // Without BasedOn the chain ends here, and the public caller turns the null into an
        // exception.
        if ( BasedOn == null )
          return null;

        var layers = ApplicationResources.Instance as IUILayersStorage;
        // The base layer must itself be a UILayerSpacing, or the search ends with null; otherwise
        // it continues through that layer's own BasedOn.
        var baseLayer = layers.GetLayerSpacing( BasedOn ) as UILayerSpacing;

        if ( baseLayer == null )
          return null;

        return baseLayer.GetThicknessInt( scheme, area );
      }

      return value;
    }

    private IUISettings GetSettingsInt( EUISpacingScheme scheme, EUILayoutAreaType area )
    {
      // Resolves the same way as GetThicknessInt but reads the per-scheme settings members.
      var definition = Definitions.FirstOrDefault( d => ( d != null ) && area.CheckFlags( d.Area ) );
      IUISettings value = null;

      if ( definition != null )
      {
        switch ( scheme )
        {
          case EUISpacingScheme.NeoUI:
            value = definition.NeoUISettings;
            break;
          case EUISpacingScheme.Compact:
            value = definition.CompactSettings;
            break;
          default:
            value = definition.LargeSettings;
            break;
        }
      }

      if ( value == null )
      {
        if ( BasedOn == null )
          return null;

        var layers = ApplicationResources.Instance as IUILayersStorage;
        var baseLayer = layers.GetLayerSpacing( BasedOn ) as UILayerSpacing;

        if ( baseLayer == null )
          return null;

        return baseLayer.GetSettingsInt( scheme, area );
      }

      return value;
    }
  }
}
