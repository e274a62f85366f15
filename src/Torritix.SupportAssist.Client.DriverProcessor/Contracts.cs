using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.Client.Framework.Interfaces
{
    /// <summary>
    /// Agent that hosts the plugins, handed in by the calling service
    /// </summary>
    public interface IAgent
    {
    }
}

namespace Torritix.SupportAssist.Client.ServiceRegistry
{
    /// <summary>
    /// Resolves plugins, handed in by the calling service
    /// </summary>
    public interface IPluginResolver
    {
        /// <summary>Gets the external plugin of a type for a service</summary>
        object GetExternalPlugin(IAgent agent, Type pluginType, EServiceType serviceType);

        /// <summary>Gets the internal plugin of a type</summary>
        object GetInternalPlugin(IAgent agent, Type pluginType);
    }
}

namespace Torritix.SupportAssist.Client.AgentContracts
{
    /// <summary>
    /// Central data store of the client
    /// </summary>
    public interface ICentralDataStore
    {
        /// <summary>Gets the sub client type</summary>
        Task<EProjectType> GetSubClientTypeAsync();

        /// <summary>Gets the drivers of the last scan</summary>
        Task<List<DriverScanDetails>> GetLastScanDriverDetailsAsync();

        /// <summary>Gets the current application states</summary>
        Task<List<StateInfo>> GetCurrentAppStateAsync();

        /// <summary>Saves an application state</summary>
        Task<bool> SaveCurrentAppStateAsync(StateInfo stateInfo);

        /// <summary>Removes the application states of an operation</summary>
        Task<bool> RemoveCurrentAppStateAsync(EOperationType operationType);
    }

    /// <summary>
    /// Scans, downloads and installs drivers
    /// </summary>
    public interface IDriverManager
    {
        /// <summary>Processes the custom driver catalog</summary>
        Task<CustomCatalogRetryCodes> ProcessCustomCatalogAsync(EScanSource scanSource);

        /// <summary>Starts a driver scan</summary>
        Task ScanAsync(RequestDetails requestDetails, int sessionId, string domain, bool force, Uri connectionUri);

        /// <summary>Starts the download and install of drivers</summary>
        Task DownloadInstallAsync(RequestDetails requestDetails, int sessionId, List<DriverScanDetails> drivers);

        /// <summary>Cancels a driver job</summary>
        Task CancelAsync(RequestDetails requestDetails, int sessionId);
    }

    /// <summary>
    /// Hardware diagnostics plugin
    /// </summary>
    public interface IHardwareDiagnostics
    {
        /// <summary>Cancels a hardware job</summary>
        Task CancelJobAsync(RequestDetails requestDetails);
    }

    /// <summary>
    /// Software diagnostics plugin
    /// </summary>
    public interface ISreDiagnostics
    {
        /// <summary>Cancels a software scan</summary>
        Task CancelScanAsync(SoftwareScanRequest request);
    }
}
