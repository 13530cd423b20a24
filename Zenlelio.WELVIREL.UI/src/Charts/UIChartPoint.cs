/*
 * Holds an immutable 2-D chart point as a float Vector2, which UIChartInterpolators uses directly
 * for arithmetic. Equality compares X and Y through DoubleFloatHelpers.Compare, and the operators
 * accept null on either side. The nested TypeConverter writes a point as invariant-culture text
 * "x, y" and reads that form back. Text that does not match becomes Undefined.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Numerics;
using System.Text.RegularExpressions;
using Debug = System.Diagnostics.Debug;

namespace Zenlelio.WELVIREL.UI.Charts
{
	[TypeConverter( typeof( UIChartPointConverter ) )]
	public sealed class UIChartPoint : IEquatable< UIChartPoint >
	{
		#region Internal fields

		internal readonly Vector2 Vector;

		#endregion

		#region Constructors

		/// <summary>
		/// Every integer and double overload narrows to float, so precision can drop: the long
		/// 16777217 becomes 16777216.
		/// </summary>
		public UIChartPoint( ulong x, ulong y )
			: this( new Vector2( ( float ) x, ( float ) y ) )
		{
		}

		public UIChartPoint( long x, long y )
			: this( new Vector2( ( float ) x, ( float ) y ) )
		{
		}

		public UIChartPoint( float x, float y )
			: this( new Vector2( x, y ) )
		{
		}

		public UIChartPoint( double x, double y )
			: this( new Vector2( ( float ) x, ( float ) y ) )
		{
		}

		internal UIChartPoint( Vector2 vector )
		{
			Vector = vector;
		}

		#endregion

		#region Public operators

		public static bool operator ==( UIChartPoint a, UIChartPoint b )
		{
			// Two nulls are equal and null against a point is not; otherwise the Equals of either
			// non-null side decides.
			return ( ( a ?? b ) is null || ( !( a is null ) && a.Equals( b ) ) || ( !( b is null ) && b.Equals( a ) ) );
		}

		public static bool operator !=( UIChartPoint a, UIChartPoint b )
		{
			return !( a == b );
		}

		#endregion

		#region Public methods

		public bool Equals( UIChartPoint other )
		{
			if ( other is null )
				return false;

			// The same instance returns true before any coordinate comparison runs.
			if ( ReferenceEquals( this, other ) )
				return true;

			return DoubleFloatHelpers.Compare( Vector.X, other.Vector.X ) == 0 &&
					DoubleFloatHelpers.Compare( Vector.Y, other.Vector.Y ) == 0;
		}

		public override bool Equals( object obj )
		{
			// Requires an exact runtime type match, so null and other types are unequal.
			if ( obj?.GetType() != GetType() )
				return false;
			return Equals( (UIChartPoint)obj );
		}

		#endregion

		#region Public properties

		public float X => Vector.X;

		public float Y => Vector.Y;

		#endregion

		#region Public static members

		public static readonly UIChartPoint One = new UIChartPoint( Vector2.One );

		public static readonly UIChartPoint Zero = new UIChartPoint( Vector2.Zero );

		public static readonly UIChartPoint UnitX = new UIChartPoint( Vector2.UnitX );

		public static readonly UIChartPoint UnitY = new UIChartPoint( Vector2.UnitY );

		/// <summary>
		/// Undefined has NaN for both coordinates and is also what FromString returns for text the
		/// pattern rejects.
		/// </summary>
		public static readonly UIChartPoint Undefined = new UIChartPoint( Single.NaN, Single.NaN );


		#endregion

		#region Private static members

		/// <summary>
		/// Decimals with an optional leading minus sign, or NaN, so a negative coordinate
		/// from ToString can be parsed back.
		/// </summary>
		private static readonly Regex _Regex = new Regex( @"^(?'x'NaN|-?\d+(\.\d+)?),\s?(?'y'NaN|-?\d+(\.\d+)?)?$", RegexOptions.Compiled );

		#endregion

		#region Internal classes

		internal sealed class UIChartPointConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType )
			{
				return sourceType == typeof( String ) || base.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
			{
				// Conversion to any type is offered, but only when there is no context or the
				// context has no instance.
				return context == null || context.Instance == null;
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value )
			{
				// Null, non-string or whitespace input is passed to the base TypeConverter.
				return value is string str && !string.IsNullOrWhiteSpace( str ) ? FromString( str ) : base.ConvertFrom( context, culture, value );
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
			{
				return ToString( value as UIChartPoint ) ?? base.ConvertTo( context, culture, value, destinationType );
			}

			private static string ToString( UIChartPoint sd )
			{
				// Example: (-3, 0.5) gives "-3, 0.5", while a null or non-point value gives an
				// empty string.
				return sd != null ? sd.X.ToString( CultureInfo.InvariantCulture ) + ", " + sd.Y.ToString( CultureInfo.InvariantCulture ) : String.Empty;
			}

			private static UIChartPoint FromString( string str )
			{
				var match = _Regex.Match( str );

				// Example: "10, -4" gives X 10 and Y -4, while "1e5, 2" does not match and gives
				// Undefined.
				return !match.Success
					? Undefined
					: new UIChartPoint( Single.Parse( match.Groups[ "x" ].Value, CultureInfo.InvariantCulture ),
						Single.Parse( match.Groups[ "y" ].Value, CultureInfo.InvariantCulture ) );
			}
		}

		#endregion
	}
}
