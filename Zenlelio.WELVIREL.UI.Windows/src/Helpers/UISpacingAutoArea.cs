/*
 * Multi-binding counterpart of UISpacing for spacing that depends on layout area as well as
 * scheme. Its constructor adds three child bindings: spacing scheme, UISettings.LayoutAreaProperty
 * and UISettings.LayoutAreaModifiersProperty. It then sets RelativeSource, which the public
 * property copies to each child, so all three read from the target element itself. The instance is
 * the parameter of ApplicationResources.SpacingAutoAreaConverter. Up to ten UISpacingDefinition
 * entries go into a lazily created UILayerSpacing through the write-only Definition0 to
 * Definition9 slots.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel.DataAnnotations;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
	[ContentProperty("")]
	public sealed class UISpacingAutoArea : MultiBinding
	{
		public UISpacingAutoArea()
			: this(null)
		{
		}

		public Thickness Multiplier { get; set; } = new Thickness(1.0);


		public UISpacingAutoArea(Enum layer)
		{
			Layer = layer;

			base.Converter = ApplicationResources.SpacingAutoAreaConverter;
			base.ConverterParameter = this;
			// Values reach the converter in the order of this collection: scheme, area, then
			// modifiers.
			base.Bindings.Add(new Binding { Path = new PropertyPath(ApplicationResources.SpacingSchemeProperty) });
			base.Bindings.Add(new Binding { Path = new PropertyPath(UISettings.LayoutAreaProperty) });
			base.Bindings.Add(new Binding { Path = new PropertyPath(UISettings.LayoutAreaModifiersProperty) });
			// Must follow the Add calls, because the setter only reaches bindings already in the
			// collection.
			RelativeSource = new RelativeSource(RelativeSourceMode.Self);
			base.Mode = BindingMode.OneWay;
		}

		/// <summary>
		/// Returning false keeps the constructor-built bindings and unused validation settings out
		/// of serialized markup.
		/// </summary>
		private bool ShouldSerializeBindings()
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

		public RelativeSource RelativeSource
		{
			// Reports the first child's RelativeSource, or null when there are no Binding
			// children.
			get { return base.Bindings.OfType<Binding>().FirstOrDefault()?.RelativeSource; }
			// Only children of type Binding are updated.
			set { base.Bindings.OfType<Binding>().ToList().ForEach(binding => binding.RelativeSource = value); }
		}


		[DefaultValue(null), ConstructorArgument("layer")]
		public Enum Layer { get; set; }


		public bool IsLayerStateAsLeft { get; set; }

		public bool IsLayerStateAsTop { get; set; }

		public bool IsLayerStateAsRight { get; set; }

		public bool IsLayerStateAsBottom { get; set; }


		/// <summary>
		/// Setting any slot first creates the shared UILayerSpacing. Setting Definition3 alone
		/// leaves the other nine slots as the new instance holds them.
		/// </summary>
		public UISpacingDefinition Definition0 { set { UserLayerSpacingInit.Definitions[0] = value; } }
		public UISpacingDefinition Definition1 { set { UserLayerSpacingInit.Definitions[1] = value; } }
		public UISpacingDefinition Definition2 { set { UserLayerSpacingInit.Definitions[2] = value; } }
		public UISpacingDefinition Definition3 { set { UserLayerSpacingInit.Definitions[3] = value; } }
		public UISpacingDefinition Definition4 { set { UserLayerSpacingInit.Definitions[4] = value; } }
		public UISpacingDefinition Definition5 { set { UserLayerSpacingInit.Definitions[5] = value; } }
		public UISpacingDefinition Definition6 { set { UserLayerSpacingInit.Definitions[6] = value; } }
		public UISpacingDefinition Definition7 { set { UserLayerSpacingInit.Definitions[7] = value; } }
		public UISpacingDefinition Definition8 { set { UserLayerSpacingInit.Definitions[8] = value; } }
		public UISpacingDefinition Definition9 { set { UserLayerSpacingInit.Definitions[9] = value; } }

		/// <summary>
		/// Stays null until some DefinitionN setter runs.
		/// </summary>
		internal UILayerSpacing UserLayerSpacing { get; private set; }

		/// <summary>
		/// Created with argument 10 to match the ten Definition slots.
		/// </summary>
		private UILayerSpacing UserLayerSpacingInit { get { return UserLayerSpacing ?? (UserLayerSpacing = new UILayerSpacing(10)); } }


		/// <summary>
		/// As in UISpacing, these private names take over the inherited ones inside this class,
		/// which is why the constructor writes through base.
		/// </summary>
		private string BindingGroupName { get; set; }

		private int Delay { get; set; }

		private object FallbackValue { get; set; }

		private string StringFormat { get; set; }

		private object TargetNullValue { get; set; }

		private IMultiValueConverter Converter { get; set; }

		private CultureInfo ConverterCulture { get; set; }

		private object ConverterParameter { get; set; }

		private BindingMode Mode { get; set; }

		private bool NotifyOnSourceUpdated { get; set; }

		private bool NotifyOnTargetUpdated { get; set; }

		private bool NotifyOnValidationError { get; set; }

		private UpdateSourceExceptionFilterCallback UpdateSourceExceptionFilter { get; set; }

		private UpdateSourceTrigger UpdateSourceTrigger { get; set; }

		private bool ValidatesOnDataErrors { get; set; }

		private bool ValidatesOnExceptions { get; set; }

		private bool ValidatesOnNotifyDataErrors { get; set; }

		private System.Collections.ObjectModel.Collection<System.Windows.Controls.ValidationRule> ValidationRules { get; set; }

		/// <summary>
		/// Inside this class Bindings is this getter-only member and is never assigned, so the real
		/// collection is only reached as base.Bindings.
		/// </summary>
		private System.Collections.ObjectModel.Collection<BindingBase> Bindings { get; }
	}
}
