/*
 * Base for a one-way binding that turns an element's own culture value into localized text. The
 * constructor points the binding at ApplicationResources.CultureProperty on the target element
 * itself and passes the binding instance as converter parameter. The shared converter can then
 * read the abstract resource key, resource-manager key and upper-case flag of the concrete
 * subclass each time the culture changes.
 */
using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel.DataAnnotations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	public abstract class UILocalizationBindingBase<TResourceKey> : Binding
	{
		protected abstract TResourceKey ResourceKeyInt { get; set; }
		protected abstract string ResourceManagerKeyInt { get; set; }
		protected abstract bool ForceUpperCaseInt { get; set; }


		internal static readonly IValueConverter _Converter = new ConverterInt();


		protected UILocalizationBindingBase()
		{
			Converter = _Converter;
			ConverterParameter = this;
			Path = new PropertyPath(ApplicationResources.CultureProperty);
			RelativeSource = new RelativeSource(RelativeSourceMode.Self);
			Mode = BindingMode.OneWay;
		}


		class ConverterInt : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				UILocalizationBindingBase<TResourceKey> thisInt = parameter as UILocalizationBindingBase<TResourceKey>;

				// Returning DoNothing keeps the target's current value when the parameter is not
				// this binding type or the culture is missing.
				if (thisInt == null) { return DoNothing; }

				CultureInfo language = value as CultureInfo;

				if (language == null) { return DoNothing; }

				return UILocalization.Localize(thisInt.ResourceKeyInt, thisInt.ResourceManagerKeyInt, language, null, thisInt.ForceUpperCaseInt);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new InvalidOperationException("ConvertBack is not supported.");
			}
		}
	}
}
