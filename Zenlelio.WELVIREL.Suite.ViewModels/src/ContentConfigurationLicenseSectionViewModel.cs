/*
 * Represents one license section as a list of category view models. The constructor groups the
 * configured licenses by their category and resolves each category by name through the software,
 * dropping any group the software cannot resolve. Each kept group becomes a category view model,
 * in the order the groups occur. Name is localized on each read.
 */
using System.Collections.Generic;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
  internal class ContentConfigurationLicenseSectionViewModel : IContentConfigurationLicenseSectionUiContract
  {
    private readonly ILicenseSection _Section;
    private readonly ISettingsServiceContract _SettingsService;

    private readonly List<IContentConfigurationLicenseCategoryUiContract> _LicenseCategories = new List<IContentConfigurationLicenseCategoryUiContract>();

    public ContentConfigurationLicenseSectionViewModel( ILicenseSection section, IEnumerable<ISoftwareLicense> configuredLicenses, ISoftware software, ISettingsServiceContract settingsService )
    {
      _Section = section;
      _SettingsService = settingsService;
      foreach ( var group in configuredLicenses.GroupBy( lic => lic.Category ) )
      {
        // A license with no category passes a null name here; if the lookup returns null for it,
        // that group is dropped like any other unresolved one.
        ILicenseCategory licenseCategory = software.GetLicenseCategoryOrDefault( group.Key?.Name );
        if ( licenseCategory != null )
        {
          _LicenseCategories.Add( new ContentConfigurationLicenseCategoryViewModel( licenseCategory, group.ToList(), _SettingsService ) );
        }
      }
    }

    public string Name => _Section.DisplayName[_SettingsService.Culture];

    /// <summary>
    /// Exposes the internal list itself, so readers see the categories that were built in the
    /// constructor.
    /// </summary>
    public IEnumerable<IContentConfigurationLicenseCategoryUiContract> LicenseCategories => _LicenseCategories;
  }
}
