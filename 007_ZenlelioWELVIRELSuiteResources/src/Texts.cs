namespace Zenlelio.WELVIREL.Suite.Resources
{
    public partial class Texts
    {
        /// <summary>
        /// Each property looks up its text on every read, so a change of resourceCulture applies to
        /// the next read without rebuilding anything. The key string must match the resource entry
        /// exactly; ResourceManager.GetString returns null for a missing key instead of throwing,
        /// so a typo surfaces as an empty label at run time.
        /// </summary>
        public static string UriValidationRule_UriParseError_Message { get => ResourceManager.GetString("UriValidationRule_UriParseError_Message", resourceCulture); }
        public static string UrlValidationRule_UrlParseError_Header { get => ResourceManager.GetString("UrlValidationRule_UrlParseError_Header", resourceCulture); }
        public static string UrlValidationRule_UrlParseError_Message { get => ResourceManager.GetString("UrlValidationRule_UrlParseError_Message", resourceCulture); }
        public static string UrlValidationRule_UrlTrailingSlashError_Message { get => ResourceManager.GetString("UrlValidationRule_UrlTrailingSlashError_Message", resourceCulture); }
        public static string ValidationActionRule_Error_Header { get => ResourceManager.GetString("ValidationActionRule_Error_Header", resourceCulture); }
        public static string ValidationActionRule_Error_Message { get => ResourceManager.GetString("ValidationActionRule_Error_Message", resourceCulture); }
        /// <summary>
        /// Both download labels are read on demand, so a running download shows text in whichever
        /// language is active when the label is next fetched.
        /// </summary>
        public static string WebBrowser_CancelDownload { get => ResourceManager.GetString("WebBrowser_CancelDownload", resourceCulture); }
        public static string WebBrowser_DownloadTimeLeft { get => ResourceManager.GetString("WebBrowser_DownloadTimeLeft", resourceCulture); }
        /// <summary>
        /// The dongle licence field names are localized display labels only; the licence values
        /// themselves come from elsewhere.
        /// </summary>
        public static string WibuLicenseProduct_AdditionalValue_CmActId { get => ResourceManager.GetString("WibuLicenseProduct_AdditionalValue_CmActId", resourceCulture); }
        public static string WibuLicenseProduct_AdditionalValue_FirmCode { get => ResourceManager.GetString("WibuLicenseProduct_AdditionalValue_FirmCode", resourceCulture); }
        public static string WibuLicenseProduct_AdditionalValue_LicenseTransferType { get => ResourceManager.GetString("WibuLicenseProduct_AdditionalValue_LicenseTransferType", resourceCulture); }
        public static string WibuLicenseProduct_AdditionalValue_SerialNumber { get => ResourceManager.GetString("WibuLicenseProduct_AdditionalValue_SerialNumber", resourceCulture); }
        public static string WibuLicenseProduct_AdditionalValue_Server { get => ResourceManager.GetString("WibuLicenseProduct_AdditionalValue_Server", resourceCulture); }
    }
}
