namespace Zenlelio.WELVIREL.Suite.Common
{
	/// <summary>
	/// Undefined is the zero member, so a default value means the question was not asked.
	/// </summary>
	public enum TelemetryConsent
	{
		/// <summary>
		/// Signals that the question was not asked
		/// </summary>
		Undefined,
		/// <summary>
		/// Signals that the customer accepted the telemetry to be recorded
		/// </summary>
		Accepted,
		/// <summary>
		/// Signals that the customer did not accept the telemetry to be recorded
		/// </summary>
		Declined,
		/// <summary>
		/// The consent the API server assumes when it cannot tell the customer's choice
		/// </summary>
		LimitedConsent
	}
}
