namespace Zenlelio.WELVIREL.Suite.Views
{
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Threading.Tasks;

	using Microsoft.Web.WebView2.Wpf;

	/// <summary>
	/// Extends <see cref="WebView2"/> control with methods for JavaScript evaluations.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class WebView2JavaScriptExtensions
	{
		/// <summary>
		/// Gets or sets the event string.
		/// </summary>
		public const string EVENT_NAME_SCROLL = "scroll";

		/// <summary>
		/// Gets or sets the event name string
		/// </summary>
		public const string PROPERTY_EVENT_NAME = "EventName";

		/// <summary>
		/// Gets or sets the event value string.
		/// </summary>
		public const string PROPERTY_EVENT_VALUE = "Value";

		private const string _SCROLL_TOP_JS = "document.documentElement.scrollTop";
		private const string _SCROLL_TO_WINDOW_TOP_JS = "window.scrollTo(0, 0)";
		/// <summary>
		/// Returned when there is no browser, so callers get the same value as for an unscrolled
		/// page.
		/// </summary>
		private const double _NO_Y_SCROLL_OFFSET = 0.0d;

		/// <summary>
		/// Adds a scroll event with observation JavaScript.
		/// </summary>
		/// <param name="browser"><see cref="WebView2"/> to add scroll event to.</param>
		/// <returns></returns>
		public static async Task AddScrollListenerAsync(this WebView2 browser)
		{
			if (browser is null)
			{
				return;
			}

			// Each call registers one more listener, so calling this twice posts every scroll
			// event twice. The keys 'EventName', 'Value' and 'scroll' must stay equal to
			// PROPERTY_EVENT_NAME, PROPERTY_EVENT_VALUE and EVENT_NAME_SCROLL, which the host side
			// uses to read the message.
			await browser.ExecuteScriptAsync("document.addEventListener('scroll', function (event)" +
					"{" +
					"let jsonObject = { EventName: 'scroll', Value: document.documentElement.scrollTop };" +
					" window.chrome.webview.postMessage(jsonObject);" +
					" });").ConfigureAwait(false);
		}

		/// <summary>
		/// Adapts the scrollbar style used in Chromium based <see cref="WebView2"/> to fit SMART Suite's style guide style.
		/// </summary>
		/// <param name="browser"><see cref="WebView2"/> to adapt scroll bar of.</param>
		/// <returns></returns>
		/// <remarks>
		/// Not that nice javascript, but there seems no easy way to access the webview contents.
		/// The protected members are public in their Wpf variant, but they are not accessible as they are referenced from Winforms and WindowsBase.
		/// </remarks>
		public static async Task AdaptScrollbarStyleAsync(this WebView2 browser)
		{
			if (browser is null)
			{
				return;
			}

			// The element id acts as a guard, so repeated calls add the style only once. The
			// script's true or false result is ignored here.
			await browser.ExecuteScriptAsync("(function() {" +
					"if (document.getElementById('newScrollbarStyle') != null) return false;" +
					"var newScrollbarStyle = document.createElement('style');" +
					"newScrollbarStyle.id = 'newScrollbarStyle';" +
					"newScrollbarStyle.innerHTML = '::-webkit-scrollbar { width: 4px; }::-webkit-scrollbar-track { border-radius: 0px; background-color: rgba(194,205,214,0); }::-webkit-scrollbar-thumb { background-color: rgba(119,133,146,255)}::-webkit-scrollbar-thumb { background-color: rgba(194,205,214,127); border-radius: 10px; }::-webkit-scrollbar-thumb:hover { background-color: rgba(119,133,146,255)}';" +
					"document.head.appendChild(newScrollbarStyle);" +
					"document.body.style.paddingRight = '1px';" +
					"return true;" +
					"})();").ConfigureAwait(false);
		}

		/// <summary>
		/// Gets the y scroll offset.
		/// </summary>
		/// <param name="browser"><see cref="WebView2"/> to get y scroll offset of.</param>
		/// <returns>Y scroll offset of the page of the browser. 0 if nothing was scrolled.</returns>
		public static async Task<double> GetYScrollOffsetAsync(this WebView2 browser)
		{
			if (browser is null)
			{
				return _NO_Y_SCROLL_OFFSET;
			}

			// The script result comes back as JSON text, so a number such as 120.5 arrives as
			// "120.5" and is parsed with the invariant culture to keep the decimal point. If
			// parsing fails, for example on "null", yScroll keeps its default of 0.
			_ = double.TryParse(await browser.ExecuteScriptAsync(_SCROLL_TOP_JS).ConfigureAwait(false), NumberStyles.Any, CultureInfo.InvariantCulture, out double yScroll);
			return yScroll;
		}

		/// <summary>
		/// Scrolls the view to the top.
		/// </summary>
		/// <param name="browser">Browser to scroll to top.</param>
		/// <returns></returns>
		public static async Task ScrollToTopAsync(this WebView2 browser)
		{
			if (browser is null)
			{
				return;
			}

			_ = await browser.ExecuteScriptAsync(_SCROLL_TO_WINDOW_TOP_JS).ConfigureAwait(false);
		}

		/// <summary>
		/// Pauses the videos.
		/// </summary>
		/// <param name="browser">Browser to pause videos on.</param>
		/// <returns></returns>
		public static async Task PauseVideos(this WebView2 browser)
		{
			// Skips the script when no page has been set or the control is not initialized yet.
			if (browser is null || browser.Source is null || !browser.IsInitialized)
			{
				return;
			}

			// This only reaches media elements in the top document, not those inside frames.
			await browser.ExecuteScriptAsync("document.querySelectorAll('video, audio').forEach(mediaElement => mediaElement.pause())").ConfigureAwait(false);
		}
	}
}
