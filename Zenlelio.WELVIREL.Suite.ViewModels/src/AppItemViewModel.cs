/*
 * Presents one software app as a list item. The app and its software arrive through the base
 * class's lazy initialization, and every displayed value is read from the app model in the current
 * settings culture. Weak listeners on the settings culture, the app's properties, its document
 * collection and its required-license list turn model events into change notifications for the
 * item's own properties. Documents, missing licenses and the base class's solutions are cached in
 * fields and dropped by setting them to null, so the next read of the bound property rebuilds
 * them. The open command creates a content view model for the app and makes it the selected
 * content.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Exported for the app UI contract with a non-shared creation policy, so each request for the
/// contract gets a separate instance with its own listeners and caches.
/// </summary>
[ViewModelExport(typeof(UiContracts.ISoftwareAppUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class AppItemViewModel : AppItemViewModelBase, UiContracts.ISoftwareAppUiContract
{
    /// <summary>
    /// Joins solution names and missing license names: two missing licenses named A and B give A,
    /// B.
    /// </summary>
    private const string _LIST_SEPARATOR = ", ";

    private readonly Common.Services.ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly UiContracts.Services.IContentSelectionService _ContentSelectionService;

    private readonly UI.IUIWeakPropertyEventListener _SettingsServiceListener;
    private readonly UI.IUIWeakPropertyEventListener _SoftwareAppModelListener;
    private readonly UI.IUIWeakEnumerableEventListener _SoftwareAppModelDocumentsListener;
    private readonly UI.IUIWeakCollectionAndPropertiesEventsHandler<IReadOnlyList<Contracts.Services.IBaseLicense>> _SoftwareAppModelRequiredLicensesListener;
    /// <summary>
    /// Cached documents in the current culture or English. Null means the cache is not built yet or
    /// was dropped by a collection change.
    /// </summary>
    private IReadOnlyCollection<Contracts.Services.ISoftwareAppDocument> _Documents;
    /// <summary>
    /// Cached localized names of unavailable licenses. Null means the next read of
    /// MissingLicensesNames rebuilds it.
    /// </summary>
    private IReadOnlyCollection<string> _MissingLicenses;

    #region CTOR

    [ImportingConstructor]
    public AppItemViewModel([Import] Common.Services.ISettingsServiceContract settingsService,
                            [Import] UI.IUIWeakEventListenerServiceExt weakEventListenerService,
                            [Import] Common.Services.ISimpleComponentModelServiceContract simpleComponentModelService,
                            [Import] UiContracts.Services.IContentSelectionService contentSelectionService,
                            [Import] global::Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
        : base(weakEventListenerService, settingsService, loggerFactory)
    {
        _SimpleComponentModelService = simpleComponentModelService;
        _ContentSelectionService = contentSelectionService;
        // The listeners are only created here. They are attached to the settings service and the
        // app model in LazyInitializeInt, once _App is known. Any event from the settings listener
        // refreshes all localized text, because the listener is registered only for Culture.
        _SettingsServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SettingsServiceListener.PropertyChanged += (_, _) =>
                                                    {
                                                        UpdateLocalization();
                                                    };
        _SoftwareAppModelListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SoftwareAppModelListener.PropertyChanged += OnSoftwareAppModelPropertyChanged;
        _SoftwareAppModelDocumentsListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        _SoftwareAppModelDocumentsListener.CollectionChanged += OnSoftwareAppModelDocumentsCollectionChanged;
        // All three callbacks reset the missing-license cache, so any change to the
        // required-license list or its items rebuilds MissingLicensesNames on the next read. The
        // last argument is passed as null.
        _SoftwareAppModelRequiredLicensesListener = weakEventListenerService.CreateWeakCollectionAndPropertiesEventsHandler<IReadOnlyList<Contracts.Services.IBaseLicense>,
                                                                                                                            Contracts.Services.IBaseLicense>(
                                                        (_, _) =>
                                                        {
                                                            ResetLicenses();
                                                        },
                                                        (_, _) =>
                                                        {
                                                            ResetLicenses();
                                                        },
                                                        (_, _, _) =>
                                                        {
                                                            ResetLicenses();
                                                        },
                                                        null);
        _Logger.LogTrace("ViewModel is created");
    }

    #endregion

    #region AppItemViewModelBase Overrides

    /// <summary>
    /// Runs from the base LazyInitialize after _App and _Software are set, which is why
    /// registration happens here and not in the constructor. Icon is copied once, and no app event
    /// refreshes it later.
    /// </summary>
    protected override void LazyInitializeInt()
    {
        base.LazyInitializeInt();
        Icon = _App.Icon;
        _SettingsServiceListener.Register(_SettingsService, nameof(Common.Services.ISettingsServiceContract.Culture));
        // Registered with an empty property name. The handler below picks out the names it needs
        // by switching on PropertyName.
        _SoftwareAppModelListener.Register(_App, string.Empty);
        _SoftwareAppModelDocumentsListener.Register(_App.Documents);
        // Points the license handler at the app's required-license list.
        _SoftwareAppModelRequiredLicensesListener.Target = _App.RequiredAppLicenses;
    }

    /// <summary>
    /// The software's solution list changed. Dropping the cached solutions makes the next
    /// SolutionNames or SolutionIcons read filter the new collection.
    /// </summary>
    protected override void OnSoftwareSolutionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        _Solutions = null;
        OnPropertyChanged(nameof(SolutionNames));
        OnPropertyChanged(nameof(SolutionIcons));
    }

    #endregion

    #region PropertyChanged

    /// <summary>
    /// The culture changed, so each culture-indexed property is re-announced and bindings re-read
    /// it. The license cache is cleared because its names were captured in the old culture. The
    /// solution cache is kept, because GetSolutionNames localizes on each call.
    /// </summary>
    private void UpdateLocalization()
    {
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(Description));
        OnPropertyChanged(nameof(SolutionNames));
        OnPropertyChanged(nameof(AdditionalInformation));
        ResetLicenses();
    }

    /// <summary>
    /// Maps app model property names to this item's properties, and unlisted names are ignored.
    /// InvalidateSolutionsAndConfigurations clears the solution cache before notifying.
    /// MinimalSoftwareMajorVersion only re-notifies, so readers get the existing cached array.
    /// </summary>
    private void OnSoftwareAppModelPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(Contracts.Services.ISoftwareApp.InvalidateSolutionsAndConfigurations):
                {
                    _Solutions = null;
                    OnPropertyChanged(nameof(SolutionNames));
                    OnPropertyChanged(nameof(SolutionIcons));
                    break;
                }
            case nameof(Contracts.Services.ISoftwareApp.MinimalSoftwareMajorVersion):
                {
                    OnPropertyChanged(nameof(SolutionNames));
                    OnPropertyChanged(nameof(SolutionIcons));
                    break;
                }
            case nameof(Contracts.Services.ISoftwareApp.DisplayName):
                {
                    OnPropertyChanged(nameof(Name));
                    break;
                }
            case nameof(Contracts.Services.ISoftwareApp.Description):
                {
                    OnPropertyChanged(nameof(Description));
                    break;
                }
            case nameof(Contracts.Services.ISoftwareApp.AllRequiredLicensesAvailable):
                {
                    OnPropertyChanged(nameof(AllRequiredLicensesAvailable));
                    break;
                }
            case nameof(Contracts.Services.ISoftwareApp.Version):
                {
                    OnPropertyChanged(nameof(Version));
                    break;
                }
            case nameof(Contracts.Services.ISoftwareApp.Message):
                {
                    OnPropertyChanged(nameof(AdditionalInformation));
                    break;
                }
        }
    }

    /// <summary>
    /// Clears the document cache. HasDocuments rebuilds it when it is next read.
    /// </summary>
    private void OnSoftwareAppModelDocumentsCollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        _Documents = null;
        OnPropertyChanged(nameof(HasDocuments));
    }

    private void ResetLicenses()
    {
        _MissingLicenses = null;
        OnPropertyChanged(nameof(MissingLicensesNames));
    }

    #endregion

    #region Featch Data

    private string GetDisplayName()
    {
        return _App.DisplayName[_SettingsService.Culture];
    }

    private string GetDescription()
    {
        return _App.Description[_SettingsService.Culture];
    }

    private string GetAdditionalInformation()
    {
        return _App.Message[_SettingsService.Culture];
    }

    /// <summary>
    /// Builds the cache only when it is null, keeping documents in the current culture plus English
    /// ones. A null Documents collection gives an empty list, so the result is false instead of an
    /// exception. With three documents, one in the current culture, one in en and one in neither,
    /// two are kept and the result is true.
    /// </summary>
    private bool GetDocuments()
    {
        _Documents ??= _App.Documents?.Where(d => d.Culture == _SettingsService.Culture || d.Culture == Common.Services.SuiteCulture.en)?.ToList() ?? [];
        return _Documents.Count > 0;
    }

    private string GetSolutionNamesAsString()
    {
        var names = GetSolutionNames();
        return string.Join(_LIST_SEPARATOR, names);
    }

    /// <summary>
    /// Caches the localized names of unavailable required licenses. A null license list gives an
    /// empty array and so an empty string.
    /// </summary>
    private string GetMissingLicenses()
    {
        _MissingLicenses ??= _App.RequiredAppLicenses?.Where(l => !l.IsAvailable)?.Select(l => l.OneLineDisplayName[_SettingsService.Culture])?.ToArray() ?? Array.Empty<string>();
        return string.Join(_LIST_SEPARATOR, _MissingLicenses);
    }

    #endregion

    #region ISoftwareAppUiContract

    /// <inheritdoc />
    public string Id
    {
        get
        {
            return _App.Id;
        }
    }

    /// <inheritdoc />
    public string Name
    {
        get
        {
            return GetDisplayName();
        }
    }

    /// <inheritdoc />
    public string Description
    {
        get
        {
            return GetDescription();
        }
    }

    /// <inheritdoc />
    public string Version
    {
        get
        {
            return _App.Version.ToString();
        }
    }

    /// <inheritdoc />
    public bool HasDocuments
    {
        get
        {
            return GetDocuments();
        }
    }

    /// <inheritdoc />
    public string SolutionNames
    {
        get
        {
            return GetSolutionNamesAsString();
        }
    }

    /// <inheritdoc />
    public global::System.Collections.Generic.IEnumerable<global::System.Enum> SolutionIcons
    {
        get
        {
            return GetSolutionIcons();
        }
    }

    /// <inheritdoc />
    public bool AllRequiredLicensesAvailable
    {
        get
        {
            return _App.AllRequiredLicensesAvailable;
        }
    }

    /// <inheritdoc />
    public string MissingLicensesNames
    {
        get
        {
            return GetMissingLicenses();
        }
    }

    /// <inheritdoc />
    public global::System.Windows.Input.ICommand OpenAppContentPageCommand
    {
        get
        {
            // Returns a new DelegateCommand on every read, and each one invokes OnOpenApp.
            return new UI.DelegateCommand(OnOpenApp);
        }
    }

    /// <summary>
    /// Requests a view model for the content contract and lazily initializes it with the app and
    /// then the software, in that order.
    /// </summary>
    private UiContracts.IContentAppItemUiContract CreateAppContentItem()
    {
        return
            _SimpleComponentModelService.GetContractedViewModelLazyInitialize<global::Zenlelio.WELVIREL.Suite.UiContracts.IContentAppItemUiContract>()
                                        .AddLazyParameter(_App)
                                        .AddLazyParameter(_Software)
                                        .LazyInitialize();
    }

    private void OnOpenApp()
    {
        // Replaces the selected content with a newly created item on each invocation.
        _ContentSelectionService.SelectedContent = CreateAppContentItem();
    }

    /// <inheritdoc />
    public string AdditionalInformation
    {
        get
        {
            return GetAdditionalInformation();
        }
    }

    #endregion
}
