/*
 * Embeds a remote desktop session in an AppKit view: it turns connection settings into a session
 * configuration, connects on a background worker, then forwards keyboard, mouse and clipboard
 * input to the session and draws its frames through a renderer view. Setup must run before
 * Connect; it fills _rdpSettings, which TryConnectRdpSession copies onto a newly created session
 * object on every attempt. The session calls back into this view for credentials, certificate
 * checks, cursors, screen updates, clipboard data and disconnection, and CloseSession detaches all
 * of those callbacks. Keyboard handling turns Mac key codes and modifier flags into scan codes,
 * applying per-connection modifier, Windows key and shortcut mappings, with the remote modifier
 * state kept in _activeModifierFlags across FlagsChanged, KeyDown and KeyUp. Reconnect and
 * SmartReconnect tear the session down and build it again, SmartReconnect only when the view size
 * no longer matches the requested desktop size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Foundation;
using Security;
using Client;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.NativeHelper;
using Daldevel.Rdp.Native;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Application = AppKit.NSApplication;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Most calls into the session cross a process boundary and can throw RdpIpcException; the
    /// pattern here is to catch it, pass it to the private OnError, and carry on, so AppKit event
    /// handlers never see the exception.
    /// </summary>
    public class EmbeddedFreeRDPAPIView : Client.Controls.RDMBaseView, IJumpClient
    {
        public delegate void DidConnectHandler();
        /// <summary>
        /// Raised by ConnectionStep3NSAppWork only after the session view exists, the update
        /// process has started and this view has been made first responder.
        /// </summary>
        public event DidConnectHandler OnDidConnect;

        public delegate void DidDisconnectHandler(string message, string info);
        /// <summary>
        /// Raised through SetErrorAuthenticationDialogMessage with a message and detail text; both
        /// are null on paths that pass no text, such as a session that did not launch or a first
        /// try that ended with a new login.
        /// </summary>
        public event DidDisconnectHandler OnDidDisconnect;

        public delegate void WillConnectHandler();
        /// <summary>
        /// Raised by WorkerStartup before every background attempt, including the automatic retry
        /// with Network Level Authentication toggled.
        /// </summary>
        public event WillConnectHandler OnWillConnect;

        /// <summary>
        /// Joins the Azure role name and instance ID with no separator; GetRoleNameInstanceString
        /// uses it.
        /// </summary>
        private const string AzureLoadBalanceInfoFormat = "{0}{1}";

        /// <summary>
        /// Remote key codes, in the same Mac key code space as MappedShortcut.RemoteKeyCode, for
        /// which ProcessMappedShortcut adds the extended flag to the key's down and release events.
        /// </summary>
        private static readonly int[] ExtendedKeyCodes = { 76, 105, 115, 116, 117, 119, 121, 123, 124, 125, 126 };

        /// <summary>
        /// Engine given at construction; Connect passes it to SetRendererView on every attempt, so
        /// each reconnect disposes and rebuilds the renderer. The other constructors leave it at
        /// its default value.
        /// </summary>
        private readonly RenderingEngine _renderingEngine;

        /// <summary>
        /// Copied from the connection in Setup; AutomateLoginAfterAppStart uses the delay as a
        /// timer interval in milliseconds and types the program text after login.
        /// </summary>
        public double AfterLoginDelay { get; private set; }
        public string AfterLoginProgram { get; private set; }
        /// <summary>
        /// Set from outside and put back to false at the end of every successful connection.
        /// </summary>
        public bool DisableInitialSmartReconnect { get; set; }
        /// <summary>
        /// Reads the live session state across the process boundary; a failure is logged through
        /// OnError and reported as disconnected, so every input handler that checks this silently
        /// does nothing.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    return _session?.Connected ?? false;
                }
                catch (RdpIpcException exception)
                {
                    OnError(exception);
                    return false;
                }
            }
        }
        public bool FullScreen { get; set; }
        /// <summary>
        /// Set true when the window will enter or leave full screen, and false again 500 ms after
        /// it did.
        /// </summary>
        public bool IsTogglingFullscreen { get; private set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// True from Reconnect until a connection succeeds; a failed attempt leaves it set.
        /// </summary>
        public bool Reconnecting { get; private set; }
        /// <summary>
        /// Read 500 ms after each full-screen change to decide whether to call SmartReconnect.
        /// </summary>
        public bool ShouldSmartReconnectAfterFullScreenToggle { get; set; }
        /// <summary>
        /// Guards SmartReconnect against overlapping runs; cleared only when a connection succeeds.
        /// </summary>
        public bool SmartReconnecting { get; private set; }
        /// <summary>
        /// True only when the resolved sizing mode is Resize and the connection's screen size is
        /// Current.
        /// </summary>
        public bool SmartResolution { get; private set; }
        /// <summary>
        /// Follows _rdpSettings.SmartSizing, which Setup sets when the sizing mode resolves to
        /// Stretch.
        /// </summary>
        public bool SmartSizing => _rdpSettings?.SmartSizing ?? false;
        public bool UserInitiatedLogOff { get; set; }

        /// <summary>
        /// Per-connection switches set by Setup and read by the key handlers.
        /// </summary>
        private bool EnableWindowsKey { get; set; }
        private bool EnableWinKeyCutPaste { get; set; }
        private bool RedirectClipboard { get; set; }
        /// <summary>
        /// When true, characters typed with no remote modifier other than Shift or Alt go to the
        /// session as Unicode characters instead of scan codes, except for the characters in
        /// _unicodeKeys.
        /// </summary>
        private bool SendInputAsUnicode { get; set; }

        /// <summary>
        /// Configure here means VerifyX509CertificateCallback uses the global RDP authentication
        /// level instead.
        /// </summary>
        private AuthentificationLevel _authenticationLevel;
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Set by CloseSession; TryConnectRdpSession gives up on an attempt when it is set, so
        /// Reconnect, SmartReconnect and the NLA retry clear it before connecting again.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Becomes true once another key is pressed while the Windows mapping is armed, so
        /// releasing the mapped Command key then sends no extra lone Windows tap.
        /// </summary>
        private bool _pressedWindowsKey;
        /// <summary>
        /// Armed when the key mapped to remote Command goes down with EnableWindowsKey on; KeyDown
        /// and the release edge in FlagsChanged read and clear it.
        /// </summary>
        private bool _mapWindowsKeyToRemoteKey;
        /// <summary>
        /// True only between a successful connection and the next disconnection; it picks
        /// Disconnect over CloseSession in Disconnecting and lets OnError raise the
        /// unexpected-termination callback.
        /// </summary>
        private bool _connectedOnce;
        /// <summary>
        /// Set by ConnectionLostHandler and consumed by FreeRDPSessionDisconnected to tell a lost
        /// link from a normal disconnect.
        /// </summary>
        private bool _connectionLost;
        /// <summary>
        /// Null means the arrow cursor in ResetCursorRects.
        /// </summary>
        private NSCursor _currentCursor;
        private NSObject _observerFullScreenObserver;
        private NSObject _observerDidExitFullScreen;
        private NSObject _observerDidResignActive;
        private bool _isFirstTry;
        /// <summary>
        /// One-shot flag: ServerClipboardChanged sets it before writing the local pasteboard, so
        /// the change callback this write triggers is not sent back to the server.
        /// </summary>
        private bool _silencePasteboardCopy;
        private ApplicationIntegrationMode _shellIntegrationMode;
        /// <summary>
        /// Device-independent modifier flags seen at the previous FlagsChanged; comparing them with
        /// the new flags gives press and release edges.
        /// </summary>
        private NSEventModifierMask _lastModifierFlags;
        /// <summary>
        /// Remote-side modifiers currently held, expressed with the local mask names; for example
        /// the Control bit is set while whichever local key is mapped to remote Control is down.
        /// Shortcut lookup and the Unicode decision read it.
        /// </summary>
        private NSEventModifierMask _activeModifierFlags;
        /// <summary>
        /// Set when SmartReconnect is called during another smart reconnect; the completion handler
        /// then runs SmartReconnect once more with the latest frame size.
        /// </summary>
        private bool _willReconnect;
        private IRendererView _renderView;
        private DaldevelScrollView _scrollView;
        /// <summary>
        /// Replaced by a new object on every attempt in TryConnectRdpSession.
        /// </summary>
        private IRDPSession _session;
        /// <summary>
        /// One-shot: CreateSessionView flashes Num Lock once and then clears it, so later
        /// reconnects of this view do not.
        /// </summary>
        private bool _sendNumLockAfterConnect;
        /// <summary>
        /// Result of _session.Connect, written in the worker's DoWork and read in the completion
        /// handler; zero means success.
        /// </summary>
        private int _status;
        /// <summary>
        /// The single subview added to this view: the scroll view when smart sizing is off, or the
        /// session view itself when it is on. Mouse mapping and SmartResize measure against it.
        /// </summary>
        private NSView _superview;
        private NSTrackingArea _trackingArea;
        private NSObject _observerWillEnterFullScreen;
        private NSObject _observerExitFullScreenObserver;
        /// <summary>
        /// Server cursors by ID, added by OnCursorCreate inside a UI invocation and removed by
        /// OnCursorFree.
        /// </summary>
        private readonly Dictionary<uint, RDPCursor> _cursors = new Dictionary<uint, RDPCursor>();
        /// <summary>
        /// Characters that still go as scan codes in Unicode mode; filled by AdjustUnicodeKeys.
        /// </summary>
        private readonly HashSet<char> _unicodeKeys = new HashSet<char>();
        /// <summary>
        /// Hosts whose unverified certificate the user accepted in the trust panel; later failures
        /// for the same host are accepted without asking for as long as this view lives.
        /// </summary>
        private readonly List<string> _manuallyCheckedHostnames = new List<string>();
        /// <summary>
        /// Lives as long as the view and survives reconnects; the credential callbacks write
        /// entered values back here so the next attempt reuses them.
        /// </summary>
        private readonly RDPSettings _rdpSettings = new RDPSettings();
        /// <summary>
        /// Each mapping field holds the local modifier mask that produces the remote modifier in
        /// its name; they start as identity and SetModifierKeyMapping changes them.
        /// </summary>
        private NSEventModifierMask _modifierKeyAlternateMapping = NSEventModifierMask.AlternateKeyMask;
        private NSEventModifierMask _modifierKeyCommandMapping = NSEventModifierMask.CommandKeyMask;
        private NSEventModifierMask _modifierKeyControlMapping = NSEventModifierMask.ControlKeyMask;
        /// <summary>
        /// Screen backing scale factor; stays 1 unless OptimizeForRetinaDisplays is on.
        /// </summary>
        private nfloat _retinaDisplayScale = 1;
        private NSEventModifierMask _modifierKeyShiftMapping = NSEventModifierMask.ShiftKeyMask;
        /// <summary>
        /// Both offsets are zero when there is no scroll view, which is the smart sizing case.
        /// </summary>
        private nfloat ScrollViewHorizontalOffset => _scrollView?.DocumentVisibleRect.X ?? 0;
        private nfloat ScrollViewVerticalOffset => _scrollView?.DocumentVisibleRect.Y ?? 0;

        public EmbeddedFreeRDPAPIView(RenderingEngine renderingEngine)
        {
            _renderingEngine = renderingEngine;
        }

        public EmbeddedFreeRDPAPIView(NSCoder coder) : base(coder)
        {
        }

        public EmbeddedFreeRDPAPIView(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedFreeRDPAPIView(CGRect frameRect) : base(frameRect)
        {
        }

        public override bool AcceptsFirstResponder() => true;

        public override bool BecomeFirstResponder() => true;

        /// <summary>
        /// Sets _closed before anything else so a background attempt that has not yet reached its
        /// check gives up, then closes the session and nulls every callback so no late callback
        /// reaches this view. Safe to call with no session: only the flag is set then.
        /// </summary>
        public void CloseSession()
        {
            _closed = true;

            if (_session != null)
            {
                _session.Close();
                _session.OnDisconnectionCompleted = null;
                _session.OnError = null;
                _session.OnNewCursor = null;
                _session.OnSetCursor = null;
                _session.OnFreeCursor = null;
                _session.OnRegionUpdated = null;
                _session.OnDefaultCursor = null;
                _session.OnAuthentication = null;
                _session.OnConnectionLost = null;
                _session.OnJumpMessageReceived = null;
                _session.OnUnexpectedTermination = null;
                _session.OnDesktopSizeChanged = null;
                _session.OnServerClipboard = null;
                _session.OnVerifyCertificate = null;
                _session.OnGatewayAuthentication = null;
                _session.OnVerifyX509Certificate = null;
            }
        }

        /// <summary>
        /// Always returns true; the outcome arrives later through OnDidConnect or OnDidDisconnect.
        /// Each call builds a new worker with both handlers attached once, and _isFirstTry allows
        /// one automatic retry with NLA toggled.
        /// </summary>
        public bool Connect()
        {
            SetRendererView(_renderingEngine);
            _isFirstTry = true;
            _backgroundWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
            _backgroundWorker.DoWork += ConnectStep1PerformConnect;
            _backgroundWorker.RunWorkerCompleted += ConnectionStep3NSAppWork;

            WorkerStartup();

            return true;
        }

        /// <summary>
        /// Tears down the current connection without releasing the view, so Reconnect and
        /// SmartReconnect can call Connect afterwards.
        /// </summary>
        public void Disconnecting()
        {
            if (_observerDidResignActive != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerDidResignActive);
                _observerDidResignActive = null;
            }

            ClearBackground();

            // After a successful connection, Disconnect lets the session finish and later invoke
            // OnDisconnectionCompleted, which reaches CloseSession through
            // FreeRDPSessionDisconnected; before that, the session is closed directly.
            if (_connectedOnce)
                try
                {
                    _session.Disconnect();
                }
                catch (RdpIpcException exception)
                {
                    ShowErrorDialogForDisconnecting(exception, MsgResources.Disconnecting);
                }
            else
                CloseSession();

            // Unregistered on both paths so local copies stop going to a session that is ending.
            PasteboardHelper.UnregisterCallback(HandlePasteboardCopyRequest);
        }

        /// <summary>
        /// Turns modifier changes into scan code down and release events by edge detection: a bit
        /// set now but not in _lastModifierFlags sends a down, the reverse sends a release, and an
        /// unchanged bit sends nothing.
        /// </summary>
        public override void FlagsChanged(NSEvent theEvent)
        {
            if (!Connected || IsReadOnly)
                return;

            try
            {
                // Caps Lock is handled on its own: a mapped shortcut wins, otherwise a down and
                // release pair of code 58 is sent. This path returns before _lastModifierFlags is
                // updated.
                if (theEvent.KeyCode == RDPConstants.APPLE_VK_CapsLock)
                {
                    var mappedShortcut = GetMappedShortcut(theEvent.KeyCode, _activeModifierFlags);
                    if (mappedShortcut != null)
                        ProcessMappedShortcut(mappedShortcut);
                    else
                    {
                        _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 58);
                        _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 58);
                    }
                    return;
                }

                // The event's own scan code and extended bit, taken through the same +8 key code
                // offset as KeyDown; only the numeric pad and help edges below send it.
                int codeType = 0;
                var keyCode = theEvent.KeyCode + 8;
                var modifierFlags = theEvent.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask;
                uint scanCode = NativeRdp.GetScanCodeFromVK(NativeRdp.GetVKFromKeyCode((uint)keyCode, RDPConstants.KEYCODE_TYPE_APPLE), 4);
                codeType |= (scanCode & RDPConstants.KBDEXT) == 0 ? 0 : RDPConstants.KBDEXT;
                // The extended marker was moved into codeType just above, so only the low byte
                // stays as the scan code.
                scanCode &= 0xFF;

                if ((modifierFlags & NSEventModifierMask.AlphaShiftKeyMask) != 0 &&
                    (_lastModifierFlags & NSEventModifierMask.AlphaShiftKeyMask) == 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_DOWN, 0x36);
                }
                else if ((modifierFlags & NSEventModifierMask.AlphaShiftKeyMask) == 0 &&
                         (_lastModifierFlags & NSEventModifierMask.AlphaShiftKeyMask) != 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_RELEASE, 0x36);
                }

                // Uses the mapped mask: if the connection maps local Command to remote Shift,
                // _modifierKeyShiftMapping is CommandKeyMask, so pressing Command sends 0x2A down
                // and sets ShiftKeyMask in _activeModifierFlags, recording the remote modifier
                // rather than the local key.
                if ((modifierFlags & _modifierKeyShiftMapping) != 0 &&
                    (_lastModifierFlags & _modifierKeyShiftMapping) == 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_DOWN, 0x2A);
                    _activeModifierFlags |= NSEventModifierMask.ShiftKeyMask;
                }
                else if ((modifierFlags & _modifierKeyShiftMapping) == 0 &&
                         (_lastModifierFlags & _modifierKeyShiftMapping) != 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_RELEASE, 0x2A);
                    _activeModifierFlags &= ~NSEventModifierMask.ShiftKeyMask;
                }

                if ((modifierFlags & _modifierKeyControlMapping) != 0 &&
                    (_lastModifierFlags & _modifierKeyControlMapping) == 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_DOWN, 0x1D);
                    _activeModifierFlags |= NSEventModifierMask.ControlKeyMask;
                }
                else if ((modifierFlags & _modifierKeyControlMapping) == 0 &&
                         (_lastModifierFlags & _modifierKeyControlMapping) != 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_RELEASE, 0x1D);
                    _activeModifierFlags &= ~NSEventModifierMask.ControlKeyMask;
                }

                if ((modifierFlags & _modifierKeyAlternateMapping) != 0 &&
                    (_lastModifierFlags & _modifierKeyAlternateMapping) == 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_DOWN, 0x38);
                    _activeModifierFlags |= NSEventModifierMask.AlternateKeyMask;
                }
                else if ((modifierFlags & _modifierKeyAlternateMapping) == 0 &&
                         (_lastModifierFlags & _modifierKeyAlternateMapping) != 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_RELEASE, 0x38);
                    _activeModifierFlags &= ~NSEventModifierMask.AlternateKeyMask;
                }

                // The key mapped to remote Command only arms the mapping on press; on release a
                // lone Windows tap is sent only if no other key was pressed in between, so
                // combinations do not also open the remote start action.
                if (EnableWindowsKey)
                {
                    if ((modifierFlags & _modifierKeyCommandMapping) != 0 &&
                        (_lastModifierFlags & _modifierKeyCommandMapping) == 0)
                    {
                        _mapWindowsKeyToRemoteKey = true;
                    }
                    else if ((modifierFlags & _modifierKeyCommandMapping) == 0 &&
                             (_lastModifierFlags & _modifierKeyCommandMapping) != 0)
                    {
                        if (_mapWindowsKeyToRemoteKey && !_pressedWindowsKey)
                        {
                            // With the identity mapping the tap is sent without the extended flag;
                            // any other mapping goes through SendWindowsKey, which sets it.
                            if (_modifierKeyCommandMapping == NSEventModifierMask.CommandKeyMask)
                            {
                                _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_DOWN, 0x5B);
                                _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_RELEASE, 0x5B);
                            }
                            else
                            {
                                SendWindowsKey();
                            }
                        }

                        // Both flags are cleared on every release so the next press starts a new
                        // combination.
                        _mapWindowsKeyToRemoteKey = false;
                        _pressedWindowsKey = false;
                    }
                }

                // Numeric pad and help bits forward the scan code computed for this event rather
                // than a fixed code.
                if ((modifierFlags & NSEventModifierMask.NumericPadKeyMask) != 0 &&
                    (_lastModifierFlags & NSEventModifierMask.NumericPadKeyMask) == 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_DOWN, scanCode);
                }
                else if ((modifierFlags & NSEventModifierMask.NumericPadKeyMask) == 0 &&
                         (_lastModifierFlags & NSEventModifierMask.NumericPadKeyMask) != 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_RELEASE, scanCode);
                }

                if ((modifierFlags & NSEventModifierMask.HelpKeyMask) != 0 &&
                    (_lastModifierFlags & NSEventModifierMask.HelpKeyMask) == 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_DOWN, scanCode);
                }
                else if ((modifierFlags & NSEventModifierMask.HelpKeyMask) == 0 &&
                         (_lastModifierFlags & NSEventModifierMask.HelpKeyMask) != 0)
                {
                    _session.SendKeyboardInput(codeType | RDPConstants.KBD_FLAGS_RELEASE, scanCode);
                }

                // Stored for the next edge comparison; an exception earlier in the block skips
                // this update.
                _lastModifierFlags = modifierFlags;
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        public IMemoryBuffer GetBuffer() => _session.MemoryBuffer;

        /// <summary>
        /// Empty string when there is no session or the lookup fails across the process boundary.
        /// </summary>
        public string GetErrorDescription(int code)
        {
            if (_session == null)
                return string.Empty;

            try
            {
                return _session.GetErrorInfoString(code);
            }
            catch (RdpIpcException)
            {
                return string.Empty;
            }
        }

        public CGSize GetSessionSize() => new CGSize(_session.Width, _session.Height);

        /// <summary>
        /// Sends one key press to the session, choosing between a mapped shortcut, a Unicode
        /// character and a scan code, and wraps the key in Control or Windows presses when the cut
        /// and paste or Windows key mappings are active.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            bool flag = false;

            if (!Connected || IsReadOnly)
                return;

            var codeType = RDPConstants.KBD_FLAGS_DOWN;
            uint keyCode = theEvent.KeyCode;
            var modifierFlags = theEvent.ModifierFlags;
            var charactersIgnoringModifiers = theEvent.CharactersIgnoringModifiers;
            // The ISO swap happens before the virtual key lookup so shortcuts, scan codes and the
            // switch below all see the swapped key.
            keyCode = ApplyKeyboardTypeMapping(keyCode);
            uint virtualKey = NativeRdp.GetVKFromKeyCode(keyCode + 8, RDPConstants.KEYCODE_TYPE_APPLE);
            uint scanCode = NativeRdp.GetScanCodeFromVK(virtualKey, 4);

            codeType |= (scanCode & RDPConstants.KBDEXT) == 0 ? 0 : RDPConstants.KBDEXT;
            scanCode &= 0xFF;
            // Only the low byte of the virtual key is compared in the switch below.
            virtualKey &= 0xFF;

            try
            {
                switch (virtualKey)
                {
                    case 0x43: // C
                    case 0x56: // V
                    case 0x41: // A
                    case 0x58: // X
                    case 0x5A: // Z
                        // Command plus one of these letters with EnableWinKeyCutPaste becomes
                        // Control plus the letter: Windows codes are released, the Control code
                        // goes down, and flag makes the key itself go as a scan code and releases
                        // Control afterwards. For example Command+V arrives as 0x1D down, V down,
                        // 0x1D release.
                        if ((modifierFlags & _modifierKeyCommandMapping) != 0)
                        {
                            if (EnableWinKeyCutPaste)
                            {
                                flag = true;
                                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x5B);
                                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x5C);
                                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x1D);
                                // Disarms the Windows mapping so releasing Command after the copy
                                // sends no lone Windows tap.
                                _mapWindowsKeyToRemoteKey = false;
                            }
                        }
                        break;
                }

                // While the Windows mapping is armed, any key other than virtual key 0x30 marks a
                // combination, presses the Windows code with the 256 flag and records Command as
                // held so shortcut lookup sees it; virtual key 0x30 instead disarms the mapping.
                if (_mapWindowsKeyToRemoteKey)
                {
                    switch (virtualKey)
                    {
                        case 0x30:
                            _mapWindowsKeyToRemoteKey = false;
                            break;
                        default:
                            _pressedWindowsKey = true;
                            _session.SendKeyboardInput(256 | RDPConstants.KBD_FLAGS_DOWN, 0x5B);
                            _activeModifierFlags |= NSEventModifierMask.CommandKeyMask;
                            break;
                    }
                }

                // Looks up with the remote-side flags, so a shortcut is matched on the modifiers
                // the server would see.
                var mappedShortcut = GetMappedShortcut(keyCode, _activeModifierFlags);
                if (mappedShortcut != null)
                    ProcessMappedShortcut(mappedShortcut);
                else
                {
                    // Unicode is used only in Unicode mode with no remote modifier beyond Shift
                    // and Alt, for a character outside _unicodeKeys, and never for the cut and
                    // paste case; an event with no characters sends nothing on this path.
                    if (SendInputAsUnicode && ((_activeModifierFlags &
                                                ~(NSEventModifierMask.ShiftKeyMask |
                                                  NSEventModifierMask.AlternateKeyMask)) == 0)
                        && (string.IsNullOrEmpty(theEvent.Characters) || !_unicodeKeys.Contains(theEvent.Characters[0]))
                        && !flag)
                    {
                        if (!string.IsNullOrEmpty(theEvent.Characters))
                            _session.SendUnicodeKeyboardInput(theEvent.Characters[0]);
                    }
                    else
                        _session.SendKeyboardInput(codeType, scanCode);
                }

                if (flag)
                    _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x1D);

                // The Windows code is released after every key, so each key in a combination is
                // wrapped in its own Windows press; _pressedWindowsKey stays set, so the final
                // Command release sends no lone tap.
                if (_mapWindowsKeyToRemoteKey)
                {
                    _session.SendKeyboardInput(256 | RDPConstants.KBD_FLAGS_RELEASE, 0x5B);
                    _activeModifierFlags &= ~NSEventModifierMask.CommandKeyMask;
                }
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// Mirrors the Unicode decision of KeyDown: when the character went as Unicode there is no
        /// scan code to release, so nothing is sent. Otherwise the event's scan code is released,
        /// whether or not KeyDown sent it through a mapped shortcut.
        /// </summary>
        public override void KeyUp(NSEvent theEvent)
        {
            if (!Connected || IsReadOnly)
                return;

            if (SendInputAsUnicode)
            {
                if ((_activeModifierFlags & ~(NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.AlternateKeyMask)) == 0)
                {
                    if (theEvent.Characters.Length < 1 || !_unicodeKeys.Contains(theEvent.Characters[0]))
                        return;
                }
            }

            var codeType = RDPConstants.KBD_FLAGS_RELEASE;
            uint keyCode = theEvent.KeyCode;
            var charactersIgnoringModifiers = theEvent.CharactersIgnoringModifiers;
            keyCode = ApplyKeyboardTypeMapping(keyCode);
            uint scanCode = NativeRdp.GetScanCodeFromVK(NativeRdp.GetVKFromKeyCode(keyCode + 8, RDPConstants.KEYCODE_TYPE_APPLE), 4);

            codeType |= (scanCode & RDPConstants.KBDEXT) == 0 ? 0 : RDPConstants.KBDEXT;
            scanCode &= 0xFF;

            try
            {
                _session.SendKeyboardInput(codeType, scanCode);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// Clicking makes this view first responder so keyboard input follows the mouse into the
        /// session.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);
            Window?.MakeFirstResponder(this);
            SendMouseEvent(RDPConstants.PTRFLAGS_LBUTTON | RDPConstants.PTRFLAGS_DOWN, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            base.MouseDragged(theEvent);
            SendMouseEvent(RDPConstants.PTRFLAGS_MOVE, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            base.MouseMoved(theEvent);
            SendMouseEvent(RDPConstants.PTRFLAGS_MOVE, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void MouseUp(NSEvent theEvent)
        {
            base.MouseUp(theEvent);
            // The same button flag without PTRFLAGS_DOWN is sent for the release.
            SendMouseEvent(RDPConstants.PTRFLAGS_LBUTTON, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// Public error cleanup wired by Setup into _rdpSettings.OnError, where it runs before the
        /// caller's own handler; it stops clipboard forwarding, removes the session view and asks
        /// the session to disconnect, logging a failure instead of throwing.
        /// </summary>
        public void OnError()
        {
            PasteboardHelper.UnregisterCallback(HandlePasteboardCopyRequest);

            ClearBackground();
            try
            {
                _session.Disconnect();
            }
            catch (RdpIpcException e)
            {
                LogManager.LogError(e);
            }
        }

        /// <summary>
        /// Unlike the left button handlers, the middle and right button handlers do not call the
        /// base implementation.
        /// </summary>
        public override void OtherMouseDown(NSEvent theEvent)
        {
            SendMouseEvent(RDPConstants.PTRFLAGS_MBUTTON | RDPConstants.PTRFLAGS_DOWN, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void OtherMouseDragged(NSEvent theEvent)
        {
            base.OtherMouseDragged(theEvent);
            SendMouseEvent(RDPConstants.PTRFLAGS_MOVE, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
            SendMouseEvent(RDPConstants.PTRFLAGS_MBUTTON, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// AppKit offers Command combinations here before KeyDown. Unless ShortcutManager filters
        /// the event, it is sent to KeyDown and reported as handled while this view is first
        /// responder, so the local menu item does not also fire; filtered events get the normal key
        /// equivalent handling.
        /// </summary>
        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            if (ShortcutManager.IsFilteredEvent(theEvent))
                return base.PerformKeyEquivalent(theEvent);

            if (this.IsFirstResponder())
            {
                KeyDown(theEvent);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignored while a worker attempt is still running. Otherwise it disconnects, blocks the
        /// calling thread for 500 ms, and clears _closed and _connectedOnce so the new attempt is
        /// not aborted and the next Disconnecting picks the right path.
        /// </summary>
        public void Reconnect()
        {
            if ((_backgroundWorker?.IsBusy ?? false)) return;
            Reconnecting = true;
            Disconnecting();
            Thread.Sleep(500);
            _closed = false;
            _connectedOnce = false;
            _ = Connect();
        }

        /// <summary>
        /// Does nothing and reports false when the base release does. Otherwise it closes the
        /// session unless already closed, removes all five notification observers, disposes the
        /// renderer, drops the callbacks Setup stored in _rdpSettings and stops clipboard
        /// forwarding.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            if (!_closed)
                CloseSession();

            if (_observerDidResignActive != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerDidResignActive);
                _observerDidResignActive = null;
            }
            if (_observerWillEnterFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerWillEnterFullScreen);
                _observerWillEnterFullScreen = null;
            }
            if (_observerFullScreenObserver != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerFullScreenObserver);
                _observerFullScreenObserver = null;
            }
            if (_observerExitFullScreenObserver != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerExitFullScreenObserver);
                _observerExitFullScreenObserver = null;
            }
            if (_observerDidExitFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerDidExitFullScreen);
                _observerDidExitFullScreen = null;
            }

            _renderView?.Dispose();
            _renderView = null;

            if (_rdpSettings != null)
            {
                _rdpSettings.OnError = null;
                _rdpSettings.OnUnexpectedTermination = null;
            }

            PasteboardHelper.UnregisterCallback(HandlePasteboardCopyRequest);
            return true;
        }

        /// <summary>
        /// LayoutChanged invalidates the cursor rects, which makes AppKit call this and apply the
        /// current server cursor over the whole visible area.
        /// </summary>
        public override void ResetCursorRects()
        {
            var cursor = this._currentCursor == null ? NSCursor.ArrowCursor : this._currentCursor;
            AddCursorRect(VisibleRect(), cursor);
        }

        /// <summary>
        /// Releases remote modifiers before focus leaves, so a modifier held at that moment is not
        /// left down on the server.
        /// </summary>
        public override bool ResignFirstResponder()
        {
            ResetModifierKeys();
            return base.ResignFirstResponder();
        }

        public override void RightMouseDown(NSEvent theEvent)
        {
            SendMouseEvent(RDPConstants.PTRFLAGS_RBUTTON | RDPConstants.PTRFLAGS_DOWN, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void RightMouseDragged(NSEvent theEvent)
        {
            base.RightMouseDragged(theEvent);
            SendMouseEvent(RDPConstants.PTRFLAGS_MOVE, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void RightMouseUp(NSEvent theEvent)
        {
            SendMouseEvent(RDPConstants.PTRFLAGS_RBUTTON, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// Only vertical scrolling is sent; the sign of DeltaY picks the direction and the wheel
        /// amount is a fixed value whatever the size of the delta, while a zero delta sends
        /// nothing.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            if (theEvent.DeltaY < 0)
                SendMouseEvent(RDPConstants.PTRFLAGS_WHEEL | RDPConstants.PTRFLAGS_WHEEL_NEGATIVE | 0x88, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            else if (theEvent.DeltaY > 0)
                SendMouseEvent(RDPConstants.PTRFLAGS_WHEEL | 0x78, (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// Presses the Control and Alt codes, taps the extended 0x53 code, then releases in reverse
        /// order so the chord is seen as held together.
        /// </summary>
        public void SendCtrlAltDelete()
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x1D);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x38);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, 0x53);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, 0x53);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x38);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x1D);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// Does nothing when there is no session.
        /// </summary>
        public void SendOnVirtualChannel(string channelName, string data)
        {
            _session?.SendOnVirtualChannel(channelName, data);
        }

        /// <summary>
        /// Disposes the previous renderer before asking RendererHelper for a new one for the given
        /// engine.
        /// </summary>
        public void SetRendererView(RenderingEngine engine)
        {
            _renderView?.Dispose();
            _renderView = RendererHelper.GetRendererView(engine);
        }

        /// <summary>
        /// Resolves a connection and the global options into _rdpSettings and the view's own
        /// fields; it always returns true and must run before Connect. The onError wrapper makes
        /// the view's own OnError cleanup run before the caller's handler.
        /// </summary>
        public bool Setup(Connection connection, OpenConnectionMode openConnectionMode, OnUnexpectedTermination unexpectedTermination, OnError onError)
        {
            _sendNumLockAfterConnect = connection.RDP.SendNumLockAfterConnect;
            _shellIntegrationMode = connection.ApplicationIntegrationMode;
            // A zero integration mode is treated as unset and falls back to the global RDP option.
            if (_shellIntegrationMode == 0)
                _shellIntegrationMode = OptionManager.Options.RDPApplicationIntegrationMode;

            _authenticationLevel = connection.AuthentificationLevel;

            _rdpSettings.OnUnexpectedTermination = unexpectedTermination;
            _rdpSettings.OnError = code =>
            {
                OnError();
                onError?.Invoke(code);
            };
            _rdpSettings.Host = connection.Host;
            var port = BusinessHelper.ExtractPort(connection.Url, -1);
            // A missing or non-positive port falls back to 3389; for example a URL without a port
            // gives -1 from ExtractPort and therefore 3389.
            _rdpSettings.Port = (uint)(port <= 0 ? 3389 : port);
            _rdpSettings.Username = connection.RDP.UserName;

            // We don't want to use the expanded variables in the UI (Domain Dialog).
            if (!string.IsNullOrEmpty(connection.RDP.Domain))
                _rdpSettings.Domain = BusinessHelper.ExpandVariables(connection.RDP.Domain);

            var usesCredentialsMode = openConnectionMode == OpenConnectionMode.Credentials ||
                                      openConnectionMode == OpenConnectionMode.CredentialsAddress ||
                                      openConnectionMode == OpenConnectionMode.AdminAddressCredentials;

            // Password precedence: the stored password when present, otherwise a credential-store
            // lookup for the host's target, and in credentials modes or when prompting neither is
            // set so the session's authentication callback asks instead.
            if (!string.IsNullOrEmpty(connection.RDP.Password) && !usesCredentialsMode && !connection.PromptCredentials)
                _rdpSettings.Password = connection.RDP.Password;
            else if (!usesCredentialsMode && !connection.PromptCredentials)
            {
                var target = Kernel.RDPService.BuildCredentialTarget(connection.Host);
                if (!string.IsNullOrEmpty(target))
                {
                    _ = Kernel.CredentialService.Read(target, out var credentialUsername, out var credentialPassword);
                    _rdpSettings.Password = StringUtils.NullToEmpty(credentialPassword);
                }
                else
                    _rdpSettings.Password = string.Empty;
            }

            _rdpSettings.IsJumpHost = true;
            // Tri-state: True enables, None defers to the global option, and False disables.
            _rdpSettings.OptimizeForRetinaDisplays = connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.True || (connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.None && OptionManager.Options.RDPOptimizeForRetinaDisplays == DefaultBoolean.True);
            _rdpSettings.DesktopScaleFactor = connection.RDP.DesktopScalingLevel;
            _rdpSettings.DeviceScaleFactor = connection.RDP.DeviceScalingLevel;
            // The frame size is only the starting value; the screen size branches below replace
            // it.
            _rdpSettings.Width = (int)Frame.Width;
            _rdpSettings.Height = (int)Frame.Height;

            // The connection's sizing mode wins; None falls back to the global option. If neither
            // names Resize, Stretch or AdditionalStretch, screenSizingMode keeps the connection's
            // raw value.
            var screenSizingMode = connection.RDP.ScreenSizingMode;
            if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Resize || (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.None && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.Resize))
            {
                screenSizingMode = RDPScreenSizingMode.Resize;
                SmartResolution = connection.ScreenSize == ScreenSize.Current;
            }
            else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Stretch || (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.None && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.Stretch))
            {
                screenSizingMode = RDPScreenSizingMode.Stretch;
                SmartResolution = false;
            }
            else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.AdditionalStretch || (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.None && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.AdditionalStretch))
            {
                screenSizingMode = RDPScreenSizingMode.AdditionalStretch;
                SmartResolution = false;
            }

            // Span, or opening in multispan mode, uses the full bounds of the main destination
            // screen; if no screen is found the frame size from above stays.
            if (connection.ScreenSize == ScreenSize.Span || openConnectionMode == OpenConnectionMode.Multispan)
            {
                var screen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                if (screen != null)
                {
                    _rdpSettings.Width = (int)screen.Bounds.Width;
                    _rdpSettings.Height = (int)screen.Bounds.Height;
                }
            }
            else if (connection.ScreenSize == ScreenSize.Custom)
            {
                _rdpSettings.Width = connection.RDP.CustomWidth;
                _rdpSettings.Height = connection.RDP.CustomHeight;
            }
            else if (connection.ScreenSize == ScreenSize.Full)
            {
                var screen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                if (screen != null)
                {
                    _rdpSettings.Width = (int)screen.WorkingArea.Width;
                    int height = (int)screen.WorkingArea.Height;
                    // Only docked windows with chrome accommodation subtract space: for example a
                    // working area 1000 high becomes 1000 - 22 - 25 - 1 = 952 when tabs are shown,
                    // or 977 without them.
                    if (!connection.Undocked && connection.RDP.AccomodateWindowChromeMac)
                    {
                        height -= 22;
                        if (OptionManager.Options.ShowTabsOnUndockedWindows)
                            height -= 25;
                        height--;
                    }
                    _rdpSettings.Height = height;
                }
            }
            else if (connection.ScreenSize == ScreenSize.Maximized)
            {
                var screen = Kernel.ScreenHelperService.GetMainDestinationScreen();

                if (screen != null)
                {
                    _rdpSettings.Width = (int)screen.Bounds.Width;
                    _rdpSettings.Height = (int)screen.Bounds.Height;
                }
            }
            else if (connection.ScreenSize != ScreenSize.Current)
            {
                _rdpSettings.Width = connection.RdpScreenWidth;
                _rdpSettings.Height = connection.RdpScreenHeight;
            }
            else if (connection.ScreenSize != ScreenSize.Current && screenSizingMode != RDPScreenSizingMode.Resize && screenSizingMode != RDPScreenSizingMode.Stretch
                && screenSizingMode != RDPScreenSizingMode.AdditionalStretch)
            {
                var screen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                if (screen != null)
                {
                    _rdpSettings.Width = (int)screen.WorkingArea.Width;
                    _rdpSettings.Height = (int)screen.WorkingArea.Height;
                }
            }
            else
            {
                // Current size uses this view's frame.
                _rdpSettings.Width = (int)this.Frame.Width;
                _rdpSettings.Height = (int)this.Frame.Height;
            }

            // Stretch turns on smart sizing, which later decides between the scroll view and the
            // resizable session view in CreateSessionView.
            if (screenSizingMode == RDPScreenSizingMode.Stretch)
                _rdpSettings.SmartSizing = true;

            // Hosts use PreferredSize to size the container to the requested desktop.
            PreferredSize = new CGSize(_rdpSettings.Width, _rdpSettings.Height);

            _rdpSettings.ColorDepth = Kernel.RDPService.GetColorIntValue(connection.ScreenColor);
            _rdpSettings.RestrictedAdminMode = connection.RDP.RestrictedAdminMode;
            _rdpSettings.ConsoleMode = connection.Console;
            _rdpSettings.LoadBalanceInfo = GetRoleNameInstanceString(connection);
            _rdpSettings.CodecLevel = GetCodecSetting(connection.RDP.FreeRDPCodecLevel);
            EnableWindowsKey = connection.RDP.WindowsKeyPassthroughMac;
            EnableWinKeyCutPaste = connection.RDP.WindowsKeyCutPasteMac;
            RedirectClipboard = connection.UsesClipboard;
            _rdpSettings.RedirectClipboard = RedirectClipboard;
            // Tri-state again: the connection's value unless it is None, then the global option;
            // only True enables Unicode input.
            SendInputAsUnicode = (connection.RDP.SendInputAsUnicode == DefaultBoolean.None
                                      ? OptionManager.Options.RDPSendInputAsUnicode
                                      : connection.RDP.SendInputAsUnicode) == DefaultBoolean.True;

            // Adding to a HashSet ignores repeats, so calling Setup again leaves the set
            // unchanged.
            AdjustUnicodeKeys();

            // Modify the key mappings for control.
            SetModifierKeyMapping(NSEventModifierMask.AlternateKeyMask, connection.RDP.AlternateKeyMask);
            SetModifierKeyMapping(NSEventModifierMask.CommandKeyMask, connection.RDP.CommandKeyMask);
            SetModifierKeyMapping(NSEventModifierMask.ControlKeyMask, connection.RDP.ControlKeyMask);
            SetModifierKeyMapping(NSEventModifierMask.ShiftKeyMask, connection.RDP.ShiftKeyMask);
            // Drive redirection requires the connection's hard drive setting on top of the
            // Mac-specific switches.
            _rdpSettings.RedirectAllDrives = connection.UsesHardDrives && connection.RDP.RedirectRootMac;
            _rdpSettings.RedirectHomeDrive = connection.UsesHardDrives && connection.RDP.RedirectHomeMac;
            _rdpSettings.RedirectPrinters = connection.UsesPrinters;
            _rdpSettings.RedirectSmartcards = connection.UsesSmartDevices;

            _rdpSettings.AlternateShell = connection.AlternateShell;
            _rdpSettings.ShellWorkingDirectory = connection.ShellWorkingDirectory;

            // The explicit drive list is only passed on when drive redirection and the Mac drive
            // list switch are both on and the list exists.
            if (connection.UsesHardDrives && connection.RDP.RedirectDrivesMac)
            {
                if (connection.RDP.RedirectedDrivesMac != null)
                    _rdpSettings.RedirectedDrivesMac = connection.RDP.RedirectedDrivesMac;
            }

            _rdpSettings.RedirectAudio = Kernel.RDPService.GetSoundHookIntValue(connection.SoundHook);

            // A Hyper-V instance ID switches the default port to 2179 and sends the instance ID as
            // the pre-connection blob, with a fixed hvsocket URI and the port appended when
            // enhanced session mode is on.
            if (!string.IsNullOrEmpty(connection.RDP.HyperVInstanceID))
            {
                _rdpSettings.Port = (uint)(port <= 0 ? 2179 : port);
                var hyperVConnection = (connection.RDP.HyperVInstanceID ?? string.Empty);
                if (connection.RDP.UseEnhancedSessionMode)
                    hyperVConnection += $"hvsocket://259301d4-ea53-4b58-9843-ba2e654764bc/{port}";

                _rdpSettings.PreConnectionBlob = hyperVConnection;
            }

            // Gateway settings are filled only when a gateway profile usage is set and the usage
            // method is not Profile.
            if (connection.RDP.GatewayProfileUsageMethod != RDPGatewayProfileUsageMethod.None && connection.RDP.GatewayUsageMethod != RDPGatewayUsageMethod.Profile)
            {
                _rdpSettings.GatewayHostname = BusinessHelper.TrimPort(connection.RDP.GatewayHostname);
                // The port comes from the gateway host name, 443 when it has none, and the host
                // name itself is stored without the port.
                _rdpSettings.GatewayPort = (uint)BusinessHelper.ExtractPort(connection.RDP.GatewayHostname, 443);
                // PromptCredentialOnce reuses the RDP credentials resolved above for the gateway;
                // otherwise the gateway's own credentials are used.
                if (connection.RDP.PromptCredentialOnce)
                {
                    _rdpSettings.GatewayUsername = _rdpSettings.Username;
                    _rdpSettings.GatewayPassword = _rdpSettings.Password;
                    _rdpSettings.GatewayDomain = _rdpSettings.Domain;
                }
                else
                {
                    _rdpSettings.GatewayUsername = connection.RDP.GatewayUserName;
                    _rdpSettings.GatewayPassword = connection.RDP.GatewayPassword;
                    _rdpSettings.GatewayDomain = connection.RDP.GatewayDomain;
                }
                // Local addresses bypass the gateway unless the usage method is Always.
                _rdpSettings.GatewayBypassLocal = connection.RDP.GatewayUsageMethod != RDPGatewayUsageMethod.Always;
                var transport = GetGatewayTransport(connection.RDP);
                // The transport value is a flag set, so HTTP and RPC can both be enabled; None on
                // the connection defers to the global option.
                _rdpSettings.GatewayHttpTransport = (transport & FreeRDPGatewayTransport.Http) == FreeRDPGatewayTransport.Http;
                _rdpSettings.GatewayRPCTransport = (transport & FreeRDPGatewayTransport.RPC) == FreeRDPGatewayTransport.RPC;
            }

            _rdpSettings.UseNLA = connection.RDP.NetworkLevelAuthentication;
            _rdpSettings.UseTLS = connection.RDP.TlsSecurity;
            AfterLoginProgram = connection.RDP.AfterLoginProgram;
            AfterLoginDelay = connection.RDP.AfterLoginDelay;

            // Keyboard
            var keyboardLayoutStr = connection.RDP.KeyboardLayoutStr;
            // An empty layout on the connection falls back to the global option, and when both are
            // empty the layout is left untouched.
            if (string.IsNullOrEmpty(keyboardLayoutStr))
                keyboardLayoutStr = OptionManager.Options.RDPKeyboardLayout;
            if (!string.IsNullOrEmpty(keyboardLayoutStr))
                _rdpSettings.KeyboardLayout = Kernel.RDPService.GetKeyboardLayoutId(keyboardLayoutStr);

            // Logging
            SessionLogsManager.DeleteLogFile(connection);
            if (OptionManager.Options.EnableSessionLogging)
            {
                var sessionLogsDirectory = FileManager.CurrentDataSourceSessionLogsDirectory;
                var fileName = SessionLogsManager.GetLogFileName(connection);
                if (!string.IsNullOrWhiteSpace(sessionLogsDirectory) && !string.IsNullOrWhiteSpace(fileName))
                {
                    _rdpSettings.LogFilePath = sessionLogsDirectory;
                    _rdpSettings.LogFileName = fileName;
                }
            }

            _rdpSettings.DisableWallpaper = connection.DisableWallpaper;
            _rdpSettings.FontSmoothing = connection.FontSmoothing;
            _rdpSettings.DesktopComposition = connection.DesktopComposition;
            _rdpSettings.DisableBitmapCache = connection.DisableBitmapCache;
            _rdpSettings.DisableFullWindowDrag = connection.DisableFullWindowDrag;
            _rdpSettings.DisableMenuAnims = connection.DisableMenuAnims;
            _rdpSettings.DisableThemes = connection.DisableThemes;

            return true;
        }

        /// <summary>
        /// Runs only when the view's frame size differs from the size last requested. A call during
        /// another smart reconnect is deferred through _willReconnect; otherwise the requested size
        /// becomes the frame size and the session is rebuilt after a 500 ms wait on the calling
        /// thread.
        /// </summary>
        public void SmartReconnect()
        {
            if (_rdpSettings.Width == (int)Frame.Width && _rdpSettings.Height == (int)Frame.Height)
                return;

            if (SmartReconnecting)
            {
                _willReconnect = true;
                return;
            }

            SmartReconnecting = true;
            Disconnecting();
            _rdpSettings.Width = (int)Frame.Width;
            _rdpSettings.Height = (int)Frame.Height;

            Thread.Sleep(500);

            _closed = false;
            _connectedOnce = false;
            Connect();
        }

        /// <summary>
        /// With smart sizing, shrinks the session view to fit each axis and centers it. For example
        /// a 1920 x 1080 desktop in a 1280 x 1200 frame gives 1280 x 1080 at origin (0, 60), and
        /// only the clipped axis stays resizable with the window.
        /// </summary>
        public void SmartResize()
        {
            if (!_rdpSettings.SmartSizing || _superview == null) return;

            nfloat w = _rdpSettings.Width, h = _rdpSettings.Height;

            _superview.AutoresizingMask &= ~NSViewResizingMask.WidthSizable;

            if (Frame.Width < w)
            {
                w = Frame.Width;
                _superview.AutoresizingMask |= _superview.AutoresizingMask | NSViewResizingMask.WidthSizable;
            }

            _superview.AutoresizingMask &= ~NSViewResizingMask.HeightSizable;

            if (Frame.Height < h)
            {
                _superview.AutoresizingMask |= _superview.AutoresizingMask | NSViewResizingMask.HeightSizable;
                h = Frame.Height;
            }

            _superview.SetFrameSize(new CGSize(w, h));
            _superview.SetFrameOrigin(new CGPoint((nfloat)Math.Round((Frame.Width - w) / 2), (nfloat)Math.Round((Frame.Height - h) / 2)));
        }

        /// <summary>
        /// Replaces the tracking area with one covering the frame; MouseMoved events and cursor
        /// updates depend on it, and it is active only while this view is first responder.
        /// </summary>
        public void UpdateTrackingArea()
        {
            if (_trackingArea != null)
                RemoveTrackingArea(_trackingArea);

            _trackingArea = new NSTrackingArea(Frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.CursorUpdate | NSTrackingAreaOptions.ActiveWhenFirstResponder | NSTrackingAreaOptions.EnabledDuringMouseDrag, this, null);
            AddTrackingArea(_trackingArea);
        }

        /// <summary>
        /// Observers are tied to one window, so the old ones are removed before the view moves and
        /// four new ones are registered on the new window; moving to no window leaves none
        /// registered.
        /// </summary>
        public override void ViewWillMoveToWindow(NSWindow window)
        {
            if (_observerWillEnterFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerWillEnterFullScreen);
                _observerWillEnterFullScreen = null;
            }
            if (_observerFullScreenObserver != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerFullScreenObserver);
                _observerFullScreenObserver = null;
            }
            if (_observerExitFullScreenObserver != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerExitFullScreenObserver);
                _observerExitFullScreenObserver = null;
            }
            if (_observerDidExitFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerDidExitFullScreen);
                _observerDidExitFullScreen = null;
            }

            if (window != null)
            {
                _observerWillEnterFullScreen = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.WillEnterFullScreenNotification, WindowWillChangeFullscreenObserver, window);
                _observerFullScreenObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidEnterFullScreenNotification, WindowDidChangeFullscreenObserver, window);
                _observerExitFullScreenObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.WillExitFullScreenNotification, WindowWillChangeFullscreenObserver, window);
                _observerDidExitFullScreen = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidExitFullScreenNotification, WindowDidChangeFullscreenObserver, window);
            }

            base.ViewWillMoveToWindow(window);
        }

        /// <summary>
        /// Each of these helpers wraps one key press inside an extended press and release of 0x5B,
        /// the same code SendWindowsKey taps.
        /// </summary>
        internal void SendWindowsKeyZ()
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x2C);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x2C);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        internal void SendWindowsKeyTab()
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x0F);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x0F);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        internal void SendWindowsKeyC()
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x2E);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x2E);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        internal void SendWindowsKey()
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, 0x5B);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// The options are combined into both the down and the release event, so an extended key
        /// gets the flag on both.
        /// </summary>
        internal void SendKeyPress(uint scanCode, int options = 0)
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | options, scanCode);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | options, scanCode);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// Sends one UTF-16 code unit per call, so a character outside the basic plane goes as two
        /// calls; null or empty text sends nothing.
        /// </summary>
        internal void SendText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            try
            {
                foreach (var character in text)
                    _session.SendUnicodeKeyboardInput(character);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// Order is modifier down, key down, key up, modifier up, each with its own option flags.
        /// </summary>
        internal void SendKeyWithModifier(uint scanCode, uint modifierScanCode, int options = 0, int modifierOptions = 0)
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | modifierOptions, modifierScanCode);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | options, scanCode);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | options, scanCode);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | modifierOptions, modifierScanCode);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        internal void FlashNumLockKey()
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x45);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x45);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// int.MaxValue marks the codec level as unset and defers to the global option; Low gives
        /// 6, High gives 8, and any other level 7.
        /// </summary>
        private static int GetCodecSetting(FreeRDPCodecLevel codecLevel)
        {
            if ((int)codecLevel == int.MaxValue)
                codecLevel = Kernel.OptionService.FreeRDPCodecLevel;

            switch (codecLevel)
            {
                case FreeRDPCodecLevel.Low:
                    return 6;
                case FreeRDPCodecLevel.High:
                    return 8;
                default:
                    return 7;
            }
        }

        private static FreeRDPGatewayTransport GetGatewayTransport(RDPConnection connection)
        {
            // None on the connection defers to the global gateway transport option.
            return connection.FreeRDPGatewayTransport == FreeRDPGatewayTransport.None ? Kernel.OptionService.FreeRDPGatewayTransport : connection.FreeRDPGatewayTransport;
        }

        /// <summary>
        /// Runs as the worker's DoWork, off the calling thread. Every failure sets args.Cancel and
        /// reports itself here, so the completion handler returns at once for those attempts; on
        /// success only _status is written.
        /// </summary>
        private void ConnectStep1PerformConnect(object sender, DoWorkEventArgs args)
        {
            if (TryConnectRdpSession(out var exception))
            {
                // With the reachability option on, an empty host or an unreachable one stops the
                // attempt before any connection is tried.
                if (OptionManager.Options.RDPTestReachabilityBeforeConnect)
                {
                    using (var observer = new NetworkReachabilityObserver(_session.Host))
                    {
                        if (string.IsNullOrEmpty(_session.Host) || !observer.Reachable)
                        {
                            args.Cancel = true;
                            SetErrorAuthenticationDialogMessage(string.Format(MsgResources.UnableToConnectToHostX, _session.Host), MsgResources.TheHostIsUnreachable);
                            return;
                        }
                    }
                }

                try
                {
                    _status = _session.Connect();
                }
                catch (RdpIpcException exception2)
                {
                    args.Cancel = true;
                    ShowErrorDialogForDisconnecting(exception2, MsgResources.ConnectionFailed);
                }
            }
            else
            {
                args.Cancel = true;
                // A failure with no exception means the session was closed meanwhile or did not
                // launch, and is reported with no text.
                if (exception != null)
                {
                    ShowErrorDialogForDisconnecting(exception, MsgResources.ConnectionFailed);
                    return;
                }

                SetErrorAuthenticationDialogMessage();
            }
        }

        /// <summary>
        /// Runs when the worker finishes, in this order: cancelled attempts were already reported,
        /// a thrown exception is logged and reported, a non-zero status is handled as a connect
        /// error, and only then is the session view built.
        /// </summary>
        private void ConnectionStep3NSAppWork(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args.Cancelled)
                return;

            if (args.Error != null)
            {
                Kernel.UIService.Invoke(() => LogManager.LogError(args.Error));
                SetErrorAuthenticationDialogMessage(MsgResources.ConnectionFailed, args.Error.Message);
                return;
            }

            if (_status != 0)
            {
                var resultCode = RDPHelper.GetConnectError(_status);
                // On the first attempt only, these two codes retry once with Network Level
                // Authentication toggled; _isFirstTry is cleared first so a second failure is
                // reported instead of looping.
                if (_isFirstTry)
                {
                    if (resultCode == RDPHelper.ConnectError.RETCODE_CONNECT_FIRST_TRY_NLA_ERROR ||
                        resultCode == RDPHelper.ConnectError.RETCODE_CONNECT_FIRST_TRY_ERROR)
                    {
                        _isFirstTry = false;
                        _rdpSettings.UseNLA = !_rdpSettings.UseNLA;
                        // The worker is normally idle by the time this handler runs, so the same
                        // worker and handlers are reused for the retry after the old session is
                        // closed.
                        if (!_backgroundWorker.IsBusy)
                        {
                            CloseSession();
                            _closed = false;
                            WorkerStartup();
                        }

                        return;
                    }
                }

                // This code is treated like a failed login: reported with no text and marked
                // closed, so no further error text is shown.
                if (resultCode == RDPHelper.ConnectError.RETCODE_CONNECT_FIRST_TRY_WITH_NEW_LOGIN_SUCCESS)
                {
                    SetErrorAuthenticationDialogMessage();
                    _closed = true;
                }

                if (_closed)
                    return;

                string hostIp;
                try
                {
                    hostIp = _session.Host;
                }
                catch (RdpIpcException exception)
                {
                    ShowErrorDialogForDisconnecting(exception, MsgResources.ConnectionFailed);
                    return;
                }

                var errorInfo = RDPHelper.GetErrorInfo(_status);
                SetErrorAuthenticationDialogMessage(string.Format(MsgResources.UnableToConnectToHostX, hostIp), errorInfo);
                return;
            }

            // Marking the connection first makes later IPC errors raise the unexpected-termination
            // callback through OnError.
            _connectedOnce = true;
            CreateSessionView();

            try
            {
                _session.StartUpdateProcess();
            }
            catch (RdpIpcException exception)
            {
                ShowErrorDialogForDisconnecting(exception, MsgResources.ConnectionFailed);
                return;
            }

            // Focus moves into the session before hosts are told it is connected.
            Window?.MakeFirstResponder(this);

            OnDidConnect?.Invoke();

            SmartReconnecting = false;
            Reconnecting = false;

            // A smart reconnect requested while this one was running runs now, with the latest
            // frame size.
            if (_willReconnect)
            {
                _willReconnect = false;
                SmartReconnect();
            }

            DisableInitialSmartReconnect = false;
        }

        /// <summary>
        /// Fills the set of characters that still go as scan codes when Unicode input is on;
        /// KeyDown and KeyUp test only the first character of an event against it.
        /// </summary>
        private void AdjustUnicodeKeys()
        {
            _unicodeKeys.Add('\u007F');
            _unicodeKeys.Add('\uF702');
            _unicodeKeys.Add('\uF700');
            _unicodeKeys.Add('\uF703');
            _unicodeKeys.Add('\uF701');
            _unicodeKeys.Add('\uF746');
            _unicodeKeys.Add('\uF729');
            _unicodeKeys.Add('\uF72C');
            _unicodeKeys.Add('\uF728');
            _unicodeKeys.Add('\uF72B');
            _unicodeKeys.Add('\uF72D');
            _unicodeKeys.Add('\uF739');
            _unicodeKeys.Add('\u0003');
            _unicodeKeys.Add('\t');
            _unicodeKeys.Add('\r');
            _unicodeKeys.Add('\u001B');
            _unicodeKeys.Add('\uF704');
            _unicodeKeys.Add('\uF705');
            _unicodeKeys.Add('\uF706');
            _unicodeKeys.Add('\uF707');
            _unicodeKeys.Add('\uF708');
            _unicodeKeys.Add('\uF709');
            _unicodeKeys.Add('\uF70A');
            _unicodeKeys.Add('\uF70B');
            _unicodeKeys.Add('\uF70C');
            _unicodeKeys.Add('\uF70D');
            _unicodeKeys.Add('\uF70E');
            _unicodeKeys.Add('\uF70F');
            _unicodeKeys.Add('\uF710');
            _unicodeKeys.Add('\uF711');
            _unicodeKeys.Add('\uF712');
        }

        /// <summary>
        /// Turns a point in session-view pixels into session coordinates. On Retina the point and
        /// view size are first multiplied by the scale, and without a scroll view a session larger
        /// than the view scales the point proportionally: at scale 1, x = 640 in a 1280-wide view
        /// over a 2560-wide session gives 1280.
        /// </summary>
        private CGPoint GetSessionPoint(int x, int y)
        {
            // No session view yet means no mapping; callers receive the origin.
            if (_superview == null)
                return CGPoint.Empty;

            int sessionWidth, sessionHeight;
            try
            {
                sessionWidth = _session.Width;
                sessionHeight = _session.Height;
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
                return CGPoint.Empty;
            }

            nfloat viewWidth = _superview.Frame.Width;
            nfloat viewHeight = _superview.Frame.Height;
            if (_rdpSettings.OptimizeForRetinaDisplays)
            {
                x = (int)(x * _retinaDisplayScale);
                y = (int)(y * _retinaDisplayScale);
                viewWidth *= _retinaDisplayScale;
                viewHeight *= _retinaDisplayScale;
            }

            int scaledX = x;
            if (_scrollView == null && sessionWidth > viewWidth)
                scaledX = (int)((x * sessionWidth) / viewWidth);

            int scaledY = y;
            if (_scrollView == null && sessionHeight > viewHeight)
                scaledY = (int)((y * sessionHeight) / viewHeight);

            return new CGPoint(scaledX, scaledY);
        }

        private void SetErrorAuthenticationDialogMessage()
        {
            SetErrorAuthenticationDialogMessage(null, null);
        }

        /// <summary>
        /// Removes the session view before notifying, so hosts see an empty view when they show the
        /// message.
        /// </summary>
        private void SetErrorAuthenticationDialogMessage(string message, string info)
        {
            ClearBackground();
            OnDidDisconnect?.Invoke(message, info);
        }

        /// <summary>
        /// OnWillConnect fires before the worker starts so hosts can update their state before the
        /// background attempt begins.
        /// </summary>
        private void WorkerStartup()
        {
            OnWillConnect?.Invoke();
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// When a program is configured, starts a timer that fires once after AfterLoginDelay
        /// milliseconds; if still connected it sends an extended modifier chord with 0x13, waits
        /// 250 ms, sends a 0x1D chord with 0x1E, types the program text as Unicode, waits 100 ms
        /// and presses 0x1C.
        /// </summary>
        private void AutomateLoginAfterAppStart()
        {
            if (string.IsNullOrEmpty(AfterLoginProgram))
                return;

            var timer = new System.Timers.Timer(AfterLoginDelay);
            timer.Elapsed += (sender, args) =>
            {
                // Stopped at once so the sequence runs only one time.
                timer.Stop();
                if (!Connected)
                    return;

                SendExtendedModifierKey(0x5B, 0x13);
                Kernel.UIService.Sleep(250);
                SendExtendedModifierKey(0x1D, 0x1E);
                SendText(AfterLoginProgram);
                Kernel.UIService.Sleep(100);
                SendKeyPress(0x1C, 0);
            };
            timer.Start();
        }

        /// <summary>
        /// On ISO keyboards the section and grave key codes are swapped in both directions; every
        /// other key and every ANSI keyboard passes through unchanged.
        /// </summary>
        private uint ApplyKeyboardTypeMapping(uint keyCode)
        {
            if (OptionManager.Options.KeyboardType == KeyboardType.ISO)
            {
                if (keyCode == RDPConstants.APPLE_VK_ISO_Section)
                    return RDPConstants.APPLE_VK_ANSI_Grave;
                if (keyCode == RDPConstants.APPLE_VK_ANSI_Grave)
                    return RDPConstants.APPLE_VK_ISO_Section;
            }

            return keyCode;
        }

        /// <summary>
        /// Returns the first enabled shortcut whose local key code matches and whose local mask
        /// equals the given flags exactly, so extra held modifiers prevent a match; null when there
        /// is no shortcut list or no match.
        /// </summary>
        private MappedShortcut GetMappedShortcut(uint keyCode, NSEventModifierMask modifierFlags)
        {
            if (OptionManager.Options.RDPMappedShortcutsArray != null)
                return OptionManager.Options.RDPMappedShortcutsArray.FirstOrDefault(shortcut => shortcut.Enabled && shortcut.LocalKeyCode == keyCode && (int)modifierFlags == (int)shortcut.LocalMasks);

            return null;
        }

        /// <summary>
        /// An Azure role name wins and is joined with the instance ID, so role WebRole and instance
        /// _IN_0 give WebRole_IN_0; otherwise the raw load balance info is used, or an empty
        /// string.
        /// </summary>
        private string GetRoleNameInstanceString(Connection connection)
        {
            var loadBalanceInfo = string.Empty;
            if (!string.IsNullOrEmpty(connection.RDP.AzureRoleName))
                loadBalanceInfo = string.Format(AzureLoadBalanceInfoFormat, connection.RDP.AzureRoleName, connection.RDP.AzureInstanceID);
            else if (!string.IsNullOrEmpty(connection.RDP.LoadBalanceInfo))
                loadBalanceInfo = connection.RDP.LoadBalanceInfo;

            return loadBalanceInfo;
        }

        /// <summary>
        /// Logs the exception and reports it with the given message, using an empty message when
        /// none is given.
        /// </summary>
        private void ShowErrorDialogForDisconnecting(RdpIpcException exception, string infoText = null)
        {
            LogManager.LogError(exception);
            SetErrorAuthenticationDialogMessage(StringUtils.NullToEmpty(infoText), exception.Message);
        }

        /// <summary>
        /// Errors before the first successful connection are only logged; after it, the
        /// unexpected-termination callback tells the host the session is gone.
        /// </summary>
        private void OnError(RdpIpcException e)
        {
            LogManager.LogError(e);
            if (_connectedOnce)
                _rdpSettings.OnUnexpectedTermination?.Invoke();
        }

        /// <summary>
        /// Sends a remapped key chord: first releases the Windows, Shift, Control and Alt codes so
        /// physically held modifiers do not combine with it, then presses the shortcut's remote
        /// modifiers, taps the remote key and releases the modifiers in the same order they were
        /// pressed.
        /// </summary>
        private void ProcessMappedShortcut(MappedShortcut mappedShortcut)
        {
            uint scanCode = NativeRdp.GetScanCodeFromVK(NativeRdp.GetVKFromKeyCode((uint)(mappedShortcut.RemoteKeyCode + 8), RDPConstants.KEYCODE_TYPE_APPLE), 4);
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x5B);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x2A);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x1D);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x38);

                bool commandMaskPresent = (mappedShortcut.RemoteMasks & (uint)NSEventModifierMask.CommandKeyMask) != 0;
                bool shiftMaskPresent = (mappedShortcut.RemoteMasks & (uint)NSEventModifierMask.ShiftKeyMask) != 0;
                bool ctrlMaskPresent = (mappedShortcut.RemoteMasks & (uint)NSEventModifierMask.ControlKeyMask) != 0;
                bool altMaskPresent = (mappedShortcut.RemoteMasks & (uint)NSEventModifierMask.AlternateKeyMask) != 0;
                if (commandMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, 0x5b); }
                if (shiftMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x2A); }
                if (ctrlMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x1D); }
                if (altMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, 0x38); }
                int codeType = RDPConstants.KBD_FLAGS_DOWN;
                int codeType2 = RDPConstants.KBD_FLAGS_RELEASE;

                // Keys listed in ExtendedKeyCodes get the extended flag on both their down and
                // release events.
                if (ExtendedKeyCodes.Contains(mappedShortcut.RemoteKeyCode))
                {
                    codeType |= RDPConstants.KBD_FLAGS_EXTENDED;
                    codeType2 |= RDPConstants.KBD_FLAGS_EXTENDED;
                }

                _session.SendKeyboardInput(codeType, scanCode);
                _session.SendKeyboardInput(codeType2, scanCode);

                if (commandMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, 0x5b); }
                if (shiftMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x2A); }
                if (ctrlMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x1D); }
                if (altMaskPresent) { _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x38); }
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// Returns the ANSI keyboard type unless the vendor is 0x05ac and the subtype lies within
        /// 0x0200 to 0x026A, in which case it indexes the table by the offset, so subtype 0x0205
        /// reads entry 5.
        /// </summary>
        private int RetrieveTableContentIndex(int type, int subtype)
        {
            int keyboardType = RDPConstants.APPLE_KEYBOARD_TYPE_ANSI;

            if (type != 0x05ac)
                return keyboardType;

            if (subtype < 0x0200 || subtype > 0x026A)
                return keyboardType;

            keyboardType = RDPConstants.APPLE_KEYBOARDS[subtype - 0x0200];

            return keyboardType;
        }

        /// <summary>
        /// Creates a new session and copies every setting onto it. It returns false with no
        /// exception when the view was closed meanwhile or the session did not launch, and false
        /// with the exception when an IPC call fails during the copy.
        /// </summary>
        private bool TryConnectRdpSession(out RdpIpcException exception)
        {
            exception = null;

            // The application-window integration mode uses the sandboxed session with an optional
            // application path override; every other mode uses the in-process session type.
            _session = _shellIntegrationMode != ApplicationIntegrationMode.ApplicationWindow
                       ? (IRDPSession)new RDPSession()
                       : new SandboxedRDPSession(Kernel.OptionService.RDPApplicationPathOverride);

            if (_closed)
            {
                CloseSession();
                return false;
            }

            if (!_session.Launched)
            {
                LogManager.LogSilentError("Session wasn't initialized.", true);
                return false;
            }

            // The old observer is removed first so repeated attempts do not stack observers; the
            // new one releases modifiers when the application loses focus.
            if (_observerDidResignActive != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(_observerDidResignActive);
                _observerDidResignActive = null;
            }

            _observerDidResignActive = NSNotificationCenter.DefaultCenter.AddObserver(Application.DidResignActiveNotification, FreeRDPSessionLostFocus);

            _session.OnUnexpectedTermination = _rdpSettings.OnUnexpectedTermination;
            _session.OnError = _rdpSettings.OnError;
            _session.OnConnectionLost = ConnectionLostHandler;
            _session.OnJumpMessageReceived = JumpMessageReceived;
            _session.OnDisconnectionCompleted = FreeRDPSessionDisconnected;

            _session.OnRegionUpdated = UpdateRegionHandler;
            _session.OnDesktopSizeChanged = DesktopSizeChangedHandler;
            _session.OnServerClipboard = ServerClipboardChanged;
            _session.OnVerifyX509Certificate = VerifyX509CertificateCallback;

            _session.OnAuthentication = Authenticate;
            _session.OnGatewayAuthentication = GatewayAuthenticationCallback;

            try
            {
                _session.Host = _rdpSettings.Host;
                _session.Host = _rdpSettings.Host;
                _session.Port = _rdpSettings.Port;
                _session.Username = _rdpSettings.Username;
                _session.Domain = _rdpSettings.Domain;
                _session.Password = _rdpSettings.Password;

                _session.IsJumpHost = _rdpSettings.IsJumpHost;

                // The scale is read on the UI thread because it comes from the window's screen; on
                // Retina the desktop scale becomes the factor times 100 and the size is
                // multiplied, so 1440 x 900 at scale 2 requests 2880 x 1800 with scale 200.
                _retinaDisplayScale = _rdpSettings.OptimizeForRetinaDisplays
                                          ? ThreadManager.InvokeAndReturn<nfloat>(GetRetinaDisplayScale, false, false)
                                          : 1;
                _session.DesktopScaleFactor = _rdpSettings.OptimizeForRetinaDisplays
                                                  ? (int)(_retinaDisplayScale * 100)
                                                  : _rdpSettings.DesktopScaleFactor;
                _session.DeviceScaleFactor = _rdpSettings.DeviceScaleFactor;
                _session.Width = _rdpSettings.OptimizeForRetinaDisplays ? (int)(_rdpSettings.Width * _retinaDisplayScale) : _rdpSettings.Width;
                _session.Height = _rdpSettings.OptimizeForRetinaDisplays ? (int)(_rdpSettings.Height * _retinaDisplayScale) : _rdpSettings.Height;
                _session.SmartSizing = _rdpSettings.SmartSizing;
                _session.ColorDepth = _rdpSettings.ColorDepth;

                _session.RestrictedAdminMode = _rdpSettings.RestrictedAdminMode;
                _session.ConsoleMode = _rdpSettings.ConsoleMode;
                _session.LoadBalanceInfo = _rdpSettings.LoadBalanceInfo;
                _session.CodecLevel = _rdpSettings.CodecLevel;

                _session.RedirectClipboard = _rdpSettings.RedirectClipboard;

                _session.RedirectAllDrives = _rdpSettings.RedirectAllDrives;
                _session.RedirectHomeDrive = _rdpSettings.RedirectHomeDrive;
                _session.RedirectPrinters = _rdpSettings.RedirectPrinters;
                _session.RedirectSmartcards = _rdpSettings.RedirectSmartcards;

                _session.AlternateShell = _rdpSettings.AlternateShell;
                _session.ShellWorkingDirectory = _rdpSettings.ShellWorkingDirectory;

                if (_rdpSettings.RedirectedDrivesMac != null)
                {
                    foreach (var path in _rdpSettings.RedirectedDrivesMac)
                    {
                        // Drives are named after the last path segment, so /Users/me/Projects
                        // becomes Projects, while a blank path or the root / is named Macintosh
                        // HD.
                        var name = !string.IsNullOrWhiteSpace(path) && path != "/" ? path.Split('/').Last() : "Macintosh HD";
                        _session.AddRedirectedDrive(name, path);
                    }
                }

                _session.RedirectAudio = _rdpSettings.RedirectAudio;
                _session.RedirectCapture = _rdpSettings.RedirectCapture;

                if (!string.IsNullOrEmpty(_rdpSettings.PreConnectionBlob))
                {
                    _session.PreConnectionBlob = _rdpSettings.PreConnectionBlob;
                }

                if (!string.IsNullOrEmpty(_rdpSettings.GatewayHostname))
                {
                    _session.GatewayHostname = _rdpSettings.GatewayHostname;
                    _session.GatewayPort = _rdpSettings.GatewayPort;
                    _session.GatewayUsername = _rdpSettings.GatewayUsername;
                    _session.GatewayPassword = _rdpSettings.GatewayPassword;
                    _session.GatewayDomain = _rdpSettings.GatewayDomain;
                    _session.GatewayBypassLocal = _rdpSettings.GatewayBypassLocal;
                    _session.GatewayHttpTransport = _rdpSettings.GatewayHttpTransport;
                    _session.GatewayRPCTransport = _rdpSettings.GatewayRPCTransport;
                }

                _session.UseNLA = _rdpSettings.UseNLA;
                _session.UseTLS = _rdpSettings.UseTLS;
                _session.KeyboardLayout = _rdpSettings.KeyboardLayout;

                //logging
                _session.LogFilePath = _rdpSettings.LogFilePath;
                _session.LogFileName = _rdpSettings.LogFileName;

                _session.DisableWallpaper = _rdpSettings.DisableWallpaper;
                _session.AllowFontSmoothing = _rdpSettings.FontSmoothing;
                _session.AllowDesktopComposition = _rdpSettings.DesktopComposition;
                // The settings store a disable flag, but the session takes an enabled flag, hence
                // the negation.
                _session.BitmapCacheEnabled = !_rdpSettings.DisableBitmapCache;
                _session.DisableFullWindowDrag = _rdpSettings.DisableFullWindowDrag;
                _session.DisableMenuAnims = _rdpSettings.DisableMenuAnims;
                _session.DisableThemes = _rdpSettings.DisableThemes;

                _session.OnNewCursor = OnCursorCreate;
                _session.OnFreeCursor = OnCursorFree;
                _session.OnSetCursor = OnCursorSet;
                _session.OnDefaultCursor = OnCursorDefault;
            }
            catch (RdpIpcException e)
            {
                exception = e;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Session callback for login credentials: shows a prompt sheet on the UI thread, prefilled
        /// with the current user name and domain. Only OK writes the entered values to the ref
        /// parameters and to _rdpSettings so a later reconnect reuses them; the result depends on
        /// the UI invocation finishing before it returns.
        /// </summary>
        private bool Authenticate(ref string username, ref string password, ref string domain)
        {
            var valid = false;
            var promptUsername = username;
            var promptDomain = domain;
            var promptPassword = string.Empty;
            ThreadManager.Invoke(() =>
            {
                string hostIp;
                try
                {
                    // If the host cannot be read the prompt is skipped and the method returns
                    // false.
                    hostIp = _session.Host;
                }
                catch (RdpIpcException exception)
                {
                    OnError(exception);
                    return;
                }

                var controller = new RDPCredentialPromptViewController(hostIp);
                controller.Username = promptUsername;
                controller.Domain = promptDomain;
                controller.ServerExplanation = string.Format(MsgResources.PleaseEnterYourCredentialsForX, hostIp);
                controller.Title = null;
                if (DialogHelper.RunSheetForController(controller, Window) == System.Windows.Forms.DialogResult.OK)
                {
                    promptUsername = controller.Username ?? string.Empty;
                    promptPassword = controller.Password ?? string.Empty;
                    promptDomain = controller.Domain ?? string.Empty;
                    valid = true;
                }
            }, false, false);
            if (valid)
            {
                username = promptUsername;
                domain = promptDomain;
                password = promptPassword;
                _rdpSettings.Username = username;
                _rdpSettings.Domain = domain;
                _rdpSettings.Password = password;
            }
            return valid;
        }

        /// <summary>
        /// Same flow as Authenticate, but entered values are stored as the gateway credentials.
        /// </summary>
        private bool GatewayAuthenticationCallback(ref string username, ref string password, ref string domain)
        {
            var valid = false;
            var promptUsername = username;
            var promptDomain = domain;
            var promptPassword = string.Empty;

            ThreadManager.Invoke(() =>
            {
                string hostIp;
                try
                {
                    hostIp = _session.Host;
                }
                catch (RdpIpcException exception)
                {
                    OnError(exception);
                    return;
                }

                var controller = new RDPCredentialPromptViewController(hostIp);
                controller.Username = promptUsername;
                controller.Domain = promptDomain;
                controller.ServerExplanation = string.Format(MsgResources.PleaseEnterYourCredentialsForX, hostIp);
                controller.Title = null;
                if (DialogHelper.RunSheetForController(controller, Window) == System.Windows.Forms.DialogResult.OK)
                {
                    promptUsername = controller.Username ?? string.Empty;
                    promptPassword = controller.Password ?? string.Empty;
                    promptDomain = controller.Domain ?? string.Empty;
                    valid = true;
                }
            }, false, false);

            if (valid)
            {
                username = promptUsername;
                domain = promptDomain;
                password = promptPassword;
                _rdpSettings.GatewayUsername = username;
                _rdpSettings.GatewayDomain = domain;
                _rdpSettings.GatewayPassword = password;
            }

            return valid;
        }

        /// <summary>
        /// Hands the channel message to JumpManager on the UI thread with this view as the client.
        /// </summary>
        private void JumpMessageReceived(string channelName, string message)
        {
            ThreadManager.Invoke(() => JumpManager.OnJumpMessageReceived(this, channelName, message), false, false);
        }

        /// <summary>
        /// Sends local pasteboard text to the server with its UTF-8 byte length; nothing is sent
        /// after release or for the one change caused by a server clipboard write, and null text
        /// goes as an empty string.
        /// </summary>
        private void HandlePasteboardCopyRequest(string pString)
        {
            if (Released)
                return;

            if (_silencePasteboardCopy)
            {
                _silencePasteboardCopy = false;
                return;
            }

            pString = StringUtils.NullToEmpty(pString);

            try
            {
                var dataLength = Encoding.UTF8.GetByteCount(pString);
                _session.SendClipboard(pString, dataLength);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        private void ConnectionLostHandler()
        {
            // Only flags the loss; FreeRDPSessionDisconnected decides what to do when the
            // disconnection completes.
            _connectionLost = true;
        }

        /// <summary>
        /// Clears the server cursor so ResetCursorRects falls back to the arrow.
        /// </summary>
        private void OnCursorDefault()
        {
            this._currentCursor = null;
            Kernel.UIService.Invoke(LayoutChanged);
        }

        /// <summary>
        /// The new size passed in is not used; LoadRDPSettings reads the size back from the session
        /// on the UI thread. Nothing happens when the session is no longer connected.
        /// </summary>
        private void DesktopSizeChangedHandler(int width, int height)
        {
            try
            {
                if (!_session.Connected)
                    return;
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
                return;
            }

            ThreadManager.Invoke(LoadRDPSettings, false, false);
        }

        /// <summary>
        /// Removes the cursor and returns its raw data pointer to the session; an unknown ID
        /// returns IntPtr.Zero.
        /// </summary>
        private IntPtr OnCursorFree(uint cursorId)
        {
            if (!_cursors.ContainsKey(cursorId))
                return IntPtr.Zero;

            var cursor = _cursors[cursorId];
            _cursors.Remove(cursorId);
            return cursor.data;
        }

        /// <summary>
        /// Clears the Windows key mapping state and, when connected, releases the Shift, right
        /// Shift code 0x36, Alt and Control codes on the server.
        /// </summary>
        private void ResetModifierKeys()
        {
            _mapWindowsKeyToRemoteKey = false;
            _pressedWindowsKey = false;
            if (Connected)
            {
                try
                {
                    _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x2A);
                    _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x36);
                    _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x38);
                    _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, 0x1D);
                }
                catch (RdpIpcException exception)
                {
                    OnError(exception);
                }
            }
        }

        /// <summary>
        /// Builds an NSCursor from the server's RGBA bitmap on the UI thread: 8 bits per sample, 4
        /// samples with alpha, width * 4 bytes per row. On Retina the image size and hotspot are
        /// divided by the scale, so a 64 x 64 cursor with hotspot (10, 10) at scale 2 shows as 32 x
        /// 32 with hotspot (5, 5).
        /// </summary>
        private void OnCursorCreate(uint cursorId, IntPtr cursorData, int xPos, int yPos, int width, int height, int hotX, int hotY)
        {
            Kernel.UIService.Invoke(() =>
            {
                var handle = GCHandle.Alloc(cursorData, GCHandleType.Pinned);
                var bitmap = new NSBitmapImageRep(handle.AddrOfPinnedObject(), width, height, 8, 4, true, false, (string)NSColorSpace.DeviceRGB, 0, width * 4, 0);
                var cursorSize = bitmap.Size;
                float actualHotX = hotX;
                float actualHotY = hotY;
                if (_rdpSettings.OptimizeForRetinaDisplays)
                {
                    cursorSize = new CGSize(cursorSize.Width / _retinaDisplayScale, cursorSize.Height / _retinaDisplayScale);
                    actualHotX = hotX / (float)_retinaDisplayScale;
                    actualHotY = hotY / (float)_retinaDisplayScale;
                }

                handle.Free();
                var image = new NSImage(cursorSize);
                image.AddRepresentation(bitmap);
                var rdpCursor = new RDPCursor
                {
                    id = cursorId,
                    data = cursorData,
                    cursor = new NSCursor(image, new CGPoint(actualHotX, actualHotY))
                };
                // Dictionary.Add throws if the same cursor ID is created twice without a free in
                // between.
                _cursors.Add(cursorId, rdpCursor);
            });
        }

        /// <summary>
        /// Passes each updated rectangle to the renderer and marks the view for redraw on the UI
        /// thread. The field is copied to a local so the null check and both calls use the same
        /// renderer even if it is replaced meanwhile.
        /// </summary>
        private void UpdateRegionHandler(int x, int y, int width, int height)
        {
            try
            {
                if (!_session.Connected)
                    return;
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
                return;
            }

            var renderView = _renderView;
            if (renderView != null)
            {
                renderView.RegionUpdated(new CGRect(x, y, width, height));
                if (renderView is NSView sessionView)
                    Kernel.UIService.Invoke(() => sessionView.NeedsDisplay = true);
            }
        }

        /// <summary>
        /// Writes server clipboard text to the general pasteboard on the UI thread; empty data is
        /// ignored. The silence flag is set before the write so the resulting local change is not
        /// echoed back.
        /// </summary>
        private void ServerClipboardChanged(string data)
        {
            if (string.IsNullOrEmpty(data))
                return;

            ThreadManager.Invoke(() =>
                                 {
                                     _silencePasteboardCopy = true;
                                     var pasteboard = NSPasteboard.GeneralPasteboard;
                                     pasteboard.ClearContents();
                                     pasteboard.SetStringForType(data, (string)NSPasteboard.NSStringType);
                                 }, false, false);
        }

        /// <summary>
        /// An unknown ID resets to the default cursor without invalidating the cursor rects, so the
        /// change shows at the next layout; a known ID invalidates them at once.
        /// </summary>
        private void OnCursorSet(uint cursorId)
        {
            if (!_cursors.ContainsKey(cursorId))
            {
                this._currentCursor = null;
                return;
            }

            this._currentCursor = _cursors[cursorId].cursor;
            Kernel.UIService.Invoke(LayoutChanged);
        }

        /// <summary>
        /// Certificate decision for the session: 1 accepts and 0 rejects. No verification accepts
        /// everything; otherwise a system SSL trust check for the host accepts Proceed or
        /// Unspecified, the Warn level asks the user, and any other level rejects.
        /// </summary>
        private int VerifyX509CertificateCallback(string certificateData, string hostname, int port, uint verificationStatus)
        {
            if (_session == null)
                return 0;

            var certLevel = _authenticationLevel == AuthentificationLevel.Configure ? OptionManager.Options.RDPAuthenticationLevel : _authenticationLevel;
            if (certLevel == AuthentificationLevel.NoVerification)
                return 1;

            var x509 = new X509Certificate(NSData.FromString(certificateData).ToArray());

            string host;
            try
            {
                host = _session.Host;
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
                return 0;
            }

            // The SSL policy checks the certificate against the host name the session is
            // connecting to.
            var policy = SecPolicy.CreateSslPolicy(true, host);

            var secTrust = new SecTrust(x509, policy);

            var result = secTrust.Evaluate();

            if (result == SecTrustResult.Proceed || result == SecTrustResult.Unspecified)
                return 1;

            if (certLevel == AuthentificationLevel.Warn)
            {
                // Leaves full screen first, presumably blocking until the window is out of it, so
                // the trust panel can be seen.
                SilenceForegroundSessionWindow();

                if (_manuallyCheckedHostnames.Contains(host))
                    return 1;

                var status = 0;
                ThreadManager.Invoke(() =>
                {
                    var trustPanel = CertificateTrustPanel.SharedCertificateTrustPanel;
                    trustPanel.AlternateButtonTitle = UIResources.butCancel;
                    // The panel's status is returned as is, and a status of 1 also remembers the
                    // host for later checks.
                    status = trustPanel.RunModal(secTrust.Handle, string.Format(UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, host));

                    if (status == 1)
                        _manuallyCheckedHostnames.Add(host);
                }, false, false);

                return status;
            }

            return 0;
        }

        /// <summary>
        /// Builds the view hierarchy after a successful connection. Without smart sizing the
        /// session view keeps the full requested size inside a scroll view that centers smaller
        /// content; with smart sizing it is added directly and resized to fit. It then sets up
        /// tracking, initializes the renderer with the session buffer, starts after-login
        /// automation, begins clipboard forwarding and flashes Num Lock once if asked.
        /// </summary>
        private void CreateSessionView()
        {
            var sessionView = _renderView as NSView;
            if (sessionView == null)
            {
                return;
            }

            try
            {
                if (!_session.SmartSizing)
                {
                    // Not smart sizing: the session view keeps the requested desktop size and the
                    // scroll view shows whatever does not fit.
                    sessionView.Frame = new CGRect(0, 0, _rdpSettings.Width, _rdpSettings.Height);

                    _scrollView = new DaldevelScrollView
                    {
                        AutohidesScrollers = true,
                        HasHorizontalScroller = true,
                        HasVerticalScroller = true,
                        ScrollerStyle = NSScrollerStyle.Legacy,
                        DisableScrollWheel = true
                    };
                    _scrollView.ContentView = new ScrollViewCenterClipView(_scrollView.Frame)
                    {
                        BackgroundColor = BackgroundColour
                    };
                    _scrollView.Frame = new CGRect(0, 0, Frame.Width, Frame.Height);
                    _scrollView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    _scrollView.BorderType = NSBorderType.NoBorder;

                    // _superview records which view was added so ClearBackground and mouse mapping
                    // use the same one.
                    _superview = _scrollView;
                    AddSubview(_superview);
                    _scrollView.ContentView.DocumentView = sessionView;
                }
                else
                {
                    sessionView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin |
                                                   NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
                    _superview = sessionView;
                    AddSubview(_superview);
                    SmartResize();
                }

                UpdateTrackingArea();

                int width = _session.Width;
                int height = _session.Height;
                // Size is read here, while renderer initialization is done on the UI thread.
                ThreadManager.Invoke(() =>
                {
                    var renderView = _renderView;
                    renderView?.Initialize(_session.MemoryBuffer, width, height);
                }, false, false);

                AutomateLoginAfterAppStart();
                PasteboardHelper.RegisterCallback(HandlePasteboardCopyRequest);

                if (_sendNumLockAfterConnect)
                {
                    FlashNumLockKey();
                    _sendNumLockAfterConnect = false;
                }
            }
            catch (RdpIpcException exception)
            {
                ShowErrorDialogForDisconnecting(exception, MsgResources.ConnectionFailed);
            }
        }

        /// <summary>
        /// Removes the session view or scroll view from this view on the UI thread; nothing to do
        /// before a connection built one.
        /// </summary>
        private void ClearBackground()
        {
            if (_superview != null)
                Kernel.UIService.Invoke(() => _superview.RemoveFromSuperview());
        }

        /// <summary>
        /// Wraps one key press inside an extended press and release of the given modifier code.
        /// </summary>
        private void SendExtendedModifierKey(uint modifierScanCode, uint scanCode)
        {
            try
            {
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, modifierScanCode);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, scanCode);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, scanCode);
                _session.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, modifierScanCode);
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
            }
        }

        /// <summary>
        /// Maps a window location to session coordinates and sends it: the point is made relative
        /// to the session area, the scroll offset is added, and Y is flipped against the session
        /// view's height because AppKit's origin is at the bottom left. Points outside the session
        /// view are dropped, as is everything while disconnected, read-only or before a view
        /// exists.
        /// </summary>
        private void SendMouseEvent(int flags, int x, int y)
        {
            if (!Connected || IsReadOnly)
                return;

            if (_superview == null)
                return;

            NSView relativeToView = _superview;
            // For the scroll view, conversion uses the clip view, whose origin follows the
            // centering applied by ScrollViewCenterClipView.
            if (relativeToView == _scrollView)
                relativeToView = _scrollView.ContentView;

            var convertedRect = relativeToView.ConvertRectToView(relativeToView.Bounds, null);

            if (_renderView is NSView sessionView)
            {
                int sessionX = (int)(x - convertedRect.X + ScrollViewHorizontalOffset);
                int sessionY = (int)(sessionView.Frame.Height - (y - convertedRect.Y + ScrollViewVerticalOffset));
                if (!sessionView.Bounds.Contains(sessionX, sessionY))
                {
                    return;
                }

                var sessionPoint = GetSessionPoint(sessionX, sessionY);

                try
                {
                    _session.SendMouseInput(flags, Convert.ToInt32((double)sessionPoint.X), Convert.ToInt32((double)sessionPoint.Y));
                }
                catch (RdpIpcException exception)
                {
                    OnError(exception);
                }
            }
        }

        /// <summary>
        /// Stores the local modifier mask in the field for the chosen remote modifier; any other
        /// remote value leaves every mapping unchanged.
        /// </summary>
        private void SetModifierKeyMapping(NSEventModifierMask localKeyMask, RDPKeyMask remoteKeyMask)
        {
            switch (remoteKeyMask)
            {
                case RDPKeyMask.AlternateKeyMask:
                    _modifierKeyAlternateMapping = localKeyMask;
                    break;
                case RDPKeyMask.ControlKeyMask:
                    _modifierKeyControlMapping = localKeyMask;
                    break;
                case RDPKeyMask.CommandKeyMask:
                    _modifierKeyCommandMapping = localKeyMask;
                    break;
                case RDPKeyMask.ShiftKeyMask:
                    _modifierKeyShiftMapping = localKeyMask;
                    break;
            }
        }

        /// <summary>
        /// When in full screen, asks the host to leave it, then polls the window controller every
        /// 20 ms on the calling thread until it reports that full screen has ended; without an
        /// undocked container controller it returns at once.
        /// </summary>
        private void SilenceForegroundSessionWindow()
        {
            if (FullScreen)
            {
                FullScreen = false;

                UndockedContainerWindowController controller = null;
                ThreadManager.Invoke(() =>
                {
                    if (Window != null)
                        controller = Window.WindowController as UndockedContainerWindowController;
                }, false, false);
                if (controller != null)
                    while (controller.FullScreen)
                        Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Ignores other windows. The follow-up runs 500 ms later on a task continuation, so
        /// IsTogglingFullscreen is cleared off the UI thread, while SmartReconnect is sent back to
        /// the UI thread.
        /// </summary>
        private void WindowDidChangeFullscreenObserver(NSNotification notification)
        {
            if (notification.Object != this.Window)
                return;

            var uiTask = Task.Delay(500).ContinueWith(task =>
                                  {
                                      IsTogglingFullscreen = false;

                                      if (ShouldSmartReconnectAfterFullScreenToggle)
                                      {
                                          ThreadManager.Invoke(SmartReconnect, false, false);
                                      }
                                  });
        }

        /// <summary>
        /// Ignores notifications for other windows.
        /// </summary>
        private void WindowWillChangeFullscreenObserver(NSNotification notification)
        {
            if (notification.Object != this.Window)
                return;

            IsTogglingFullscreen = true;
        }

        private void FreeRDPSessionLostFocus(NSNotification args)
        {
            ResetModifierKeys();
        }

        /// <summary>
        /// Called by the session when disconnection completes. A lost link is reported to the host
        /// through the unexpected-termination callback instead of closing the session; a normal
        /// disconnect closes it and detaches the callbacks.
        /// </summary>
        private void FreeRDPSessionDisconnected()
        {
            _connectedOnce = false;
            if (_connectionLost)
            {
                _connectionLost = false;
                _rdpSettings.OnUnexpectedTermination?.Invoke();
            }
            else
            {
                CloseSession();
            }
        }

        private nfloat GetRetinaDisplayScale()
        {
            // Falls back to 1 when the view has no window or screen yet.
            return Window?.Screen?.BackingScaleFactor ?? 1.0f;
        }

        private void LayoutChanged()
        {
            if (Window != null) Window.InvalidateCursorRectsForView(this);
        }

        /// <summary>
        /// Reads the new desktop size from the session, then reinitializes the renderer with the
        /// session buffer at that size and resizes the renderer's frame to match.
        /// </summary>
        private void LoadRDPSettings()
        {
            int width, height;
            try
            {
                width = _session.Width;
                height = _session.Height;
            }
            catch (RdpIpcException exception)
            {
                OnError(exception);
                return;
            }

            var renderView = this._renderView;
            if (renderView != null)
            {
                renderView.Initialize(_session.MemoryBuffer, width, height);
                renderView.SetFrameSize(new CGSize(width, height));
            }
        }

        /// <summary>
        /// Clip view that centers a document smaller than the visible area instead of pinning it to
        /// the origin.
        /// </summary>
        private class ScrollViewCenterClipView : NSClipView
        {
            public ScrollViewCenterClipView(CGRect frameRect) : base(frameRect)
            {
            }

            public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
            {
                var constrainedBounds = base.ConstrainBoundsRect(proposedBounds);
                if (DocumentView == null)
                    return constrainedBounds;

                var documentFrame = DocumentView.Frame;
                // When the visible width is at least the document width, the origin goes negative
                // by half the spare space: width 1600 over a 1280 document gives X = round(320 /
                // -2) = -160; the same holds for height. Larger documents keep the standard
                // constrained origin so they scroll normally.
                if (proposedBounds.Width >= documentFrame.Width)
                    constrainedBounds.X = (nfloat)Math.Round((proposedBounds.Width - documentFrame.Width) / -2);

                if (proposedBounds.Height >= documentFrame.Height)
                    constrainedBounds.Y = (nfloat)Math.Round((proposedBounds.Height - documentFrame.Height) / -2);

                return constrainedBounds;
            }
        }
    }
}
