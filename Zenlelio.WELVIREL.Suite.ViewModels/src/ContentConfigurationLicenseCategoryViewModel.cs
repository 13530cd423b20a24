/*
 * Turns the configured licenses of one category into a flat list of display tokens. Each license's
 * localized display name is split into words, a warning sign comes before any unavailable license,
 * and a "|" token separates one license from the next. For example, an available "Pro Edition" and
 * an unavailable "Lite" give Pro, Edition, |, the warning sign, Lite. The tokens are built once at
 * construction, while Name is localized on each read.
 */
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
  internal class ContentConfigurationLicenseCategoryViewModel : IContentConfigurationLicenseCategoryUiContract
  {
    private readonly ILicenseCategory _Category;
    private readonly ISettingsServiceContract _SettingsService;

    public ContentConfigurationLicenseCategoryViewModel( ILicenseCategory category, IEnumerable<ISoftwareLicense> configuredLicenses, ISettingsServiceContract settingsService )
    {
      _Category = category;
      _SettingsService = settingsService;

      Licenses = CreateLicenseTextParts( configuredLicenses );
    }

    private List<string> CreateLicenseTextParts( IEnumerable<ISoftwareLicense> configuredLicenses )
    {
      List<string> licenseNames = new List<string>();
      foreach ( var license in configuredLicenses )
      {
        if( !license.IsAvailable )
        {
          licenseNames.Add( "⚠\uFE0F" );
        }

        // The name is split on single spaces, so two spaces in a row leave an empty token in the
        // list.
        string[] licenseNameParts = license.DisplayName[_SettingsService.Culture].Split( ' ' );
        licenseNames.AddRange( licenseNameParts );
        licenseNames.Add( "|" );
      }

      // Drops the separator added after the last license, so "|" appears only between licenses.
      licenseNames.RemoveAt( licenseNames.Count - 1 );

      return licenseNames;
    }

    public string Name => _Category.DisplayName[_SettingsService.Culture];

    public IReadOnlyList<string> Licenses { get; }

    public bool HasLicenses => Licenses?.Count > 0;
  }
}
