/*
 * Discovers CodeMeter servers, reads the license entries in their containers, and runs a
 * background loop that reports which dongles are attached. License listing fans out in two levels:
 * one task per server, then one thread-pool task per container and firm code, all adding to a
 * shared locked list. Each level catches its own errors, so a bad server, container or firm code
 * is logged and skipped. A localhost failure while enumerating servers still propagates. Handles
 * come from GetHandleSubsystem and GetHandleFirmItem, which throw instead of returning null.
 */
using System.Collections.Generic;
using System.Text;
using CodeMeter;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.LicenseManager;

using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

[Export(typeof(ICodeMeterLicenseManagerContract))]
internal class CodeMeterLicenseManager : ICodeMeterLicenseManagerContract
{
    private readonly ICodeMeterApiContract _CodeMeterApi;
    private readonly ILogger<CodeMeterLicenseManager> _Logger;

    /// <summary>
    /// Raised from the observer's background task with the complete list of dongle names on every
    /// pass, not only on change, so handlers run off the caller's thread.
    /// </summary>
    public event Action<IReadOnlyList<string>> DonglesChanged;

    [ImportingConstructor]
    public CodeMeterLicenseManager([Import] ICodeMeterApiContract codeMeterApi, [Import] ILoggerFactory loggerFactory)
    {
        _CodeMeterApi = codeMeterApi;
        _Logger = new Logger<CodeMeterLicenseManager>(loggerFactory);
        _Logger.LogTrace("Service is started");
    }

    /// <summary>
    /// Starts the loop and returns only its token source; cancelling it ends the loop after the
    /// current pass, and the task itself is not exposed.
    /// </summary>
    public CancellationTokenSource StartDongleObservation()
    {
        return StartDongleObservationInt().observerChanceCts;
    }

    /// <summary>
    /// Each pass lists only localhost, collects the dongle names of its containers, raises
    /// DonglesChanged, then calls CmCheckEvents for box added and removed events before looping.
    /// Cancellation is checked only at the end of a pass. A token already cancelled when StartNew
    /// runs means the loop never starts.
    /// </summary>
    internal (Task observerTask, CancellationTokenSource observerChanceCts) StartDongleObservationInt()
    {
        var observerChanceCts = new CancellationTokenSource();
        var observerTask = Task.Factory.StartNew(() =>
        {
            do
            {
                try
                {
                    var servers = ListAllServers(false);
                    var donglesNamesAll = new List<string>();
                    foreach (var codeMeterServer in servers)
                    {
                        using var cmServerHandle = GetHandleSubsystem(codeMeterServer);
                        var boxInfos = _CodeMeterApi.CmGetBoxes(cmServerHandle, CmGetBoxesOption.CM_GET_BOXES_ALL);
                        // Containers with a zero mask or zero serial are dropped; for example,
                        // mask 3 and serial 1234567 become WIBU=3-1234567.
                        var donglesNames = boxInfos.Where(box => box.BoxMask > 0 && box.SerialNumber != 0).Select(
                            box => $"WIBU={box.BoxMask}-{box.SerialNumber}").ToList();
                        donglesNamesAll.AddRange(donglesNames);
                    }

                    DonglesChanged?.Invoke(donglesNamesAll);

                    var options = CmCheckEventsOption.CM_CE_BOXREMOVED | CmCheckEventsOption.CM_CE_BOXADDED;
                    var ret = _CodeMeterApi.CmCheckEvents(options);
                    // A default return is only logged, and the loop goes on to the next pass with
                    // no delay.
                    if (ret == default)
                    {
                        _Logger.LogDebug("CodemeterAPI to monitor Dongle events returned an error");
                    }
                }
                catch (Exception ex)
                {
                    _Logger.LogDebug("CodemeterAPI to monitor Dongle events failed with exception {exception}", ex);
                    // A failing pass returns at once (no runtime, no subsystem), so wait before the next one instead of spinning.
                    observerChanceCts.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(1));
                }
            } while (observerChanceCts.Token.IsCancellationRequested == false);
        }, observerChanceCts.Token);

