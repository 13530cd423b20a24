/*
 * Generic step view whose background follows the IsBackstage value of its step data context. The
 * constructor wires OnDataContextChanged, which installs a three-part multi-binding choosing
 * between two themed layers, or clears it when the context is not an IStep.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.UiContracts;

using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.Suite.Views.Steps;

[ViewExport(typeof(IStep))]
[ExcludeFromCodeCoverage]
public partial class StepView
{
    private readonly ILogger<StepView> _Logger;

    [ImportingConstructor]
    public StepView( [ Import ] ILoggerFactory loggerFactory )
    {
        InitializeComponent();
        // Subscribing before any data context is inherited lets the first context already trigger
        // the binding.
        DataContextChanged += OnDataContextChanged;
        _Logger = new Logger<StepView>( loggerFactory );
        _Logger.LogTrace("View is created");
    }

    /// <summary>
    /// The binding is made whenever the new context is an IStep, including IStep to IStep.
    /// Any other change clears it.
    /// </summary>
    private void OnDataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
        if( e.NewValue is IStep )
        {
            // SetBinding replaces any earlier binding on Background, so a new step simply rebinds.
            // The child bindings reach IfElse in this order: the step's IsBackstage value, then
            // the backstage-area layer, then the main-area layer.
            BindingOperations.SetBinding( this, BackgroundProperty, new MultiBinding()
                                                                    {
                                                                        Converter = IfElse.Instance,
                                                                        Bindings =
                                                                        {
                                                                            new Binding("IsBackstage"),
                                                                            new UILayer
                                                                            {
                                                                                Layer = UICommonLayers.Layer.BackstageAreaBackground
                                                                            },
                                                                            new UILayer
                                                                            {
                                                                                Layer = UICommonLayers.Layer.MainAreaBackground
                                                                            },
                                                                        }
                                                                    } );
        }
        else
        {
            // Clearing removes the local binding, so Background falls back to whatever style or
            // default value applies.
            BindingOperations.ClearBinding( this, BackgroundProperty );
        }
    }
}
