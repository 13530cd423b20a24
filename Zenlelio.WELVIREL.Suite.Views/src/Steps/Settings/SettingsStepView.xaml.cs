/*
 * Drives the settings step's background from its data context. When the context changes to a step,
 * Background is bound through a multi-binding that picks between two UI layers, and any other
 * context removes that binding. The constructor subscribes to context changes after loading the
 * XAML content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.Settings
{
    [ViewExport(typeof(ISettingsStepUiContract))]
    [ExcludeFromCodeCoverage]
    public partial class SettingsStepView : AutomationUserControl
    {
        private readonly ILogger<SettingsStepView> _Logger;

        [global::System.ComponentModel.Composition.ImportingConstructor]
        public SettingsStepView([global::System.ComponentModel.Composition.Import]ILoggerFactory loggerFactory)
        {
            this.InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            _Logger = new Logger<SettingsStepView>(loggerFactory);
            _Logger.LogTrace("View is created");
        }

        /// <summary>
        /// The background binding is set whenever the new context is a step, including a change
        /// from one step to another; any other context clears the binding.
        /// </summary>
        private void OnDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IStep)
            {
                // The converter receives three values in binding order: IsBackstage from the data
                // context, then the backstage area layer, then the main area layer, so reordering
                // the bindings changes what it is given.
                BindingOperations.SetBinding(
                    this, 
                    System.Windows.Controls.Control.BackgroundProperty, 
                    new MultiBinding
                    {
                        Converter = IfElse.Instance,
                        Bindings =
                        {
                            new Binding
                            {
                                // With no source named, the path resolves against the view's
                                // DataContext, here the new step.
                                Path = new System.Windows.PropertyPath("IsBackstage")
                            },
                            new UILayer
                            {
                                Layer = UICommonLayers.Layer.BackstageAreaBackground
                            },
                            new UILayer
                            {
                                Layer = UICommonLayers.Layer.MainAreaBackground
                            }
                        }
                    });
                // Returning keeps the binding just set; falling through would clear it at once.
                return;
            }
            // Removing the local binding lets Background fall back to whatever a style or default
            // supplies, for example when the context becomes null.
            BindingOperations.ClearBinding(this, System.Windows.Controls.Control.BackgroundProperty);           
        }
    }
}