        return (observerTask, observerChanceCts);
    }

    /// <summary>
    /// Passing no container makes the listing cover every container on each server found.
    /// </summary>
    public async Task<IEnumerable<ICodeMeterLicense>> ListAllLicensesAsync(IEnumerable<uint> firmCodes, bool includeRemoteServers)
    {
        return await ListAllLicensesAsync(firmCodes, includeRemoteServers, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Opens a local subsystem handle only to see whether the runtime answers; the handle is
    /// disposed at once, and any exception is logged as a warning and reported as false.
    /// </summary>
    public bool CheckIfCodeMeterIsAvailable()
    {
        try
        {
            using var fubSystem = _CodeMeterApi.CmAccess2(CmAccessOption.CM_ACCESS2_LOCAL, new CmAccess2 { Ctrl = CmAccess.Option.CM_ACCESSCTRL_SUBSYS });
            return fubSystem != null;
        }
        catch (Exception ex)
        {
            _Logger.LogWarning(ex, "Failed checking if code meter is available");
            return false;
        }
    }

    /// <summary>
    /// Validates firmCodes, enumerates servers on the thread pool, then starts one listing task per
    /// server and waits for all of them. Results are concatenated in server order, localhost first.
    /// An error from ListAllServers, such as an unreachable localhost, reaches the caller, while
    /// per-server errors are absorbed further down.
    /// </summary>
    private async Task<IEnumerable<ICodeMeterLicense>> ListAllLicensesAsync(IEnumerable<uint> firmCodes, bool includeRemoteServers, ICodeMeterContainer container)
    {
        if (firmCodes == null)
        {
            throw new ArgumentNullException(nameof(firmCodes));
        }

        using var measure = _Logger.LogDebugStopwatch(nameof(ListAllLicensesAsync));

        _Logger.LogInformation($"Started listing CodeMeter licenses");

        var servers = await Task.Run(() => ListAllServers(includeRemoteServers));

        var licenseDetails = new List<ICodeMeterLicense>();
        var tasks = new List<Task<IEnumerable<ICodeMeterLicense>>>();

        // Materialised once so every server works from the same firm codes even if the input is a
        // lazy sequence.
        var firmCodeArray = firmCodes.ToArray();

        foreach (var server in servers)
        {
            _Logger.LogInformation("Collecting licenses from server {server}", server.IpAddress);
            var task = ListLicensesSingleServerAsync(firmCodeArray, server, container);
            tasks.Add(task);
        }

        await Task.WhenAll(tasks).ConfigureAwait(false);
        tasks.ForEach(task =>
        {
            // Reading Result does not block here, as WhenAll has already completed every task.
            licenseDetails.AddRange(task.Result);
        });

        _Logger.LogInformation("Finished collecting licenses. Found {count} licenses", licenseDetails.Count);

        return licenseDetails.ToArray();
    }

#pragma warning disable S3776 // safe refactoring impossible
    /// <summary>
    /// Uses one subsystem handle for the server and shares it with every container task. Each
    /// matching box is paired with each firm code, so 2 boxes and 3 firm codes start 6 tasks. An
    /// error in one pair is logged and skipped; an error reaching the server returns whatever
    /// licenses were collected so far.
    /// </summary>
    private async Task<IEnumerable<ICodeMeterLicense>> ListLicensesSingleServerAsync(IEnumerable<uint> firmCodes, ICodeMeterServer server, ICodeMeterContainer container)
    {
        if (firmCodes == null)
        {
            throw new ArgumentNullException(nameof(firmCodes));
        }

        using var licensesSingleServerWatch = _Logger.LogDebugStopwatch(nameof(ListLicensesSingleServerAsync));

        var cmLicenses = new List<ICodeMeterLicense>();

        _Logger.LogInformation("Listing licenses for server {server}", server.IpAddress);

        try
        {
            using var hcmseSystem = GetHandleSubsystem(server);
            var boxInfos = _CodeMeterApi.CmGetBoxes(hcmseSystem, CmGetBoxesOption.CM_GET_BOXES_ALL);

            var firmCodeArray = firmCodes.ToArray();

            var tasks = new List<Task>();

            foreach (var boxInfo in boxInfos)
            {
                // && binds tighter than ||, so this reads as no container given, or both mask and
                // serial match.
                if (container == null || container.Mask == boxInfo.BoxMask && container.Serial == boxInfo.SerialNumber)
                {
                    foreach (var firmCode in firmCodeArray)
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            try
                            {
                                ListLicensesSingleContainer(firmCode, server, cmLicenses, boxInfo, hcmseSystem);
                            }
                            catch (Exception ex)
                            {
                                _Logger.LogInformation(
                                    "Skipping container {container} for firm code {firmCode} because of error {error}",
                                    container?.ContainerName, firmCode, ex.Message);
                            }
                        }));
                    }
                }
            }

            _Logger.LogInformation("Waiting for license collector to finish");
            // Awaiting inside the using scope keeps the subsystem handle open until every
            // container task that uses it has finished.
            await Task.WhenAll(tasks).ConfigureAwait(false);

            _CodeMeterApi.CmRelease(hcmseSystem);

            _Logger.LogInformation("Found {count} licenses on server {server}", cmLicenses.Count, server.IpAddress);
        }
        catch (Exception ex)
        {
            _Logger.LogInformation("Skipping server {server} because of error {error}", server.IpAddress, ex.Message);
        }

        _Logger.LogInformation("Done listing licenses for {server}. Found {count} licenses", server.IpAddress, cmLicenses.Count);

        // The order of the returned licenses depends on which container tasks added first, not on
        // box order.
        return cmLicenses.ToArray();
    }
