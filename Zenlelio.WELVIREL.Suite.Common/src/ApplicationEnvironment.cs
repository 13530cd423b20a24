using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Enumeration of supported environments the application may run in.
/// </summary>
[SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Enums are always capitalized")]
public enum ApplicationEnvironment
{
    /// <summary>
    /// Executing of working copy build.
    /// </summary>
    Development,

    /// <summary>
    /// Executing of staging build.
    /// </summary>
    Staging,

    /// <summary>
    /// Executing of production build.
    /// </summary>
    Production
}
