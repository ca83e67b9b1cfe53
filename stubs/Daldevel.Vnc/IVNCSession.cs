// Stand-in for the native VNC session library's session interface (not in the first commit, can't be had): the
// members the GTK VNC and ARD controls call.
using Daldevel.Sessions.Memory;

namespace Daldevel.Vnc
{
    public interface IVNCSession
    {
        VNCConfiguration Configuration { get; set; }

        bool IsRunning { get; }

        int Width { get; }

        int Height { get; }

        IMemoryBuffer MemoryBuffer { get; }

        /// <summary>Connects and authenticates: 0 once the session is up, -1 when it failed or was cancelled.</summary>
        int Connect();

        void Cancel();

        void Disconnect();

        /// <summary>Starts passing the server's screen updates to the buffer and the RegionUpdated callback.</summary>
        void StartUpdateProcess();

        void SendKeyboardInput(uint keySym, bool down);

        void SendSpecialCommandKeyboardInput((uint KeySym, bool Down)[] keys);

        void SendMouseInput(int buttonMask, int x, int y);

        void SendClipboard(string text);

        /// <summary>Shows or hides the remote screen to its local user (ARD's curtain), with the text shown while hidden.</summary>
        void SetSessionVisibility(bool visible, string message);
    }
}
