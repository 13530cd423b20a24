using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <inheritdoc />
/// <summary>
/// Telemetry logger
/// </summary>
// ReSharper disable once ClassNeverInstantiated.Global
public sealed class TelemetryLogger<T> : Logger<T>, ITelemetryLogger<T>
{
	/// <inheritdoc />
	/// <summary>
	/// Creates a new instance of the <see cref="TelemetryLogger{T}" /> class.
	/// </summary>
	/// <param name="factory">The telemetry logger factory.</param>
	public TelemetryLogger(ITelemetryLoggerFactory factory) : base(factory)
	{
	}
}
