/*
 * Checks TriggerScan from the UI in two cases. A started scan should save one state and reach
 * ScanAsync. For a CLD client whose catalog is pending, it should stop before doing either.
 */
using System;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.DomainModel.DriverUpdate;
using Xunit;

namespace Torritix.SupportAssist.Client.DriverProcessor.Tests
{
    public class TriggerScanTests : CallerSetup
    {
        [Fact]
        public void UiScanSavesItsStateAndReachesTheDriverManager()
        {
            var result = Processor.TriggerScan(new RequestDetails { RequestId = "ui-1", ScanSource = EScanSource.UI }, Store, DriverManager, true, new Uri("http://localhost/dsm"), "example.local");

            Assert.Equal(EDriverUpdateErrorCode.SYSTEM_AGENT_DRIVER_INITIATELOOKUP_SCAN_SUCCESS_STARTED, result);
            StateInfo state = Assert.Single(Store.AppStates);
            // A UI scan is expected to mark both the service and the UI as busy.
            Assert.Equal((EOperationType.DRIVERSCAN, EScanSource.UI, true, true), (state.OperationType, state.CurrentOwner, state.IsServiceBusy, state.IsUIBusy));
            Assert.Equal(new[] { "ScanAsync ui-1 domain=example.local force=True uri=http://localhost/dsm" }, DriverManager.Calls);
        }

        [Fact]
        public void CldClientWhoseCatalogIsPendingStartsNoScan()
        {
            // The store's ProjectType defaults to CLD.
            DriverManager.CatalogOutcome = CustomCatalogRetryCodes.DriverCatalog_RetryPending;

            // This call uses the shorter overload, which takes no force flag, URI or domain.
            var result = Processor.TriggerScan(new RequestDetails { RequestId = "ui-1", ScanSource = EScanSource.UI }, Store, DriverManager);

            Assert.Equal(EDriverUpdateErrorCode.DRIVERS_NO_CATALOG_FOUND, result);
            Assert.Empty(Store.AppStates);
            // Neither a state nor a scan call comes before the catalog check.
            Assert.Empty(DriverManager.Calls);
        }
    }
}
