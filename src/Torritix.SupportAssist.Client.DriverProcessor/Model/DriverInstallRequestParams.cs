using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.DriverProcessor.Model
{
    /// <summary>
    /// Both properties default to null, so readers must check each before use.
    /// </summary>
    public class DriverInstallRequestParams
    {
        // Properties need to be added in future versions should be nullable for backward support.        
        public string? DriverInstallData { get; set; }
        public RequestDetails? RequestDetails { get; set; }
    }
}
