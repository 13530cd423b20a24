/*
 * Release notes that also expose a SuiteCulture.
 */
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface ISoftwareReleaseNotesExt : ISoftwareReleaseNotes
{
    SuiteCulture Culture { get; }
}
