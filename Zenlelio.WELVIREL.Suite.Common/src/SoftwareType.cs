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

        // Names the callers use for the three types above. Addin, ThirdParty, Other and Unknown
        // are types of their own and keep their numbers.
        Application = Software,
        Program = Software,
        Addin = 5,
        Tool = Software,
        Component = Driver,
        Data = Software,
        ThirdParty = 9,
        SuiteApp = Suite,
        Product = Software,
        App = Suite,
        SuiteAddOn = Suite,
        Bundle = Software,
        Mlb = Software,
        SoftwareIndex = Software,
        Other = 17,
        Unknown = 18,
    }
}
