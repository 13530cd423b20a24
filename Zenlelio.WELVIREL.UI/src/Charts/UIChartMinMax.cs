/*
 * Holds an immutable numeric range as a Vector2 whose X is Min and Y is Max. Contains treats a NaN
 * end as open on that side, and nothing enforces Min not exceeding Max. The nested TypeConverter
 * writes the range as invariant-culture text "min, max" and parses that form back through _Regex.
 * Text that does not match yields Undefined.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Numerics;
using System.Text.RegularExpressions;
using Debug = System.Diagnostics.Debug;

namespace Zenlelio.WELVIREL.UI.Charts
{
	[TypeConverter( typeof( UIChartMinMaxConverter ) )]
	public sealed class UIChartMinMax : IEquatable< UIChartMinMax >
	{
		#region Internal fields

		internal readonly Vector2 Vector;

		#endregion

		#region Constructors

		public UIChartMinMax( float min, float max )
			: this( new Vector2( min, max ) )
		{
		}

		internal UIChartMinMax( Vector2 vector )
		{
			Vector = vector;
		}

		#endregion

		#region Public operators

		public static bool operator ==( UIChartMinMax a, UIChartMinMax b )
		{
			// Two nulls are equal and null against a range is not; otherwise the Equals of either
			// non-null side decides.
			return ( ( a ?? b ) is null || ( !( a is null ) && a.Equals( b ) ) || ( !( b is null ) && b.Equals( a ) ) );
		}

		public static bool operator !=( UIChartMinMax a, UIChartMinMax b )
		{
			return !( a == b );
		}

		#endregion

		#region Public methods

		public bool Equals( UIChartMinMax other )
		{
			return !( other is null ) &&
					( ReferenceEquals( this, other ) ||
					  DoubleFloatHelpers.Equals( Vector, other.Vector ) );
		}

		public override bool Equals( object obj )
		{
			// Requires the exact runtime type, so null or any other type is unequal before the
			// cast.
			if ( obj?.GetType() != GetType() )
				return false;
			return Equals( (UIChartMinMax)obj );
		}

		public bool Contains( float value )
		{
			// A NaN value lies inside only a range with a NaN end, such as Undefined.
			if ( float.IsNaN( value ) )
				return float.IsNaN( Min ) || float.IsNaN( Max );

			// Example: for Min NaN and Max 5, -100 is inside and 6 is not. For (2, 7), both 2 and
			// 7 are inside, since both comparisons allow equality.
			return ( float.IsNaN( Min ) || DoubleFloatHelpers.Compare( Min, value ) <= 0 ) &&
					( float.IsNaN( Max ) || DoubleFloatHelpers.Compare(Max, value) >= 0);
		}

		public bool Contains( UIChartMinMax minMax )
		{
			return minMax != null && Contains( minMax.Min ) && Contains( minMax.Max );
		}

		public bool Intersects( UIChartMinMax minMax )
		{
			// Checks only whether either end of minMax falls inside this range, using Contains on
			// each.
			return minMax != null && ( Contains( minMax.Min ) || Contains( minMax.Max ) );
		}

		#endregion

		#region Public properties

		public float Min => Vector.X;

		public float Max => Vector.Y;

		/// <summary>
		/// Example: (2, 7) gives 5, while any NaN end gives 0 rather than NaN.
		/// </summary>
		public float Range => !Single.IsNaN( Max ) && !Single.IsNaN( Min ) ? Max - Min : 0;

		#endregion

		#region Public static members

		public static readonly UIChartMinMax Empty = new UIChartMinMax( Vector2.Zero );

		public static readonly UIChartMinMax Undefined = new UIChartMinMax( Single.NaN, Single.NaN );


		#endregion

		#region Private static members

		/// <summary>
		/// Accepts decimals with an optional leading minus sign, or NaN, so a negative end from
		/// ToString can be parsed back; exponents and infinity do not match and parse to Undefined.
		/// </summary>
		private static readonly Regex _Regex = new Regex( @"^(?'min'NaN|-?\d+(\.\d+)?),\s?(?'max'NaN|-?\d+(\.\d+)?)?$", RegexOptions.Compiled );

		#endregion

		#region Internal classes

		internal sealed class UIChartMinMaxConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType )
			{
				return sourceType == typeof( String ) || base.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
			{
				// Conversion to any destination type is offered, but only when there is no context
				// or the context has no instance.
				return context == null || context.Instance == null;
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value )
			{
				// Null, non-string or blank input goes to the base TypeConverter.
				return value is string str && !string.IsNullOrWhiteSpace( str ) ? FromString( str ) : base.ConvertFrom( context, culture, value );
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
			{
				return ToString( value as UIChartMinMax ) ?? base.ConvertTo( context, culture, value, destinationType );
			}

			private static string ToString( UIChartMinMax sd )
			{
				// Example: Min -1.5 and Max 2 give "-1.5, 2", while a null or non-UIChartMinMax
				// value gives an empty string.
				return sd != null ? sd.Min.ToString( CultureInfo.InvariantCulture ) + ", " + sd.Max.ToString( CultureInfo.InvariantCulture ) : String.Empty;
			}

			private static UIChartMinMax FromString( string str )
			{
				var match = _Regex.Match( str );

				// Example: "3.5, -2" parses to Min 3.5 and Max -2 with no ordering check.
				// Non-matching text yields the shared Undefined instance.
				return !match.Success
					? Undefined
					: new UIChartMinMax( Single.Parse( match.Groups[ "min" ].Value, CultureInfo.InvariantCulture ),
						Single.Parse( match.Groups[ "max" ].Value, CultureInfo.InvariantCulture ) );
			}
		}

		#endregion
	}
}
