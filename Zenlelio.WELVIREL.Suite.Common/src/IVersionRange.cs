namespace Zenlelio.WELVIREL.Suite.Common
{
    /// <summary>
    /// Encapsulates a version based on the version and boolean attributes for including minimum and maximum
    /// </summary>
    public interface IVersionRange : IEquatable<IVersionRange>
    {
        /// <summary>
        /// Determines whether a given version is within the defined range  
        /// </summary>
        /// <param name="version">Given version</param>
        /// <returns>true, if the version is inside the range, otherwise false</returns>
        bool IsInRange(Version version);

        /// <summary>
        /// Determines whether a given version range intersects the local one
        /// </summary>
        /// <param name="versionRange">version range to intersect with</param>
        /// <returns>true, if the version range intersects the local one, otherwise false</returns>
        bool IsInRange(IVersionRange versionRange);
        
        /// <summary>
        /// True if all values are valid
        /// </summary>
        bool IsValid { get; }
        
        /// <summary>
        /// The minimum version
        /// </summary>
        Version MinVersion { get; }

        /// <summary>
        /// The maximum version
        /// </summary>
        Version MaxVersion { get; }

        /// <summary>
        /// Includes the minimum version
        /// </summary>
        bool IncludeMinVersion { get; }

        /// <summary>
        /// Includes the maximum version
        /// </summary>
        bool IncludeMaxVersion { get; }
    }
}
