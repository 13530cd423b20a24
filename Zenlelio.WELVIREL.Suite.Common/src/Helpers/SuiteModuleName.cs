/*
 * Enumerates the Suite modules by name. No member has an explicit value, so each takes its
 * position: SuiteBase is 0 and SuiteSystemNotifications is 12, and reordering members changes
 * those numbers.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Contains names of Suite modules
    /// </summary>
    public enum SuiteModuleName
    {
        SuiteBase,
        SuiteCodeMeterApi,
        SuiteCommon,
        SuiteContracts,
        SuiteData,
        SuiteFileVerification,
        SuiteModels,
        SuiteResources,
        SuiteThalesApi,
        SuiteUiContracts,
        SuiteViewModels,
        SuiteViews,
        SuiteSystemNotifications
    }
}