#pragma warning restore S3776


#pragma warning disable S1871 // it is in fact different
#pragma warning disable S3776 // safe refactoring impossible
    /// <summary>
    /// Reads every live product item of one firm code in one container and appends a
    /// CodeMeterLicense for each to the shared list. It runs alongside other calls on the same
    /// list, so the add is done under a lock. Any exception, such as the firm code being absent,
    /// ends the whole call and is handled by the caller.
    /// </summary>
    private void ListLicensesSingleContainer(uint firmCode, ICodeMeterServer server, List<ICodeMeterLicense> cmLicenses, CmBoxInfo boxInfo, HCMSysEntry hcmseSystem)
    {
        using var watch = _Logger.LogDebugStopwatch(nameof(ListLicensesSingleContainer));
        _Logger.LogInformation("Start collecting licenses for firm code {firmCode} on server {server} in box {box}", firmCode, server.IpAddress, boxInfo.SerialNumber);
        var container = new CodeMeterContainer(boxInfo.BoxMask, boxInfo.SerialNumber, server);

        using var firmHandle = GetHandleFirmItem(firmCode, container);

        // Without CmAct info, the container id falls back to an empty string for remote servers
        // and to a fixed id for localhost.
        string containerId = _CodeMeterApi.CmGetInfoCmActLicenseInfo2(firmHandle)?.CmActId;
        containerId ??= server.IsRemote ? string.Empty : "1000";
    
        var productInfos = _CodeMeterApi.CmGetInfoListAllPi(firmHandle);
        foreach (var productInfoEntry in productInfos)
        {
            if (productInfoEntry.ProductCode == 0 || productInfoEntry.TransferStatus == CmBoxEntry2.Status.Deleted)
            {
                continue;
            }

            // Two access descriptors are built per entry. This one selects the exact firm code,
            // product code and item reference. The second carries only server, mask and serial
            // with the PI option, and its handle is used only for the container's firm item text.
            var access2WithoutEntry = new CmAccess2()
            {
                Servername = server.IpAddress,
                BoxMask = boxInfo.BoxMask,
                SerialNumber = boxInfo.SerialNumber,
                FirmCode = firmCode,
                ProductCode = productInfoEntry.ProductCode,
                ProductItemReference = productInfoEntry.ProductItemRef
            };
            access2WithoutEntry.Ctrl |= CmAccess.Option.CM_ACCESSCTRL_PRODUCT;
            access2WithoutEntry.Ctrl |= CmAccess.Option.CM_ACCESSCTRL_NOWBINDING;

            var access2withEntry = new CmAccess2()
            {
                Servername = server.IpAddress,
                BoxMask = boxInfo.BoxMask,
                SerialNumber = boxInfo.SerialNumber
            };
            access2withEntry.Ctrl |= CmAccess.Option.CM_ACCESSCTRL_PI;
            access2withEntry.Ctrl |= CmAccess.Option.CM_ACCESSCTRL_PRODUCT;
            access2withEntry.Ctrl |= CmAccess.Option.CM_ACCESSCTRL_NOWBINDING;

            var options = CmAccessOption.CM_ACCESS2_LOCAL;
            if (server.IpAddress != "localhost")
            {
                options = CmAccessOption.CM_ACCESS2_REMOTE;
                access2WithoutEntry.Servername = server.IpAddress;
            }
            var itemHandle = _CodeMeterApi.CmAccess2(options, access2WithoutEntry);
            using var piHandle = _CodeMeterApi.CmAccess2(options, access2withEntry);

            if (itemHandle != null)
            {
                var boxEntryInformation = _CodeMeterApi.CmGetInfoEntryInfo2(itemHandle);
                var pibEntryInformation = piHandle != null ? _CodeMeterApi.CmGetInfoEntryInfo2(piHandle) : null;
                var entryDatas = _CodeMeterApi.CmGetInfoEntryData(itemHandle);

                // Only entries whose product item reference equals their module reference are
                // kept; the item handle is released before skipping so it is not left open.
                if (boxEntryInformation == null || boxEntryInformation.ProductItemRef != boxEntryInformation.ModuleRef)
                {
                    _CodeMeterApi.CmRelease(itemHandle);
                    continue;
                }

                var licenseBorrowType = CodeMeterLicenseTransferType.StandardLicense;
                uint borrowExpirationTime = 0;
                var targetCmContainerIds = new string[] { };

                // The entry data was already read above, so the item handle can be released before
                // that data is parsed.
                _CodeMeterApi.CmRelease(itemHandle);
                var entryNameText = "";

                foreach (var entryData in entryDatas)
                {
                    if ((int)CmConvert.ToGlobalEntryOption(entryData.Ctrl) == (int)CmAccess.EntryOption.CM_PEO_NAMETEXT)
                    {
                        // Decodes the data as UTF-16 and cuts it to DataLen characters. A DataLen
                        // larger than the decoded length throws, which drops the remaining entries
                        // of this firm code in this container. When several name entries exist,
                        // the last one wins.
                        entryNameText = Encoding.Unicode.GetString(entryData.Data)[..(int)entryData.DataLen];
                    }
                }

                var codeMeterVersion = new Version(boxInfo.MajorVersion, boxInfo.MinorVersion);

                // The quantity depends on location: locally, 0 becomes 1; remotely, a BORROWREDUCE
                // entry gets 0 and others keep their value. So local 0 gives 1 and remote 5 with
                // the flag gives 0. The transfer type is always StandardLicense, max borrow
                // seconds 0, and the target list empty.
                var item = new CodeMeterLicense(new CodeMeterContainer(boxInfo.BoxMask, boxInfo.SerialNumber, server, codeMeterVersion, containerId, pibEntryInformation?.FirmItemText), boxEntryInformation.FirmCode, boxEntryInformation.ProductCode,
                    boxEntryInformation.ProductItemRef,
                    server.IsRemote
                        ? (boxEntryInformation.LicenseQuantityFlags & CmBoxEntry2.Flags.BORROWREDUCE) ==
                          CmBoxEntry2.Flags.BORROWREDUCE
                            ? 0 // if borrow reduce flag is present license quantity is total seats not available for the current user. The current user seat count is always 0
                            : boxEntryInformation.LicenseQuantity
                        : boxEntryInformation.LicenseQuantity == 0 ? 1 : boxEntryInformation.LicenseQuantity, // fix for SMR / monitor peak
                    licenseBorrowType,
                    borrowExpirationTime, entryNameText, 0, 0, targetCmContainerIds,
                    boxEntryInformation.FeatureMap);

                // The expiry times are set after construction; until then both are zero and the
                // license reports no expiry.
                item.SetBorrowExpirationTime(boxEntryInformation.TransferBorrowExpirationTime);
                item.SetExpirationTime(boxEntryInformation.ExpirationTime);

                // Several container tasks add to the same list at once, so the add is serialised
                // on the list itself.
                lock (cmLicenses)
                {
                    cmLicenses.Add(item);
                }
            }
        }
        _Logger.LogInformation("Finished collecting licenses for firm code {firmCode} on server {server} in box {box}", firmCode, server.IpAddress, boxInfo.SerialNumber);
    }
