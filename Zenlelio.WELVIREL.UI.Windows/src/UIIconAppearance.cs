/*
 * Holds a full set of brushes for drawing an icon in every combination of colour scheme, layer and
 * interaction state, stored as WPF dependency properties on a freezable object. Each slot is both
 * a named property, such as LightForeground2Hovered, and a cell of the three-key indexer, which
 * GetBrushProperty resolves to the matching registered property. New instances copy the brushes of
 * a shared, lazily built and frozen Default through the BasedOn setter. The Create and Parse
 * factories hand the cached Default to the enum helper as a base. A Reference object travels
 * alongside the brushes; BasedOn copies it, and an unfrozen instance loses it through OnChanged at
 * its next brush change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows {
	/// <summary>
	/// <see cref="UIIconAppearance"/>
	/// </summary>
	public sealed class UIIconAppearance : UIIconAppearanceBase, IEquatable<UIIconAppearance>, IUIObjectReferenceInt {
		/// <summary>
		/// Helper instance of <see cref="UIIconAppearance"/>
		/// </summary>
		private static readonly UIEnumReferenceHelper<UIIconAppearance> _EnumHelper = new UIEnumReferenceHelper<UIIconAppearance>();
		/// <summary>
		/// Default instance of <see cref="UIIconAppearance"/>
		/// </summary>
		private static UIIconAppearance _Default = null;
		#region Static
			#region Properties
				/// <summary>
				/// BasedOn has only a setter. It imports another appearance's brushes and Reference
				/// into this one, and the constructor uses it to seed each new instance from the
				/// cached Default. The Category and Description attributes only affect how
				/// designers and property grids list it.
				/// </summary>
				[Category("UI"), Description("Defines initial state of object.")]
				public UIIconAppearanceBase BasedOn {
					set {
						// A null source is rejected before anything is touched, so a failed call
						// leaves every brush and the Reference exactly as they were.
						if (value == null) {
							throw new ArgumentNullException("BasedOn");
						}
						// The cast yields null when value is some other UIIconAppearanceBase
						// subclass, so the typed Equals below gets either this class or null. When
						// it reports equality, both the brush copy and the Reference update are
						// skipped.
						if (!Equals(value as UIIconAppearance)) {
							// The three nested loops walk every scheme, layer and state listed in
							// the base class's shared collections. A slot missing from those
							// collections is not copied and keeps whatever value this instance
							// already had.
							foreach (EUIColorScheme scheme in UIIconAppearanceBase._Schemes) {
								foreach (EUIIconLayers layer in UIIconAppearanceBase._Layers) {
									foreach (EUIIconLayerStates state in UIIconAppearanceBase._States) {
										// Each source brush goes through GetAsFrozen, so this
										// instance holds frozen brushes and later edits to the
										// source's brush objects cannot reach it. A null slot
										// stays null through the ?. operator. Each write goes
										// through the indexer's SetValue, which raises OnChanged
										// and clears _Reference on an unfrozen instance. On a
										// frozen instance SetValue throws
										// InvalidOperationException partway through the loop.
										this[scheme, layer, state] = value[scheme, layer, state]?.GetAsFrozen() as Brush;
									}
								}
							}
							// Reference is taken only after the loop, because each SetValue above
							// passes through OnChanged and wipes _Reference. Assigned earlier, it
							// would be lost at the first copied brush.
							_Reference = value.Reference;
						}
					}
				}
				/// <summary>
				/// Builds the shared template appearance on the first read and returns that same
				/// frozen instance on later reads, until ResetDefaultIconAppearance clears the
				/// field.
				/// </summary>
				public static UIIconAppearanceBase Default {
					get {
						if (_Default == null) {
							// The base argument is null here, unlike in Create and Parse, because
							// _Default is the very object being built. The application's colour
							// resources are handed to the helper along with the enum value.
							_Default = _EnumHelper.Create(EUIIconAppearances.Default, null, ApplicationResources.Instance.Colors);
							// A null result stays in the field, so the next read of Default tries
							// to build the template again instead of caching the failure.
							if (_Default != null) {
								// Freezing makes the shared template read-only, so no holder of it
								// can change the brushes that every later constructor copies.
								// Trying to set one of its brushes throws
								// InvalidOperationException.
								_Default.Freeze();
							}
						}
						// Returns null when the helper produced no instance; the constructor then
						// skips seeding, and Create and Parse receive a null base.
						return _Default;
					}
				}
			#endregion Properties

			#region Methods
				/// <summary>
				/// Discards the cached template so that the next Default read builds a new one from
				/// the current colour resources.
				/// </summary>
				public static void ResetDefaultIconAppearance() {
					// Instances built before the reset keep the brushes they already hold, since
					// BasedOn copied frozen values rather than linking to the template.
					_Default = null;
					_EnumHelper.Reset(null);
				}
			#endregion Methods
		#endregion Static

		#region Properties
			/// <summary>
			/// Public read-only view of the object attached to this appearance. Writes happen only
			/// through the interface setter, BasedOn, Dispose and OnChanged.
			/// </summary>
			public override object Reference {
				get {
					return _Reference;
				}
			}
			/// <summary>
			/// The explicit interface implementation exposes a setter only through an
			/// IUIObjectReferenceInt cast, while ordinary callers see the read-only property above.
			/// </summary>
			object IUIObjectReferenceInt.Reference {
				get {
					return _Reference;
				}
				// Storing a value here raises no change notification, since _Reference is a plain
				// field. The next brush change on an unfrozen instance will still clear it.
				set {
					_Reference = value;
				}
			}
			/// <summary>
			/// Backing field shared by both Reference properties. Because it is a plain field and
			/// not a dependency property, freezing does not make it read-only; Dispose can still
			/// clear it on a frozen instance.
			/// </summary>
			private Object _Reference;
		#endregion Properties

		#region CTR
			/// <summary>
			/// Seeds a new instance from the cached template when one exists. The field is read
			/// directly rather than the Default property, so a constructor never triggers the lazy
			/// build. Any instance created while _Default is still null starts with every brush
			/// null.
			/// </summary>
			public UIIconAppearance() {
				if (_Default != null) {
					// Copies every brush of the template as a frozen copy, then its Reference, so
					// a fresh instance reports the template's Reference until one of its own
					// brushes changes.
					BasedOn = _Default;
				}
			}
		#endregion CTR

		#region Methods
			/// <summary>
			/// Dispose only drops the Reference; every brush stays set and the object remains
			/// usable afterwards.
			/// </summary>
			public override void Dispose() {
				_Reference = null;
			}
			/// <summary>
			/// Turns text into an appearance through the helper, typed by EUIIconAppearances, with
			/// the current _Default as base. Because the field is read rather than the Default
			/// property, a call made before Default was ever read passes null as the base.
			/// </summary>
			public static UIIconAppearanceBase Parse(string text) {
				return _EnumHelper.Parse<EUIIconAppearances>(text, _Default, ApplicationResources.Instance.Colors);
			}
			/// <summary>
			/// Builds an appearance for one enum value with the same base and colour arguments as
			/// Parse. The same rule applies: an unbuilt _Default is passed as null.
			/// </summary>
			public static UIIconAppearance Create(EUIIconAppearances e) {
				return _EnumHelper.Create(e, _Default, ApplicationResources.Instance.Colors);
			}
			/// <summary>
			/// Hides the base Clone with a typed result. The cast holds because CreateInstanceCore
			/// below supplies a UIIconAppearance to the Freezable cloning machinery.
			/// </summary>
			public new UIIconAppearance Clone()  {
				return (UIIconAppearance)base.Clone();
			}
			/// <summary>
			/// Typed counterpart of Freezable.CloneCurrentValue. The cast rests on
			/// CreateInstanceCore in the same way as in Clone.
			/// </summary>
			public new UIIconAppearance CloneCurrentValue() {
				return (UIIconAppearance)base.CloneCurrentValue();
			}
			/// <summary>
			/// Freezable calls this to obtain the empty instance that Clone, CloneCurrentValue and
			/// GetAsFrozen then fill in. It runs the public constructor, so the new object first
			/// copies the cached Default before the source's values are applied over it.
			/// </summary>
			protected override Freezable CreateInstanceCore() {
				return new UIIconAppearance();
			}
			/// <summary>
			/// Returns whatever the base decides. With isChecking true it only reports whether
			/// freezing is possible; otherwise the freeze is carried out.
			/// </summary>
			protected override bool FreezeCore(bool isChecking) {
				return base.FreezeCore(isChecking);
			}
			/// <summary>
			/// Equality is whatever the base class defines for the argument, null included. BasedOn
			/// relies on this result to skip copying from a source it treats as equal.
			/// </summary>
			public bool Equals(UIIconAppearance other)  {
				return base.Equals(other);
			}
			/// <summary>
			/// Freezable invokes this after any of its dependency properties changes, so it runs
			/// once for each brush slot written in BasedOn.
			/// </summary>
			protected override void OnChanged() {
				// Base handling runs first, so its change notification goes out before the
				// Reference link is dropped.
				base.OnChanged();
				// Only an unfrozen instance clears its link; a frozen instance keeps its
				// Reference, which is how the frozen Default retains the value it was built with.
				if (!IsFrozen) {
					_Reference = null;
				}
			}
		#endregion Methods

		#region Accessors
			/// <summary>
			/// Resolves the three keys through GetBrushProperty to a single registered property,
			/// then reads or writes it. The indexer and the named properties below share storage:
			/// this[Light, Foreground1, Hovered] and LightForeground1Hovered are the same slot.
			/// </summary>
			public override Brush this[EUIColorScheme scheme, EUIIconLayers layer, EUIIconLayerStates state] {
				get {
					// If GetBrushProperty returns null for an unmapped layer or state, GetValue
					// receives null and WPF throws ArgumentNullException instead of returning a
					// null brush.
					return (Brush)GetValue(GetBrushProperty(scheme, layer, state));
				}
				// The protected setter keeps outside code on the named properties, while BasedOn
				// writes through it. On a frozen instance SetValue throws
				// InvalidOperationException.
				protected set {
					SetValue(GetBrushProperty(scheme, layer, state), value);
				}
			}
			/// <summary>
			/// Maps the three keys onto one of 128 dependency properties, from 2 scheme branches ×
			/// 4 layers × 16 states, using nested switches. For example, (Dark, Background,
			/// Pressed) takes the default scheme branch, then the Background case, and returns
			/// DarkBackgroundPressedProperty.
			/// </summary>
			private static DependencyProperty GetBrushProperty(EUIColorScheme scheme, EUIIconLayers layer, EUIIconLayerStates state) {
				// Light is the only scheme matched by name. Every other value, including a numeric
				// value outside the enum's names, falls into the default branch and gets the Dark
				// properties.
				switch (scheme) {
					case EUIColorScheme.Light: {
						// A layer value other than the four listed leaves this switch and reaches
						// the final return null.
						switch (layer) {
							case EUIIconLayers.Background: {
								// Every state switch lists the same 16 states in the same order
								// across all eight scheme-and-layer pairs. A new state therefore
								// needs a case in each of the eight, plus a registered property.
								switch (state) {
									case EUIIconLayerStates.Default: return LightBackgroundDefaultProperty;
									case EUIIconLayerStates.Hovered: return LightBackgroundHoveredProperty;
									case EUIIconLayerStates.Pressed: return LightBackgroundPressedProperty;
									case EUIIconLayerStates.Activated: return LightBackgroundActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return LightBackgroundActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return LightBackgroundActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return LightBackgroundSelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return LightBackgroundSelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return LightBackgroundSelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return LightBackgroundSelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return LightBackgroundSelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return LightBackgroundSelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return LightBackgroundActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return LightBackgroundSelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return LightBackgroundSelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return LightBackgroundDisabledProperty;
								}
								// Reached only for a state with no case above; the break ends the
								// layer switch and control ends at return null.
								break;
							}
							// Foreground1 row of the Light branch. For example, (Light,
							// Foreground1, SelectedPressed) returns
							// LightForeground1SelectedPressedProperty.
							case EUIIconLayers.Foreground1: {
								switch (state) {
									case EUIIconLayerStates.Default: return LightForeground1DefaultProperty;
									case EUIIconLayerStates.Hovered: return LightForeground1HoveredProperty;
									case EUIIconLayerStates.Pressed: return LightForeground1PressedProperty;
									case EUIIconLayerStates.Activated: return LightForeground1ActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return LightForeground1ActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return LightForeground1ActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return LightForeground1SelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return LightForeground1SelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return LightForeground1SelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return LightForeground1SelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return LightForeground1SelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return LightForeground1SelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return LightForeground1ActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return LightForeground1SelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return LightForeground1SelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return LightForeground1DisabledProperty;
								}
								break;
							}
							// Foreground2 row of the Light branch. For example, (Light,
							// Foreground2, ActivatedDisabled) returns
							// LightForeground2ActivatedDisabledProperty.
							case EUIIconLayers.Foreground2: {
								switch (state) {
									case EUIIconLayerStates.Default: return LightForeground2DefaultProperty;
									case EUIIconLayerStates.Hovered: return LightForeground2HoveredProperty;
									case EUIIconLayerStates.Pressed: return LightForeground2PressedProperty;
									case EUIIconLayerStates.Activated: return LightForeground2ActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return LightForeground2ActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return LightForeground2ActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return LightForeground2SelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return LightForeground2SelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return LightForeground2SelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return LightForeground2SelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return LightForeground2SelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return LightForeground2SelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return LightForeground2ActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return LightForeground2SelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return LightForeground2SelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return LightForeground2DisabledProperty;
								}
								break;
							}
							// Foreground3 row of the Light branch. For example, (Light,
							// Foreground3, Disabled) returns LightForeground3DisabledProperty.
							case EUIIconLayers.Foreground3: {
								switch (state) {
									case EUIIconLayerStates.Default: return LightForeground3DefaultProperty;
									case EUIIconLayerStates.Hovered: return LightForeground3HoveredProperty;
									case EUIIconLayerStates.Pressed: return LightForeground3PressedProperty;
									case EUIIconLayerStates.Activated: return LightForeground3ActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return LightForeground3ActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return LightForeground3ActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return LightForeground3SelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return LightForeground3SelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return LightForeground3SelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return LightForeground3SelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return LightForeground3SelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return LightForeground3SelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return LightForeground3ActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return LightForeground3SelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return LightForeground3SelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return LightForeground3DisabledProperty;
								}
								break;
							}
						}
						// Ends the Light branch when the layer or state had no case, so the outer
						// switch exits to the null return.
						break;
					}
					// Dark branch, taken for any scheme that is not Light. Its layer and state
					// cases mirror the Light branch one for one, each returning the Dark-prefixed
					// counterpart.
					default: {
						switch (layer) {
							// For example, (Dark, Background, SelectedActivated) returns
							// DarkBackgroundSelectedActivatedProperty.
							case EUIIconLayers.Background: {
								switch (state) {
									case EUIIconLayerStates.Default: return DarkBackgroundDefaultProperty;
									case EUIIconLayerStates.Hovered: return DarkBackgroundHoveredProperty;
									case EUIIconLayerStates.Pressed: return DarkBackgroundPressedProperty;
									case EUIIconLayerStates.Activated: return DarkBackgroundActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return DarkBackgroundActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return DarkBackgroundActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return DarkBackgroundSelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return DarkBackgroundSelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return DarkBackgroundSelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return DarkBackgroundSelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return DarkBackgroundSelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return DarkBackgroundSelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return DarkBackgroundActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return DarkBackgroundSelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return DarkBackgroundSelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return DarkBackgroundDisabledProperty;
								}
								break;
							}
							// For example, (Dark, Foreground1, Hovered) returns
							// DarkForeground1HoveredProperty.
							case EUIIconLayers.Foreground1: {
								switch (state) {
									case EUIIconLayerStates.Default: return DarkForeground1DefaultProperty;
									case EUIIconLayerStates.Hovered: return DarkForeground1HoveredProperty;
									case EUIIconLayerStates.Pressed: return DarkForeground1PressedProperty;
									case EUIIconLayerStates.Activated: return DarkForeground1ActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return DarkForeground1ActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return DarkForeground1ActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return DarkForeground1SelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return DarkForeground1SelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return DarkForeground1SelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return DarkForeground1SelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return DarkForeground1SelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return DarkForeground1SelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return DarkForeground1ActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return DarkForeground1SelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return DarkForeground1SelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return DarkForeground1DisabledProperty;
								}
								break;
							}
							// For example, (Dark, Foreground2, SelectedActivatedPressed) returns
							// DarkForeground2SelectedActivatedPressedProperty.
							case EUIIconLayers.Foreground2: {
								switch (state) {
									case EUIIconLayerStates.Default: return DarkForeground2DefaultProperty;
									case EUIIconLayerStates.Hovered: return DarkForeground2HoveredProperty;
									case EUIIconLayerStates.Pressed: return DarkForeground2PressedProperty;
									case EUIIconLayerStates.Activated: return DarkForeground2ActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return DarkForeground2ActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return DarkForeground2ActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return DarkForeground2SelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return DarkForeground2SelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return DarkForeground2SelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return DarkForeground2SelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return DarkForeground2SelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return DarkForeground2SelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return DarkForeground2ActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return DarkForeground2SelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return DarkForeground2SelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return DarkForeground2DisabledProperty;
								}
								break;
							}
							// For example, (Dark, Foreground3, Default) returns
							// DarkForeground3DefaultProperty.
							case EUIIconLayers.Foreground3: {
								switch (state) {
									case EUIIconLayerStates.Default: return DarkForeground3DefaultProperty;
									case EUIIconLayerStates.Hovered: return DarkForeground3HoveredProperty;
									case EUIIconLayerStates.Pressed: return DarkForeground3PressedProperty;
									case EUIIconLayerStates.Activated: return DarkForeground3ActivatedProperty;
									case EUIIconLayerStates.ActivatedHovered: return DarkForeground3ActivatedHoveredProperty;
									case EUIIconLayerStates.ActivatedPressed: return DarkForeground3ActivatedPressedProperty;
									case EUIIconLayerStates.Selected: return DarkForeground3SelectedProperty;
									case EUIIconLayerStates.SelectedHovered: return DarkForeground3SelectedHoveredProperty;
									case EUIIconLayerStates.SelectedPressed: return DarkForeground3SelectedPressedProperty;
									case EUIIconLayerStates.SelectedActivated: return DarkForeground3SelectedActivatedProperty;
									case EUIIconLayerStates.SelectedActivatedHovered: return DarkForeground3SelectedActivatedHoveredProperty;
									case EUIIconLayerStates.SelectedActivatedPressed: return DarkForeground3SelectedActivatedPressedProperty;
									case EUIIconLayerStates.ActivatedDisabled: return DarkForeground3ActivatedDisabledProperty;
									case EUIIconLayerStates.SelectedDisabled: return DarkForeground3SelectedDisabledProperty;
									case EUIIconLayerStates.SelectedActivatedDisabled: return DarkForeground3SelectedActivatedDisabledProperty;
									case EUIIconLayerStates.Disabled: return DarkForeground3DisabledProperty;
								}
								break;
							}
						}
						// Ends the Dark branch for an unmatched layer or state, which then reaches
						// the shared null return.
						break;
					}
				}
				// Single null exit for every combination the switches do not cover. The indexer
				// passes this null straight to GetValue or SetValue, which reject it.
				return null;
			}
		#endregion Accessors

		#region Properties Backers
			/// <summary>
			/// Light Background group: sixteen wrapper-and-field pairs, one per state. Each field
			/// registers a Brush-typed property owned by UIIconAppearance with a null default, so a
			/// new instance has no brush in any slot until the constructor's BasedOn or a setter
			/// fills it.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Background brush for Light color scheme.")]
			public Brush LightBackgroundDefault {
				// The getter casts the object from GetValue to Brush. Registration restricts
				// stored values to Brush, so the cast holds for any value that was set and for the
				// null default.
				get { return (Brush)GetValue(LightBackgroundDefaultProperty); }
				// Bindings, styles and XAML set the property through SetValue without calling this
				// wrapper, so code added here would be skipped for them. OnChanged, by contrast,
				// sees every change path.
				set { SetValue(LightBackgroundDefaultProperty, value); }
			}
			/// <summary>
			/// The name string must equal the wrapper property's name for XAML and bindings to find
			/// it, so renaming one means renaming the other. Register throws if a name is
			/// registered twice for the same owner, so each of the 128 names must stay distinct.
			/// </summary>
			public static readonly DependencyProperty LightBackgroundDefaultProperty = DependencyProperty.Register("LightBackgroundDefault", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Background brush for Light color scheme.")]
			public Brush LightBackgroundHovered {
				get { return (Brush)GetValue(LightBackgroundHoveredProperty); }
				set { SetValue(LightBackgroundHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, Hovered).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundHoveredProperty = DependencyProperty.Register("LightBackgroundHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Background brush for Light color scheme.")]
			public Brush LightBackgroundPressed {
				get { return (Brush)GetValue(LightBackgroundPressedProperty); }
				set { SetValue(LightBackgroundPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, Pressed). BasedOn fills it with a
			/// frozen copy of the source's brush in the same slot.
			/// </summary>
			public static readonly DependencyProperty LightBackgroundPressedProperty = DependencyProperty.Register("LightBackgroundPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush LightBackgroundActivated {
				get { return (Brush)GetValue(LightBackgroundActivatedProperty); }
				set { SetValue(LightBackgroundActivatedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, Activated).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundActivatedProperty = DependencyProperty.Register("LightBackgroundActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush LightBackgroundActivatedHovered {
				get { return (Brush)GetValue(LightBackgroundActivatedHoveredProperty); }
				set { SetValue(LightBackgroundActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, ActivatedHovered). Like every slot,
			/// a frozen source copied in by BasedOn cannot be modified here; replacing it means
			/// setting a new brush.
			/// </summary>
			public static readonly DependencyProperty LightBackgroundActivatedHoveredProperty = DependencyProperty.Register("LightBackgroundActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush LightBackgroundActivatedPressed {
				get { return (Brush)GetValue(LightBackgroundActivatedPressedProperty); }
				set { SetValue(LightBackgroundActivatedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, ActivatedPressed).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundActivatedPressedProperty = DependencyProperty.Register("LightBackgroundActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelected {
				get { return (Brush)GetValue(LightBackgroundSelectedProperty); }
				set { SetValue(LightBackgroundSelectedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, Selected).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundSelectedProperty = DependencyProperty.Register("LightBackgroundSelected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelectedHovered {
				get { return (Brush)GetValue(LightBackgroundSelectedHoveredProperty); }
				set { SetValue(LightBackgroundSelectedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, SelectedHovered).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundSelectedHoveredProperty = DependencyProperty.Register("LightBackgroundSelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelectedPressed {
				get { return (Brush)GetValue(LightBackgroundSelectedPressedProperty); }
				set { SetValue(LightBackgroundSelectedPressedProperty, value); }
			}
			public static readonly DependencyProperty LightBackgroundSelectedPressedProperty = DependencyProperty.Register("LightBackgroundSelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelectedActivated {
				get { return (Brush)GetValue(LightBackgroundSelectedActivatedProperty); }
				set { SetValue(LightBackgroundSelectedActivatedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, SelectedActivated).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundSelectedActivatedProperty = DependencyProperty.Register("LightBackgroundSelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelectedActivatedHovered {
				get { return (Brush)GetValue(LightBackgroundSelectedActivatedHoveredProperty); }
				set { SetValue(LightBackgroundSelectedActivatedHoveredProperty, value); }
			}
			public static readonly DependencyProperty LightBackgroundSelectedActivatedHoveredProperty = DependencyProperty.Register("LightBackgroundSelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelectedActivatedPressed {
				get { return (Brush)GetValue(LightBackgroundSelectedActivatedPressedProperty); }
				set { SetValue(LightBackgroundSelectedActivatedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, SelectedActivatedPressed).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundSelectedActivatedPressedProperty = DependencyProperty.Register("LightBackgroundSelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightBackgroundActivatedDisabled {
				get { return (Brush)GetValue(LightBackgroundActivatedDisabledProperty); }
				set { SetValue(LightBackgroundActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, ActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundActivatedDisabledProperty = DependencyProperty.Register("LightBackgroundActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelectedDisabled {
				get { return (Brush)GetValue(LightBackgroundSelectedDisabledProperty); }
				set { SetValue(LightBackgroundSelectedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, SelectedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundSelectedDisabledProperty = DependencyProperty.Register("LightBackgroundSelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightBackgroundSelectedActivatedDisabled {
				get { return (Brush)GetValue(LightBackgroundSelectedActivatedDisabledProperty); }
				set { SetValue(LightBackgroundSelectedActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, SelectedActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightBackgroundSelectedActivatedDisabledProperty = DependencyProperty.Register("LightBackgroundSelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightBackgroundDisabled {
				get { return (Brush)GetValue(LightBackgroundDisabledProperty); }
				set { SetValue(LightBackgroundDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Background, Disabled). It is the last case of
			/// the Light Background state switch, after which an unmatched state falls to null.
			/// </summary>
			public static readonly DependencyProperty LightBackgroundDisabledProperty = DependencyProperty.Register("LightBackgroundDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			/// <summary>
			/// Light Foreground1 group: the same sixteen states as the Background group, reached
			/// through the Foreground1 case of the Light branch. Setting any of them on an unfrozen
			/// instance clears Reference through OnChanged.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1Default {
				get { return (Brush)GetValue(LightForeground1DefaultProperty); }
				set { SetValue(LightForeground1DefaultProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, Default).
			/// </summary>
			public static readonly DependencyProperty LightForeground1DefaultProperty = DependencyProperty.Register("LightForeground1Default", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1Hovered {
				get { return (Brush)GetValue(LightForeground1HoveredProperty); }
				set { SetValue(LightForeground1HoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, Hovered); writing this[Light,
			/// Foreground1, Hovered] changes the same value this wrapper returns.
			/// </summary>
			public static readonly DependencyProperty LightForeground1HoveredProperty = DependencyProperty.Register("LightForeground1Hovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1Pressed {
				get { return (Brush)GetValue(LightForeground1PressedProperty); }
				set { SetValue(LightForeground1PressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, Pressed).
			/// </summary>
			public static readonly DependencyProperty LightForeground1PressedProperty = DependencyProperty.Register("LightForeground1Pressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1Activated {
				get { return (Brush)GetValue(LightForeground1ActivatedProperty); }
				set { SetValue(LightForeground1ActivatedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground1ActivatedProperty = DependencyProperty.Register("LightForeground1Activated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1ActivatedHovered {
				get { return (Brush)GetValue(LightForeground1ActivatedHoveredProperty); }
				set { SetValue(LightForeground1ActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, ActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty LightForeground1ActivatedHoveredProperty = DependencyProperty.Register("LightForeground1ActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1ActivatedPressed {
				get { return (Brush)GetValue(LightForeground1ActivatedPressedProperty); }
				set { SetValue(LightForeground1ActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground1ActivatedPressedProperty = DependencyProperty.Register("LightForeground1ActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1Selected {
				get { return (Brush)GetValue(LightForeground1SelectedProperty); }
				set { SetValue(LightForeground1SelectedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, Selected).
			/// </summary>
			public static readonly DependencyProperty LightForeground1SelectedProperty = DependencyProperty.Register("LightForeground1Selected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1SelectedHovered {
				get { return (Brush)GetValue(LightForeground1SelectedHoveredProperty); }
				set { SetValue(LightForeground1SelectedHoveredProperty, value); }
			}
			public static readonly DependencyProperty LightForeground1SelectedHoveredProperty = DependencyProperty.Register("LightForeground1SelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1SelectedPressed {
				get { return (Brush)GetValue(LightForeground1SelectedPressedProperty); }
				set { SetValue(LightForeground1SelectedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, SelectedPressed).
			/// </summary>
			public static readonly DependencyProperty LightForeground1SelectedPressedProperty = DependencyProperty.Register("LightForeground1SelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1SelectedActivated {
				get { return (Brush)GetValue(LightForeground1SelectedActivatedProperty); }
				set { SetValue(LightForeground1SelectedActivatedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground1SelectedActivatedProperty = DependencyProperty.Register("LightForeground1SelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1SelectedActivatedHovered {
				get { return (Brush)GetValue(LightForeground1SelectedActivatedHoveredProperty); }
				set { SetValue(LightForeground1SelectedActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, SelectedActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty LightForeground1SelectedActivatedHoveredProperty = DependencyProperty.Register("LightForeground1SelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1SelectedActivatedPressed {
				get { return (Brush)GetValue(LightForeground1SelectedActivatedPressedProperty); }
				set { SetValue(LightForeground1SelectedActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground1SelectedActivatedPressedProperty = DependencyProperty.Register("LightForeground1SelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground1ActivatedDisabled {
				get { return (Brush)GetValue(LightForeground1ActivatedDisabledProperty); }
				set { SetValue(LightForeground1ActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, ActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightForeground1ActivatedDisabledProperty = DependencyProperty.Register("LightForeground1ActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground1SelectedDisabled {
				get { return (Brush)GetValue(LightForeground1SelectedDisabledProperty); }
				set { SetValue(LightForeground1SelectedDisabledProperty, value); }
			}
			public static readonly DependencyProperty LightForeground1SelectedDisabledProperty = DependencyProperty.Register("LightForeground1SelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground1SelectedActivatedDisabled {
				get { return (Brush)GetValue(LightForeground1SelectedActivatedDisabledProperty); }
				set { SetValue(LightForeground1SelectedActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, SelectedActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightForeground1SelectedActivatedDisabledProperty = DependencyProperty.Register("LightForeground1SelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Foreground1 brush for Light color scheme.")]
			public Brush LightForeground1Disabled {
				get { return (Brush)GetValue(LightForeground1DisabledProperty); }
				set { SetValue(LightForeground1DisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground1, Disabled).
			/// </summary>
			public static readonly DependencyProperty LightForeground1DisabledProperty = DependencyProperty.Register("LightForeground1Disabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			/// <summary>
			/// Light Foreground2 group, reached through the Foreground2 case of the Light branch.
			/// Each slot keeps a null default until BasedOn or a setter stores a brush.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Foreground2 brush for Light color scheme.")]
			public Brush LightForeground2Default {
				get { return (Brush)GetValue(LightForeground2DefaultProperty); }
				set { SetValue(LightForeground2DefaultProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, Default).
			/// </summary>
			public static readonly DependencyProperty LightForeground2DefaultProperty = DependencyProperty.Register("LightForeground2Default", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Foreground2 brush for Light color scheme.")]
			public Brush LightForeground2Hovered {
				get { return (Brush)GetValue(LightForeground2HoveredProperty); }
				set { SetValue(LightForeground2HoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, Hovered).
			/// </summary>
			public static readonly DependencyProperty LightForeground2HoveredProperty = DependencyProperty.Register("LightForeground2Hovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Foreground2 brush for Light color scheme.")]
			public Brush LightForeground2Pressed {
				get { return (Brush)GetValue(LightForeground2PressedProperty); }
				set { SetValue(LightForeground2PressedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground2PressedProperty = DependencyProperty.Register("LightForeground2Pressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground2 brush for Light color scheme.")]
			public Brush LightForeground2Activated {
				get { return (Brush)GetValue(LightForeground2ActivatedProperty); }
				set { SetValue(LightForeground2ActivatedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, Activated).
			/// </summary>
			public static readonly DependencyProperty LightForeground2ActivatedProperty = DependencyProperty.Register("LightForeground2Activated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground2 brush for Light color scheme.")]
			public Brush LightForeground2ActivatedHovered {
				get { return (Brush)GetValue(LightForeground2ActivatedHoveredProperty); }
				set { SetValue(LightForeground2ActivatedHoveredProperty, value); }
			}
			public static readonly DependencyProperty LightForeground2ActivatedHoveredProperty = DependencyProperty.Register("LightForeground2ActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground2 brush for Light color scheme.")]
			public Brush LightForeground2ActivatedPressed {
				get { return (Brush)GetValue(LightForeground2ActivatedPressedProperty); }
				set { SetValue(LightForeground2ActivatedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, ActivatedPressed).
			/// </summary>
			public static readonly DependencyProperty LightForeground2ActivatedPressedProperty = DependencyProperty.Register("LightForeground2ActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush LightForeground2Selected {
				get { return (Brush)GetValue(LightForeground2SelectedProperty); }
				set { SetValue(LightForeground2SelectedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground2SelectedProperty = DependencyProperty.Register("LightForeground2Selected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush LightForeground2SelectedHovered {
				get { return (Brush)GetValue(LightForeground2SelectedHoveredProperty); }
				set { SetValue(LightForeground2SelectedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, SelectedHovered).
			/// </summary>
			public static readonly DependencyProperty LightForeground2SelectedHoveredProperty = DependencyProperty.Register("LightForeground2SelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush LightForeground2SelectedPressed {
				get { return (Brush)GetValue(LightForeground2SelectedPressedProperty); }
				set { SetValue(LightForeground2SelectedPressedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground2SelectedPressedProperty = DependencyProperty.Register("LightForeground2SelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush LightForeground2SelectedActivated {
				get { return (Brush)GetValue(LightForeground2SelectedActivatedProperty); }
				set { SetValue(LightForeground2SelectedActivatedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, SelectedActivated).
			/// </summary>
			public static readonly DependencyProperty LightForeground2SelectedActivatedProperty = DependencyProperty.Register("LightForeground2SelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush LightForeground2SelectedActivatedHovered {
				get { return (Brush)GetValue(LightForeground2SelectedActivatedHoveredProperty); }
				set { SetValue(LightForeground2SelectedActivatedHoveredProperty, value); }
			}
			public static readonly DependencyProperty LightForeground2SelectedActivatedHoveredProperty = DependencyProperty.Register("LightForeground2SelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush LightForeground2SelectedActivatedPressed {
				get { return (Brush)GetValue(LightForeground2SelectedActivatedPressedProperty); }
				set { SetValue(LightForeground2SelectedActivatedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, SelectedActivatedPressed).
			/// </summary>
			public static readonly DependencyProperty LightForeground2SelectedActivatedPressedProperty = DependencyProperty.Register("LightForeground2SelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground2ActivatedDisabled {
				get { return (Brush)GetValue(LightForeground2ActivatedDisabledProperty); }
				set { SetValue(LightForeground2ActivatedDisabledProperty, value); }
			}
			public static readonly DependencyProperty LightForeground2ActivatedDisabledProperty = DependencyProperty.Register("LightForeground2ActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground2SelectedDisabled {
				get { return (Brush)GetValue(LightForeground2SelectedDisabledProperty); }
				set { SetValue(LightForeground2SelectedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, SelectedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightForeground2SelectedDisabledProperty = DependencyProperty.Register("LightForeground2SelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground2SelectedActivatedDisabled {
				get { return (Brush)GetValue(LightForeground2SelectedActivatedDisabledProperty); }
				set { SetValue(LightForeground2SelectedActivatedDisabledProperty, value); }
			}
			public static readonly DependencyProperty LightForeground2SelectedActivatedDisabledProperty = DependencyProperty.Register("LightForeground2SelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Foreground2 brush for Light color scheme.")]
			public Brush LightForeground2Disabled {
				get { return (Brush)GetValue(LightForeground2DisabledProperty); }
				set { SetValue(LightForeground2DisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground2, Disabled).
			/// </summary>
			public static readonly DependencyProperty LightForeground2DisabledProperty = DependencyProperty.Register("LightForeground2Disabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			/// <summary>
			/// Light Foreground3 group, the last of the Light branch, reached through its
			/// Foreground3 case. It holds the same sixteen per-state slots as the other layers.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Foreground3 brush for Light color scheme.")]
			public Brush LightForeground3Default {
				get { return (Brush)GetValue(LightForeground3DefaultProperty); }
				set { SetValue(LightForeground3DefaultProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, Default).
			/// </summary>
			public static readonly DependencyProperty LightForeground3DefaultProperty = DependencyProperty.Register("LightForeground3Default", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Foreground3 brush for Light color scheme.")]
			public Brush LightForeground3Hovered {
				get { return (Brush)GetValue(LightForeground3HoveredProperty); }
				set { SetValue(LightForeground3HoveredProperty, value); }
			}
			public static readonly DependencyProperty LightForeground3HoveredProperty = DependencyProperty.Register("LightForeground3Hovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Foreground3 brush for Light color scheme.")]
			public Brush LightForeground3Pressed {
				get { return (Brush)GetValue(LightForeground3PressedProperty); }
				set { SetValue(LightForeground3PressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, Pressed).
			/// </summary>
			public static readonly DependencyProperty LightForeground3PressedProperty = DependencyProperty.Register("LightForeground3Pressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground3 brush for Light color scheme.")]
			public Brush LightForeground3Activated {
				get { return (Brush)GetValue(LightForeground3ActivatedProperty); }
				set { SetValue(LightForeground3ActivatedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground3ActivatedProperty = DependencyProperty.Register("LightForeground3Activated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground3 brush for Light color scheme.")]
			public Brush LightForeground3ActivatedHovered {
				get { return (Brush)GetValue(LightForeground3ActivatedHoveredProperty); }
				set { SetValue(LightForeground3ActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, ActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty LightForeground3ActivatedHoveredProperty = DependencyProperty.Register("LightForeground3ActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground3 brush for Light color scheme.")]
			public Brush LightForeground3ActivatedPressed {
				get { return (Brush)GetValue(LightForeground3ActivatedPressedProperty); }
				set { SetValue(LightForeground3ActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground3ActivatedPressedProperty = DependencyProperty.Register("LightForeground3ActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush LightForeground3Selected {
				get { return (Brush)GetValue(LightForeground3SelectedProperty); }
				set { SetValue(LightForeground3SelectedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, Selected).
			/// </summary>
			public static readonly DependencyProperty LightForeground3SelectedProperty = DependencyProperty.Register("LightForeground3Selected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush LightForeground3SelectedHovered {
				get { return (Brush)GetValue(LightForeground3SelectedHoveredProperty); }
				set { SetValue(LightForeground3SelectedHoveredProperty, value); }
			}
			public static readonly DependencyProperty LightForeground3SelectedHoveredProperty = DependencyProperty.Register("LightForeground3SelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush LightForeground3SelectedPressed {
				get { return (Brush)GetValue(LightForeground3SelectedPressedProperty); }
				set { SetValue(LightForeground3SelectedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, SelectedPressed).
			/// </summary>
			public static readonly DependencyProperty LightForeground3SelectedPressedProperty = DependencyProperty.Register("LightForeground3SelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush LightForeground3SelectedActivated {
				get { return (Brush)GetValue(LightForeground3SelectedActivatedProperty); }
				set { SetValue(LightForeground3SelectedActivatedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground3SelectedActivatedProperty = DependencyProperty.Register("LightForeground3SelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush LightForeground3SelectedActivatedHovered {
				get { return (Brush)GetValue(LightForeground3SelectedActivatedHoveredProperty); }
				set { SetValue(LightForeground3SelectedActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, SelectedActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty LightForeground3SelectedActivatedHoveredProperty = DependencyProperty.Register("LightForeground3SelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush LightForeground3SelectedActivatedPressed {
				get { return (Brush)GetValue(LightForeground3SelectedActivatedPressedProperty); }
				set { SetValue(LightForeground3SelectedActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty LightForeground3SelectedActivatedPressedProperty = DependencyProperty.Register("LightForeground3SelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground3ActivatedDisabled {
				get { return (Brush)GetValue(LightForeground3ActivatedDisabledProperty); }
				set { SetValue(LightForeground3ActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, ActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightForeground3ActivatedDisabledProperty = DependencyProperty.Register("LightForeground3ActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground3SelectedDisabled {
				get { return (Brush)GetValue(LightForeground3SelectedDisabledProperty); }
				set { SetValue(LightForeground3SelectedDisabledProperty, value); }
			}
			public static readonly DependencyProperty LightForeground3SelectedDisabledProperty = DependencyProperty.Register("LightForeground3SelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush LightForeground3SelectedActivatedDisabled {
				get { return (Brush)GetValue(LightForeground3SelectedActivatedDisabledProperty); }
				set { SetValue(LightForeground3SelectedActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, SelectedActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty LightForeground3SelectedActivatedDisabledProperty = DependencyProperty.Register("LightForeground3SelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Foreground3 brush for Light color scheme.")]
			public Brush LightForeground3Disabled {
				get { return (Brush)GetValue(LightForeground3DisabledProperty); }
				set { SetValue(LightForeground3DisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Light, Foreground3, Disabled), which is the final Light
			/// slot.
			/// </summary>
			public static readonly DependencyProperty LightForeground3DisabledProperty = DependencyProperty.Register("LightForeground3Disabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			/// <summary>
			/// Dark Background group. The indexer reaches these properties for every scheme other
			/// than Light, so they serve any non-Light scheme value, not only Dark.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Background brush for Dark color scheme.")]
			public Brush DarkBackgroundDefault {
				get { return (Brush)GetValue(DarkBackgroundDefaultProperty); }
				set { SetValue(DarkBackgroundDefaultProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, Default), or with any other non-Light
			/// scheme in place of Dark.
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundDefaultProperty = DependencyProperty.Register("DarkBackgroundDefault", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Background brush for Dark color scheme.")]
			public Brush DarkBackgroundHovered {
				get { return (Brush)GetValue(DarkBackgroundHoveredProperty); }
				set { SetValue(DarkBackgroundHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, Hovered).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundHoveredProperty = DependencyProperty.Register("DarkBackgroundHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Background brush for Dark color scheme.")]
			public Brush DarkBackgroundPressed {
				get { return (Brush)GetValue(DarkBackgroundPressedProperty); }
				set { SetValue(DarkBackgroundPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkBackgroundPressedProperty = DependencyProperty.Register("DarkBackgroundPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Dark color scheme.")]
			public Brush DarkBackgroundActivated {
				get { return (Brush)GetValue(DarkBackgroundActivatedProperty); }
				set { SetValue(DarkBackgroundActivatedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, Activated).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundActivatedProperty = DependencyProperty.Register("DarkBackgroundActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Dark color scheme.")]
			public Brush DarkBackgroundActivatedHovered {
				get { return (Brush)GetValue(DarkBackgroundActivatedHoveredProperty); }
				set { SetValue(DarkBackgroundActivatedHoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkBackgroundActivatedHoveredProperty = DependencyProperty.Register("DarkBackgroundActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Dark color scheme.")]
			public Brush DarkBackgroundActivatedPressed {
				get { return (Brush)GetValue(DarkBackgroundActivatedPressedProperty); }
				set { SetValue(DarkBackgroundActivatedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, ActivatedPressed).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundActivatedPressedProperty = DependencyProperty.Register("DarkBackgroundActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelected {
				get { return (Brush)GetValue(DarkBackgroundSelectedProperty); }
				set { SetValue(DarkBackgroundSelectedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, Selected).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundSelectedProperty = DependencyProperty.Register("DarkBackgroundSelected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelectedHovered {
				get { return (Brush)GetValue(DarkBackgroundSelectedHoveredProperty); }
				set { SetValue(DarkBackgroundSelectedHoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkBackgroundSelectedHoveredProperty = DependencyProperty.Register("DarkBackgroundSelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelectedPressed {
				get { return (Brush)GetValue(DarkBackgroundSelectedPressedProperty); }
				set { SetValue(DarkBackgroundSelectedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, SelectedPressed).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundSelectedPressedProperty = DependencyProperty.Register("DarkBackgroundSelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelectedActivated {
				get { return (Brush)GetValue(DarkBackgroundSelectedActivatedProperty); }
				set { SetValue(DarkBackgroundSelectedActivatedProperty, value); }
			}
			public static readonly DependencyProperty DarkBackgroundSelectedActivatedProperty = DependencyProperty.Register("DarkBackgroundSelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelectedActivatedHovered {
				get { return (Brush)GetValue(DarkBackgroundSelectedActivatedHoveredProperty); }
				set { SetValue(DarkBackgroundSelectedActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, SelectedActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundSelectedActivatedHoveredProperty = DependencyProperty.Register("DarkBackgroundSelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelectedActivatedPressed {
				get { return (Brush)GetValue(DarkBackgroundSelectedActivatedPressedProperty); }
				set { SetValue(DarkBackgroundSelectedActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkBackgroundSelectedActivatedPressedProperty = DependencyProperty.Register("DarkBackgroundSelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkBackgroundActivatedDisabled {
				get { return (Brush)GetValue(DarkBackgroundActivatedDisabledProperty); }
				set { SetValue(DarkBackgroundActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, ActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundActivatedDisabledProperty = DependencyProperty.Register("DarkBackgroundActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelectedDisabled {
				get { return (Brush)GetValue(DarkBackgroundSelectedDisabledProperty); }
				set { SetValue(DarkBackgroundSelectedDisabledProperty, value); }
			}
			public static readonly DependencyProperty DarkBackgroundSelectedDisabledProperty = DependencyProperty.Register("DarkBackgroundSelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkBackgroundSelectedActivatedDisabled {
				get { return (Brush)GetValue(DarkBackgroundSelectedActivatedDisabledProperty); }
				set { SetValue(DarkBackgroundSelectedActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, SelectedActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundSelectedActivatedDisabledProperty = DependencyProperty.Register("DarkBackgroundSelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Dark color scheme.")]
			public Brush DarkBackgroundDisabled {
				get { return (Brush)GetValue(DarkBackgroundDisabledProperty); }
				set { SetValue(DarkBackgroundDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Background, Disabled).
			/// </summary>
			public static readonly DependencyProperty DarkBackgroundDisabledProperty = DependencyProperty.Register("DarkBackgroundDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			/// <summary>
			/// Dark Foreground1 group, reached through the Foreground1 case of the default scheme
			/// branch.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Foreground1 brush for Dark color scheme.")]
			public Brush DarkForeground1Default {
				get { return (Brush)GetValue(DarkForeground1DefaultProperty); }
				set { SetValue(DarkForeground1DefaultProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, Default).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1DefaultProperty = DependencyProperty.Register("DarkForeground1Default", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Foreground1 brush for Dark color scheme.")]
			public Brush DarkForeground1Hovered {
				get { return (Brush)GetValue(DarkForeground1HoveredProperty); }
				set { SetValue(DarkForeground1HoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground1HoveredProperty = DependencyProperty.Register("DarkForeground1Hovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Foreground1 brush for Dark color scheme.")]
			public Brush DarkForeground1Pressed {
				get { return (Brush)GetValue(DarkForeground1PressedProperty); }
				set { SetValue(DarkForeground1PressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, Pressed).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1PressedProperty = DependencyProperty.Register("DarkForeground1Pressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground1 brush for Dark color scheme.")]
			public Brush DarkForeground1Activated {
				get { return (Brush)GetValue(DarkForeground1ActivatedProperty); }
				set { SetValue(DarkForeground1ActivatedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground1ActivatedProperty = DependencyProperty.Register("DarkForeground1Activated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground1 brush for Dark color scheme.")]
			public Brush DarkForeground1ActivatedHovered {
				get { return (Brush)GetValue(DarkForeground1ActivatedHoveredProperty); }
				set { SetValue(DarkForeground1ActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, ActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1ActivatedHoveredProperty = DependencyProperty.Register("DarkForeground1ActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground1 brush for Dark color scheme.")]
			public Brush DarkForeground1ActivatedPressed {
				get { return (Brush)GetValue(DarkForeground1ActivatedPressedProperty); }
				set { SetValue(DarkForeground1ActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground1ActivatedPressedProperty = DependencyProperty.Register("DarkForeground1ActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkForeground1Selected {
				get { return (Brush)GetValue(DarkForeground1SelectedProperty); }
				set { SetValue(DarkForeground1SelectedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, Selected).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1SelectedProperty = DependencyProperty.Register("DarkForeground1Selected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkForeground1SelectedHovered {
				get { return (Brush)GetValue(DarkForeground1SelectedHoveredProperty); }
				set { SetValue(DarkForeground1SelectedHoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground1SelectedHoveredProperty = DependencyProperty.Register("DarkForeground1SelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkForeground1SelectedPressed {
				get { return (Brush)GetValue(DarkForeground1SelectedPressedProperty); }
				set { SetValue(DarkForeground1SelectedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, SelectedPressed).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1SelectedPressedProperty = DependencyProperty.Register("DarkForeground1SelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkForeground1SelectedActivated {
				get { return (Brush)GetValue(DarkForeground1SelectedActivatedProperty); }
				set { SetValue(DarkForeground1SelectedActivatedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground1SelectedActivatedProperty = DependencyProperty.Register("DarkForeground1SelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkForeground1SelectedActivatedHovered {
				get { return (Brush)GetValue(DarkForeground1SelectedActivatedHoveredProperty); }
				set { SetValue(DarkForeground1SelectedActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, SelectedActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1SelectedActivatedHoveredProperty = DependencyProperty.Register("DarkForeground1SelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkForeground1SelectedActivatedPressed {
				get { return (Brush)GetValue(DarkForeground1SelectedActivatedPressedProperty); }
				set { SetValue(DarkForeground1SelectedActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground1SelectedActivatedPressedProperty = DependencyProperty.Register("DarkForeground1SelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground1ActivatedDisabled {
				get { return (Brush)GetValue(DarkForeground1ActivatedDisabledProperty); }
				set { SetValue(DarkForeground1ActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, ActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1ActivatedDisabledProperty = DependencyProperty.Register("DarkForeground1ActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground1SelectedDisabled {
				get { return (Brush)GetValue(DarkForeground1SelectedDisabledProperty); }
				set { SetValue(DarkForeground1SelectedDisabledProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground1SelectedDisabledProperty = DependencyProperty.Register("DarkForeground1SelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground1SelectedActivatedDisabled {
				get { return (Brush)GetValue(DarkForeground1SelectedActivatedDisabledProperty); }
				set { SetValue(DarkForeground1SelectedActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, SelectedActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1SelectedActivatedDisabledProperty = DependencyProperty.Register("DarkForeground1SelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Foreground1 brush for Dark color scheme.")]
			public Brush DarkForeground1Disabled {
				get { return (Brush)GetValue(DarkForeground1DisabledProperty); }
				set { SetValue(DarkForeground1DisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground1, Disabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground1DisabledProperty = DependencyProperty.Register("DarkForeground1Disabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			/// <summary>
			/// Dark Foreground2 group, reached through the Foreground2 case of the default scheme
			/// branch.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Foreground2 brush for Dark color scheme.")]
			public Brush DarkForeground2Default {
				get { return (Brush)GetValue(DarkForeground2DefaultProperty); }
				set { SetValue(DarkForeground2DefaultProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, Default).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2DefaultProperty = DependencyProperty.Register("DarkForeground2Default", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Foreground2 brush for Dark color scheme.")]
			public Brush DarkForeground2Hovered {
				get { return (Brush)GetValue(DarkForeground2HoveredProperty); }
				set { SetValue(DarkForeground2HoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground2HoveredProperty = DependencyProperty.Register("DarkForeground2Hovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Foreground2 brush for Dark color scheme.")]
			public Brush DarkForeground2Pressed {
				get { return (Brush)GetValue(DarkForeground2PressedProperty); }
				set { SetValue(DarkForeground2PressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, Pressed).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2PressedProperty = DependencyProperty.Register("DarkForeground2Pressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground2 brush for Dark color scheme.")]
			public Brush DarkForeground2Activated {
				get { return (Brush)GetValue(DarkForeground2ActivatedProperty); }
				set { SetValue(DarkForeground2ActivatedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground2ActivatedProperty = DependencyProperty.Register("DarkForeground2Activated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground2 brush for Dark color scheme.")]
			public Brush DarkForeground2ActivatedHovered {
				get { return (Brush)GetValue(DarkForeground2ActivatedHoveredProperty); }
				set { SetValue(DarkForeground2ActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, ActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2ActivatedHoveredProperty = DependencyProperty.Register("DarkForeground2ActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground2 brush for Dark color scheme.")]
			public Brush DarkForeground2ActivatedPressed {
				get { return (Brush)GetValue(DarkForeground2ActivatedPressedProperty); }
				set { SetValue(DarkForeground2ActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground2ActivatedPressedProperty = DependencyProperty.Register("DarkForeground2ActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkForeground2Selected {
				get { return (Brush)GetValue(DarkForeground2SelectedProperty); }
				set { SetValue(DarkForeground2SelectedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, Selected).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2SelectedProperty = DependencyProperty.Register("DarkForeground2Selected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkForeground2SelectedHovered {
				get { return (Brush)GetValue(DarkForeground2SelectedHoveredProperty); }
				set { SetValue(DarkForeground2SelectedHoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground2SelectedHoveredProperty = DependencyProperty.Register("DarkForeground2SelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkForeground2SelectedPressed {
				get { return (Brush)GetValue(DarkForeground2SelectedPressedProperty); }
				set { SetValue(DarkForeground2SelectedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, SelectedPressed).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2SelectedPressedProperty = DependencyProperty.Register("DarkForeground2SelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkForeground2SelectedActivated {
				get { return (Brush)GetValue(DarkForeground2SelectedActivatedProperty); }
				set { SetValue(DarkForeground2SelectedActivatedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground2SelectedActivatedProperty = DependencyProperty.Register("DarkForeground2SelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkForeground2SelectedActivatedHovered {
				get { return (Brush)GetValue(DarkForeground2SelectedActivatedHoveredProperty); }
				set { SetValue(DarkForeground2SelectedActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, SelectedActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2SelectedActivatedHoveredProperty = DependencyProperty.Register("DarkForeground2SelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkForeground2SelectedActivatedPressed {
				get { return (Brush)GetValue(DarkForeground2SelectedActivatedPressedProperty); }
				set { SetValue(DarkForeground2SelectedActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground2SelectedActivatedPressedProperty = DependencyProperty.Register("DarkForeground2SelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground2ActivatedDisabled {
				get { return (Brush)GetValue(DarkForeground2ActivatedDisabledProperty); }
				set { SetValue(DarkForeground2ActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, ActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2ActivatedDisabledProperty = DependencyProperty.Register("DarkForeground2ActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground2SelectedDisabled {
				get { return (Brush)GetValue(DarkForeground2SelectedDisabledProperty); }
				set { SetValue(DarkForeground2SelectedDisabledProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground2SelectedDisabledProperty = DependencyProperty.Register("DarkForeground2SelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground2SelectedActivatedDisabled {
				get { return (Brush)GetValue(DarkForeground2SelectedActivatedDisabledProperty); }
				set { SetValue(DarkForeground2SelectedActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, SelectedActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2SelectedActivatedDisabledProperty = DependencyProperty.Register("DarkForeground2SelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Foreground2 brush for Dark color scheme.")]
			public Brush DarkForeground2Disabled {
				get { return (Brush)GetValue(DarkForeground2DisabledProperty); }
				set { SetValue(DarkForeground2DisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground2, Disabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground2DisabledProperty = DependencyProperty.Register("DarkForeground2Disabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

			/// <summary>
			/// Dark Foreground3 group, the final block of registrations, reached through the
			/// Foreground3 case of the default scheme branch.
			/// </summary>
			[Category("UI"), Description("Gets or sets 'Default' Foreground3 brush for Dark color scheme.")]
			public Brush DarkForeground3Default {
				get { return (Brush)GetValue(DarkForeground3DefaultProperty); }
				set { SetValue(DarkForeground3DefaultProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, Default).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3DefaultProperty = DependencyProperty.Register("DarkForeground3Default", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Hovered' Foreground3 brush for Dark color scheme.")]
			public Brush DarkForeground3Hovered {
				get { return (Brush)GetValue(DarkForeground3HoveredProperty); }
				set { SetValue(DarkForeground3HoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground3HoveredProperty = DependencyProperty.Register("DarkForeground3Hovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Pressed' Foreground3 brush for Dark color scheme.")]
			public Brush DarkForeground3Pressed {
				get { return (Brush)GetValue(DarkForeground3PressedProperty); }
				set { SetValue(DarkForeground3PressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, Pressed).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3PressedProperty = DependencyProperty.Register("DarkForeground3Pressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Foreground3 brush for Dark color scheme.")]
			public Brush DarkForeground3Activated {
				get { return (Brush)GetValue(DarkForeground3ActivatedProperty); }
				set { SetValue(DarkForeground3ActivatedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground3ActivatedProperty = DependencyProperty.Register("DarkForeground3Activated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Foreground3 brush for Dark color scheme.")]
			public Brush DarkForeground3ActivatedHovered {
				get { return (Brush)GetValue(DarkForeground3ActivatedHoveredProperty); }
				set { SetValue(DarkForeground3ActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, ActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3ActivatedHoveredProperty = DependencyProperty.Register("DarkForeground3ActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Foreground3 brush for Dark color scheme.")]
			public Brush DarkForeground3ActivatedPressed {
				get { return (Brush)GetValue(DarkForeground3ActivatedPressedProperty); }
				set { SetValue(DarkForeground3ActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground3ActivatedPressedProperty = DependencyProperty.Register("DarkForeground3ActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkForeground3Selected {
				get { return (Brush)GetValue(DarkForeground3SelectedProperty); }
				set { SetValue(DarkForeground3SelectedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, Selected).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3SelectedProperty = DependencyProperty.Register("DarkForeground3Selected", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkForeground3SelectedHovered {
				get { return (Brush)GetValue(DarkForeground3SelectedHoveredProperty); }
				set { SetValue(DarkForeground3SelectedHoveredProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground3SelectedHoveredProperty = DependencyProperty.Register("DarkForeground3SelectedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkForeground3SelectedPressed {
				get { return (Brush)GetValue(DarkForeground3SelectedPressedProperty); }
				set { SetValue(DarkForeground3SelectedPressedProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, SelectedPressed).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3SelectedPressedProperty = DependencyProperty.Register("DarkForeground3SelectedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Activated' Background brush for Light color scheme.")]
			public Brush DarkForeground3SelectedActivated {
				get { return (Brush)GetValue(DarkForeground3SelectedActivatedProperty); }
				set { SetValue(DarkForeground3SelectedActivatedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground3SelectedActivatedProperty = DependencyProperty.Register("DarkForeground3SelectedActivated", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedHovered' Background brush for Light color scheme.")]
			public Brush DarkForeground3SelectedActivatedHovered {
				get { return (Brush)GetValue(DarkForeground3SelectedActivatedHoveredProperty); }
				set { SetValue(DarkForeground3SelectedActivatedHoveredProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, SelectedActivatedHovered).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3SelectedActivatedHoveredProperty = DependencyProperty.Register("DarkForeground3SelectedActivatedHovered", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'ActivatedPressed' Background brush for Light color scheme.")]
			public Brush DarkForeground3SelectedActivatedPressed {
				get { return (Brush)GetValue(DarkForeground3SelectedActivatedPressedProperty); }
				set { SetValue(DarkForeground3SelectedActivatedPressedProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground3SelectedActivatedPressedProperty = DependencyProperty.Register("DarkForeground3SelectedActivatedPressed", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground3ActivatedDisabled {
				get { return (Brush)GetValue(DarkForeground3ActivatedDisabledProperty); }
				set { SetValue(DarkForeground3ActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, ActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3ActivatedDisabledProperty = DependencyProperty.Register("DarkForeground3ActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground3SelectedDisabled {
				get { return (Brush)GetValue(DarkForeground3SelectedDisabledProperty); }
				set { SetValue(DarkForeground3SelectedDisabledProperty, value); }
			}
			public static readonly DependencyProperty DarkForeground3SelectedDisabledProperty = DependencyProperty.Register("DarkForeground3SelectedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Background brush for Light color scheme.")]
			public Brush DarkForeground3SelectedActivatedDisabled {
				get { return (Brush)GetValue(DarkForeground3SelectedActivatedDisabledProperty); }
				set { SetValue(DarkForeground3SelectedActivatedDisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, SelectedActivatedDisabled).
			/// </summary>
			public static readonly DependencyProperty DarkForeground3SelectedActivatedDisabledProperty = DependencyProperty.Register("DarkForeground3SelectedActivatedDisabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
			[Category("UI"), Description("Gets or sets 'Disabled' Foreground3 brush for Dark color scheme.")]
			public Brush DarkForeground3Disabled {
				get { return (Brush)GetValue(DarkForeground3DisabledProperty); }
				set { SetValue(DarkForeground3DisabledProperty, value); }
			}
			/// <summary>
			/// Reached from the indexer as (Dark, Foreground3, Disabled). It is the last of the 128
			/// registered slots and the final case of the Dark Foreground3 state switch.
			/// </summary>
			public static readonly DependencyProperty DarkForeground3DisabledProperty = DependencyProperty.Register("DarkForeground3Disabled", typeof(Brush), typeof(UIIconAppearance), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
		#endregion Properties Backers
	}
}
