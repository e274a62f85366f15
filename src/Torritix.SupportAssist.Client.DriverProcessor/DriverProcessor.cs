using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.DriverProcessor.Model;
using System.Text.Json;
using EDriverInstallationStatus = Torritix.SupportAssist.Client.DomainModel.EDriverInstallationStatus;
using System.Globalization;
using System.IO;
using EDriverInstallationErrorCode = Torritix.SupportAssist.Client.DomainModel.EDriverInstallationErrorCode;
using Torritix.SupportAssist.Client.DomainModel.DriverUpdate;
using EDriverUpdateErrorCode = Torritix.SupportAssist.Client.DomainModel.DriverUpdate.EDriverUpdateErrorCode;

#pragma warning disable CA1416
#pragma warning disable IDE0060
namespace Torritix.SupportAssist.Client.DriverProcessor
{
    /// <summary>
    /// Behavior to work with Supportassist Driver Processor
    /// </summary>
    public interface IDriverProcessor
    {
        /// <summary>
        /// Handles the Trigger scan request from the UI and trigger the scan
        /// </summary>
        /// <param name="requestDetails">Request details for scanning</param>
        /// <param name="centralDataStore">Database reference</param>
        ///<param name="driverManager">Driver manager reference</param>
        /// <param name="force">Driver scan skip option</param>
        /// <param name="connectionUri">driver dsm url</param>
        /// <param name="domain">system chosen domain</param>
        /// <returns>Success/Failure</returns>
        EDriverUpdateErrorCode TriggerScan(RequestDetails requestDetails, ICentralDataStore centralDataStore, IDriverManager driverManager, bool force = false, Uri connectionUri = null, string domain = null);

        /// <summary>
        /// Handles the install request from the UI and start install driver
        /// </summary>
        /// <param name="driverInstallRequestParams">driverInstallRequestParams needed for driver download install processing</param>
        /// <param name="centralDataStore">Database reference</param>
        /// <param name="driverManager">Driver manager reference</param>
        /// <param name="force">Driver scan skip option</param>
        /// <param name="connectionUri">driver dsm uri</param>
        /// <param name="domain">system chosen domain</param>
        /// <returns>Success/Failure</returns>
        EDriverUpdateErrorCode DownloadInstall(DriverInstallRequestParams driverInstallRequestParams, ICentralDataStore centralDataStore, IDriverManager driverManager, bool force = false, Uri connectionUri = null, string domain = null);

        /// <summary>
        /// Method to get precheckscan
        /// </summary>
        /// <param name="centralDataStore">CDS instance</param>
        /// <param name="agent">IAgent instance</param>
        /// <param name="serviceType">EServiceType for what service</param>
        /// <returns>bool </returns>
        bool PrecheckForScan(ICentralDataStore centralDataStore, IAgent agent, EServiceType serviceType);

        /// <summary>
        /// Method to return driver details list
        /// </summary>
        /// <param name="centralDataStore">CDS instance</param>
        /// <returns>List(DriverScanDetails)</returns>
        List<DriverScanDetails> GetDriverDetailsList(ICentralDataStore centralDataStore);
        /// <summary>
        /// Method to process the input from the UI
        /// </summary>
        /// <param name="centralDataStore">Database reference</param>
        /// <param name="eDriverOperationCategory">Driver Operation Category</param>
        /// <returns>True if the request can be processed</returns>
        bool CanProcessRequest(ICentralDataStore centralDataStore, EDriverOperationCategory eDriverOperationCategory);

        /// <summary>
        /// Method to return update driver details list
        /// </summary>
        List<DriverFile> DriverInstallList { get; set; }

        /// <summary>
        /// Gets file progress for the drivers
        /// </summary>
        /// <param name="driverScanDetails">List of driver scan details</param>
        /// <returns>List(FileProgress)</returns>
        List<FileProgress> GetFileProgresses(List<DriverScanDetails> driverScanDetails);
    }

