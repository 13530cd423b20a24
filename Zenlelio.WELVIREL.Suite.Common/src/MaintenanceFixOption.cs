/*
 * Fix options. Correct is an alias equal to ResolveByTool, which is 2.
 */
namespace Zenlelio.WELVIREL.Suite.Common;

public enum MaintenanceFixOption
{
    None,
    CheckUpdate,
    ResolveByTool,
    Correct = ResolveByTool
}
