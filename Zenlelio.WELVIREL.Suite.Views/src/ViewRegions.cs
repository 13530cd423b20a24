namespace Zenlelio.WELVIREL.Suite.Views
{
    #region Types

    /// <summary>
    /// View regions without navigation stack.
    /// This class is intern because the user/application/developer must not use ViewRegions. These
    /// identifiers are only for internal use. To navigate, the Views have to be used.
    /// </summary>
    internal static class ViewRegions
    {
        #region Fields

        /// <summary>
        /// Values run 1 to 21 without gaps; a new region takes the next free number rather than
        /// reusing one.
        /// </summary>
        public const int INSTALLED_ITEMS = 1;
        public const int INSTALLED_SOLUTION_ITEM = 2;
        public const int INSTALLED_SOFTWARE_ITEM = 3;
        public const int AVAILABLE_ITEMS = 4;
        public const int AVAILABLE_SOLUTION_ITEM = 5;
        public const int AVAILABLE_SOFTWARE_ITEM = 6;
        public const int INSTALLED_SOFTWARE_ITEM_DRIVERS = 7;
        public const int INSTALLED_SOFTWARE_ITEM_TOOLS = 8;
        public const int INSTALLED_SOFTWARE_ITEM_CONFIGURATIONS = 9;
        public const int INSTALLED_SOLUTION_ITEM_TOOLS = 10;
        public const int CONTENT_SOLUTION_ITEM = 11;
        public const int INSTALLED_SOFTWARE_ITEM_MAINTENANCE = 12;
        public const int INSTALLED_SOFTWARE_ITEM_MAINTENANCE_STATUS_ITEM = 13;
        public const int ENTER_LICENSE_ACTIVATION_CODES_VIEW = 14;
        public const int ENTER_LICENSE_EXTENDED_ACTIVATION_CODES_VIEW = 15;
        public const int CONTENT_LICENSE_DETAILS = 16;
        public const int ASSIGN_LICENSE_PRODUCTS_VIEW = 17;
        public const int ASSIGN_LICENSE_EXTENDED_PRODUCTS_VIEW = 18;
        public const int REVOKE_LICENSE_EXTENDED_PRODUCTS_VIEW = 19;
        /// <summary>
        /// Region for a web browser view without logging.
        /// </summary>
        public const int WEB_BROWSER_NO_LOGGING = 20;
        public const int INSTALLED_SOFTWARE_ITEM_APPS = 21;

        #endregion
    }
	#endregion
}
