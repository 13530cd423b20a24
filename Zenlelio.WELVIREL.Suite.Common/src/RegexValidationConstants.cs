/*
 * Regex patterns for validating a URL or document file target, an http(s) URL, and an HTML page.
 */
namespace Zenlelio.WELVIREL.Suite.Common
{
	public static class RegexValidationConstants
	{
		public const string URL_OR_COMMON_DOCUMENT_FILE_REGEX = @"(^https?://)|(.(pdf|txt|md|rtf|html)$)"; 
		public const string HTTPS_URL_REGEX = @"^https?://";

		public const string HTML_PAGE_REGEX = @"\.html$";
    }
}
