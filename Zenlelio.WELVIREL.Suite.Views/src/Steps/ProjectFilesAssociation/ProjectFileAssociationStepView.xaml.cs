/*
 * Code-behind for the project files association step view: the importing constructor loads the
 * XAML-defined content, then builds a typed logger from the injected factory and records a trace
 * entry. It holds no other state and handles no events.
 */
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Windows;
using Zenlelio.WELVIREL.UI.Windows.Extensions.SimpleComponentModel;

using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Views.Steps.ProjectFilesAssociation;

/// <summary>
/// Interaction logic for ProjectFilesAssociationStepView.xaml
/// </summary>
[ViewExport(typeof(IProjectFilesAssociationStepUiContract))]
[ExcludeFromCodeCoverage]
public partial class ProjectFilesAssociationStepView : AutomationUserControl
{
    private readonly ILogger<ProjectFilesAssociationStepView> _Logger;

    [global::System.ComponentModel.Composition.ImportingConstructor]
    public ProjectFilesAssociationStepView([global::System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory)
    {
        this.InitializeComponent();
        // Only an ILoggerFactory is imported, and the category-typed logger is built from it here.
        _Logger = new Logger<ProjectFilesAssociationStepView>(loggerFactory);
        _Logger.LogTrace("View is created");
    }
}
