namespace Daldevel.NativeSessions;

/// <summary>
/// The calls the sandboxed helper makes back to the program (RDPServerProxy answers them).
/// </summary>
public interface IRDPServerProxy
{
    bool OnAuthentication(ref string username, ref string password, ref string domain);

    bool OnVerifyRdpx509Certificate(string data, string hostname, short port, uint flags);

    void OnChannelDataReceived(string channel, string message);

    void OnDisconnectionCompleted();

    void OnRegionUpdated(int x, int y, int width, int height);

    void OnDesktopSizeChanged(int width, int height);

    void OnErrorCodeReceived(int code);

    void OnServerClipboard(string text);

    void OnNewCursor(long id, long data, uint x, uint y, uint w, uint h, uint hotX, uint hotY);

    long OnFreeCursor(long id);

    void OnSetCursor(long id);

    void OnDefaultCursor();
}
