/*
 * Receives the calls the sandboxed RDP child makes back into this process and hands each to a
 * settable delegate. Each On* method invokes its matching callback property when one is set. With
 * no callback set, the two bool methods answer false, OnFreeCursor returns 0, and the rest do
 * nothing. OnNewCursor also opens shared memory named after the cursor id before handing its
 * handle to the callback.
 */
using System;

namespace Daldevel.NativeSessions;

public class RDPServerProxy : IRDPServerProxy
{
    public RDPServerProxy()
    {

    }

    public OnAuthentication OnAuthenticationCallback { get; set; }

    public OnVerifyRDPX509Certificate OnVerifyRdpx509CertificateCallback { get; set; }

    public ServerClipboardChanged ClipboardUpdatedCallback { get; set; }

    public DesktopSizeChanged DesktopSizeChangedCallback { get; set; }

    public OnDisconnectionCompleted DisconnectionCompletedCallback { get; set; }

    public ErrorCodeReceived ErrorCodeReceivedCallback { get; set; }

    public RegionUpdated RegionUpdatedCallback { get; set; }

    public OnNewCursor NewCursorCallback { get; set; }

    public OnFreeCursor FreeCursorCallback { get; set; }

    public OnSetCursor SetCursorCallback { get; set; }

    public OnDefaultCursor DefaultCursorCallback { get; set; }

    public ChannelDataReceived ChannelDataReceivedCallback { get; set; }

    public bool OnAuthentication(ref string username, ref string password, ref string domain)
    {
        // The ref parameters let the callback fill in username, password and domain, which flow
        // back to the caller.
        return OnAuthenticationCallback?.Invoke(ref username, ref password, ref domain) ?? false;
    }

    public bool OnVerifyRdpx509Certificate(string data, string hostname, short port, uint flags)
    {
        return OnVerifyRdpx509CertificateCallback?.Invoke(data, hostname, port, flags) ?? false;
    }

    public void OnChannelDataReceived(string channel, string message)
    {
        ChannelDataReceivedCallback?.Invoke(channel, message);
    }

    public void OnDisconnectionCompleted()
    {
        DisconnectionCompletedCallback?.Invoke();
    }

    public void OnRegionUpdated(int x, int y, int width, int height)
    {
        RegionUpdatedCallback?.Invoke(x, y, width, height);
    }

    public void OnDesktopSizeChanged(int width, int height)
    {
        DesktopSizeChangedCallback?.Invoke(width, height);
    }

    public void OnErrorCodeReceived(int code)
    {
        ErrorCodeReceivedCallback?.Invoke(code);
    }

    public void OnServerClipboard(string text)
    {
        ClipboardUpdatedCallback?.Invoke(text);
    }

    public void OnNewCursor(long id, long data, uint x, uint y, uint w, uint h, uint hotX, uint hotY)
    {
        if (NewCursorCallback != null)
        {
            // Sized at 4 bytes per pixel and named by the id's decimal text; a 32×32 cursor gives
            // 4096 bytes.
            var mem = SharedMemoryBuffer.NewInstanceRead(id.ToString(), (int)(w * h) * 4);
            NewCursorCallback(id, mem.Handle, x, y, w, h, hotX, hotY);
        }
    }

    public long OnFreeCursor(long id)
    {
        if (FreeCursorCallback != null)
        {
            // A freed pointer of IntPtr.Zero is reported as 0, the same answer as having no
            // callback.
            var freed = FreeCursorCallback(id);

            if (freed != IntPtr.Zero)
            {
                return freed.ToInt64();
            }
        }

        return 0;
    }

    public void OnSetCursor(long id)
    {
        // Only the id crosses over; the cursor data was already mapped in OnNewCursor.
        SetCursorCallback?.Invoke(id);
    }

    public void OnDefaultCursor()
    {
        DefaultCursorCallback?.Invoke();
    }
}
