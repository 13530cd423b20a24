namespace Zenlelio.WELVIREL.Suite.Views.Services
{
  using Microsoft.Extensions.Logging;

  using System;
  using System.ComponentModel.Composition;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Windows;

  using Zenlelio.WELVIREL.Suite.Common.Helpers;
  using Zenlelio.WELVIREL.Suite.Common.Services;
  using Zenlelio.WELVIREL.Suite.UiContracts;

  /// <summary>
  /// The application service.
  /// </summary>
  [ExcludeFromCodeCoverage]
  [Export(typeof(IApplicationServiceContract))]
  internal class ApplicationService : NotifyPropertyChanged, IApplicationServiceContract
  {
    #region Private Constants

    private const string _ZQS_NAME = "ZQS";

    private const string _ZQS_APP_NAME = "ZQS.exe";

    #endregion Private Constants

    #region Public Properties

    /// <summary>
    /// Gets the StartTimeUtc of the application.
    /// </summary>
    public DateTimeOffset StartTimeUtc { get; } = DateTimeOffset.UtcNow;

    #endregion Public Properties

    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationService"/> class.
    /// </summary>
    /// <param name="simpleComponentModelService">The simple component model service.</param>
    /// <param name="loggerFactory">Logger Factory.</param>
    [ImportingConstructor]
    public ApplicationService(
      [Import(typeof(ISimpleComponentModelServiceContract))] ISimpleComponentModelServiceContract simpleComponentModelService,
      [Import(typeof(ILoggerFactory))] ILoggerFactory loggerFactory)
    {
      _SimpleComponentModelService = simpleComponentModelService;
      _Logger = new Logger<ApplicationService>(loggerFactory);
      _Logger.LogTrace("Service is started");
    }

    #endregion Constructors and Destructor

    #region Public Methods and Operators

    /// <summary>Brings a specific window to the front.</summary>
    public void BringToFront()
    {
      var mainUiContract = _SimpleComponentModelService.GetContractedViewModel<IMainUiContract>();
      mainUiContract.BringToFront();
    }

    /// <summary>Shutdowns the specific application.</summary>
    public void Shutdown()
    {
      Application.Current.Shutdown();
    }

    /// <summary>
    /// Get's value indicating whether the application is in the tray.
    /// </summary>
    /// <returns>true if the application is in the tray.</returns>
    public bool GetIsInTray()
    {
      var mainUiContract = _SimpleComponentModelService.GetContractedViewModel<IMainUiContract>();
      return mainUiContract.IsInTray;
    }

    #endregion Public Methods and Operators

    #region Fields

    private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private string _Name;
    private DateTime? _CreationDate;
    private string _Version;
    private string _ProductVersion;
    private System.Collections.IDictionary _CommonResources;
    private string _PathToExecutable;
    private Assembly _ZqsAssembly;
    private readonly ILogger<ApplicationService> _Logger;
    #endregion Fields

    #region Public Properties

    /// <summary>
    /// Gets the name of the application.
    /// </summary>
    public string Name
    {
      // Computed once and cached. First() throws when the located assembly has no
      // AssemblyProductAttribute, and the failed lookup is retried on every later read because
      // nothing gets cached.
      get { return _Name ??= ZqsAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false).OfType<AssemblyProductAttribute>().First().Product; }
    }

    /// <summary>
    /// Gets the version of the application.
    /// </summary>
    public string Version
    {
      // Stays null and is recomputed on each read when the assembly name carries no version.
      get { return _Version ??= ZqsAssembly.GetName().Version?.ToString(); }
    }

    /// <summary>
    /// Gets the product version of the application.
    /// </summary>
    public string ProductVersion
    {
      // Reads the file's product version from the assembly's location on disk, not from the loaded
      // metadata.
      get { return _ProductVersion ??= FileVersionInfo.GetVersionInfo(ZqsAssembly.Location).ProductVersion; }
    }

    /// <summary>
    /// Gets the creation date of the application.
    /// </summary>
    public DateTime CreationDate
    {
      get
      {
        // Uses the last write time of the file, in local time, as the creation date. Once cached,
        // later rebuilds of the file are not seen.
        return _CreationDate ??= File.GetLastWriteTime(ZqsAssembly.Location);
      }
    }

    /// <summary>
    /// Gets the stream of the icon of the application.
    /// </summary>
    public Stream IconStream
    {
      // Not cached. Every read opens a new stream that the caller must dispose, and it is null
      // when the resource name is absent from the assembly.
      get { return ZqsAssembly.GetManifestResourceStream("Zenlelio.WELVIREL.Suite.Resources.SuiteIcon.ico"); }
    }

    /// <summary>
    /// Gets the common resources of the application.
    /// </summary>
    public System.Collections.IDictionary CommonResources
    {
      get
      {
        // Built lazily on first access. The pack URI needs a running WPF application, so the first
        // read must happen after one exists.
        return _CommonResources ??= new ResourceDictionary { Source = new Uri("pack://application:,,,/SuiteViews;component/Resources/Styles.xaml") };
      }
    }

    /// <summary>
    /// Gets the path to main executable of the application.
    /// </summary>
    public string PathToExecutable
    {
      get
      {
        // Assumes the executable sits next to the located assembly. For example, an assembly at
        // C:\App\ZQS.dll gives C:\App\ZQS.exe.
        return _PathToExecutable ??= Path.Combine(Path.GetDirectoryName(ZqsAssembly.Location), _ZQS_APP_NAME);
      }
    }

    private Assembly ZqsAssembly
    {
      get
      {
        // Matches the loaded assembly named "ZQS" in any case and falls back to the entry
        // assembly. SingleOrDefault throws if two loaded assemblies share that name. The ??= is
        // not synchronized, so concurrent first reads may each run the search.
        return _ZqsAssembly ??= AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assembly => string.Equals(assembly.GetName().Name, _ZQS_NAME, StringComparison.InvariantCultureIgnoreCase)) ?? Assembly.GetEntryAssembly();
      }
    }

    #endregion Public Properties
  }
}
