/*
 * Batch action parameter that also carries a BatchActionPuttyRebexConnectionType choice.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class BatchActionConvertDaldevelTerminalToPuttyParameter : BatchActionParameter
    {
        public BatchActionPuttyRebexConnectionType ConnectionType { get;set; }
    }
}
