/*
 * Hosts a VNC or Apple Remote Desktop session inside a GTK event box. Setup turns a stored
 * connection into a session configuration, asking for credentials when the password is empty, and
 * creates the SessionView. Connect then opens the session, and PerformAfterConnect sizes the view,
 * binds the renderer to the session's memory buffer, starts updates and subscribes to the local
 * clipboard. GTK mouse, scroll and key events become button masks and key values, scaled through
 * the SessionView and sent to the session. The session calls back for resizes, redrawn regions,
 * display choice, server clipboard text and certificate checks; most other members need Setup to
 * have run first, because it creates the session and the view.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Client.Enums;
using Client.Windows;
using Core;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.Vnc;
using Gtk;
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;
using SessionSelectRequestType = Daldevel.Vnc.SessionSelectRequestType;

namespace Client.Views.Controls.Sessions;

public class ARDControl : EventBox
{
    /// <summary>
    /// Used when the configured port is zero or negative; 5900 is the standard VNC port.
    /// </summary>
    private const int DEFAULT_PORT = 5900;

    /// <summary>
    /// Set when the server pushes clipboard text, so the local clipboard notification caused by
    /// that write is not sent back to the server; the next notification clears it.
    /// </summary>
    private bool ignoreClipboardUpate;
    /// <summary>
    /// Bitmask of the mouse buttons currently held. Every pointer message sends the whole mask, so
    /// presses set bits here and releases clear them.
    /// </summary>
    private int mouseMask;
    private IVNCSession session;
    /// <summary>
    /// Copied from the connection in Setup; decides whether the keyboard is grabbed on pointer
    /// enter and released on leave.
    /// </summary>
    private KeyboardHook keyboardHook;

    /// <summary>
    /// Key values sent as pressed and not yet released, so focus loss can release them on the
    /// remote side.
    /// </summary>
    private readonly List<uint> keysPressed = new();

    /// <summary>
    /// Holds the result of the last Connect, and int.MaxValue until Connect runs.
    /// </summary>
    private int status = int.MaxValue;

    public ARDControl()
    {
        // Pointer motion and scroll events are requested so the motion and scroll handlers receive
        // them; CanFocus lets the control take keyboard focus for key events.
        AddEvents(
            (int)Gdk.EventMask.PointerMotionMask |
            (int)Gdk.EventMask.ScrollMask
        );

        CanFocus = true;
    }

    public DisplayStyle DisplayStyle { get; private set; }

    public SessionView SessionView { get; set; }

    /// <summary>
    /// False while no session has been created by Setup.
    /// </summary>
    public bool IsConnected => session?.IsRunning ?? false;

    public bool CurtainModeEnabled { get; private set; }

    public void Cancel()
    {
        session.Cancel();
    }

    public int Connect()
    {
        // Returns the session's result unchanged and keeps a copy in status.
        status = session.Connect();

        return status;
    }

    public void Disconnect()
    {
        // The listener is removed before disconnecting, so local clipboard changes no longer reach
        // ClipboardUpdated for this control.
        ClipboardManager.Listeners -= ClipboardUpdated;
        session.Disconnect();
    }

    /// <summary>
    /// Replays keyboard INPUT records. A record counts as key down unless its KEYUP flag is set,
    /// its Scan field is sent as the key value, and a line feed (10) is sent as a carriage return
    /// (13).
    /// </summary>
    public void DispatchInput(INPUT[] inputs)
    {
        foreach (INPUT input in inputs)
        {
            bool isKeyDown = (input.Data.Keyboard.Flags & KeyboardFlag.KEYUP) == 0;
            ushort virtualKeyCode = input.Data.Keyboard.Scan;

            if (virtualKeyCode == '\n')
            {
                virtualKeyCode = '\r';
            }

            session.SendKeyboardInput(virtualKeyCode, isKeyDown);
        }
    }

    public Gdk.Pixbuf GetThumbnail(int width, int height)
    {
        return SessionView.Renderer.GetThumbnail(width, height);
    }

    public void PerformAfterConnect()
    {
        // The view is sized first, then the renderer is bound to the session buffer at the same
        // size, and only then are updates started, so region updates find an initialized renderer.
        SessionView.SetSize(session.Width, session.Height);
        SessionView.Renderer.Initialize(session.MemoryBuffer, session.Width, session.Height);
        session.StartUpdateProcess();

        ClipboardManager.Listeners += ClipboardUpdated;
    }

    public void ResetSessionViewSize()
    {
        SessionView.SetSize(session.Width, session.Height);
    }

    /// <summary>
    /// Returns false only when the user cancels the credentials prompt, and session.Configuration
    /// is then left unset. Scaled connections use DisplayStyle.Scale; all others use scrollbars.
    /// </summary>
    public bool Setup(Connection connection)
    {
        DisplayStyle = connection.VNC.Scaled ? DisplayStyle.Scale : DisplayStyle.Scrollbar;
        SessionView = new SessionView(RendererType.Cairo, DisplayStyle);

        session = new VNCSession
        {
            DesktopSizeChanged = DesktopSizeChanged,
            RegionUpdated = RegionUpdated,
            SelectDisplay = SelectDisplay,
            ServerClipboardChanged = ServerClipboardChanged,
            VerifyCertificate = VerifyCertificate
        };

        // A port of 0 becomes 5900, while 5901 stays 5901. The password comes from Password when
        // MsUser is empty and from MsPassword otherwise. The username joins MsDomain and MsUser
        // through DomainManager.
        var configuration = new VNCConfiguration
        {
            Host = connection.VNC.Host,
            Port = connection.VNC.Port <= 0 ? DEFAULT_PORT : connection.VNC.Port,
            Username = DomainManager.GetUserFullName(connection.VNC.MsDomain, connection.VNC.MsUser),
            Password = StringUtils
                .ToSecureString(
                    string.IsNullOrEmpty(connection.VNC.MsUser)
                    ? connection.VNC.Password
                    : connection.VNC.MsPassword),
            IsAppleRemoteDesktop = connection.ConnectionType == ConnectionType.AppleRemoteDesktop,
            Quality = GetQuality(connection.VNC.PreferredEncoding),
            ResolutionQuality = GetResolutionQuality(connection.VNC.ResolutionQuality),
            SessionSelectRequestType = GetSessionSelectRequestType(connection.VNC.ARDSessionSelectRequestType),
            AuthenticationType = GetAuthenticationType(connection.VNC.AuthentificationType),
            DisableClipboard = connection.VNC.DisableClipboard,
            DisplayMode = connection.VNC.SelectDisplayMode,
            SelectDisplayIndex = connection.VNC.SelectDisplayIndex,
            CtrlKeyReplacement = (uint)connection.VNC.CtrlKeySymbol,
            AltKeyReplacement = (uint)connection.VNC.AltKeySymbol,
            ShiftKeyReplacement = (uint)connection.VNC.ShiftKeySymbol,
            WindowsKeyReplacement = (uint)connection.VNC.WindowskeySymbol
        };

        keyboardHook = connection.KeyboardHook;

        // An empty password opens the prompt, and the domain, user and password entered there
        // replace the configured ones.
        if (configuration.Password.Length <= 0)
        {

            using var credentialsWindow = new VNCCredentialsPromptWindow(connection);

            // -6 is the value of Gtk.ResponseType.Cancel.
            if (credentialsWindow.Run() == -6)
            {
                return false;
            }

            configuration.Username = DomainManager.GetUserFullName(credentialsWindow.Domain, credentialsWindow.Username);
            configuration.Password = StringUtils.ToSecureString(credentialsWindow.Password);
        }

        session.Configuration = configuration;
        return true;
    }

    /// <summary>
    /// A click first takes keyboard focus, then ORs the button's bit into mouseMask and sends the
    /// whole mask. For example, holding left (1) and pressing right (4) sends 5.
    /// </summary>
    protected override bool OnButtonPressEvent(Gdk.EventButton evnt)
    {
        if (!HasFocus)
        {
            GrabFocus();
            HasFocus = true;
        }

        var buttonMask = GetMouseButtonMask(evnt.Button);
        mouseMask |= buttonMask;

        SendMouseInput(mouseMask, evnt.X, evnt.Y);
        return true;
    }

    /// <summary>
    /// A wheel step is sent as a press of button 4 (up, bit 8) or button 5 (down, bit 16) on top of
    /// the held buttons, followed by the same position without it. Other directions add no bit, so
    /// two identical messages go out.
    /// </summary>
    protected override bool OnScrollEvent(Gdk.EventScroll evnt)
    {
        var scrollValue = 0;
        if (evnt.Direction == Gdk.ScrollDirection.Down)
        {
            scrollValue = GetMouseButtonMask(5);
        }
        else if (evnt.Direction == Gdk.ScrollDirection.Up)
        {
            scrollValue = GetMouseButtonMask(4);
        }

        SendMouseInput(mouseMask | scrollValue, evnt.X, evnt.Y);
        SendMouseInput(mouseMask, evnt.X, evnt.Y);
        return true;
    }

    /// <summary>
    /// Clears only this button's bit and keeps the others held. For example, mask 5 after releasing
    /// right (4) leaves 1.
    /// </summary>
    protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
    {
        var buttonMask = GetMouseButtonMask(evnt.Button);
        mouseMask &= ~buttonMask;

        SendMouseInput(mouseMask, evnt.X, evnt.Y);
        return true;
    }

    protected override void OnDestroyed()
    {
        // Destroying the widget disconnects the session and detaches the clipboard listener.
        Disconnect();
        base.OnDestroyed();
    }

    protected override bool OnEnterNotifyEvent(Gdk.EventCrossing evnt)
    {
        // With OnlyWhenFocus, the seat's keyboard is grabbed for this window while the pointer is
        // over the control, and released in OnLeaveNotifyEvent.
        if (keyboardHook == KeyboardHook.OnlyWhenFocus)
        {
            Display.DefaultSeat.Grab(Window, Gdk.SeatCapabilities.Keyboard, true, null, null, null);
        }

        return base.OnEnterNotifyEvent(evnt);
    }

    protected override bool OnLeaveNotifyEvent(Gdk.EventCrossing evnt)
    {
        if (keyboardHook == KeyboardHook.OnlyWhenFocus)
        {
            Display.DefaultSeat.Ungrab();
        }

        return base.OnLeaveNotifyEvent(evnt);
    }

    /// <summary>
    /// Sends a release for every key still recorded as pressed, so no key stays held remotely after
    /// focus moves away. Returning false lets default focus handling continue.
    /// </summary>
    protected override bool OnFocusOutEvent(Gdk.EventFocus evnt)
    {
        foreach (var key in keysPressed.ToList())
        {
            session.SendKeyboardInput(key, false);
        }

        keysPressed.Clear();

        return false;
    }

    protected override bool OnKeyPressEvent(Gdk.EventKey evnt)
    {
        // Without a running session the key is left unhandled, so GTK processes it normally.
        if (session is null || !session.IsRunning)
        {
            return false;
        }

        // The GDK key value is sent as is and recorded, so OnFocusOutEvent can release it later.
        session.SendKeyboardInput(evnt.KeyValue, true);
        keysPressed.Add(evnt.KeyValue);

        return true;
    }

    protected override bool OnKeyReleaseEvent(Gdk.EventKey evnt)
    {
        if (session is null || !session.IsRunning)
        {
            return false;
        }

        session.SendKeyboardInput(evnt.KeyValue, false);

        // Remove drops only the first matching entry.
        if (keysPressed.Contains(evnt.KeyValue))
        {
            keysPressed.Remove(evnt.KeyValue);
        }
        return true;
    }

    protected override bool OnMotionNotifyEvent(Gdk.EventMotion evnt)
    {
        // Moving the pointer over the control takes keyboard focus, so typing reaches the session
        // without a click.
        if (!IsFocus)
        {
            GrabFocus();
        }

        SendMouseInput(mouseMask, evnt.X, evnt.Y);
        return true;
    }

    protected override void OnShown()
    {
        // SessionView is added only when the control is shown, so Setup must have created it by
        // then.
        base.OnShown();

        Add(SessionView);
        ShowAll();
    }

    /// <summary>
    /// GNOME and MACOS map directly; any other value maps to USERNAME_AND_PASSWORD.
    /// </summary>
    private static SessionSelectRequestType GetSessionSelectRequestType(ARDSessionSelectRequestType sessionSelectType)
    {
        switch (sessionSelectType)
        {
            default:
                return SessionSelectRequestType.USERNAME_AND_PASSWORD;
            case ARDSessionSelectRequestType.GNOME:
                return SessionSelectRequestType.GNOME;
            case ARDSessionSelectRequestType.MACOS:
                return SessionSelectRequestType.MACOS;
        }
    }

    /// <summary>
    /// Forwards local clipboard text only while the session runs. It skips exactly one notification
    /// after ServerClipboardChanged sets the flag.
    /// </summary>
    private void ClipboardUpdated(object sender, string text)
    {
        if (session is null || !session.IsRunning)
        {
            return;
        }

        if (ignoreClipboardUpate)
        {
            ignoreClipboardUpate = false;
            return;
        }

        session.SendClipboard(text);
    }

    /// <summary>
    /// Rebinds the renderer to the session buffer at the new size through ThreadManager. The view's
    /// own size is not changed here; ResetSessionViewSize does that.
    /// </summary>
    private void DesktopSizeChanged(int newWidth, int newHeight)
    {
        ThreadManager.Invoke(() => SessionView.Renderer?.Initialize(session.MemoryBuffer, newWidth, newHeight), false);
    }

    /// <summary>
    /// Any value not listed maps to VncAuthenticationType.None.
    /// </summary>
    private static VncAuthenticationType GetAuthenticationType(VNCAuthentificationType type)
    {
        switch (type)
        {
            default:
                return VncAuthenticationType.None;
            case VNCAuthentificationType.StandardVNCType:
                return VncAuthenticationType.VNC;
            case VNCAuthentificationType.ARD:
                return VncAuthenticationType.ARD;
            case VNCAuthentificationType.ARDVNC:
                return VncAuthenticationType.ARDVNC;
            case VNCAuthentificationType.RSAAES:
                return VncAuthenticationType.RSAAES;
            case VNCAuthentificationType.Plain:
                return VncAuthenticationType.Plain;
        }
    }

    /// <summary>
    /// Builds one string row per display from the first numOfDisplays entries. Numbers are 1-based
    /// and height comes before width. For example, a primary second display of 1920x1080 gives "2",
    /// "True", "1080", "1920".
    /// </summary>
    private static DataTable GetDataTableDisplayInfos(ushort numOfDisplays, Display2[] displayInfos)
    {
        var table = new DataTable();
        table.Columns.Add(new DataColumn("DisplayNo"));
        table.Columns.Add(new DataColumn("IsPrimary"));
        table.Columns.Add(new DataColumn("Height"));
        table.Columns.Add(new DataColumn("Width"));

        for (var i = 0; i < numOfDisplays; i++)
        {
            var displayNo = (i + 1).ToString();
            bool isPrimary = displayInfos[i].IsPrimary;
            var width = displayInfos[i].Width.ToString();
            var height = displayInfos[i].Height.ToString();
            table.Rows.Add(displayNo, isPrimary.ToString(), height, width);
        }

        return table;
    }

    /// <summary>
    /// GTK buttons 1–5 map to bits 0–4 (1, 2, 4, 8, 16), the RFB pointer mask layout. Any other
    /// button gives 0 and so changes no mask.
    /// </summary>
    private byte GetMouseButtonMask(uint button)
    {
        var mask = 0;
        switch (button)
        {
            case 1:
                mask = 1;
                break;
            case 2:
                mask = 1 << 1;
                break;
            case 3:
                mask = 1 << 2;
                break;
            case 4:
                mask = 1 << 3;
                break;
            case 5:
                mask = 1 << 4;
                break;
        }

        return (byte)mask;
    }

    /// <summary>
    /// Any encoding other than the four listed yields 5.
    /// </summary>
    private static uint GetQuality(VNCEncoding encoding)
    {
        var quality = encoding switch
        {
            VNCEncoding.TightQuality0 => 1,
            VNCEncoding.TightQuality1 => 2,
            VNCEncoding.TightQuality9 => 3,
            VNCEncoding.Hexagon => 4,
            _ => 5
        };

        return (uint)quality;
    }

    /// <summary>
    /// Any value other than OptimizeSpeed or UpdateRectangle yields 0.
    /// </summary>
    private static uint GetResolutionQuality(VNCResolutionQuality resolutionQuality)
    {
        var quality = resolutionQuality switch
        {
            VNCResolutionQuality.OptimizeSpeed => 1,
            VNCResolutionQuality.UpdateRectangle => 2,
            _ => 0
        };

        return (uint)quality;
    }

    /// <summary>
    /// Passes the changed rectangle of the remote desktop to the renderer for redrawing.
    /// </summary>
    private void RegionUpdated(int x, int y, int width, int height)
    {
        SessionView.Renderer.RegionUpdated(new Gdk.Rectangle(x, y, width, height));
    }

    /// <summary>
    /// Coordinates are truncated to ints and mapped by SessionView.ScaleInput into desktop
    /// coordinates. Nothing is sent without a running session.
    /// </summary>
    private void SendMouseInput(int mask, double x, double y)
    {
        if (session is null || !session.IsRunning)
        {
            return;
        }

        (var adjustedX, var adjustedY) = SessionView.ScaleInput((int)x, (int)y);

        session.SendMouseInput(mask, adjustedX, adjustedY);
    }

    /// <summary>
    /// Picks the remote display to show. Zero displays return 0, and mode None uses the application
    /// default. Index mode uses the configured index when it is below the display count. Show mode
    /// keeps a valid current index, picks 0 for a single display, or asks the user. If no index has
    /// been chosen, the first primary display is used, and -1 is returned when there is none. For
    /// example, three displays, index 5 and a primary at 1 give 1.
    /// </summary>
    private int SelectDisplay(DisplayInfo2 displays, int currentDisplayIndex)
    {
        var displayIndex = -1;
        var numberOfDisplays = displays.numberOfDisplays;

        if (numberOfDisplays == 0)
        {
            return 0;
        }

        var displaySelectMode = session.Configuration.DisplayMode;
        if (displaySelectMode == VNCSelectDisplayMode.None)
        {
            displaySelectMode = OptionService.DefaultVNCSelectDisplayMode;
        }

        switch (displaySelectMode)
        {
            case VNCSelectDisplayMode.Index:
                if (session.Configuration.SelectDisplayIndex < numberOfDisplays)
                {
                    displayIndex = session.Configuration.SelectDisplayIndex;
                }

                break;
            case VNCSelectDisplayMode.Show:
                if (currentDisplayIndex != -1 
                    && currentDisplayIndex < numberOfDisplays)
                {
                    displayIndex = currentDisplayIndex;
                }
                else if (numberOfDisplays == 1)
                {
                    displayIndex = 0;
                }
                else
                {
                    var table = GetDataTableDisplayInfos(numberOfDisplays, displays.displays);
                    // The table goes to the selection dialog through ThreadManager.Invoke, and the
                    // delegate stores the chosen index in displayIndex.
                    ThreadManager.Invoke(() => { displayIndex = UIService.ShowSelectScreenDisplay(table); }, false);
                }
                break;
        }

        if (displayIndex == -1)
        {
            for (var i = 0; i < numberOfDisplays; i++)
            {
                if (displays.displays[i].IsPrimary)
                {
                    displayIndex = i;
                    break;
                }
            }
        }

        return displayIndex;
    }

    /// <summary>
    /// The flag is set before SetText, so ClipboardUpdated skips the notification this write
    /// causes.
    /// </summary>
    private void ServerClipboardChanged(string text)
    {
        ignoreClipboardUpate = true;
        ClipboardManager.SetText(text);
    }

    /// <summary>
    /// Copies size bytes of the certificate from native memory and loads them as an X509
    /// certificate. CertificateManager checks it at WarnMe level through ThreadManager. Returns 0
    /// to accept and -1 to reject.
    /// </summary>
    private int VerifyCertificate(nint data, int size, nint hostname, ushort port, uint flags)
    {
        // A certificate this machine doesn't trust connects only when the user goes on at the prompt.
        var rawData = new byte[size];
        Marshal.Copy(data, rawData, 0, size);
        var accepted = false;
        ThreadManager.Invoke(() => { accepted = CertificateManager.ValidateCertificate(X509CertificateLoader.LoadCertificate(rawData), AuthentificationLevel.WarnMe); }, false);
        return accepted ? 0 : -1;
    }

    /// <summary>
    /// Hides or shows the remote screen with a fixed reason text; curtain mode is recorded as the
    /// opposite of visible.
    /// </summary>
    public void SetSessionVisibility(bool visible)
    {
        session.SetSessionVisibility(visible, "session was remotely locked");
        CurtainModeEnabled = !visible;
    }
}