    /// <summary>
    /// Driver processor class to process the driver install/scan request
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class DriverProcessor : IDriverProcessor
    {
        private readonly IPluginResolver _pluginResolver;
        /// <summary>
        /// This holds the drivers of the last JSON choice from NOTIFICATION, CONSOLE or UI. It is
        /// kept across calls for GetFileProgresses, and the HTTP API path leaves it as it was.
        /// </summary>
        private List<DriverFile> _requestedDrivers = new List<DriverFile>();
        private readonly ILogger Logger = LogManager.GetLogger(typeof(DriverProcessor));

        /// <summary>
        /// GetFileProgresses reads this only while no JSON choice is held.
        /// </summary>
        public List<DriverFile> DriverInstallList { get; set; } = new();

        /// <summary>
        /// Constructor for DriverProcessor Class
        /// </summary>
        /// <param name="pluginResolver">Plugin resolver reference</param>
        public DriverProcessor(IPluginResolver pluginResolver)
        {
            _pluginResolver = pluginResolver;
        }

        /// <summary>
        /// Handles the Trigger scan request from the UI and trigger the scan
        /// </summary>
        /// <param name="requestDetails">Request details for scanning</param>
        /// <param name="centralDataStore">Database reference</param>
        ///<param name="driverManager">Driver manager reference</param>
        /// <param name="force">Driver scan skip option</param>
        /// <param name="domain">system chosen domain</param>
        /// <returns>Success/Failure</returns>
        public EDriverUpdateErrorCode TriggerScan(RequestDetails requestDetails, ICentralDataStore centralDataStore, IDriverManager driverManager, bool force = false, Uri connectionUri = null, string domain = null)
        {
            Logger.Debug($"Triggering driver scan for source {requestDetails.ScanSource}");
            // Only the CLD sub client checks the custom catalog first; other types go straight to
            // the scan.
            if ((centralDataStore.GetSubClientTypeAsync().GetAsyncResult(false)).Equals(EProjectType.CLD))
            {
                // NotExist and RetryExceeded let the scan go on. Any other outcome, such as
                // RetryPending, returns before a state is saved or a scan started.
                if (!(driverManager.ProcessCustomCatalogAsync(requestDetails.ScanSource).GetAsyncResult(false)).EqualsAny(CustomCatalogRetryCodes.DriverCatalog_NotExist, CustomCatalogRetryCodes.DriverCatalog_RetryExceeded))
                {
                    return EDriverUpdateErrorCode.DRIVERS_NO_CATALOG_FOUND;
                }
            }
            // The state is saved before the scan starts, so CanProcessRequest sees DRIVERSCAN from
            // here on. It stays until an install check finds no scan job registered and removes
            // it.
            SetAppState(requestDetails, centralDataStore, EOperationType.DRIVERSCAN);

            // The scan's task is not awaited, so STARTED comes back as soon as the call returns,
            // whatever the scan does later.
            driverManager.ScanAsync(requestDetails, ApplicationConstants.SessionId, domain, force, connectionUri);
            return EDriverUpdateErrorCode.SYSTEM_AGENT_DRIVER_INITIATELOOKUP_SCAN_SUCCESS_STARTED;
        }
        /// <summary>
        /// This adds one state, owned by the request's source. IsServiceBusy is false only for NONE
        /// and IsUIBusy only for INTERNAL, so a UI request sets both true.
        /// </summary>
        private void SetAppState(RequestDetails requestDetails, ICentralDataStore centralDataStore, EOperationType eOperationType)
        {
            Logger.Info($"Setting the state for driver for source {requestDetails.ScanSource}");
            var currentAppStateInfo = new StateInfo()
            {
                Context = requestDetails.LaunchContext,
                CurrentOwner = requestDetails.ScanSource,
                IsServiceBusy = requestDetails.ScanSource != default(EScanSource),
                IsUIBusy = !(requestDetails.ScanSource.EqualsAny(EScanSource.INTERNAL)),
                OperationType = eOperationType
            };
            centralDataStore.SaveCurrentAppStateAsync(currentAppStateInfo).GetAsyncResult(false);
        }

        /// <summary>
        /// Handles the install request from the UI and process the install
        /// </summary>
        /// <param name="driverInstallRequestParams">driverInstallRequestParams needed for driver download install processing</param>
        /// <param name="centralDataStore">Database reference</param>
        ///<param name="driverManager">Driver manager reference</param>
        /// <param name="force">Driver scan skip option</param>
        /// <param name="connectionUri">driver dsm url</param>
        /// <param name="domain">system chosen domain</param>
        /// <returns>Success/Failure</returns>
        public EDriverUpdateErrorCode DownloadInstall(DriverInstallRequestParams driverInstallRequestParams, ICentralDataStore centralDataStore, IDriverManager driverManager, bool force = false, Uri connectionUri = null, string domain = null)
        {
            EScanSource source = driverInstallRequestParams.RequestDetails.ScanSource;
            string driverFiles = driverInstallRequestParams.DriverInstallData;
            // A null list from the store skips the filter and answers UPDATES_NOT_AVAILABLE below.
            List<DriverScanDetails> driverScanDetailsList = centralDataStore.GetLastScanDriverDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            if (driverScanDetailsList != null)
            {
                // Each source names the chosen drivers differently. NONE and INTERNAL match no
                // case and keep the whole last scan.
                switch (source)
                {
                    case EScanSource.NOTIFICATION:
                    case EScanSource.CONSOLE:
                    case EScanSource.UI:
                        // The data is a JSON array such as [{"DriverID":"D1"}]. System.Text.Json
                        // matches property names case-sensitively by default, so another spelling
                        // leaves DriverID null and it matches nothing.
                        _requestedDrivers = JsonSerializer.Deserialize<List<DriverFile>>(driverFiles);
                        // The result keeps the last scan's order: choosing D3 then D1 still sends
                        // D1,D3. A duplicate in the choice adds no driver.
                        driverScanDetailsList = driverScanDetailsList.Where(x => (_requestedDrivers.Any(y => y.DriverID == x.DriverId.ToString()))).ToList();
                        break;
                    case EScanSource.HTTPAPIREQUEST:
                        // Here the data is a single plugin id, compared ignoring case: "PLUGIN-B"
                        // picks the driver of plugin-b.
                        driverScanDetailsList = driverScanDetailsList.Where(x => x.PluginId.Equals(driverFiles, StringComparison.CurrentCultureIgnoreCase)).ToList();
                        break;
                }
            }

            // An empty pick, such as an id the last scan lacks, saves no state and starts nothing.
            if ((driverScanDetailsList != null) && (driverScanDetailsList.Count > 0))
            {
                // The state comes first, then the install, as in TriggerScan. The install's task
                // is not awaited.
                SetAppState(driverInstallRequestParams.RequestDetails, centralDataStore, EOperationType.DRIVERINSTALL);
                driverManager.DownloadInstallAsync(driverInstallRequestParams.RequestDetails, ApplicationConstants.SessionId, driverScanDetailsList);
                return EDriverUpdateErrorCode.SYSTEM_AGENT_DRIVER_INITIATELOOKUP_SCAN_SUCCESS_STARTED;
            }

            return EDriverUpdateErrorCode.SYSTEM_AGENT_DRIVER_UPDATES_NOT_AVAILABLE;
        }

        /// <summary>
        /// Method to return driver details list
        /// </summary>
        /// <param name="centralDataStore">Database reference</param>
        /// <returns>List of driver scan details</returns>
        public List<DriverScanDetails> GetDriverDetailsList(ICentralDataStore centralDataStore)
        {
            Logger.Info("Getting driver last scan list");
            // The store's list is handed back as it is, with no copy made here.
            return centralDataStore.GetLastScanDriverDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Method to get precheckscan
        /// </summary>
        /// <param name="centralDataStore">CDS instance</param>
        /// <param name="agent">IAgent instance</param>
        /// <param name="serviceType">EServiceType for what service</param>
        /// <returns>True if the scan can continue</returns>
        public bool PrecheckForScan(ICentralDataStore centralDataStore, IAgent agent, EServiceType serviceType)
        {
            // This is never set to false below: the precheck only cancels and always answers true.
            bool canContinueScan = true;
            List<StateInfo> appState = centralDataStore.GetCurrentAppStateAsync().GetAsyncResult(false);

            // This runs only when some state is owned by INTERNAL. The operation checks that
            // follow look at every state, whatever its owner.
            if (appState.Any(item => item.CurrentOwner == EScanSource.INTERNAL))
            {
                PrecheckForScanInternal(appState, agent, serviceType);
            }

            return canContinueScan;
        }

        /// <summary>
        /// Internal method to precheck for scan
        /// </summary>
        /// <param name="appState">Current application state list</param>
        /// <param name="agent">IAgent instance</param>
        /// <param name="serviceType">EServiceType for what service</param>
        private void PrecheckForScanInternal(List<StateInfo> appState, IAgent agent, EServiceType serviceType)
        {
            // At most one cancel is sent, tried in the order hardware, software, driver scan. A
            // plugin the resolver lacks is skipped, and the cancel tasks are not awaited.
            if (appState.Any(item => item.OperationType == EOperationType.INTERNALHWSCAN && item.Context == ELaunchContext.AUTOSCAN))
            {
                IHardwareDiagnostics hardwarePlugin = _pluginResolver.GetExternalPlugin(agent, typeof(IHardwareDiagnostics), serviceType) as IHardwareDiagnostics;
                Logger.Info("Calling Cancel Job for Hardware Scan");
                // The request id is the one registered under LAUNCH_INTERNAL_HW_SCAN_RESP, e.g.
                // "hw-1".
                hardwarePlugin?.CancelJobAsync(new RequestDetails() { RequestId = HandlerUtilities.GetRequestIdFromJobDetails(EApiMessageId.LAUNCH_INTERNAL_HW_SCAN_RESP), LaunchContext = ELaunchContext.AUTOSCAN, ScanSource = EScanSource.INTERNAL });
            }
            else if (appState.Any(item => item.OperationType == EOperationType.INTERNAL_SW_SCAN && item.Context == ELaunchContext.AUTOSCAN))
            {
                var sreDiagnostics = _pluginResolver.GetExternalPlugin(agent, typeof(ISreDiagnostics), serviceType) as ISreDiagnostics;

                Logger.Info("Calling Cancel Job for Software Scan");
                // The request id is a fresh Guid. The scan is named by the enum's text
                // LAUNCH_INTERNAL_SOFTWARE_SCAN_RESP, so renaming that member changes what is
                // sent.
                var info = new SoftwareScanRequest()
                {
                    RequestDetails = new RequestDetails() { RequestId = Guid.NewGuid().ToString(), LaunchContext = ELaunchContext.AUTOSCAN, ScanSource = EScanSource.INTERNAL },
                    ScanID = EApiMessageId.LAUNCH_INTERNAL_SOFTWARE_SCAN_RESP.ToString(),
                    Chatbot = false
                };
                sreDiagnostics?.CancelScanAsync(info);
            }
            else if (appState.Any(item => item.OperationType == EOperationType.DRIVERSCAN && item.Context == ELaunchContext.AUTOSCAN))
            {
                var driverManager = _pluginResolver.GetInternalPlugin(agent, typeof(IDriverManager)) as IDriverManager;
                // The request id is the driver job's message id as text, e.g.
                // TRIGGER_DRIVERS_SCAN_RESP, not the request id stored with it.
                driverManager?.CancelAsync(new() { RequestId = HandlerUtilities.GetMessageIdFromJobDetailsInProgress("Driver").ToString(), ScanSource = EScanSource.INTERNAL, LaunchContext = ELaunchContext.AUTOSCAN }, ApplicationConstants.SessionId);
            }
        }

        /// <summary>
        /// Method to process the input from the UI
        /// </summary>
        /// <param name="centralDataStore">Database reference</param>
        /// <param name="eDriverOperationCategory">Driver Operation Category</param>
        /// <returns>True if the request can be processed</returns>
        public bool CanProcessRequest(ICentralDataStore centralDataStore, EDriverOperationCategory eDriverOperationCategory)
        {
            // A job counts as running while the registry holds a non-blank request id for its
            // response message. A state without one is stale and is removed here.
            List<StateInfo> appState = centralDataStore.GetCurrentAppStateAsync().GetAsyncResult(false);

            // A running install refuses both a scan and another install.
            if (appState.Any(item => item.OperationType == EOperationType.DRIVERINSTALL))
            {
                if (string.IsNullOrWhiteSpace(HandlerUtilities.GetRequestIdFromJobDetails(EApiMessageId.DOWNLOAD_INSTALL_DRIVERS_RESP)))
                {
                    // A stale install state is removed, and the request passes for either
                    // category.
                    centralDataStore.RemoveCurrentAppStateAsync(EOperationType.DRIVERINSTALL).GetAsyncResult(false);
                }
                else
                {
                    Logger.Info("Currently driver install is in progress, so sending error to UI");
                    return false;
                }
            }
            else
            {
                Logger.Info("No installation is in progress");
                // A scan request is never refused for a running scan; only an install waits for
                // it.
                if (eDriverOperationCategory == EDriverOperationCategory.DOWNLOAD_INSTALL)
                {
                    if (appState.Any(item => item.OperationType == EOperationType.DRIVERSCAN))
                    {
                        if (string.IsNullOrWhiteSpace(HandlerUtilities.GetRequestIdFromJobDetails(EApiMessageId.TRIGGER_DRIVERS_SCAN_RESP)))
                        {
                            // A stale scan state is removed, so the install can pass.
                            centralDataStore.RemoveCurrentAppStateAsync(EOperationType.DRIVERSCAN).GetAsyncResult(false);
                        }
                        else
                        {
                            Logger.Info("Currently driver scan  is in progress,install cannot be done. so sending error to UI");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

      
        /// <summary>
        /// Method to collect file progress of driver files
        /// </summary>
        /// <param name="driverScanDetails">List of driver scan details</param>
        /// <returns>FileProgress</returns>
        public List<FileProgress> GetFileProgresses(List<DriverScanDetails> driverScanDetails)
        {
            List<FileProgress> filesProgress = new List<FileProgress>();
            try
            {
                // This falls back to DriverInstallList only while no JSON choice is held. From
                // then on both names share one list until DownloadInstall replaces it.
                if (_requestedDrivers.Count==0)
                {                    
                    _requestedDrivers=DriverInstallList;
                }
                foreach (DriverFile requestedDriver in _requestedDrivers)
                {
                    // The first exact id match is taken. An id the last scan lacks gives null, the
                    // DriverSize read below throws, and the catch returns the progresses built so
                    // far, e.g. D2 of D2,D9.
                    DriverScanDetails drvDetail = driverScanDetails
                            .FirstOrDefault(x => x.DriverId == requestedDriver.DriverID);
                    Logger.Info($"Adding file progress for driver id {drvDetail?.RecordID} ");
                    // The size text is bytes, parsed with the invariant culture so "1048576" reads
                    // the same on any machine. Null text gives 0, and text that is not a number
                    // throws into the catch.
                    double fileSize = Convert.ToDouble(drvDetail.DriverSize, CultureInfo.InvariantCulture);
                    // TotalFileSize is bytes divided by 1024 twice, rounded to two places: 1234567
                    // gives 1.18. DownloadedMB divides by 1,000,000 in the current culture
                    // instead, so 1234567 gives "0 - 1.234567".
                    FileProgress fileProgress = new FileProgress()
                    {
                        DriverId = drvDetail.DriverId,
                        RecordID = drvDetail.RecordID,
                        FileUniqueId = drvDetail.FileUniqueId,
                        PercentCompleted = 0, // initial value
                        FileName = Path.GetFileName(drvDetail.FileName),
                        TotalFileSize = Convert.ToSingle(Math.Round((fileSize / 1024 / 1024), 2)), // Converting to MB
                        Status = EDriverInstallationStatus.NOT_INSTALLED, // Initial value
                        ErrorMessage = string.Empty,
                        DriverTitle = drvDetail.DriverTitle,
                        DownloadedMB = "0 - " + ((fileSize) * (0.000001)).ToString(), // Initial value
                        ResultCode = EDriverInstallationErrorCode.IDS_SUCCESS_INSTALL.ToString(),
                        
                    };
                    filesProgress.Add(fileProgress);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The tests look for this text on standard error.
                Logger.Error("Error in adding file progress " + ex.Message);
            }
            // The result is empty for an empty choice, and for a null scan list, whose exception
            // is caught above.
            return filesProgress;

        }
    }
}

#pragma warning restore IDE0060
#pragma warning restore CA1416
