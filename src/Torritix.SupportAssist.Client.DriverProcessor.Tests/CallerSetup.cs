using Torritix.SupportAssist.Client.DriverProcessor.Example;
using Torritix.SupportAssist.Client.Utilities;
using Xunit;

// The jobs in progress are one collection of the process: the tests take turns with it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

#pragma warning disable CA1416
namespace Torritix.SupportAssist.Client.DriverProcessor.Tests
{
    /// <summary>
    /// Joins the driver processor to the example's caller-side classes, with no job in progress
    /// </summary>
    public abstract class CallerSetup
    {
        protected readonly InMemoryCentralDataStore Store = new InMemoryCentralDataStore { LastScanDrivers = Program.LastScanOfThreeDrivers() };
        protected readonly ExampleDriverManager DriverManager = new ExampleDriverManager();
        protected readonly ExamplePluginResolver Resolver;
        protected readonly IDriverProcessor Processor;

        protected CallerSetup()
        {
            // The job registry is static and shared by the process. Clearing it gives each test no
            // job in progress, which is also why tests do not run in parallel.
            HandlerUtilities.JobDetailsInProgress.Clear();
            Resolver = new ExamplePluginResolver(DriverManager);
            // The same DriverManager goes to the resolver, so driver cancels are recorded where
            // the tests read them.
            Processor = new DriverProcessor(Resolver);
        }
    }
}
