/*
 * Builds the caller's side in memory, joins a DriverProcessor to it through the plugin resolver,
 * and calls each processor operation once, printing what comes back. The steps share two pieces of
 * state: the store's AppStates and the static HandlerUtilities.JobDetailsInProgress, which
 * ExampleDriverManager fills when a scan or install reaches it. Their order matters: the scan's
 * job entry is removed before the install check, and the install requests run after that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.DriverProcessor.Model;
using Torritix.SupportAssist.Client.Utilities;

#pragma warning disable CA1416
namespace Torritix.SupportAssist.Client.DriverProcessor.Example
{
    /// <summary>
    /// Does the calling service's part and runs each job of the driver processor once
    /// </summary>
    public static class Program
    {
        /// <summary>A last scan of three drivers</summary>
        public static List<DriverScanDetails> LastScanOfThreeDrivers() => new List<DriverScanDetails>
        {
            new DriverScanDetails { DriverId = "D1", RecordID = "R1", PluginId = "plugin-a", FileUniqueId = "F1", FileName = "drivers/audio/audio-d1.exe", DriverSize = "1048576", DriverTitle = "Audio driver" },
            new DriverScanDetails { DriverId = "D2", RecordID = "R2", PluginId = "plugin-b", FileUniqueId = "F2", FileName = "drivers/video/video-d2.exe", DriverSize = "2621440", DriverTitle = "Video driver" },
            new DriverScanDetails { DriverId = "D3", RecordID = "R3", PluginId = "plugin-c", FileUniqueId = "F3", FileName = "drivers/network/network-d3.exe", DriverSize = "1234567", DriverTitle = "Network driver" }
        };

        /// <summary>Runs each job once and prints its result</summary>
        public static void Main()
        {
            // The store answers GetLastScanDriverDetailsAsync with this same list of D1, D2 and
            // D3.
            var store = new InMemoryCentralDataStore { LastScanDrivers = LastScanOfThreeDrivers() };
            var driverManager = new ExampleDriverManager();
            var resolver = new ExamplePluginResolver(driverManager);
            // Only the resolver goes in here; the store and the driver manager are passed on each
            // call.
            IDriverProcessor processor = new DriverProcessor(resolver);
            var fromUi = new RequestDetails { RequestId = "ui-1", ScanSource = EScanSource.UI };

            Console.WriteLine($"CanProcessRequest(SCAN): {processor.CanProcessRequest(store, EDriverOperationCategory.SCAN)}");
            // If the scan reaches ExampleDriverManager.ScanAsync, the entry
            // TRIGGER_DRIVERS_SCAN_RESP gets "ui-1". The store's ProjectType defaults to CLD and
            // CatalogOutcome to DriverCatalog_NotExist.
            Console.WriteLine($"TriggerScan from the UI: {processor.TriggerScan(fromUi, store, driverManager, true, new Uri("http://localhost/dsm"), "example.local")}");
            // The scan's state and job entry are both still present here, and
            // CanProcessRequestTests expects that pair to refuse an install.
            Console.WriteLine($"CanProcessRequest(DOWNLOAD_INSTALL) while the scan runs: {processor.CanProcessRequest(store, EDriverOperationCategory.DOWNLOAD_INSTALL)}");
            // Removing the entry stands in for the scan's job ending. The DRIVERSCAN state stays
            // in the store, and the tests expect such a state with no job to be dropped so that
            // the request passes.
            HandlerUtilities.JobDetailsInProgress.TryRemove(EApiMessageId.TRIGGER_DRIVERS_SCAN_RESP, out _);
            Console.WriteLine($"CanProcessRequest(DOWNLOAD_INSTALL) after the scan's job ended: {processor.CanProcessRequest(store, EDriverOperationCategory.DOWNLOAD_INSTALL)}");

            Console.WriteLine($"GetDriverDetailsList: {string.Join(", ", processor.GetDriverDetailsList(store).Select(driver => driver.DriverId + " " + driver.DriverTitle))}");
            // A UI choice is a JSON array of DriverID objects, here naming D1 and D3.
            var uiChoice = new DriverInstallRequestParams { RequestDetails = fromUi, DriverInstallData = "[{\"DriverID\":\"D1\"},{\"DriverID\":\"D3\"}]" };
            Console.WriteLine($"DownloadInstall from the UI: {processor.DownloadInstall(uiChoice, store, driverManager)}");
            // An HTTP API choice is a bare string. The tests expect "PLUGIN-B" to pick D2, whose
            // PluginId is "plugin-b", so the case of the letters does not matter.
            var apiChoice = new DriverInstallRequestParams { RequestDetails = new RequestDetails { RequestId = "api-1", ScanSource = EScanSource.HTTPAPIREQUEST }, DriverInstallData = "PLUGIN-B" };
            Console.WriteLine($"DownloadInstall from the HTTP API: {processor.DownloadInstall(apiChoice, store, driverManager)}");
            // Sizes print in megabytes: 1048576 bytes gives 1 and 1234567 gives 1.18, as the tests
            // show.
            foreach (FileProgress progress in processor.GetFileProgresses(store.LastScanDrivers))
            {
                Console.WriteLine($"GetFileProgresses: {progress.DriverId} {progress.FileName} {progress.TotalFileSize} MB {progress.Status}");
            }

            var unknownChoice = new DriverInstallRequestParams { RequestDetails = fromUi, DriverInstallData = "[{\"DriverID\":\"D9\"}]" };
            // The tests expect SYSTEM_AGENT_DRIVER_UPDATES_NOT_AVAILABLE for this choice, with no
            // call to the driver manager.
            Console.WriteLine($"DownloadInstall of a driver that the last scan lacks: {processor.DownloadInstall(unknownChoice, store, driverManager)}");

            // An internal hardware autoscan needs both its state and its job entry.
            // PrecheckForScanTests expects this pair to bring a CancelJobAsync call to the
            // hardware plugin carrying the job's request id.
            store.AppStates.Add(new StateInfo { CurrentOwner = EScanSource.INTERNAL, OperationType = EOperationType.INTERNALHWSCAN, Context = ELaunchContext.AUTOSCAN });
            HandlerUtilities.JobDetailsInProgress[EApiMessageId.LAUNCH_INTERNAL_HW_SCAN_RESP] = "hw-autoscan-1";
            // default passes the default EServiceType; ExampleAgent carries no data.
            Console.WriteLine($"PrecheckForScan while an internal hardware autoscan runs: {processor.PrecheckForScan(store, new ExampleAgent(), default)}");
        }
    }
}
#pragma warning restore CA1416
