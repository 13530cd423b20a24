/*
 * Markup binding that supplies a spacing value tied to the element's spacing scheme. It binds
 * one-way to ApplicationResources.SpacingSchemeProperty on the target element itself. It hands the
 * binding instance to ApplicationResources.SpacingConverter as parameter, which gives that
 * converter Layer, Area, the side flags, Multiplier and the candidate values set here. Candidates
 * come in write-only pairs: setting CompactThickness, LargeDouble and so on stores into a nullable
 * or reference internal property, so an unset candidate stays null and differs from zero.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel.DataAnnotations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	public sealed class UISpacing : Binding
	{
		/// <summary>
		/// Parameterless form for attribute syntax; Layer stays null.
		/// </summary>
		public UISpacing()
			: this(null)
		{
		}

		public Thickness Multiplier { get; set; } = new Thickness(1.0);


		/// <summary>
		/// ConstructorArgument on Layer lets markup pass the layer positionally and map it back to
		/// this parameter.
		/// </summary>
		public UISpacing(Enum layer)
		{
			Layer = layer;

			// Written through base because inside this class Converter, ConverterParameter, Path
			// and Mode name the private members declared below.
			base.Converter = ApplicationResources.SpacingConverter;
			base.ConverterParameter = this;
			base.Path = new PropertyPath(ApplicationResources.SpacingSchemeProperty);
			RelativeSource = new RelativeSource(RelativeSourceMode.Self);
			base.Mode = BindingMode.OneWay;
		}

		/// <summary>
		/// These ShouldSerialize methods returning false keep Path, Source, ValidationRules,
		/// FallbackValue and TargetNullValue out of serialized markup, so only this class's own
		/// settings are written.
		/// </summary>
		private bool ShouldSerializePath()
		{
			return false;
		}

		private bool ShouldSerializeSource()
		{
			return false;
		}

		private bool ShouldSerializeValidationRules()
		{
			return false;
		}

		private bool ShouldSerializeFallbackValue()
		{
			return false;
		}

		private bool ShouldSerializeTargetNullValue()
		{
			return false;
		}


		[DefaultValue(null), ConstructorArgument("layer")]
		public Enum Layer { get; set; }


		public EUILayoutAreaType Area { get; set; }


		public bool IsLayerStateAsLeft { get; set; }

		public bool IsLayerStateAsTop { get; set; }

		public bool IsLayerStateAsRight { get; set; }

		public bool IsLayerStateAsBottom { get; set; }


		/// <summary>
		/// Write-only: markup can set it, but only CompactThicknessInt can be read back.
		/// </summary>
		public Thickness CompactThickness { set { CompactThicknessInt = value; } }

		public Thickness LargeThickness { set { LargeThicknessInt = value; } }

		public Thickness NeoUIThickness { set { NeoUIThicknessInt = value; } }

		public double CompactDouble { set { CompactDoubleInt = value; } }

		public double LargeDouble { set { LargeDoubleInt = value; } }

		public double NeoUIDouble { set { NeoUIDoubleInt = value; } }

		public IUISettings CompactSettings { set { CompactSettingsInt = value; } }

		public IUISettings LargeSettings { set { LargeSettingsInt = value; } }

		public IUISettings NeoUISettings { set { NeoUISettingsInt = value; } }

		public object CompactObject { set { CompactObjectInt = value; } }

		public object LargeObject { set { LargeObjectInt = value; } }

		public object NeoUIObject { set { NeoUIObjectInt = value; } }


		/// <summary>
		/// Null means the matching candidate was never set.
		/// </summary>
		internal Thickness? CompactThicknessInt { get; set; }

		internal Thickness? LargeThicknessInt { get; set; }

		internal Thickness? NeoUIThicknessInt { get; set; }

		internal double? CompactDoubleInt { get; set; }

		internal double? LargeDoubleInt { get; set; }

		internal double? NeoUIDoubleInt { get; set; }

		internal IUISettings CompactSettingsInt { get; set; }

		internal IUISettings LargeSettingsInt { get; set; }

		internal IUISettings NeoUISettingsInt { get; set; }

		internal object CompactObjectInt { get; set; }

		internal object LargeObjectInt { get; set; }

		internal object NeoUIObjectInt { get; set; }


		/// <summary>
		/// Inside this class these private names refer to the members here, not to the inherited
		/// Binding properties. Assigning them changes nothing on the base binding.
		/// </summary>
		private string BindingGroupName { get; set; }

		private int Delay { get; set; }

		private object FallbackValue { get; set; }

		private string StringFormat { get; set; }

		private object TargetNullValue { get; set; }

		private object AsyncState { get; set; }

		private bool BindsDirectlyToSource { get; set; }

		private IValueConverter Converter { get; set; }

		private CultureInfo ConverterCulture { get; set; }

		private object ConverterParameter { get; set; }

		private string ElementName { get; set; }

		private bool IsAsync { get; set; }

		private BindingMode Mode { get; set; }

		private bool NotifyOnSourceUpdated { get; set; }

		private bool NotifyOnTargetUpdated { get; set; }

		private bool NotifyOnValidationError { get; set; }

		private PropertyPath Path { get; set; }

		private object Source { get; set; }

		private UpdateSourceExceptionFilterCallback UpdateSourceExceptionFilter { get; set; }

		private UpdateSourceTrigger UpdateSourceTrigger { get; set; }

		private bool ValidatesOnDataErrors { get; set; }

		private bool ValidatesOnExceptions { get; set; }

		private bool ValidatesOnNotifyDataErrors { get; set; }

		private System.Collections.ObjectModel.Collection<System.Windows.Controls.ValidationRule> ValidationRules { get; set; }

		private string XPath { get; set; }
	}
}