#pragma warning restore S3776
#pragma warning restore S1871

    /// <summary>
    /// Opens the firm item (product code 0) of one firm code in a container. No server means the
    /// network is searched; localhost is opened locally, and any other name is opened remotely
    /// under that server name. A null handle throws, naming the firm code and the container.
    /// </summary>
    private HCMSysEntry GetHandleFirmItem(uint firmCode, ICodeMeterContainer container)
    {
        CmAccess2 access2 = new CmAccess2 { BoxMask = container.Mask, SerialNumber = container.Serial, FirmCode = firmCode, ProductCode = 0 };
        access2.Ctrl |= CmAccess.Option.CM_ACCESSCTRL_NOWBINDING;
        access2.Ctrl |= CmAccess.Option.CM_ACCESSCTRL_PRODUCT;

        var options = CmAccessOption.CM_ACCESS2_LOCAL;

        if (container.Server == null)
        {
            options = CmAccessOption.CM_ACCESS2_SEARCH_NET;
        }
        else if (container.Server.IpAddress != "localhost")
        {
            options = CmAccessOption.CM_ACCESS2_REMOTE;
            access2.Servername = container.Server.IpAddress;
        }

        var hcmseFirmCode = _CodeMeterApi.CmAccess2(options, access2);

        if (hcmseFirmCode == null)
        {
            throw new Exception($"Firm Code {access2.FirmCode} in Container {container} not found.");
        }

        return hcmseFirmCode;
    }

