/*
 * Describes per-scheme spacing for one layout area: an optional area plus nullable Compact, Large
 * and NeoUI thicknesses and three settings objects. Equality compares the area and the three
 * thicknesses through ComposedFloatingValuesHelpers.Equals and leaves the settings out. A nested
 * TypeConverter lets markup write the object as a string such as "Compact=4 2 4 2, Large=8". It
 * parses key=value pairs and writes them back in the same form.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	[TypeConverter(typeof(UISpacingDefinitionConverter))]
	public sealed class UISpacingDefinition : IEquatable<UISpacingDefinition>
	{
		public bool Equals(UISpacingDefinition other)
		{
			return other != null &&
				this.Area == other.Area &&
				ComposedFloatingValuesHelpers.Equals(this.Compact, other.Compact) &&
				ComposedFloatingValuesHelpers.Equals(this.Large, other.Large) &&
				ComposedFloatingValuesHelpers.Equals(this.NeoUI, other.NeoUI);
		}

		public static bool operator ==(UISpacingDefinition a, UISpacingDefinition b)
		{
			// object.Equals handles null on either side before calling the virtual Equals, so two
			// null references compare equal.
			return object.Equals(a, b);
		}

		public static bool operator !=(UISpacingDefinition a, UISpacingDefinition b)
		{
			return !object.Equals(a, b);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as UISpacingDefinition);
		}

		public override int GetHashCode()
		{
			// A constant hash keeps equal definitions hashing alike, but puts every instance in
			// the same hash bucket.
			return 0;
		}


		public Windows.Enumerations.EUILayoutAreaType Area { get; set; }

		public Thickness? Compact { get; set; }

		public Thickness? Large { get; set; }

		public Thickness? NeoUI { get; set; }


		public IUISettings CompactSettings { get; set; }

		public IUISettings LargeSettings { get; set; }

		public IUISettings NeoUISettings { get; set; }


		sealed class UISpacingDefinitionConverter : TypeConverter
		{
			/// <summary>
			/// Each match is one pair. Group 2 is the key, with no comma, equals sign or
			/// whitespace, and group 3 is the value up to the next comma.
			/// </summary>
			static readonly Regex _Re = new Regex(@"(([^,=\s]+)\s*=\s*([^,]+))+", RegexOptions.Compiled);
			/// <summary>
			/// Shared Thickness converter that parses values such as "4" or "4 2 4 2".
			/// </summary>
			static readonly TypeConverter _Converter = TypeDescriptor.GetConverter(typeof(Thickness));


			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return context == null || context.Instance == null;
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				// Blank or non-string input is left to the base converter.
				if (string.IsNullOrWhiteSpace(value as string)) { return base.ConvertFrom(context, culture, value); }

				return FromString((string)value);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				// A null definition, or one with nothing written, yields null here and falls back
				// to the base ConvertTo.
				return ToString(value as UISpacingDefinition) ?? base.ConvertTo(context, culture, value, destinationType);
			}


			static string ToString(UISpacingDefinition sd)
			{
				string ret = null;

				if (sd != null)
				{
					// An Undefined area and null thicknesses are omitted, and the settings objects
					// are never written.
					if (sd.Area != Windows.Enumerations.EUILayoutAreaType.Undefined)
					{
						ret = string.Format("Area={0}", sd.Area);
					}

					if (sd.Compact != null)
					{
						// The first part present gets no leading comma. Compact 4,2,4,2 plus Large
						// 8,8,8,8 gives "Compact=4 2 4 2, Large=8 8 8 8".
						ret = string.IsNullOrWhiteSpace(ret) ? string.Format("Compact={0}", ThicknessToString(sd.Compact.Value)) : ret + string.Format(", Compact={0}", ThicknessToString(sd.Compact.Value));
					}

					if (sd.Large != null)
					{
						ret = string.IsNullOrWhiteSpace(ret) ? string.Format("Large={0}", ThicknessToString(sd.Large.Value)) : ret + string.Format(", Large={0}", ThicknessToString(sd.Large.Value));
					}

					if (sd.NeoUI != null)
					{
						ret = string.IsNullOrWhiteSpace(ret) ? string.Format("NeoUI={0}", ThicknessToString(sd.NeoUI.Value)) : ret + string.Format(", NeoUI={0}", ThicknessToString(sd.NeoUI.Value));
					}
				}

				return ret;
			}

			static string ThicknessToString(Thickness t)
			{
				// Invariant formatting keeps the decimal point stable whatever the culture,
				// matching ConvertFromInvariantString in FromString.
				return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", t.Left, t.Top, t.Right, t.Bottom);
			}

			static UISpacingDefinition FromString(string str)
			{
				UISpacingDefinition
				ret = new UISpacingDefinition();

				// The pattern always has four groups, so the filter keeps each match. A repeated
				// key overwrites the earlier value.
				_Re.Matches(str).Where(match => match.Groups.Count == 4).ToList().ForEach(match =>
				{
					string
					key = match.Groups[2].Value.Trim(),
					value = match.Groups[3].Value.Trim();

					if (string.Equals(key, "Area", StringComparison.InvariantCultureIgnoreCase))
					{
						// An area name that fails a case-insensitive parse is ignored and leaves
						// Area unchanged.
						if (Enum.TryParse<Windows.Enumerations.EUILayoutAreaType>(value, true, out Windows.Enumerations.EUILayoutAreaType area)) { ret.Area = area; }
					}
					else
					{
						Thickness? thickness;

						// An unparsable thickness becomes null instead of throwing, which clears
						// that property.
						try { thickness = _Converter.ConvertFromInvariantString(value) as Thickness?; }
						catch { thickness = null; }

						if (string.Equals(key, "Compact", StringComparison.InvariantCultureIgnoreCase))
						{
							ret.Compact = thickness;
						}
						else if (string.Equals(key, "Large", StringComparison.InvariantCultureIgnoreCase))
						{
							ret.Large = thickness;
						}
						else
						{
							// Any key other than Area, Compact or Large, including a misspelled
							// one, sets NeoUI.
							ret.NeoUI = thickness;
						}
					}
				});

				return ret;
			}
		}
	}
}
