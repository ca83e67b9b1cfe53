/*
 * Delegate type for handlers that receive an RdpIpcException from the FreeRDP wrapper.
 */
namespace Client
{
    public delegate void IpcExceptionHandler(Daldevel.FreeRDP.Wrapper.RdpIpcException ex);
}
