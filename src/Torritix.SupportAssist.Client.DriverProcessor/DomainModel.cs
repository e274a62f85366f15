namespace Torritix.SupportAssist.Client.DomainModel
{
    /// <summary>
    /// Who asked for a scan or an install
    /// </summary>
    public enum EScanSource
    {
        /// <summary>
        /// NONE must stay first: it is the default, and SetAppState marks the service busy for
        /// every other source.
        /// </summary>
        NONE,
        /// <summary>
        /// INTERNAL is the one source that leaves IsUIBusy false. States it owns let
        /// PrecheckForScan cancel autoscans.
        /// </summary>
        INTERNAL,
        /// <summary>
        /// NOTIFICATION, CONSOLE and UI send the install choice as a JSON array of DriverID
        /// objects.
        /// </summary>
        NOTIFICATION,
        CONSOLE,
        UI,
        /// <summary>
        /// This source sends a plugin id instead of JSON.
        /// </summary>
        HTTPAPIREQUEST
    }

    /// <summary>
    /// How a request was launched
    /// </summary>
    public enum ELaunchContext
    {
        /// <summary>
        /// This is the only member, so an unset Context or LaunchContext reads as AUTOSCAN. A new
        /// first member would change that.
        /// </summary>
        AUTOSCAN
    }

    /// <summary>
    /// Operation that an application state belongs to
    /// </summary>
    public enum EOperationType
    {
        /// <summary>
        /// DRIVERSCAN is the default, so a StateInfo without OperationType counts as a driver scan.
        /// </summary>
        DRIVERSCAN,
        DRIVERINSTALL,
        INTERNALHWSCAN,
        INTERNAL_SW_SCAN
    }

    /// <summary>
    /// Sub client type of the installed product
    /// </summary>
    public enum EProjectType
    {
        /// <summary>
        /// With one member, every named type takes the custom catalog check in TriggerScan.
        /// </summary>
        CLD
    }

    /// <summary>
    /// Service that an external plugin is resolved for
    /// </summary>
    public enum EServiceType
    {
    }

    /// <summary>
    /// Response messages that a job in progress waits for
    /// </summary>
    public enum EApiMessageId
    {
        /// <summary>
        /// These are keys of the job registry. Their names also travel as text: the software
        /// cancel's ScanID and the driver cancel's request id.
        /// </summary>
        LAUNCH_INTERNAL_HW_SCAN_RESP,
        LAUNCH_INTERNAL_SOFTWARE_SCAN_RESP,
        DOWNLOAD_INSTALL_DRIVERS_RESP,
        TRIGGER_DRIVERS_SCAN_RESP
    }

    /// <summary>
    /// Installation status of a driver file
    /// </summary>
    public enum EDriverInstallationStatus
    {
        /// <summary>
        /// This is the start status of every FileProgress.
        /// </summary>
        NOT_INSTALLED
    }

    /// <summary>
    /// Result code of a driver installation
    /// </summary>
    public enum EDriverInstallationErrorCode
    {
        /// <summary>
        /// Its name becomes the ResultCode text of a new FileProgress.
        /// </summary>
        IDS_SUCCESS_INSTALL
    }

    /// <summary>
    /// Category of a driver request from the UI
    /// </summary>
    public enum EDriverOperationCategory
    {
        SCAN,
        DOWNLOAD_INSTALL
    }

    /// <summary>
    /// Outcome of processing the custom driver catalog
    /// </summary>
    public enum CustomCatalogRetryCodes
    {
        /// <summary>
        /// Only NotExist and RetryExceeded let a CLD scan go on; RetryPending stops it.
        /// </summary>
        DriverCatalog_NotExist,
        DriverCatalog_RetryExceeded,
        DriverCatalog_RetryPending
    }

    /// <summary>
    /// Details of a scan or install request
    /// </summary>
    public class RequestDetails
    {
        /// <summary>Request id</summary>
        public string RequestId { get; set; }
        /// <summary>Who asked</summary>
        public EScanSource ScanSource { get; set; }
        /// <summary>How it was launched</summary>
        public ELaunchContext LaunchContext { get; set; }
    }

    /// <summary>
    /// Current state of the application for one operation
    /// </summary>
    public class StateInfo
    {
        /// <summary>Launch context</summary>
        public ELaunchContext Context { get; set; }
        /// <summary>Source that owns the state</summary>
        public EScanSource CurrentOwner { get; set; }
        /// <summary>Whether the service is busy</summary>
        public bool IsServiceBusy { get; set; }
        /// <summary>Whether the UI is busy</summary>
        public bool IsUIBusy { get; set; }
        /// <summary>Operation of the state</summary>
        public EOperationType OperationType { get; set; }
    }

    /// <summary>
    /// Driver chosen in the UI
    /// </summary>
    public class DriverFile
    {
        /// <summary>Driver id</summary>
        public string DriverID { get; set; }
    }

    /// <summary>
    /// Driver found by the last scan
    /// </summary>
    public class DriverScanDetails
    {
        /// <summary>Driver id</summary>
        public string DriverId { get; set; }
        /// <summary>Record id</summary>
        public string RecordID { get; set; }
        /// <summary>Plugin id</summary>
        public string PluginId { get; set; }
        /// <summary>Unique id of the driver file</summary>
        public string FileUniqueId { get; set; }
        /// <summary>Path of the driver file</summary>
        public string FileName { get; set; }
        /// <summary>Size of the driver file in bytes</summary>
        public string DriverSize { get; set; }
        /// <summary>Title of the driver</summary>
        public string DriverTitle { get; set; }
    }

    /// <summary>
    /// Download and install progress of a driver file
    /// </summary>
    public class FileProgress
    {
        /// <summary>Driver id</summary>
        public string DriverId { get; set; }
        /// <summary>Record id</summary>
        public string RecordID { get; set; }
        /// <summary>Unique id of the driver file</summary>
        public string FileUniqueId { get; set; }
        /// <summary>Percent completed</summary>
        public int PercentCompleted { get; set; }
        /// <summary>File name without folders</summary>
        public string FileName { get; set; }
        /// <summary>Total file size in MB</summary>
        public float TotalFileSize { get; set; }
        /// <summary>Installation status</summary>
        public EDriverInstallationStatus Status { get; set; }
        /// <summary>Error message</summary>
        public string ErrorMessage { get; set; }
        /// <summary>Title of the driver</summary>
        public string DriverTitle { get; set; }
        /// <summary>Downloaded of total MB</summary>
        public string DownloadedMB { get; set; }
        /// <summary>Result code</summary>
        public string ResultCode { get; set; }
    }

    /// <summary>
    /// Request to the software diagnostics plugin
    /// </summary>
    public class SoftwareScanRequest
    {
        /// <summary>Request details</summary>
        public RequestDetails RequestDetails { get; set; }
        /// <summary>Scan id</summary>
        public string ScanID { get; set; }
        /// <summary>Whether the chatbot asked</summary>
        public bool Chatbot { get; set; }
    }
}

namespace Torritix.SupportAssist.Client.DomainModel.DriverUpdate
{
    /// <summary>
    /// Result of a driver scan or install request
    /// </summary>
    public enum EDriverUpdateErrorCode
    {
        /// <summary>
        /// A scan is refused for a CLD client whose catalog outcome is neither NotExist nor
        /// RetryExceeded.
        /// </summary>
        DRIVERS_NO_CATALOG_FOUND,
        /// <summary>
        /// This is answered when a scan or an install was started, not when it ended.
        /// </summary>
        SYSTEM_AGENT_DRIVER_INITIATELOOKUP_SCAN_SUCCESS_STARTED,
        /// <summary>
        /// An install is refused when there is no last scan or no driver matched the choice.
        /// </summary>
        SYSTEM_AGENT_DRIVER_UPDATES_NOT_AVAILABLE
    }
}
