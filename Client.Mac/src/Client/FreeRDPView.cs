/*
 * An AppKit view contract that adds an event carrying RdpIpcException, a smart resize, image
 * preparation for a dirty rectangle, and disposal.
 */
using System.Security.Cryptography.X509Certificates;
using AppKit;
using Daldevel.FreeRDP;
using Daldevel.FreeRDP.Wrapper;

namespace Client
{
    public delegate void IpcExceptionHandler(RdpIpcException ex);

    public interface ISandboxedFreeRDPView : INSView
    {
        event IpcExceptionHandler OnIpcException;
        void SmartResize();
        void PrepareImage(CoreGraphics.CGRect dirtyRect);
        void Dispose();
    }
}
