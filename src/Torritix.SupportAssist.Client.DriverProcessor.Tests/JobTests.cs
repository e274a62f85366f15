using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.DomainModel.DriverUpdate;
using Torritix.SupportAssist.Client.DriverProcessor.Example;
using Torritix.SupportAssist.Client.DriverProcessor.Model;
using Torritix.SupportAssist.Client.Utilities;
using Xunit;

namespace Torritix.SupportAssist.Client.DriverProcessor.Tests
{
    public class DownloadInstallTests : CallerSetup
    {
        /// <summary>
        /// The drivers column is the comma-joined DriverId list that ExampleDriverManager records,
        /// in the order of the last scan.
        /// </summary>
        [Theory]
        [InlineData(EScanSource.UI, "[{\"DriverID\":\"D1\"},{\"DriverID\":\"D3\"}]", "D1,D3")]
        [InlineData(EScanSource.HTTPAPIREQUEST, "PLUGIN-B", "D2")]
        public void ChosenDriversOfTheLastScanReachTheDriverManager(EScanSource source, string choice, string drivers)
        {
            var result = Processor.DownloadInstall(new DriverInstallRequestParams { RequestDetails = new RequestDetails { RequestId = "r-1", ScanSource = source }, DriverInstallData = choice }, Store, DriverManager);

            // A started install returns the same STARTED code as a started scan.
            Assert.Equal(EDriverUpdateErrorCode.SYSTEM_AGENT_DRIVER_INITIATELOOKUP_SCAN_SUCCESS_STARTED, result);
            Assert.Equal(new[] { "DownloadInstallAsync r-1 drivers=" + drivers }, DriverManager.Calls);
            // Exactly one state is expected, with the operation type DRIVERINSTALL.
            Assert.Equal(EOperationType.DRIVERINSTALL, Assert.Single(Store.AppStates).OperationType);
        }

        [Fact]
        public void ChoiceThatTheLastScanLacksStartsNothing()
        {
            // D9 is missing from the three-driver last scan.
            var result = Processor.DownloadInstall(new DriverInstallRequestParams { RequestDetails = new RequestDetails { RequestId = "r-1", ScanSource = EScanSource.UI }, DriverInstallData = "[{\"DriverID\":\"D9\"}]" }, Store, DriverManager);

            Assert.Equal(EDriverUpdateErrorCode.SYSTEM_AGENT_DRIVER_UPDATES_NOT_AVAILABLE, result);
            Assert.Empty(DriverManager.Calls);
            // No state is saved either, so the lookup has to fail before the state is written.
            Assert.Empty(Store.AppStates);
        }
    }

    public class PrecheckForScanTests : CallerSetup
    {
        /// <summary>
        /// Each internal autoscan kind is expected to cancel through its own plugin, and a UI owner
        /// is expected to cancel nothing. The hardware cancel carries the job's request id "hw-1".
        /// The software cancel's ScanID and the driver cancel's RequestId are expected to be the
        /// message names themselves.
        /// </summary>
        [Theory]
        [InlineData(EScanSource.INTERNAL, EOperationType.INTERNALHWSCAN, "CancelJobAsync hw-1")]
        [InlineData(EScanSource.INTERNAL, EOperationType.INTERNAL_SW_SCAN, "CancelScanAsync LAUNCH_INTERNAL_SOFTWARE_SCAN_RESP")]
        [InlineData(EScanSource.INTERNAL, EOperationType.DRIVERSCAN, "CancelAsync TRIGGER_DRIVERS_SCAN_RESP")]
        [InlineData(EScanSource.UI, EOperationType.INTERNALHWSCAN, null)]
        public void EachInternalAutoscanGetsItsOwnCancel(EScanSource owner, EOperationType operation, string cancel)
        {
            // Only the hardware and driver-scan jobs have entries; the software row passes with no
            // entry.
            HandlerUtilities.JobDetailsInProgress[EApiMessageId.LAUNCH_INTERNAL_HW_SCAN_RESP] = "hw-1";
            HandlerUtilities.JobDetailsInProgress[EApiMessageId.TRIGGER_DRIVERS_SCAN_RESP] = "scan-1";
            Store.AppStates.Add(new StateInfo { CurrentOwner = owner, OperationType = operation, Context = ELaunchContext.AUTOSCAN });

            // PrecheckForScan is expected to return true in every row, whether or not it cancels a
            // job.
            Assert.True(Processor.PrecheckForScan(Store, new ExampleAgent(), default));
            // The calls of all three recorders are joined, so a cancel sent to the wrong plugin,
            // or a second cancel, also fails the test.
            Assert.Equal(cancel == null ? new string[0] : new[] { cancel }, Resolver.Hardware.Calls.Concat(Resolver.Software.Calls).Concat(DriverManager.Calls));
        }
    }

