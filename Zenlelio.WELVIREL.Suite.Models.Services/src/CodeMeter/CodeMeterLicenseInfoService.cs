/*
 * Tracks the CodeMeter licenses and attached dongles for the suite and exposes them through MEF as
 * ICodeMeterLicenseInfoServiceContract. The constructor checks once whether CodeMeter is available
 * and, only then, subscribes to the manager's dongle events and starts observing. RefreshAsync
 * checks availability again, holds the refresh synchronizer so that overlapping refreshes return
 * early, lists the licenses for three firm codes and records the time of the refresh.
 * TimeOfLastRefresh and IsCodeMeterAvailable raise change notifications through SetProperty, while
 * Licenses and Dongles are replaced without one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.CodeMeter;

internal static class CodeMeterLicenseExtensions
{
    /// <summary>
    /// Keeps only Dongle and Subscription licenses, so Trial licenses are dropped, and returns the
    /// distinct string form of their containers. Null input gives null and an empty sequence gives
    /// an empty list; two licenses on one container yield a single id.
    /// </summary>
    public static IReadOnlyList<string>? FilterForCommercialLicenseContainerIds(this IEnumerable<ICodeMeterLicense>? licenses)
    {
        if (licenses == null)
        {
            return null;
        }

        return licenses.Where(license => license.FirmCode == FirmCode.Dongle || license.FirmCode == FirmCode.Subscription).Select(license => license.Container.ToString()).Distinct().ToList();
    }
}

[Export(typeof(ICodeMeterLicenseInfoServiceContract))]
internal class CodeMeterLicenseInfoService : NotifyPropertyChanged, ICodeMeterLicenseInfoServiceContract
{
    /// <summary>
    /// Passed to every license listing; because it includes Trial, Licenses can hold trial licenses
    /// that the container filter above leaves out.
    /// </summary>
    private readonly uint[] _FirmCodes = [FirmCode.Dongle, FirmCode.Subscription, FirmCode.Trial];

    private readonly ICodeMeterLicenseManagerContract _CodeMeterLicenseManager;
    private readonly ILogger<CodeMeterLicenseInfoService> _Logger;
    private readonly AsyncRefreshSynchronizer _AsyncRefreshSynchronizer;
    /// <summary>
    /// Stays null until a refresh reaches its end; a refresh that finds another one running returns
    /// before setting it.
    /// </summary>
    private DateTime? _TimeOfLastRefresh = null;
    private bool _IsCodeMeterAvailable = false;

    public event Action<DonglesChangedEventArgs>? DonglesChanged;

    [ImportingConstructor]
    public CodeMeterLicenseInfoService(
        [Import] ICodeMeterLicenseManagerContract codeMeterLicenseManager,
        [Import] ILoggerFactory loggerFactory)
    {
        _CodeMeterLicenseManager = codeMeterLicenseManager;
        _Logger = new Logger<CodeMeterLicenseInfoService>(loggerFactory);
        _AsyncRefreshSynchronizer = new(_Logger);

        // Dongle observation is only wired up here, so a service built while CodeMeter was
        // unavailable raises no DonglesChanged events even if a later refresh finds CodeMeter
        // available.
        IsCodeMeterAvailable = _CodeMeterLicenseManager.CheckIfCodeMeterIsAvailable();
        if (IsCodeMeterAvailable)
        {
            codeMeterLicenseManager.DonglesChanged += OnCodeMeterLicenseManagerDonglesChanged;
            codeMeterLicenseManager.StartDongleObservation();
        }

        _Logger.LogTrace("Service is started");
    }

    public async Task RefreshAsync()
    {
        _Logger.LogInformation("Refreshing licenses list");

        var sw = System.Diagnostics.Stopwatch.StartNew();
        try
        {
            // When CodeMeter is unavailable, Licenses keeps its previous list, but
            // TimeOfLastRefresh is still updated.
            IsCodeMeterAvailable = _CodeMeterLicenseManager.CheckIfCodeMeterIsAvailable();

            if (IsCodeMeterAvailable)
            {
                // A null context means another refresh already holds access; this call then
                // returns without touching Licenses or the time, though the finally block still
                // logs and raises IsRefreshing. The context is released when the if block ends,
                // before the time is stamped.
                using var contextAccess = await _AsyncRefreshSynchronizer.GetRefreshContextAsync().ConfigureAwait(false); // Block overlapping async refresh calls and refreshing
                if (contextAccess == null)
                {
                    return;
                }

                // Raised after access is taken so that observers read IsRefreshing while the
                // synchronizer is blocked.
                OnPropertyChanged(nameof(IsRefreshing));

                var licenses = await _CodeMeterLicenseManager.ListAllLicensesAsync(_FirmCodes, true).ConfigureAwait(false);

                Licenses = licenses;
            }

            TimeOfLastRefresh = DateTime.Now;
        }
        finally
        {
            sw.Stop();
            // The logged count is of whatever Licenses holds, which is the previous list after an
            // early return or when CodeMeter is unavailable.
            _Logger.LogInformation("Done refreshing licenses. Found {count} licenses. Took {time}", Licenses.Count(), sw.Elapsed);
            OnPropertyChanged(nameof(IsRefreshing));
        }
    }

    public bool IsRefreshing => _AsyncRefreshSynchronizer.IsAccessBlocked;
    public DateTime? TimeOfLastRefresh
    {
        get => _TimeOfLastRefresh;
        private set => SetProperty(ref _TimeOfLastRefresh, value);
    }
    public IEnumerable<ICodeMeterLicense> Licenses { get; private set; } = [];
    public bool IsCodeMeterAvailable
    {
        get => _IsCodeMeterAvailable;
        private set => SetProperty(ref _IsCodeMeterAvailable, value);
    }

    /// <summary>
    /// Returns a new list of the licenses that have not expired and, when checkQuantity is true,
    /// also have LicenseQuantity above zero. A valid license with quantity 0 appears only when
    /// checkQuantity is false.
    /// </summary>
    public IReadOnlyList<ICodeMeterLicense> GetAvailableLicenses(bool checkQuantity = true)
    {
        // Ignore license quantity?
        if (!checkQuantity)
        {
            return Licenses.Where(license => !license.IsExpired()).ToList();
        }

        return Licenses.Where(license => license.LicenseQuantity > 0 && !license.IsExpired()).ToList();
    }

    public IReadOnlyList<string> Dongles { get; private set; } = [];

    /// <summary>
    /// Computes both set differences against the previous list, for example old [A, B] and new [B,
    /// C] give Added [C] and Removed [A]. Dongles is replaced before the event fires, so handlers
    /// already see the new list.
    /// </summary>
    private void OnCodeMeterLicenseManagerDonglesChanged(IReadOnlyList<string> newDongles)
    {
        var addedDongles = newDongles.Except(Dongles).ToList();
        var removedDongles = Dongles.Except(newDongles).ToList();

        Dongles = newDongles;

        DonglesChanged?.Invoke(new DonglesChangedEventArgs
        {
            Removed = removedDongles,
            Added = addedDongles
        });

        _Logger.LogInformation("Dongles changed. List of removed Dongles: {removed}. List of added Dongles: {added}", removedDongles, addedDongles);
    }
}
