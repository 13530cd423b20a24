/*
 * Wraps a license category record as a model that exposes its name and a per-culture display name.
 * The base class reports data changes through OnDataChanged. Whenever the name or display-name
 * chain is among those changes, the display name dictionary is rebuilt from the record and both
 * display name properties are announced. Name notifications are left to the base, through the
 * registration made in the constructor.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
  internal sealed class LicenseCategoryModel: BaseModel<SoftwareDataLicenseCategory>,
    ILicenseCategory
  {
    #region Construction

    public LicenseCategoryModel(ILoggerFactory loggerFactory)
    {
      _Logger = new Logger<LicenseCategoryModel>(
        loggerFactory);

      // Register notifications.
      RegisterNotification(_NameChain, nameof(Name), false);

      _Logger.LogTrace("Model is created");
    }

    #endregion

    #region Interface BaseModel<...>

    protected override void OnDataChanged(
      IReadOnlyList<IDataDifferenceChainList> changes)
    {
      base.OnDataChanged(changes);

      if (CheckChain(changes, _NameChain, false) ||
        CheckChain(changes, _DisplayNameChain, true))
      {
        DisplayName = GetCultureDictionary(
          Data.DisplayName, Data.Name, _Logger);
        OnPropertyChanged(nameof(DisplayName));
        OnPropertyChanged(nameof(OneLineDisplayName));
      }
    }

    #endregion

    #region Interface ILicenseCategory

    public string Name
    {
      get
      {
        return Data.Name;
      }
    }

    /// <summary>
    /// Has no value until OnDataChanged first sees a matching change, because only that override
    /// assigns it.
    /// </summary>
    public IReadOnlyDictionary<SuiteCulture, string> DisplayName { get; private set; }

    /// <summary>
    /// Returns the same dictionary instance as DisplayName, which is why both names are notified
    /// together after a rebuild.
    /// </summary>
    public IReadOnlyDictionary<SuiteCulture, string> OneLineDisplayName
    {
      get
      {
        return DisplayName;
      }
    }

    #endregion

    #region Fields

    private readonly ILogger<LicenseCategoryModel> _Logger;

    private static readonly string _NameChain =
      GetPropertyChain(x => x.Name);

    private static readonly string _DisplayNameChain =
      GetPropertyChain(x => x.DisplayName);

    #endregion
  }
}
