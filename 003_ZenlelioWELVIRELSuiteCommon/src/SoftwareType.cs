namespace Zenlelio.WELVIREL.Suite.Common
{
    /// <summary>
    /// Software is the zero member, so an unset value means a software installation.
    /// </summary>
    public enum SoftwareType
    {
        /// <summary>
        /// A software installation
        /// </summary>
        Software,
        /// <summary>
        /// A suite installation
        /// </summary>
        Suite,
        /// <summary>
        /// A driver installation
        /// </summary>
        Driver,

        // Types the software data gives.
        Application,
        Program,
        Addin,
        Tool,
        Component,
        Data,
        ThirdParty,
        SuiteApp,
        Product,
        App,
        SuiteAddOn,
        Bundle,
        Mlb,
        SoftwareIndex,
        Other,
        Unknown,
    }
}
