using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents a log entry for a license job context, including its date, identifier, state, and associated message.
/// </summary>
/// <param name="Date">The date and time when the log entry was created.</param>
/// <param name="Id">The unique identifier for the license job context associated with this log entry.</param>
/// <param name="State">The state of the license job context at the time of logging.</param>
/// <param name="Message">The localization data containing the message for this log entry.</param>
public readonly record struct LicenseJobContextLogEntry(DateTime Date, Guid Id, LicenseJobState State, ILocalizationData Message);
