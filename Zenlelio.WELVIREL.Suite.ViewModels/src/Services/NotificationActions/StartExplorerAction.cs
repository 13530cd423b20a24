/*
 * A notification action that opens Windows Explorer at Target, with a localized open-folder
 * instruction.
 */
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services.NotificationActions;

public class StartExplorerAction : NotificationAction
{
    public StartExplorerAction()
    {
        Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.OpenFolder);
    }

    protected override void Execute(ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        ArgumentNullException.ThrowIfNull(simpleComponentModelService);
        // The launcher is looked up from the component service each time the action runs.
        simpleComponentModelService.GetExportedValue<IDefaultApplicationLauncherServiceContract>().OpenWindowsExplorer(Target);
    }

    /// <summary>
    /// Required, so every instance has a folder to open.
    /// </summary>
    public required string Target { get; init; }
}
