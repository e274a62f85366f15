using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.Utilities;

namespace Torritix.SupportAssist.Client.DriverProcessor.Example
{
    // Stands in for the calling service's own central data store: keeps everything in memory.
    /// <summary>
    /// In-memory central data store
    /// </summary>
    public class InMemoryCentralDataStore : ICentralDataStore
    {
        /// <summary>Sub client type</summary>
        public EProjectType ProjectType { get; set; } = EProjectType.CLD;

        /// <summary>Drivers of the last scan</summary>
        public List<DriverScanDetails> LastScanDrivers { get; set; } = new List<DriverScanDetails>();

        /// <summary>Current application states</summary>
        public List<StateInfo> AppStates { get; set; } = new List<StateInfo>();

        /// <summary>Gets the sub client type</summary>
        public Task<EProjectType> GetSubClientTypeAsync() => Task.FromResult(ProjectType);

        /// <summary>Gets the drivers of the last scan</summary>
        public Task<List<DriverScanDetails>> GetLastScanDriverDetailsAsync() => Task.FromResult(LastScanDrivers);

        /// <summary>Gets a copy of the current application states</summary>
        public Task<List<StateInfo>> GetCurrentAppStateAsync() => Task.FromResult(AppStates.ToList());

        /// <summary>Adds an application state</summary>
        public Task<bool> SaveCurrentAppStateAsync(StateInfo stateInfo)
        {
            // Each save appends, so two saves of one operation leave two states.
            // RemoveCurrentAppStateAsync drops all of them together.
            AppStates.Add(stateInfo);
            return Task.FromResult(true);
        }

        /// <summary>Drops the application states of an operation</summary>
        public Task<bool> RemoveCurrentAppStateAsync(EOperationType operationType) => Task.FromResult(AppStates.RemoveAll(state => state.OperationType == operationType) > 0);
    }

    // The common part of the stand-ins below: prints each call that one gets and keeps it.
    /// <summary>
    /// Prints and keeps the calls that a stand-in gets
    /// </summary>
    public abstract class RecordingStandIn
    {
        /// <summary>Calls received, in order</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>Prints the call and keeps it</summary>
        protected Task Record(string call)
        {
            // The tests compare the kept text and its order exactly, so changing this format or
            // any message passed in breaks them.
            Console.WriteLine($"  {GetType().Name} got {call}");
            Calls.Add(call);
            return Task.CompletedTask;
        }
    }

    // Stands in for the calling service's own driver manager: starts no real scan or install, but registers the job as the service does.
    /// <summary>
    /// Driver manager that prints what it was asked
    /// </summary>
    public class ExampleDriverManager : RecordingStandIn, IDriverManager
    {
        /// <summary>Outcome of processing the custom catalog</summary>
        public CustomCatalogRetryCodes CatalogOutcome { get; set; } = CustomCatalogRetryCodes.DriverCatalog_NotExist;

        /// <summary>Answers the catalog outcome</summary>
        public Task<CustomCatalogRetryCodes> ProcessCustomCatalogAsync(EScanSource scanSource) => Task.FromResult(CatalogOutcome);

        /// <summary>Starts the scan's job</summary>
        public Task ScanAsync(RequestDetails requestDetails, int sessionId, string domain, bool force, Uri connectionUri)
        {
            // Registering the request id under TRIGGER_DRIVERS_SCAN_RESP makes CanProcessRequest
            // treat the scan as running and refuse an install. Without it the DRIVERSCAN state
            // counts as stale and is removed.
            HandlerUtilities.JobDetailsInProgress[EApiMessageId.TRIGGER_DRIVERS_SCAN_RESP] = requestDetails.RequestId;
            return Record($"ScanAsync {requestDetails.RequestId} domain={domain} force={force} uri={connectionUri}");
        }

        /// <summary>Starts the install's job</summary>
        public Task DownloadInstallAsync(RequestDetails requestDetails, int sessionId, List<DriverScanDetails> drivers)
        {
            // Registering under DOWNLOAD_INSTALL_DRIVERS_RESP makes CanProcessRequest refuse both
            // a scan and another install while this id stays.
            HandlerUtilities.JobDetailsInProgress[EApiMessageId.DOWNLOAD_INSTALL_DRIVERS_RESP] = requestDetails.RequestId;
            // Drivers are joined in the order the processor passed them, e.g. "D1,D3"; the tests
            // compare this text exactly.
            return Record($"DownloadInstallAsync {requestDetails.RequestId} drivers={string.Join(",", drivers.Select(driver => driver.DriverId))}");
        }

        /// <summary>Prints the cancel</summary>
        public Task CancelAsync(RequestDetails requestDetails, int sessionId) => Record($"CancelAsync {requestDetails.RequestId}");
    }

    // Stands in for the service's own hardware diagnostics plugin.
    /// <summary>
    /// Hardware diagnostics plugin that prints the cancel it got
    /// </summary>
    public class ExampleHardwareDiagnostics : RecordingStandIn, IHardwareDiagnostics
    {
        /// <summary>Prints the cancel</summary>
        public Task CancelJobAsync(RequestDetails requestDetails) => Record($"CancelJobAsync {requestDetails.RequestId}");
    }

    // Stands in for the service's own software diagnostics plugin.
    /// <summary>
    /// Software diagnostics plugin that prints the cancel it got
    /// </summary>
    public class ExampleSreDiagnostics : RecordingStandIn, ISreDiagnostics
    {
        /// <summary>Prints the cancel</summary>
        public Task CancelScanAsync(SoftwareScanRequest request) => Record($"CancelScanAsync {request.ScanID}");
    }

    // Stands in for the service's own plugin resolver.
    /// <summary>
    /// Hands out the diagnostics plugins and the driver manager
    /// </summary>
    public class ExamplePluginResolver : IPluginResolver
    {
        /// <summary>Creates the resolver with the driver manager to hand out</summary>
        public ExamplePluginResolver(IDriverManager driverManager)
        {
            // The resolver hands out the same driver manager the caller passes to the processor,
            // so a driver cancel from PrecheckForScan lands in the same Calls list.
            DriverManager = driverManager;
        }

        /// <summary>Hardware diagnostics plugin</summary>
        public ExampleHardwareDiagnostics Hardware { get; } = new ExampleHardwareDiagnostics();

        /// <summary>Software diagnostics plugin</summary>
        public ExampleSreDiagnostics Software { get; } = new ExampleSreDiagnostics();

        /// <summary>Driver manager</summary>
        public IDriverManager DriverManager { get; }

        /// <summary>Gets the diagnostics plugin of the type</summary>
        public object GetExternalPlugin(IAgent agent, Type pluginType, EServiceType serviceType) => new object[] { Hardware, Software }.FirstOrDefault(pluginType.IsInstanceOfType);

        /// <summary>Gets the driver manager</summary>
        public object GetInternalPlugin(IAgent agent, Type pluginType) => pluginType.IsInstanceOfType(DriverManager) ? DriverManager : null;
    }

    // Stands in for the service's own agent.
    /// <summary>
    /// Agent that hosts the plugins
    /// </summary>
    public class ExampleAgent : IAgent
    {
    }
}
