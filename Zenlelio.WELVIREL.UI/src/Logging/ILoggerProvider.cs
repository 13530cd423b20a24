namespace Zenlelio.WELVIREL.UI.Logging
{
	/// <summary>
	/// Hands out the loggers of the UI library; see <see cref="LoggerManager.LoggerProvider"/>.
	/// </summary>
	public interface ILoggerProvider
	{
		ILogger CreateLogger(string categoryName);
	}
}