    public class CanProcessRequestTests : CallerSetup
    {
        [Fact]
        public void RunningInstallRefusesBothCategories()
        {
            // An install counts as running only when its state and its job entry are both present.
            Store.AppStates.Add(new StateInfo { OperationType = EOperationType.DRIVERINSTALL });
            HandlerUtilities.JobDetailsInProgress[EApiMessageId.DOWNLOAD_INSTALL_DRIVERS_RESP] = "i-1";

            Assert.False(Processor.CanProcessRequest(Store, EDriverOperationCategory.SCAN));
            Assert.False(Processor.CanProcessRequest(Store, EDriverOperationCategory.DOWNLOAD_INSTALL));
        }

        [Theory]
        [InlineData(EOperationType.DRIVERINSTALL)]
        [InlineData(EOperationType.DRIVERSCAN)]
        public void StaleStateIsRemovedAndTheRequestPasses(EOperationType operation)
        {
            // A state with no job entry is stale.
            Store.AppStates.Add(new StateInfo { OperationType = operation });

            Assert.True(Processor.CanProcessRequest(Store, EDriverOperationCategory.DOWNLOAD_INSTALL));
            // The store is expected to be emptied, through RemoveCurrentAppStateAsync.
            Assert.Empty(Store.AppStates);
        }

        [Fact]
        public void RunningScanRefusesAnInstallNotAScan()
        {
            Store.AppStates.Add(new StateInfo { OperationType = EOperationType.DRIVERSCAN });
            HandlerUtilities.JobDetailsInProgress[EApiMessageId.TRIGGER_DRIVERS_SCAN_RESP] = "s-1";

            Assert.False(Processor.CanProcessRequest(Store, EDriverOperationCategory.DOWNLOAD_INSTALL));
            // A running scan still lets another scan request through.
            Assert.True(Processor.CanProcessRequest(Store, EDriverOperationCategory.SCAN));
        }
    }

    public class DriverListAndFileProgressTests : CallerSetup
    {
        [Fact]
        public void DriverDetailsListIsTheLastScan()
        {
            // Same checks for the very list instance, not for a copy.
            Assert.Same(Store.LastScanDrivers, Processor.GetDriverDetailsList(Store));
        }

        [Fact]
        public void EachRequestedDriverStartsNotInstalledWithItsSizeInMegabytes()
        {
            Processor.DownloadInstall(new DriverInstallRequestParams { RequestDetails = new RequestDetails { RequestId = "r-1", ScanSource = EScanSource.UI }, DriverInstallData = "[{\"DriverID\":\"D1\"},{\"DriverID\":\"D3\"}]" }, Store, DriverManager);

            var progresses = Processor.GetFileProgresses(Store.LastScanDrivers);

            // Only D1 and D3 appear, and folders are dropped from the file names. The sizes are
            // worked out as 1048576 / 1048576 = 1 and 1234567 / 1048576 ≈ 1.177, shown as 1.18.
            // The invariant culture keeps the decimal point the same on any machine.
            Assert.Equal(new[] { "D1 audio-d1.exe 1 NOT_INSTALLED", "D3 network-d3.exe 1.18 NOT_INSTALLED" }, progresses.Select(p => $"{p.DriverId} {p.FileName} {p.TotalFileSize.ToString(CultureInfo.InvariantCulture)} {p.Status}"));
        }

        [Fact]
        public void WithNoInstallRequestedItReadsTheInstallListAndLogsADriverThatTheListLacks()
        {
            // The install list is set directly, with no DownloadInstall call; D9 has no match in
            // the last scan.
            Processor.DriverInstallList = new List<DriverFile> { new DriverFile { DriverID = "D2" }, new DriverFile { DriverID = "D9" } };
            // ConsoleLogger writes to Console.Error, so that stream is swapped for a StringWriter
            // and put back before the assertions.
            TextWriter standardError = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);

            var progresses = Processor.GetFileProgresses(Store.LastScanDrivers);

            Console.SetError(standardError);
            Assert.Equal("D2", Assert.Single(progresses).DriverId);
            // A log line reads "level name: message", and here the name is the type name
            // DriverProcessor.
            Assert.Contains("ERROR DriverProcessor: Error in adding file progress", log.ToString());
        }
    }
}
