/*
 * Represents one stored association between a project file and a software product, exposing its
 * fields and derived availability for binding. Availability is never stored: IsProductAvailable,
 * IsProjectFileAvailable and CanEdit are recomputed on each read from the root's software list and
 * the file service. The class therefore raises change notifications for them whenever an input may
 * have moved. That happens on data changes to Id, version or software name, on a failed Open or
 * Edit, on configuration list changes, and when the software data service finishes refreshing. The
 * constructor wires those listeners.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Data
{
  internal sealed class ProjectFileAssociationModel: BaseModel<ProjectFileAssociationData>,
    IProjectFileAssociation
  {
    #region Construction

    public ProjectFileAssociationModel(
      string associationFilePath,
      IRootInternal parentRoot,
      IFileServiceContract fileService,
      IOpenProjectFileServiceContract openProjectFileService,
      ISimpleComponentModelServiceContract simpleComponentModelService,
      IUIWeakEventListenerService weakEventListenerService,
      ILoggerFactory loggerFactory)
    {
      // The association file path is checked last, after all services; any null argument throws
      // before any field is set or listener is wired.
      ArgumentNullException.ThrowIfNull(parentRoot);
      ArgumentNullException.ThrowIfNull(fileService);
      ArgumentNullException.ThrowIfNull(openProjectFileService);
      ArgumentNullException.ThrowIfNull(simpleComponentModelService);
      ArgumentNullException.ThrowIfNull(weakEventListenerService);
      ArgumentNullException.ThrowIfNull(loggerFactory);
      ArgumentNullException.ThrowIfNull(associationFilePath);

      _RootInternal = parentRoot;
      _FileService = fileService;
      _OpenProjectFileService = openProjectFileService;
      _SimpleComponentModelService = simpleComponentModelService;
      _AssociationFilePath = associationFilePath;
      _Logger = new Logger<ProjectFileAssociationModel>(
        loggerFactory);

      // Only ProjectFile and DisplayName are left to the base registration; Id, MajorVersion and
      // SoftwareName are raised by hand in OnDataChanged because each also changes
      // IsProductAvailable.
      RegisterNotification(_ProjectFileChain, nameof(ProjectFile), false);
      RegisterNotification(_DisplayNameChain, nameof(DisplayName), false);

      _SoftwareDataService = _SimpleComponentModelService.GetExportedValue<ISoftwareDataServiceContract>();
      // Only the IsRefreshing property of the software data service is watched, and the handler
      // acts only when it turns false.
      _SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
      _SoftwareDataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
      _SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingChanged;

      _RootModelEventListener = weakEventListenerService.CreateWeakEnumerableEventListener();
      _RootModelEventListener.CollectionChanged += OnConfigurationListCollectionChanged;
      // Changes to the root's configuration list re-announce CanEdit and IsProductAvailable, whose
      // lookup searches configurations.
      _RootModelEventListener.Register(_RootInternal.ConfigurationList);

      _Logger.LogTrace("Model created");
    }

    #endregion

    #region Interface BaseModel<...>

    protected override
      void OnDataChanged(
        IReadOnlyList<IDataDifferenceChainList> changes)
    {
      base.OnDataChanged(changes);

      // Each chain is checked on its own, so one change set raises notifications for every
      // matching chain: ID, major version and software name.
      if (CheckChain(changes, _IdChain, false))
      {
        OnPropertyChanged(nameof(IsProductAvailable));
        OnPropertyChanged(nameof(Id));
      }
      if (CheckChain(changes, _MajorVersionChain, false))
      {
        OnPropertyChanged(nameof(IsProductAvailable));
        OnPropertyChanged(nameof(MajorVersion));
      }
      if (CheckChain(changes, _SoftwareNameChain, false))
      {
        OnPropertyChanged(nameof(IsProductAvailable));
        OnPropertyChanged(nameof(SoftwareName));
      }
    }

    #endregion

    #region Interface IProjectFileAssociation

    /// <summary>
    /// Looks up the target among installed software whose name and major version match
    /// case-insensitively. A solution with the stored Id wins; otherwise a configuration with that
    /// Id is used, and availability comes from its parent solution. Availability means the
    /// executable file exists, so a found product with a missing executable yields (false, product,
    /// null).
    /// </summary>
    public (bool isProductAvailable, ISolution? solution, ISolutionConfiguration? configuration) GetProductOrConfiguration()
    {
      var softwareList = _RootInternal.SoftwareList
        .Where(s => s.IsInstalled &&
          string.Equals(s.Name, SoftwareName, StringComparison.OrdinalIgnoreCase) &&
          string.Equals(s.MajorVersion, MajorVersion, StringComparison.OrdinalIgnoreCase))
        .ToList();

      if (softwareList.Count == 0)
      {
        _Logger.LogWarning("Software '{softwareName}' version {majorVersion} is not installed", SoftwareName, MajorVersion);
        return (false, null, null);
      }

      var product = softwareList
        .SelectMany(s => s.Solutions)
        .FirstOrDefault(sol =>
          string.Equals(sol.Id, Id, StringComparison.OrdinalIgnoreCase));

      if (product is not null)
      {
        return (_FileService.Exists(product.PathToExecutable), product, null);
      }

      var configuration = softwareList
        .SelectMany(s => s.Configurations)
        .FirstOrDefault(conf =>
          string.Equals(conf.Id, Id, StringComparison.OrdinalIgnoreCase));

      // A configuration whose parent solution cannot be found logs its own warning and then falls
      // through to the not-found warning, returning (false, null, null).
      if (configuration is not null)
      {
        var parentProduct = configuration.GetSolution();

        if (parentProduct is not null)
        {
          return (_FileService.Exists(parentProduct.PathToExecutable), null, configuration);
        }
        else
        {
          _Logger.LogWarning("Product of configuration not found in installed software");
        }
      }

      _Logger.LogWarning("Product or configuration with ID '{id}' not found in installed software '{softwareName}' version {majorVersion}",
        Id, SoftwareName, MajorVersion);
      return (false, null, null);
    }

    /// <summary>
    /// Unlike GetProductOrConfiguration, this lookup ignores IsInstalled. It falls back to the
    /// stored major version string when no software matches or its display value is null.
    /// </summary>
    public string GetDisplayMajorVersion()
    {
      var software = _RootInternal.SoftwareList
        .FirstOrDefault(s =>
          string.Equals(s.Name, SoftwareName, StringComparison.OrdinalIgnoreCase) &&
          string.Equals(s.MajorVersion, MajorVersion, StringComparison.OrdinalIgnoreCase));

      return software?.DisplayMajorVersion ?? MajorVersion;
    }

    public Task<bool> DeleteAsync()
    {
      // The root removes the association by its project file path.
      return _RootInternal.DeleteProjectFileAssociationAsync(Data.ProjectFile);
    }

    public bool Open()
    {
      var result = _OpenProjectFileService.OpenProject(Data.ProjectFile, true);
      // A failed open may mean the project file or the product has gone, so both computed
      // properties are re-announced for bindings to read again.
      if (!result)
      {
        OnPropertyChanged(nameof(IsProjectFileAvailable));
        OnPropertyChanged(nameof(IsProductAvailable));
      }
      return result;
    }
    public bool Edit()
    {
      var result = _OpenProjectFileService.EditProjectFileAssociation(this.ProjectFile, this.SoftwareName, this.MajorVersion, this.Id, this.DisplayName);
      // On failure, CanEdit is re-announced along with the two availability properties, so all
      // three are read again from the current state.
      if (!result)
      {
        OnPropertyChanged(nameof(IsProjectFileAvailable));
        OnPropertyChanged(nameof(IsProductAvailable));
        OnPropertyChanged(nameof(CanEdit));
      }
      return result;
    }

    #endregion

    #region Events handlers

    private void OnConfigurationListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      OnPropertyChanged(nameof(IsProductAvailable));
      OnPropertyChanged(nameof(CanEdit));
    }

    private void OnSoftwareDataServiceIsRefreshingChanged(object sender, PropertyChangedEventArgs e)
    {
      // Notifications are raised only once refreshing has ended, so bindings do not re-read the
      // computed properties while the software list is still refreshing.
      if (!_SoftwareDataService.IsRefreshing)
      {
        OnPropertyChanged(nameof(IsProductAvailable));
        OnPropertyChanged(nameof(IsProjectFileAvailable));
        OnPropertyChanged(nameof(CanEdit));
      }
    }

    #endregion

    #region Interface IProjectFileAssociation

    public string SoftwareName
    {
      get
      {
        return Data.SoftwareName;
      }
    }

    public string MajorVersion
    {
      get
      {
        return Data.MajorVersion;
      }
    }

    public string Id
    {
      get
      {
        return Data.Id;
      }
    }

    public string ProjectFile
    {
      get
      {
        return Data.ProjectFile;
      }
    }

    public string DisplayName
    {
      get
      {
        return Data.DisplayName;
      }
    }

    /// <summary>
    /// Calls the file service on every read and logs a warning each time the file is missing.
    /// </summary>
    public bool IsProjectFileAvailable
    {
      get
      {
        var result = _FileService.Exists(Data.ProjectFile);
        
        if (!result)
        {
          _Logger.LogWarning(
            "Project file is no longer available at the stored path: {projectFile}",
            Data.ProjectFile);
        }
        
        return result;
      }
    }

    /// <summary>
    /// Runs the full lookup in GetProductOrConfiguration on each read, including its warnings.
    /// </summary>
    public bool IsProductAvailable
    {
      get
      {
        return GetProductOrConfiguration().isProductAvailable;
      }
    }

    /// <summary>
    /// Read once from the association file, not the project file, and cached in _CreationDate for
    /// later reads.
    /// </summary>
    public DateTime CreationDate
    {
      get
      {
        if (_CreationDate is null)
        {
          var creationDate = _FileService.GetFileInfo(_AssociationFilePath)
            .CreationTime;
          _CreationDate = creationDate;
          return creationDate;
        }
        return _CreationDate.Value;
      }
    }

    public bool CanEdit
    {
      get
      {
        return HasAvailableProjectFileAssociationTarget();
      }
    }

    #endregion

    #region Helper

    /// <summary>
    /// True when any installed Data-type software has a solution whose own extensions, or whose
    /// configuration template's extensions, include the project file's extension, compared
    /// case-insensitively. For "part.zinspect" the extension becomes "zinspect"; a path without an
    /// extension gives false. Null solution or extension lists count as no match.
    /// </summary>
    private bool HasAvailableProjectFileAssociationTarget()
    {
      var projectExtension = Path.GetExtension(ProjectFile)?
        .TrimStart('.');
      if (string.IsNullOrWhiteSpace(projectExtension))
      {
        return false;
      }

      return _RootInternal.SoftwareList
        .Where(software => software.IsInstalled && software.Type == SoftwareType.Data)
        .SelectMany(software => software.Solutions ?? Enumerable.Empty<ISolution>())
        .Any(solution =>
          (solution.ProjectExtensions?.Any(@extension =>
            string.Equals(@extension, projectExtension, StringComparison.InvariantCultureIgnoreCase)) ?? false) ||
          (solution.ConfigurationTemplate?.ProjectExtensions?.Any(@extension =>
            string.Equals(@extension, projectExtension, StringComparison.InvariantCultureIgnoreCase)) ?? false));
    }

    #endregion

    #region Fields

    private readonly IFileServiceContract _FileService;
    private readonly IOpenProjectFileServiceContract _OpenProjectFileService;
    private readonly ISoftwareDataServiceContract _SoftwareDataService;
    private readonly string _AssociationFilePath;
    private DateTime? _CreationDate;
    private readonly ILogger<ProjectFileAssociationModel> _Logger;
    private readonly IRootInternal _RootInternal;
    private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly IUIWeakEnumerableEventListener _RootModelEventListener;

    /// <summary>
    /// Chains are built once per type and compared against the change sets passed to OnDataChanged.
    /// </summary>
    private static readonly string _ProjectFileChain =
      GetPropertyChain(x => x.ProjectFile);

    private static readonly string _DisplayNameChain =
      GetPropertyChain(x => x.DisplayName);

    private static readonly string _IdChain =
      GetPropertyChain(x => x.Id);

    private static readonly string _MajorVersionChain =
      GetPropertyChain(x => x.MajorVersion);

    private static readonly string _SoftwareNameChain =
      GetPropertyChain(x => x.SoftwareName);

    #endregion
  }
}