#pragma warning disable S3776 // safe refactoring impossible
    /// <summary>
    /// localhost always comes first; remote servers are added only on request. A remote server
    /// that cannot be reached is logged and skipped; a failing localhost still throws.
    /// </summary>
    private List<ICodeMeterServer> ListAllServers(bool includeRemoteServers)
    {
        using var listAllServers = _Logger.LogDebugStopwatch(nameof(ListAllServers));

        _Logger.LogInformation("Listing CodeMeter servers with remote server: {remote}", includeRemoteServers);
        var servers = new List<string>();
        var cmServers = new List<ICodeMeterServer>();
        try
        {
            servers.Add("localhost");

            if (includeRemoteServers)
            {
                _Logger.LogInformation("Adding remote servers");
                // Probes the network for existing servers; their names are appended after
                // localhost in the order returned.
                var existingServers = _CodeMeterApi.CmGetServers(CmGetServersOption.CM_GSO_EXIST_NET | CmGetServersOption.CM_GSO_PROBE_NET);
                _Logger.LogInformation("Found remote {count} servers", existingServers.Length);
                foreach (var existingServer in existingServers)
                {
                    servers.Add(existingServer);
                }
            }

            foreach (var server in servers)
            {
                try
                {
                    // Each server is checked by opening a subsystem handle and reading its runtime
                    // version, which is kept in the resulting CodeMeterServer; the handle is
                    // released before the next server.
                    var subsystemHandle = GetHandleSubsystem(new CodeMeterServer(server));
                    var version = _CodeMeterApi.CmGetVersion(subsystemHandle);
                    _CodeMeterApi.CmRelease(subsystemHandle);

                    cmServers.Add(new CodeMeterServer(server, version));
                }
                catch (Exception ex) when (server != "localhost")
                {
                    _Logger.LogInformation("Skipping server {server} because of error {error}", server, ex.Message);
                }
            }

            return cmServers;
        }
        finally
        {
            // Runs even when a localhost failure escapes, logging how many servers were gathered
            // before it.
            _Logger.LogInformation("Finished listing servers. Found {count} servers", cmServers.Count);
        }
    }
#pragma warning restore S3776

    /// <summary>
    /// Opens a subsystem handle locally for the exact name localhost, or remotely for any other
    /// name; a null handle throws, so callers never receive null.
    /// </summary>
    private HCMSysEntry GetHandleSubsystem(ICodeMeterServer server)
    {
        var access2 = new CmAccess2 { Ctrl = CmAccess.Option.CM_ACCESSCTRL_SUBSYS };

        var options = CmAccessOption.CM_ACCESS2_LOCAL;
        if (server.IpAddress != "localhost")
        {
            options = CmAccessOption.CM_ACCESS2_REMOTE;
            access2.Servername = server.IpAddress;
        }

        var hcmseSubsystem = _CodeMeterApi.CmAccess2(options, access2);

        if (hcmseSubsystem == null)
        {
            throw new Exception("Subsystem Access Failed.");
        }

        return hcmseSubsystem;
    }
}
