/*
 * State of a numeric toolbar field: value, limits, precision, labels, empty-value handling and
 * display format. Every setter goes through SetProperty with the property's name.
 */
namespace Zenlelio.WELVIREL.UI
{
	public class UIToolBarNumericItemViewModel : UIToolBarItemViewModel, IUIToolBarNumericItem
	{
		private double _Value;
		/// <summary>
		/// The limits default to the full double range, and nothing here clamps Value to them.
		/// </summary>
		private double _Minimum = double.MinValue;
		private double _Maximum = double.MaxValue;
		private uint _Precision = 4;
		private bool _IsSignAlwaysVisible;
		private bool _IsEmptyAllowed;
		private string _EmptyLabel;
		private string _RightLabel;
		private bool _IsReadOnly;
		/// <summary>
		/// Doubled braces are escapes, so string.Format with 4 turns this into {0:F4}, a
		/// fixed-point pattern with four decimals; the default Precision is also 4.
		/// </summary>
		private string _ValueStringFormat = "{{0:F{0}}}";

		public double Value { get => _Value; set => SetProperty(ref _Value, value, nameof(Value)); }
		public double Minimum { get => _Minimum; set => SetProperty(ref _Minimum, value, nameof(Minimum)); }
		public double Maximum { get => _Maximum; set => SetProperty(ref _Maximum, value, nameof(Maximum)); }
		public uint Precision { get => _Precision; set => SetProperty(ref _Precision, value, nameof(Precision)); }
		public bool IsSignAlwaysVisible { get => _IsSignAlwaysVisible; set => SetProperty(ref _IsSignAlwaysVisible, value, nameof(IsSignAlwaysVisible)); }
		public bool IsEmptyAllowed { get => _IsEmptyAllowed; set => SetProperty(ref _IsEmptyAllowed, value, nameof(IsEmptyAllowed)); }
		public string EmptyLabel { get => _EmptyLabel; set => SetProperty(ref _EmptyLabel, value, nameof(EmptyLabel)); }
		public string RightLabel { get => _RightLabel; set => SetProperty(ref _RightLabel, value, nameof(RightLabel)); }
		public bool IsReadOnly { get => _IsReadOnly; set => SetProperty(ref _IsReadOnly, value, nameof(IsReadOnly)); }
		public string ValueStringFormat { get => _ValueStringFormat; set => SetProperty(ref _ValueStringFormat, value, nameof(ValueStringFormat)); }
	}
}
