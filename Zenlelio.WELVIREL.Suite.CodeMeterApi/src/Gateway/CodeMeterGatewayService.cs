/*
 * Manages software license tickets and license containers by pairing a remote licensing gateway
 * with a local runtime wrapper. Initialize loads the stored ticket list and, when the runtime is
 * present, runs UpdateLicenses. That auto-updates each local container, re-checks each stored
 * ticket, drops tickets the server reports as missing, saves the list and schedules the next run
 * one day after the last update. Checking a ticket validates the server's ticket description and,
 * if licenses are pending, activates them through a fixed context, update and receipt exchange.
 * The ticket configuration and a single-shot timer are shared state, and Initialize must run
 * before any ticket method.
 */
#region Using directives

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;

using Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

#endregion

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway
{
    /// <summary>
    /// Exported through composition as the gateway service; all collaborators arrive through the
    /// importing constructor, and the ticket configuration only exists after Initialize has run.
    /// </summary>
    [Export(typeof(ICodeMeterGatewayServiceContract))]
    internal class CodeMeterGatewayService : ICodeMeterGatewayServiceContract
    {
        #region Private constants

        /// <summary>
        /// Return code that CheckLicenseTicketState compares against a failed ticket lookup to tell
        /// a missing ticket (TicketNotExisting) apart from other failures (Failed).
        /// </summary>
        private const uint _TICKET_DOES_NOT_EXIST = 0x18060016;

        #endregion

        #region Private fields

        /// <summary>
        /// Comment sent to the server with each activation and auto-update request, built once in
        /// the constructor from the application name.
        /// </summary>
        private readonly String _ActivationComment;

        /// <summary>
        /// Produces a fresh wrapper on every call, either unbound or bound to a container serial or
        /// a container type; no wrapper is cached between operations.
        /// </summary>
        private readonly ICodeMeterWrapperFactoryContract _CodeMeterWrapperFactory;

        private readonly ISuiteConfigurationServiceContract _SuiteConfigurationService;

        private readonly IFileServiceContract _FileService;

        private readonly ILoggerFactory _LoggerFactory;

        /// <summary>
        /// Single gateway client built in the constructor and reused for every server request this
        /// service makes.
        /// </summary>
        private readonly ICodeMeterGatewayWrapper _CodeMeterGateway;

        /// <summary>
        /// Null until Initialize runs, so AddTicket, RefreshTicket, UpdateLicenses and
        /// SetUpdateTimer dereference it and need Initialize first, while TicketContainer returns
        /// null instead.
        /// </summary>
        private CodeMeterTicketConfiguration _TicketConfiguration;

        private readonly ILogger<CodeMeterGatewayService> _Logger;

        #endregion

        #region Public events

        /// <summary>
        /// Raised only at the end of a full update in UpdateLicenses; when the timer triggers that
        /// update, handlers run on a thread-pool thread.
        /// </summary>
        public event EventHandler TicketsUpdated;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public CodeMeterGatewayService([Import] ICodeMeterWrapperFactoryContract codeMeterWrapperFactory,
                                       [Import] ISuiteConfigurationServiceContract suiteConfigurationService,
                                       [Import] IHttpServiceContract httpService,
                                       [Import] IFileServiceContract fileService,
                                       [Import] ILoggerFactory loggerFactory,
                                       [Import] IApplicationServiceContract applicationService)
        {
            // The HTTP and application services are not checked here: the application service may
            // be null and then falls back to a default name below.
            if (codeMeterWrapperFactory == null)
            {
                throw new ArgumentNullException(nameof(codeMeterWrapperFactory));
            }
            if (suiteConfigurationService == null)
            {
                throw new ArgumentNullException(nameof(suiteConfigurationService));
            }
            if (fileService == null)
            {
                throw new ArgumentNullException(nameof(fileService));
            }
            if (loggerFactory == null)
            {
                throw new ArgumentNullException(nameof(loggerFactory));
            }

            _CodeMeterWrapperFactory = codeMeterWrapperFactory;
            _SuiteConfigurationService = suiteConfigurationService;
            _FileService = fileService;
            _LoggerFactory = loggerFactory;
            _Logger = new Logger<CodeMeterGatewayService>(loggerFactory);

            // With an application named "Suite X", the comment becomes "Suite X Activation
            // Wizard"; with a null service or null name the built-in default name is used instead.
            _ActivationComment = (applicationService?.Name ?? "ZENLELIO Quality Suite") + " Activation Wizard";
            ManageAllLicensesUrl = "https://licensing.example/hq1u";
            var codeMeterGatewayUrl = _SuiteConfigurationService.CodeMeterGatewayUrl;
            // Ends with "id=", so callers append a ticket id to form a per-ticket page address.
            LicenseCenterTicketUrlPart = $"{_SuiteConfigurationService.CodeMeterTicketBaseUrl}/depot/overview.php?id=";
            _CodeMeterGateway = new CodeMeterGatewayWrapper(httpService, codeMeterGatewayUrl, loggerFactory);

            _Logger.LogTrace("Service is started");
        }

        #endregion

        #region Public methods

        public void Initialize()
        {
            // The configuration must be loaded before UpdateLicenses, because that method reads
            // LastUpdated from it to decide whether an update is due.
            _TicketConfiguration = new CodeMeterTicketConfiguration(_SuiteConfigurationService.CodeMeterTicketFile, _FileService, _LoggerFactory);
            _TicketConfiguration.Load();
            // If the runtime is missing, no timer is scheduled at all. If UpdateLicenses ran, it
            // already scheduled the timer itself. Only the "not due yet" case needs a timer here,
            // so the skipped update happens later.
            if ((IsCodemeterAvailable) && !UpdateLicenses(false))
            {
                SetUpdateTimer();
            }
        }

        /// <summary>
        /// Appends without checking for duplicates or the ticket's status, and persists the whole
        /// list immediately.
        /// </summary>
        public void AddTicket(ICodeMeterTicketEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException(nameof(entry));
            }

            // Fails with a null reference if Initialize has not created the configuration yet.
            _TicketConfiguration.Container.Tickets.Add(entry);
            _TicketConfiguration.Save();
        }

        /// <summary>
        /// Persists after every check, even a failed one, so the stored TicketStatus always
        /// reflects the latest result.
        /// </summary>
        public void RefreshTicket(ICodeMeterTicketEntry ticket)
        {
            CheckLicenseTicketState(ticket);
            _TicketConfiguration.Save();
        }

        /// <summary>
        /// Runs checks in a fixed order, and the first one that fails sets the final status:
        /// lookup, supported content, containers present, pending licenses, then activation. Status
        /// is reset to Unknown first, so a missing runtime leaves the entry Unknown rather than
        /// keeping an older result. The entry is changed in place and not saved here.
        /// </summary>
        public void CheckLicenseTicketState(ICodeMeterTicketEntry entry)
        {
            _Logger.LogInformation("Check ticket {entry} for licenses:", entry.Id);

            entry.TicketStatus = CodeMeterTicketStatus.Unknown;
            if (!IsCodemeterAvailable)
            {
                return;
            }
            
            var jsonResult = _CodeMeterGateway.GetTicketInformation(entry.Id, out var ticketInfo);
            if (jsonResult != JsonReturnType.Ok)
            {
                entry.TicketStatus = CodeMeterTicketStatus.Failed;
                // The null-conditional chain handles a failed lookup that produced no ticket
                // information; only this one return code maps to TicketNotExisting, which
                // CheckLicenseTickets uses to delete the entry.
                if (ticketInfo?.ReturnMessage?.ReturnCodeInt == _TICKET_DOES_NOT_EXIST)
                {
                    entry.TicketStatus = CodeMeterTicketStatus.TicketNotExisting;
                    _Logger.LogInformation("Ticket {entry} does not exist", entry.Id);
                }
                else
                {
                    _Logger.LogInformation("Error resolving the ticket");
                }
                return;
            }

            if (!IsTicketSupported(ticketInfo))
            {
                entry.TicketStatus = CodeMeterTicketStatus.TicketNotSupported;
                _Logger.LogInformation("Invalid or unsupported ticket content");
                return;
            }

            // Runs only after IsTicketSupported, so the ticket is known to be the sole entry and
            // its activatable licenses are well formed.
            if (!CheckIfAllContainersExist(ticketInfo))
            {
                entry.TicketStatus = CodeMeterTicketStatus.UnknownContainer;
                _Logger.LogInformation("Unknown CmAct Container - Ticket may be activated on another PC");
                return;
            }
            // Nothing left to activate means the ticket is already fully applied on this machine,
            // so it counts as Ok without any server exchange.
            if (CountActivatableLicenses(ticketInfo) == 0)
            {
                entry.TicketStatus = CodeMeterTicketStatus.Ok;
                _Logger.LogInformation("Ticket {entry} is up to date", entry.Id);
                return;
            }
            if (!DoActivation(ticketInfo))
            {
                entry.TicketStatus = CodeMeterTicketStatus.Failed;
                _Logger.LogInformation("Ticket {entry} update failed", entry.Id);
                return;
            }

            entry.TicketStatus = CodeMeterTicketStatus.Ok;
            _Logger.LogInformation("Update successful");
        }

        /// <summary>
        /// Builds a throwaway entry, for example key "ab12-cd" becomes Id "AB12-CD", checks it and
        /// returns it without adding it to the stored list or saving; a null key throws from
        /// ToUpper.
        /// </summary>
        public ICodeMeterTicketEntry CheckLicenseTicketState(string entryKey)
        {
            var ticketEntry = new CodeMeterTicketEntry()
            {
                Id = entryKey.ToUpper(),
                TicketStatus = CodeMeterTicketStatus.Unknown
            };
            CheckLicenseTicketState(ticketEntry);
            return ticketEntry;
        }

        /// <summary>
        /// Returns true only when a full update ran. Without force, an update within the last 23
        /// hours is skipped; the timer passes force true, so its daily run is never skipped by this
        /// guard. The finally block logs completion on every exit path, including exceptions and
        /// early returns.
        /// </summary>
        public Boolean UpdateLicenses(Boolean force)
        {
            try
            {
                _Logger.LogInformation("Auto update Dongles and License Tickets");

                var timeDiff = DateTime.Now - _TicketConfiguration.Container.LastUpdated;
                // Example: last update 20 hours ago and not forced gives false here, and
                // Initialize then schedules the timer for roughly 4 hours later.
                if ((!force) && (timeDiff < new TimeSpan(0, 23, 0, 0)))
                {
                    _Logger.LogInformation("Update not required (Last Update was {timeDiff} before)", timeDiff);
                    return false;
                }
                if (!IsCodemeterAvailable)
                {
                    _Logger.LogInformation("Update not possible (CodeMeter Runtime is not installed)");
                    return false;
                }

                // Container auto-updates run before ticket checks, so ticket states are evaluated
                // against the freshly updated containers.
                DoAutoUpdate();

                CheckLicenseTickets();
                // Rescheduled after CheckLicenseTickets has stamped LastUpdated, so the next run
                // lands one day after this one.
                SetUpdateTimer();

                TicketsUpdated?.Invoke(this, EventArgs.Empty);

                return true;
            }
            finally
            {
                _Logger.LogInformation("**** Auto update Dongles and License Tickets done. ****");
            }
        }

        /// <summary>
        /// Lists the local containers first, then appends the containers of each runtime server the
        /// wrapper reports, in server order; duplicates are not removed.
        /// </summary>
        public IEnumerable<String> GetAllContainerIds()
        {
            var codeMeterWrapper = _CodeMeterWrapperFactory.Create();
            var result = codeMeterWrapper.GetCmContainerList(String.Empty).ToList();
            var codemeterServerList = codeMeterWrapper.GetCmServers();
            foreach (var codemeterServer in codemeterServerList)
            {
                result.AddRange(codeMeterWrapper.GetCmContainerList(codemeterServer));
            }
            return result;
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Backs IsCodemeterAvailable, so each read of that property creates a new wrapper; any
        /// exception from creating or querying it is logged and reported as unavailable.
        /// </summary>
        private Boolean CheckCodemeterRuntime()
        {
            try
            {
                return _CodeMeterWrapperFactory.Create().IsCodeMeterAvailable;
            }
            catch (Exception ex)
            {
                _Logger.LogError("Exception while checking codemeter runtime. {exception}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Each serial is processed independently; DoAutoUpdateSerial returns quietly on failure,
        /// so one failing container does not stop the others.
        /// </summary>
        private void DoAutoUpdate()
        {
            var serialList = _CodeMeterWrapperFactory.Create().GetCmContainerList(String.Empty);
            foreach (var serial in serialList)
            {
                DoAutoUpdateSerial(serial);
            }
        }

        /// <summary>
        /// Gives 0 for an unsupported ticket instead of indexing into it, which keeps this safe to
        /// call on any lookup result.
        /// </summary>
        private int CountActivatableLicenses(JsonTicketInformation ticketInfo)
        {
            var result = 0;
            if (IsTicketSupported(ticketInfo))
            {
                result = ticketInfo.Result.Tickets[0].Licenses.Count(license => license.ActionActivate);
            }
            return result;
        }

        /// <summary>
        /// Accepts only a response with exactly one ticket that is not temporarily blocked. Each
        /// license marked for activation must name exactly one container type whose index is inside
        /// CmContainerTypes. Licenses not marked for activation are ignored.
        /// </summary>
        private bool IsTicketSupported(JsonTicketInformation ticketInfo)
        {
            if ((ticketInfo.Result.Tickets.Length != 1) || (ticketInfo.Result.Tickets[0].TempBlocked))
            {
                return false;
            }
            var ticket = ticketInfo.Result.Tickets[0];
            foreach (var license in ticket.Licenses.Where(license => license.ActionActivate))
            {
                if ((license.CmContainerTypeIds.Length != 1) || 
                     (license.CmContainerTypeIds[0] >= ticketInfo.Result.CmContainerTypes.Length))
                {
                    return false;
                }

                // A license already tied to a serial needs that container on this machine; the
                // firm code and license type checks below apply only to licenses without a serial.
                if (!String.IsNullOrEmpty(license.CmContainer))
                {
                    // this license has already a known serial number
                    if (!_CodeMeterWrapperFactory.Create(license.CmContainer).CheckIfContainerExists())
                    {
                        return false;
                    }
                    continue;
                }

                var cmContainerType = ticketInfo.Result.CmContainerTypes[license.CmContainerTypeIds[0]];
                // Only the subscription, trial and dongle firm codes are accepted, and the
                // container type must also report itself as a CmAct license.
                if ((((cmContainerType.FirmCode != FirmCode.Subscription) && (cmContainerType.FirmCode != FirmCode.Trial)) &&
                     (cmContainerType.FirmCode != FirmCode.Dongle)) || (!cmContainerType.IsCmActLicense()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only CmAct containers listed in the response must exist locally; other container kinds
        /// are skipped, and an empty list passes.
        /// </summary>
        private bool CheckIfAllContainersExist(JsonTicketInformation ticketInfo)
        {
            if (ticketInfo.Result.Tickets.Length != 1)
            {
                return false;
            }
            var cmContainerList = ticketInfo.Result.CmContainers;
            foreach (var cmContainer in cmContainerList)
            {
                if (!cmContainer.IsCmActLicense())
                {
                    continue;
                }
                if (!_CodeMeterWrapperFactory.Create(cmContainer.CmSerial).CheckIfContainerExists())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Activates in two passes and keeps going after a failure, so one bad container does not
        /// block the rest; the result is false if any activation step failed. The first pass groups
        /// licenses by the container serial named in the ticket. The second pass groups them by
        /// container type index and targets the first local container of that type.
        /// </summary>
        private bool DoActivation(JsonTicketInformation ticketInfo)
        {
            var ticket = ticketInfo.Result.Tickets[0];
            _Logger.LogInformation("Start activation for ticket {ticketId}", ticket.Id);

            var result = true;

            if (CountActivatableLicenses(ticketInfo) > 0)
            {
                // For each container in the response, the matching license ids are joined with
                // ";", for example licenses 12 and 15 give "12;15". The container type is taken
                // from the last matching license.
                foreach (var cmContainer in ticketInfo.Result.CmContainers)
                {
                    JsonCmContainerType jsonCmContainerType = null;
                    var licenseIdList = new List<uint>();
                    foreach (var license in ticket.Licenses)
                    {
                        if (license.ActionActivate && (license.CmContainer == cmContainer.CmSerial))
                        {
                            licenseIdList.Add(license.Id);
                            jsonCmContainerType = ticketInfo.Result.CmContainerTypes[license.CmContainerTypeIds[0]];
                        }
                    }
                    if (licenseIdList.Count != 0)
                    {
                        // The container is checked for presence again before activating; a missing
                        // container counts as a failure for that group.
                        if ((!_CodeMeterWrapperFactory.Create(cmContainer.CmSerial).CheckIfContainerExists()) || 
                            (!DoActivation(ticket.Id, jsonCmContainerType, cmContainer.CmSerial, String.Join(";", licenseIdList))))
                        {
                            result = false;
                        }
                    }
                }
                
                for (var i = 0; i < ticketInfo.Result.CmContainerTypes.Length; i++)
                {
                    var licenseIdList = new List<uint>();
                    foreach (var license in ticket.Licenses)
                    {
                        if ((license.ActionActivate) && (license.CmContainerTypeIds.Length != 0) &&
                            (license.CmContainerTypeIds[0] == i))
                        {
                            licenseIdList.Add(license.Id);
                        }
                    }
                    if (licenseIdList.Count != 0)
                    {
                        var cmContainerType = ticketInfo.Result.CmContainerTypes[i];
                        // Picks the first local container of this type; with none present the
                        // serial stays empty, and the activation overload then registers a new
                        // container first.
                        var serialList = _CodeMeterWrapperFactory.Create(cmContainerType).GetCmContainerList(string.Empty);
                        var serial = serialList.Length != 0 ? serialList[0] : string.Empty;
                        if (!DoActivation(ticket.Id, cmContainerType, serial, String.Join(";", licenseIdList)))
                        {
                            result = false;
                        }
                    }
                }
            }
            
            if (result)
            {
                _Logger.LogInformation("Activation process successful finished");
            }
            return result;
        }

        /// <summary>
        /// Runs one activation as a chain of steps and returns false at the first step that fails,
        /// leaving the later steps undone. The chain is: optional container registration, remote
        /// context, server activation, applying the update, receipt context, then confirmation. The
        /// order matters: the receipt context is read only after the update is applied, so the
        /// confirmation reflects the new state.
        /// </summary>
        private Boolean DoActivation(String ticket, JsonCmContainerType cmContainerType, String serial, String licenseIds)
        {
            if (String.IsNullOrEmpty(serial))
            {
                _Logger.LogInformation("Activating license ids {licenseIds}", licenseIds);
            }
            else
            {
                _Logger.LogInformation("Activating license ids {licenseIds} on serial {serial}", licenseIds, serial);
            }
            JsonReturnType jsonResult;
            var codeMeterGateway = _CodeMeterGateway;
            var codeMeterWrapper = _CodeMeterWrapperFactory.Create(cmContainerType);
            var remoteSerial = serial;
            String remoteContext;
            JsonUpdate jsonLicenseInfo;
            String remoteUpdate;
            // An empty serial means no container exists yet: the server's license information file
            // is fetched and registered, and the serial it yields is used for the remote context.
            if (String.IsNullOrEmpty(serial))
            {
                using (_Logger.LogDebugStopwatch("Getting License Information File"))
                {
                    jsonResult = codeMeterGateway.GetLicenseInformationFile(cmContainerType.FirmCode, cmContainerType.CmActId, out var infoContainer);
                    LogJsonMessage(infoContainer, jsonResult, "Getting License Information File");
                    if (jsonResult != JsonReturnType.Ok)
                    {
                        return false;
                    }
                    _Logger.LogInformation("Registering License Information File");
                    if (!codeMeterWrapper.RegisterCmActLicense(infoContainer.Result.Content, out var newSerial))
                    {
                        return false;
                    }
                    remoteSerial = newSerial;
                }
            }

            using (_Logger.LogDebugStopwatch("Getting Remote Context File"))
            {
                if (!codeMeterWrapper.GetRemoteContext(remoteSerial, out remoteContext))
                {
                    _Logger.LogInformation("Getting Remote Context File error");
                    return false;
                }
                _Logger.LogInformation("Getting Remote Context File successful");

                using (_Logger.LogDebugStopwatch("Getting License from Server"))
                {
                    // The ticket id, joined license ids, firm code and activation comment are sent
                    // with the context; the license data comes back in jsonLicenseInfo.
                    jsonResult = codeMeterGateway.DoActivation(ticket, cmContainerType.FirmCode, remoteContext, licenseIds,
                                                             cmContainerType.CmActId, _ActivationComment, out jsonLicenseInfo);
                    LogJsonMessage(jsonLicenseInfo, jsonResult, "Getting License from Server");
                    if (jsonResult != JsonReturnType.Ok)
                    {
                        return false;
                    }
                }
            }

            using (_Logger.LogDebugStopwatch("Setting Remote Update File"))
            {
                if (!codeMeterWrapper.SetRemoteUpdate(jsonLicenseInfo.Result.Content, out remoteUpdate))
                {
                    _Logger.LogInformation("Setting Remote Update File error");
                    return false;
                }
                _Logger.LogInformation("Setting Remote Update File successful");
            }

            using (_Logger.LogDebugStopwatch("Getting Remote Context File for Receipt"))
            {
                // Reads the context from the update result rather than from the serial, which
                // gives the receipt that ConfirmLicenseUpdate sends back.
                if (!codeMeterWrapper.GetRemoteContext(remoteUpdate, out remoteContext))
                {
                    _Logger.LogInformation("Getting Remote Context File for Receipt error");
                    return false;
                }
                _Logger.LogInformation("Getting Remote Context File for Receipt successful");
            }

            using (_Logger.LogDebugStopwatch("Sending Receipt to Server"))
            {
                jsonResult = codeMeterGateway.ConfirmLicenseUpdate(remoteContext, ticket, serial, out var jsonStatus);
                LogJsonMessage(jsonStatus, jsonResult, "Sending Receipt to Server");
                if (jsonResult != JsonReturnType.Ok)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An Ok result logs only a success line. Error details are logged only for client or
        /// server errors that come with a message object, so other failure kinds produce just the
        /// generic error line.
        /// </summary>
        private void LogJsonMessage(JsonMessage jsonMessage, JsonReturnType jsonReturnType, String name)
        {
            if (jsonReturnType == JsonReturnType.Ok)
            {
                _Logger.LogInformation("{name}: Successfully finished", name);
                return;
            }

            _Logger.LogInformation("{name}: Error", name);
            if ((jsonMessage != null) &&
                ((jsonReturnType == JsonReturnType.ClientError) || (jsonReturnType == JsonReturnType.ServerError)))
            {
                _Logger.LogInformation("Error Code: 0x{errorCode}, Error Text:{errorText}, Internal Error Code:{errorCodeInternal}, Internal Error Text:{errorTextInternal}",
                                jsonMessage.ReturnMessage.ReturnCode, jsonMessage.ReturnMessage.ErrorText,
                                jsonMessage.ReturnMessage.InternalErrorCode, jsonMessage.ReturnMessage.InternalErrorText);
            }
        }

        /// <summary>
        /// Auto-updates one container using the same exchange as activation, but without a ticket
        /// id; every failure is logged and ends the method without raising, so the caller moves on
        /// to the next serial.
        /// </summary>
        private void DoAutoUpdateSerial(String serial)
        {
            _Logger.LogInformation("Start auto update for CmContainer {serial}...", serial);

            var codeMeterWrapper = _CodeMeterWrapperFactory.Create(serial);
            // The container type is read before any server call; if it is null, the method stops
            // later at the license request step, after the remote context has already been read.
            var cmContainerType = codeMeterWrapper.GetContainerType();
            var jsonResult = _CodeMeterGateway.GetAutoUpdateInformation(serial, out var autoUpdateInformationTicket);
            
            String remoteContext;
            JsonUpdate parsedResponseDoAutoUpdate;
            String remoteUpdate;
            using (_Logger.LogDebugStopwatch("Getting auto-update Information from Server"))
            {
                // This client-error return code is treated as an expected outcome: it is logged
                // through the success branch of LogJsonMessage and the container is skipped.
                if ((jsonResult == JsonReturnType.ClientError) && (autoUpdateInformationTicket.ReturnMessage.ReturnCodeInt == 0x18060020))
                {
                    LogJsonMessage(autoUpdateInformationTicket, JsonReturnType.Ok,
                                   $"There are no auto update licenses for CmContainer '{serial}'");
                    return;
                }
                LogJsonMessage(autoUpdateInformationTicket, jsonResult, "Getting auto-update Information from Server");
                if (jsonResult != JsonReturnType.Ok)
                {
                    return;
                }
            }

            using (_Logger.LogDebugStopwatch("Getting Remote Context File"))
            {
                if (!codeMeterWrapper.GetRemoteContext(serial, out remoteContext))
                {
                    _Logger.LogInformation("Getting Remote Context File error");
                    return;
                }
                _Logger.LogInformation("Getting Remote Context File successful");
            }

            using (_Logger.LogDebugStopwatch("Getting License from Server"))
            {
                if (cmContainerType == null)
                {
                    return;
                }
                // The firm code and container id come from the local container type, not from the
                // server's auto-update response.
                jsonResult = _CodeMeterGateway.DoAutoUpdate(cmContainerType.FirmCode, remoteContext, cmContainerType.CmActId, _ActivationComment, out parsedResponseDoAutoUpdate);
                LogJsonMessage(parsedResponseDoAutoUpdate, jsonResult, "Getting License from Server");
                if (jsonResult != JsonReturnType.Ok)
                {
                    return;
                }
            }

            using (_Logger.LogDebugStopwatch("Setting Remote Update File"))
            {
                if (!codeMeterWrapper.SetRemoteUpdate(parsedResponseDoAutoUpdate.Result.Content, out remoteUpdate))
                {
                    _Logger.LogInformation("Setting Remote Update File error");
                    return;
                }
                _Logger.LogInformation("Setting Remote Update File successful");
            }

            using (_Logger.LogDebugStopwatch("Getting Remote Context File for Receipt"))
            {
                if (!codeMeterWrapper.GetRemoteContext(serial, out remoteContext))
                {
                    _Logger.LogInformation("Getting Remote Context File for Receipt error");
                    return;
                }
                _Logger.LogInformation("Getting Remote Context File for Receipt successful");
            }

            using (_Logger.LogDebugStopwatch("Sending Receipt to Server"))
            {
                // An empty ticket id is sent because auto-updates are tied to the container
                // serial, not to a ticket.
                jsonResult = _CodeMeterGateway.ConfirmLicenseUpdate(remoteContext, String.Empty, serial, out var confirmLicenseUpdateStatus);
                LogJsonMessage(confirmLicenseUpdateStatus, jsonResult, "Sending Receipt to Server");
                if (jsonResult != JsonReturnType.Ok)
                {
                    return;
                }
            }

            _Logger.LogInformation("Update of CmContainer {serial} successful finished", serial);
        }

        /// <summary>
        /// The query is lazy, so the check for each ticket runs only when ToList enumerates it, and
        /// that runs before any removal. Indices are removed in descending order so earlier
        /// removals do not shift later ones: if indices 0 and 2 are missing, 2 is removed first,
        /// then 0.
        /// </summary>
        private void CheckLicenseTickets()
        {
            var removedEntries =
                _TicketConfiguration.Container.Tickets.Select((entry, index) => new { entry, index })
                                        .Where(item =>
                                               {
                                                   CheckLicenseTicketState(item.entry);
                                                   return item.entry.TicketStatus == CodeMeterTicketStatus.TicketNotExisting;
                                               })
                                        .Select(item => item.index).OrderByDescending(index => index);
            removedEntries
                .ToList()
                .ForEach(index => _TicketConfiguration.Container.Tickets.RemoveAt(index));
            // Stamped after every ticket check, even when individual checks failed; UpdateLicenses
            // and SetUpdateTimer both use this time to schedule.
            _TicketConfiguration.Container.LastUpdated = DateTime.Now;
            _TicketConfiguration.Save();
        }

        /// <summary>
        /// Replaces any earlier timer with a one-shot timer that fires one day after LastUpdated. A
        /// never-updated configuration (MinValue) gets no timer. An overdue time is clamped to 0 so
        /// it fires at once; for example, last updated 30 hours ago means the due time was 6 hours
        /// ago, which gives an interval of 0.
        /// </summary>
        private void SetUpdateTimer()
        {
            _UpdateTimer?.Dispose();
            if (_TicketConfiguration.Container.LastUpdated != DateTime.MinValue)
            {
                var nextUpdate = _TicketConfiguration.Container.LastUpdated + TimeSpan.FromDays(1);
                var interval = Math.Max(0, (int)(nextUpdate - DateTime.Now).TotalMilliseconds);
                // Timeout.Infinite disables repetition; each forced UpdateLicenses run calls this
                // method again, which creates the next timer.
                _UpdateTimer = new Timer(_ => UpdateLicenses(true), null, interval, Timeout.Infinite);
            }
        }

        #endregion

        #region ICodeMeterGatewayServiceContract implementation

        public ICodeMeterTicketContainer TicketContainer
        {
            // Null before Initialize because the configuration does not exist yet.
            get { return _TicketConfiguration?.Container; }
        }

        /// <summary>
        /// Not cached: each read creates a wrapper and asks the runtime again, so the answer
        /// follows installation changes.
        /// </summary>
        public Boolean IsCodemeterAvailable
        {
            get
            {
                return CheckCodemeterRuntime();
            }
        }

        public String LicenseCenterTicketUrlPart { get; }

        public String ManageAllLicensesUrl { get; }

        #endregion

        #region Private fields

        /// <summary>
        /// Replaced and disposed by SetUpdateTimer; holding the reference keeps the current
        /// one-shot timer alive until it fires.
        /// </summary>
        private Timer _UpdateTimer;

        #endregion
    }
}
