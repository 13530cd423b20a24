/*
 * Toolbar button for an external link that shows the external-link icon while its command can
 * execute and the busy indicator otherwise, passing isPrimary through.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ExcludeFromCodeCoverage]
internal class ExternalLinkToolbarItemViewModel : BusyIndicatorToolbarItemViewModel
{
    public ExternalLinkToolbarItemViewModel(IMainThreadServiceContract mainThreadService, ICommand command, bool isPrimary = true)
        : base(mainThreadService, command, SuiteIcons.ExternalLinkDarkMode, isPrimary)
    {
    }
}
