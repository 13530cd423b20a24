/*
 * Sets up the main wizard window: it registers itself as the resource root and applies the light
 * color and comfortable spacing schemes. It merges the icon dictionary and pushes the current UI
 * culture to the resources and the thread. On closing, it lets a data context that implements
 * IWizardUiContractEx veto the close.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;

using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Views
{
   [ExcludeFromCodeCoverage]
    public partial class WizardMainView
    {
        public WizardMainView()
        {
            ApplicationResources.Instance.VisualTreeRoot = this;
            ApplicationResources.SetColorScheme(this, EUIColorScheme.LightLiquidGlass);
            ApplicationResources.SetSpacingScheme(this, EUISpacingScheme.Comfortable);

            // Couple icons ressources
            ApplicationResources.Instance.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("pack://application:,,,/SuiteSetupBootstrapper;component/Resources/Icons/Icons.xaml") });

            // set the current used culture
            CultureInfo culture = CultureInfo.CurrentUICulture;
            ApplicationResources.Instance.Culture = culture;
            // Both thread cultures come from the UI culture, so formatting follows the displayed
            // language.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            // InitializeComponent runs last, after the resources and culture are in place.
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (DataContext is IWizardUiContractEx context)
            {
                var shouldCancel = context.OnClosing();
                // A true result from OnClosing keeps the window open; any other kind of data
                // context never blocks closing.
                e.Cancel = shouldCancel;
            }

            base.OnClosing(e);
        }
    }
}
