namespace Zenlelio.WELVIREL.UI.Logging
{
	/// <summary>
	/// Severity of a log entry, lowest first; None turns logging off. The numbers match the
	/// application's logging levels, so a level converts by cast.
	/// </summary>
	public enum LogLevel
	{
		Trace = 0,
		Debug = 1,
		Information = 2,
		Warning = 3,
		Error = 4,
		Critical = 5,
		None = 6,
	}
}
