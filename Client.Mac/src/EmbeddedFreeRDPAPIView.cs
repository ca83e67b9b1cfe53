/*
 * Hosts one remote desktop session inside an AppKit view and forwards local keyboard, mouse and
 * clipboard input to it. Setup turns a connection and the global options into m_rdpSettings.
 * Connect starts a background worker that creates the IRDPSession, copies those settings into it
 * and connects. The completion handler then builds the display (a scroll view, or the bare
 * renderer under smart sizing), starts updates and raises OnDidConnect, or reports failure through
 * OnDidDisconnect. Session callbacks redraw regions, swap cursors, sync the clipboard, verify
 * certificates and prompt for credentials. Disconnecting, CloseSession and Release tear everything
 * down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Client;
using Client.Controls;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteConnections;
using Security;
using Tie.Rdp;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    public partial class EmbeddedFreeRDPAPIView : RDMBaseView, IJumpClient
    {
        public delegate void DidConnectHandler();
        /// <summary>
        /// Raised only from the connect worker's completion handler. By then the screen is built,
        /// updates have started and the view has asked to become first responder. Failed or
        /// cancelled attempts never raise it.
        /// </summary>
        public event DidConnectHandler OnDidConnect = null;

        public delegate void DidDisconnectHandler(String message, String info);
        /// <summary>
        /// Raised by Error, which also removes the display view. Both strings are null when the
        /// parameterless Error overload is used, for example when the session process did not
        /// launch or the server reported an authentication failure.
        /// </summary>
        public event DidDisconnectHandler OnDidDisconnect = null;

        public delegate void WillConnectHandler();
        /// <summary>
        /// Raised by StartConnectWorkerTask just before each worker run. The automatic retry with
        /// NLA flipped starts a second run, so one Connect call can raise this twice.
        /// </summary>
        public event WillConnectHandler OnWillConnect = null;

        /// <summary>
        /// Scan codes sent for keys that this view synthesizes itself. Callers add
        /// RDPConstants.KBD_FLAGS_EXTENDED where the remote key needs it, as with Delete and the
        /// Windows keys.
        /// </summary>
        private const uint ScanCodeTab = 15;
        private const uint ScanCodeR = 19;
        private const uint ScanCodeEnter = 28;
        private const uint ScanCodeLeftCtrl = 29;
        private const uint ScanCodeA = 30;
        private const uint ScanCodeLeftShift = 42;
        private const uint ScanCodeZ = 44;
        private const uint ScanCodeC = 46;
        private const uint ScanCodeRightShift = 54;
        private const uint ScanCodeLeftAlt = 56;
        private const uint ScanCodeCapsLock = 58;
        private const uint ScanCodeNumLock = 69;
        private const uint ScanCodeDelete = 83;
        private const uint ScanCodeLeftWin = 91;
        private const uint ScanCodeRightWin = 92;

        /// <summary>
        /// Set only by the RenderingEngine constructor. Connect passes it to SetRendererView on
        /// every attempt, so each reconnect gets a new renderer. The coder, handle and frame
        /// constructors leave it at its default.
        /// </summary>
        private readonly RenderingEngine m_renderingEngine;

        /// <summary>
        /// Copied from the connection in Setup. Default defers to the global RDP authentication
        /// option when OnVerifyX509Certificate decides how to treat a certificate that fails
        /// evaluation.
        /// </summary>
        private AuthentificationLevel m_authentificationLevel;

        /// <summary>
        /// Runs session creation and the blocking Connect off the UI thread. A new worker is built
        /// on each Connect call, and Reconnect does nothing while the current one is busy.
        /// </summary>
        private System.ComponentModel.BackgroundWorker m_connectWorkerTask;

        /// <summary>
        /// Set by CloseSession. CreateRdpSessionObject aborts when it finds this set, and the
        /// completion handler returns before reporting a host error. Reconnect, SmartReconnect and
        /// the NLA retry clear it before connecting again.
        /// </summary>
        private bool m_closingSession = false;
        /// <summary>
        /// True while the modifier mapped to Windows is held. KeyDown wraps other keys in a Windows
        /// press while it is set. FlagsChanged sends a lone Windows tap on release only if
        /// m_forceCtrlAlt was not set in between.
        /// </summary>
        private bool m_windowsKeyPressed = false;
        /// <summary>
        /// Set when another key is typed while the Windows-mapped modifier is held. Releasing the
        /// modifier then does not add a lone Windows tap. Cleared on every release of that modifier
        /// and by ReleaseModifierKeys.
        /// </summary>
        private bool m_forceCtrlAlt = false;

        /// <summary>
        /// True from a successful connect until DisconnectionCompleted. Disconnecting uses it to
        /// choose a graceful Disconnect over CloseSession. RdpIpcException_HandleTermination raises
        /// the unexpected-termination callback only while it is set.
        /// </summary>
        private bool m_sessionConnectDone = false;

        /// <summary>
        /// Remote cursor to show over the view. Null makes ResetCursorRects use the arrow cursor.
        /// </summary>
        private AppKit.NSCursor m_nsCursor = null;

        /// <summary>
        /// Observer tokens returned by NSNotificationCenter. Each one is removed before it is
        /// replaced and again in Release, so a replaced or released view stops receiving these
        /// notifications.
        /// </summary>
        private NSObject m_notifyDidResignActive = null;
        private NSObject m_notifyDidEnterFullScreen = null;
        private NSObject m_notifyDidExitFullScreen = null;
        private NSObject m_notifyWillEnterFullScreen = null;
        private NSObject m_notifyWillExitFullScreen = null;

        /// <summary>
        /// Allows one retry with the NLA setting flipped. It is set by every Connect call and
        /// cleared by the completion handler just before that retry.
        /// </summary>
        private bool m_allowNLASwitchRetry = false;

        /// <summary>
        /// Resolved in Setup, with Default replaced by the global option. Sandboxed selects
        /// SandboxedRDPSession in CreateRdpSessionObject; any other value selects RDPSession.
        /// </summary>
        private ApplicationIntegrationMode m_applicationIntegrationMode;

        /// <summary>
        /// Device-independent modifier flags as last seen by FlagsChanged. Each new event is
        /// compared with this mask so that only modifiers whose state changed produce a press or a
        /// release.
        /// </summary>
        private NSEventModifierMask m_remoteMasks = 0;
        /// <summary>
        /// Modifiers held, recorded with the standard AppKit bit for the remote modifier each one
        /// drives. For example, a local key remapped to Ctrl sets ControlKeyMask here. Shortcut
        /// lookup and the Unicode input test read this value.
        /// </summary>
        private NSEventModifierMask m_currentLocalModifierState = 0;

        /// <summary>
        /// Draws the session's frame buffer. SetRendererView replaces and disposes it, and Release
        /// disposes it.
        /// </summary>
        private IRendererView m_rendererView = null;

        /// <summary>
        /// Created only when the session does not use smart sizing. When it exists, mouse positions
        /// get its scroll offset added and are not scaled to the session size.
        /// </summary>
        private DaldevelScrollView m_scrollView = null;

        private IRDPSession m_rdpSession = null;

        /// <summary>
        /// One-shot flag taken from the connection. SetupScreen sends a single NumLock tap after
        /// the first successful connect and then clears it, so later reconnects do not toggle
        /// NumLock again.
        /// </summary>
        private bool enableSynchronizeKeyLock = false;

        /// <summary>
        /// Result of the session's Connect, written on the worker thread and read by the completion
        /// handler. Zero means success; any other value is looked up through RDPHelper.
        /// </summary>
        private int m_lastConnectError = 0;

        #region Session Options

        /// <summary>
        /// Set by ConnectionLost. DisconnectionCompleted consumes it and calls the
        /// unexpected-termination handler instead of closing the session.
        /// </summary>
        private bool m_allowSmartReconnect = false;
        private bool m_sendInputAsUnicode = false;

        /// <summary>
        /// Filled by Setup and copied into every new session by CreateRdpSessionObject. Credential
        /// prompts and SmartReconnect update it, so later attempts reuse those values.
        /// </summary>
        private readonly RDPSettings m_rdpSettings = new RDPSettings();
        private bool m_smartResolution = false;

        /// <summary>
        /// The view added as a subview by SetupScreen: the scroll view, or the renderer itself
        /// under smart sizing. Mouse mapping, SmartResize and ResetBackground all work through it.
        /// </summary>
        private NSView m_viewToResize = null;
        private NSTrackingArea m_trackingArea = null;

        /// <summary>
        /// Cursors built by OnNewCursor, keyed by the server's cursor id. OnSetCursor looks them up
        /// and OnFreeCursor removes them.
        /// </summary>
        private readonly Dictionary<long, RDPCursor> cursorDictionary = new Dictionary<long, RDPCursor>();
        /// <summary>
        /// Characters that still go out as scan codes when Unicode input is on.
        /// InitializeInputAsUnicodeCharSet fills it.
        /// </summary>
        private readonly HashSet<char> m_inputAsUnicodeCharSet = new HashSet<char>();

        /// <summary>
        /// Backing field of DisableInitialSmartReconnect. The completion handler clears it after
        /// the first successful connect.
        /// </summary>
        private bool m_initialSmartReconnect;

        private bool m_redirectClipboard;
        private bool m_fullScreen = false;
        private bool m_toggleFullScreen = false;
        /// <summary>
        /// When true, DidToggleFullScreen calls SmartReconnect after the window finishes entering
        /// or leaving full screen, so the session picks up the new frame size.
        /// </summary>
        private bool m_smartReconnectAfterFullScreenToggle = false;

        private bool m_isReadOnly = false;
        private bool m_smartReconnecting = false;
        /// <summary>
        /// Set just before server clipboard text is written to the local pasteboard. The pasteboard
        /// callback then skips one update, so that text is not sent back to the server.
        /// </summary>
        private bool m_ignoreClipboardOnce = false;

        private bool m_reconnecting = false;

        private bool m_enableWindowsKey = false;
        private bool m_enableWinKeyCutPaste = false;
        /// <summary>
        /// Records a SmartReconnect request made while one is still running. The completion handler
        /// replays it once after the current connect succeeds.
        /// </summary>
        private bool m_postponeRedirectSmartResizeReconnect = false;

        /// <summary>
        /// Backing scale factor used when retina optimization is on, and 1 otherwise. It scales the
        /// session size, the mouse coordinates and the cursor images. Example: a factor of 2 turns
        /// a 1280x800 setting into a 2560x1600 session.
        /// </summary>
        private nfloat m_preferredSizeRetinaFactor = 1;
        private String m_afterLoginProgram;
        private double m_afterLoginDelay;

        /// <summary>
        /// Hosts whose unverified certificate the user accepted in this view. Later checks for the
        /// same host in this view skip the trust panel.
        /// </summary>
        private readonly List<String> trustsHosts = new List<string>();

        /// <summary>
        /// Local modifier bits that drive each remote modifier. ApplyKeyMaskPreference can reassign
        /// them; for example, a connection that maps Command to Control makes holding Command send
        /// Ctrl.
        /// </summary>
        private NSEventModifierMask m_alternateKeyMask = NSEventModifierMask.AlternateKeyMask;
        private NSEventModifierMask m_commandKeyMask = NSEventModifierMask.CommandKeyMask;
        private NSEventModifierMask m_controlKeyMask = NSEventModifierMask.ControlKeyMask;
        private NSEventModifierMask m_shiftKeyMask = NSEventModifierMask.ShiftKeyMask;

        #endregion

        public double AfterLoginDelay
        {
            get
            {
                return m_afterLoginDelay;
            }
            private set
            {
                m_afterLoginDelay = value;
            }
        }

        public String AfterLoginProgram
        {
            get
            {
                return m_afterLoginProgram;
            }
            private set
            {
                m_afterLoginProgram = value;
            }
        }

        /// <summary>
        /// Cleared by the completion handler after every successful connect, so a true value only
        /// lasts until the first connection.
        /// </summary>
        public bool DisableInitialSmartReconnect
        {
            get
            {
                return m_initialSmartReconnect;
            }
            set
            {
                m_initialSmartReconnect = value;
            }
        }

        /// <summary>
        /// An IPC failure while asking the session counts as disconnected, after the failure goes
        /// through the termination handler.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    return m_rdpSession != null && m_rdpSession.Connected;
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleTermination(ex);
                    return false;
                }
            }
        }

        public bool FullScreen
        {
            get
            {
                return m_fullScreen;
            }
            set
            {
                m_fullScreen = value;
            }
        }

        /// <summary>
        /// True from the window's will-toggle notification until 500 ms after its did-toggle
        /// notification.
        /// </summary>
        public bool IsTogglingFullscreen
        {
            get
            {
                return m_toggleFullScreen;
            }
            private set
            {
                m_toggleFullScreen = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return m_isReadOnly;
            }
            set
            {
                m_isReadOnly = value;
            }
        }

        public bool Reconnecting
        {
            get
            {
                return m_reconnecting;
            }
            private set
            {
                m_reconnecting = value;
            }
        }

        public bool ShouldSmartReconnectAfterFullScreenToggle
        {
            get
            {
                return m_smartReconnectAfterFullScreenToggle;
            }
            set
            {
                m_smartReconnectAfterFullScreenToggle = value;
            }
        }

        public bool SmartReconnecting
        {
            get
            {
                return m_smartReconnecting;
            }
            private set
            {
                m_smartReconnecting = value;
            }
        }

        public bool SmartResolution
        {
            get
            {
                return m_smartResolution;
            }
            private set
            {
                m_smartResolution = value;
            }
        }

        /// <summary>
        /// Reports the value computed in Setup. SetupScreen reads the live session's SmartSizing
        /// property instead.
        /// </summary>
        public bool SmartSizing
        {
            get
            {
                if (m_rdpSettings != null)
                {
                    return m_rdpSettings.SmartSizing;
                }
                return false;
            }
        }

        public bool UserInitiatedLogOff
        {
            get;
            set;
        }

        private bool EnableWindowsKey
        {
            get
            {
                return m_enableWindowsKey;
            }
            set
            {
                m_enableWindowsKey = value;
            }
        }

        private bool EnableWinKeyCutPaste
        {
            get
            {
                return m_enableWinKeyCutPaste;
            }
            set
            {
                m_enableWinKeyCutPaste = value;
            }
        }

        private bool RedirectClipboard
        {
            get
            {
                return m_redirectClipboard;
            }
            set
            {
                m_redirectClipboard = value;
            }
        }

        private bool SendInputAsUnicode
        {
            get
            {
                return m_sendInputAsUnicode;
            }
            set
            {
                m_sendInputAsUnicode = value;
            }
        }

        /// <summary>
        /// Horizontal scroll offset added to mouse positions. It is zero when there is no scroll
        /// view, which is the case under smart sizing.
        /// </summary>
        private nfloat VisibleRectPosX
        {
            get
            {
                if(m_scrollView == null)
                    return 0.0f;
                return m_scrollView.DocumentVisibleRect.X;
            }
        }

        private nfloat VisibleRectPosY
        {
            get
            {
                if (m_scrollView == null)
                    return 0.0f;
                return m_scrollView.DocumentVisibleRect.Y;
            }
        }

        /// <summary>
        /// Remote key codes that PerformMapping sends with the extended flag.
        /// </summary>
        private static readonly int[] ExtendedKeyCodes = {76, 105, 115, 116, 117, 119, 121, 123, 124, 125, 126};
        private static readonly int[] TypeBJapanese = { 1, 2, 11, 12 };

        /// <summary>
        /// The rendering engine stored here is the only one Connect uses.
        /// </summary>
        public EmbeddedFreeRDPAPIView(RenderingEngine renderingEngine)
        {
            m_renderingEngine = renderingEngine;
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

        #region Overrides
        /// <summary>
        /// Accepting first responder lets key events reach KeyDown, KeyUp and FlagsChanged.
        /// </summary>
        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override bool BecomeFirstResponder()
        {
            return true;
        }

        /// <summary>
        /// m_closingSession is set first, so a worker that is still creating the session aborts.
        /// Close is then called and every callback is detached, so late events from the session no
        /// longer reach this view. The session reference itself is kept, so Connected and other
        /// members still query the same object.
        /// </summary>
        public void CloseSession()
        {
            m_closingSession = true;
            if (m_rdpSession != null)
            {
                m_rdpSession.Close();
                m_rdpSession.OnDisconnectionCompleted = null;
                m_rdpSession.OnError = null;
                m_rdpSession.OnNewCursor = null;
                m_rdpSession.OnSetCursor = null;
                m_rdpSession.OnFreeCursor = null;
                m_rdpSession.OnRegionUpdated = null;
                m_rdpSession.OnDefaultCursor = null;
                m_rdpSession.OnAuthentication = null;
                m_rdpSession.OnConnectionLost = null;
                m_rdpSession.OnJumpMessageReceived = null;
                m_rdpSession.OnUnexpectedTermination = null;
                m_rdpSession.OnDesktopSizeChanged = null;
                m_rdpSession.OnServerClipboard = null;
                m_rdpSession.OnVerifyCertificate = null;
                m_rdpSession.OnGatewayAuthentication = null;
                m_rdpSession.OnVerifyX509Certificate = null;
            }
        }

        /// <summary>
        /// Returns true as soon as the worker starts, before the outcome is known. The result
        /// arrives through OnDidConnect or OnDidDisconnect. A new renderer and a new worker are
        /// created on each call.
        /// </summary>
        public bool Connect()
        {
            SetRendererView(m_renderingEngine);
            // Re-armed on every call, so each Connect may flip NLA once.
            m_allowNLASwitchRetry = true;
            m_connectWorkerTask = new System.ComponentModel.BackgroundWorker()
            {
                WorkerSupportsCancellation = false
            };
            m_connectWorkerTask.DoWork += new System.ComponentModel.DoWorkEventHandler(ConnectWorkerTask_DoWork);
            m_connectWorkerTask.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(ConnectWorkerTask_RunWorkerCompleted);

            StartConnectWorkerTask();

            return true;
        }

        /// <summary>
        /// Stops releasing modifiers on app deactivation and removes the display view. A connected
        /// session is asked to disconnect, and DisconnectionCompleted finishes the work. A session
        /// that never finished connecting is closed directly instead.
        /// </summary>
        public void Disconnecting()
        {
            if (m_notifyDidResignActive != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyDidResignActive);
                m_notifyDidResignActive = null;
            }

            ResetBackground();

            if (m_sessionConnectDone)
            {
                try
                {
                    m_rdpSession.Disconnect();
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleError(ex, MsgResources.Disconnecting);
                }
            }
            else
            {
                CloseSession();
            }

            // Passes a delegate built from the same method and instance as the one SetupScreen
            // registered.
            PasteboardHelper.UnregisterCallback(new PasteboardHelper.PasteboardDelegate(HandlePasteboardStringUpdate));
        }

        /// <summary>
        /// Turns modifier changes into key presses and releases. The new device-independent mask is
        /// compared with m_remoteMasks: a bit set now but not before sends a press, and a cleared
        /// bit sends a release. The remapped mask fields decide which local key drives Shift, Ctrl,
        /// Alt and Windows.
        /// </summary>
        public override void FlagsChanged(NSEvent theEvent)
        {
            if (!Connected || IsReadOnly)
                return;

            try
            {
                // Caps Lock is tried against the shortcut mappings first. Without a mapping, a
                // full press and release is sent. The method returns before m_remoteMasks is
                // updated.
                if (theEvent.KeyCode == RDPConstants.APPLE_VK_CapsLock)
                {
                    // macOS only sends events with keyDown = true when the caps lock state changes, not keyDown = false.
                    // This special case makes sure a key up signal is sent in that case.

                    MappedShortcut mapping = LookupShortcutMapping((uint)theEvent.KeyCode, m_currentLocalModifierState);
                    if (mapping != null)
                    {
                        PerformMapping(mapping);
                    }
                    else
                    {
                        m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeCapsLock);
                        m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeCapsLock);
                    }
                    return;
                }

                int flags = 0;
                int extendedFlags = (int)theEvent.KeyCode + 8; // + 8 needed for virtual key code conversion under Mac OS X
                var mask = (theEvent.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask);
                // The lookup can mark an extended key in the high bits. That marker moves into
                // flags and only the low byte stays as the scan code. This scan code is sent only
                // for the numeric-pad and help-key transitions further down.
                uint scancode = NativeRDP.GetScanCodeFromVK(NativeRDP.GetVKFromKeyCode((uint)extendedFlags, RDPConstants.KEYCODE_TYPE_APPLE), 4);
                flags |= (((scancode & RDPConstants.KBDEXT) == 0) ? 0 : RDPConstants.KBDEXT);
                scancode &= 0xFF;

                // Caps Lock key events return above, so an alpha-shift change seen here comes with
                // another modifier event. It is sent as right Shift down or up.
                if ((mask & NSEventModifierMask.AlphaShiftKeyMask) != 0 && (m_remoteMasks & NSEventModifierMask.AlphaShiftKeyMask) == 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_DOWN, ScanCodeRightShift);
                }
                else if ((mask & NSEventModifierMask.AlphaShiftKeyMask) == 0 && (m_remoteMasks & NSEventModifierMask.AlphaShiftKeyMask) != 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_RELEASE, ScanCodeRightShift);
                }

                // for Shift key
                if ((mask & m_shiftKeyMask) != 0 && (m_remoteMasks & m_shiftKeyMask) == 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftShift);
                    m_currentLocalModifierState |= NSEventModifierMask.ShiftKeyMask;
                }
                else if ((mask & m_shiftKeyMask) == 0 && (m_remoteMasks & m_shiftKeyMask) != 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftShift);
                    m_currentLocalModifierState &= ~NSEventModifierMask.ShiftKeyMask;
                }

                // for ctrl
                if ((mask & m_controlKeyMask) != 0 && (m_remoteMasks & m_controlKeyMask) == 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftCtrl);
                    m_currentLocalModifierState |= NSEventModifierMask.ControlKeyMask;
                }
                else if ((mask & m_controlKeyMask) == 0 && (m_remoteMasks & m_controlKeyMask) != 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftCtrl);
                    m_currentLocalModifierState &= ~NSEventModifierMask.ControlKeyMask;
                }

                // for alt a.k.a option key
                if ((mask & m_alternateKeyMask) != 0 && (m_remoteMasks & m_alternateKeyMask) == 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftAlt);
                    m_currentLocalModifierState |= NSEventModifierMask.AlternateKeyMask;
                }
                else if ((mask & m_alternateKeyMask) == 0 && (m_remoteMasks & m_alternateKeyMask) != 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftAlt);
                    m_currentLocalModifierState &= ~NSEventModifierMask.AlternateKeyMask;
                }

                // The Windows key is sent on release, not on press. Pressing only sets
                // m_windowsKeyPressed, and releasing sends a tap if no other key came in between.
                // When Command drives Windows, the tap uses this event's flags. When another local
                // key is mapped to Windows, SendWindowsKey sends it with the extended flag.
                if (EnableWindowsKey)
                {
                    // For windows key
                    if ((mask & m_commandKeyMask) != 0 && (m_remoteMasks & m_commandKeyMask) == 0)
                    {
                        m_windowsKeyPressed = true;
                    }
                    else if ((mask & m_commandKeyMask) == 0 && (m_remoteMasks & m_commandKeyMask) != 0)
                    {
                        if (m_windowsKeyPressed && !m_forceCtrlAlt)
                        {
                            if (m_commandKeyMask == NSEventModifierMask.CommandKeyMask)
                            {
                                m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftWin);
                                m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftWin);
                            }
                            else
                            {
                                SendWindowsKey();
                            }

                        }
                        // Both flags reset on every release, so the next hold starts clean.
                        m_windowsKeyPressed = false;
                        m_forceCtrlAlt = false;
                    }
                }

                // These two transitions send the event's own converted scan code, not a fixed
                // modifier scan code.
                if ((mask & NSEventModifierMask.NumericPadKeyMask) != 0 && (m_remoteMasks & NSEventModifierMask.NumericPadKeyMask) == 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_DOWN, scancode);
                }
                else if ((mask & NSEventModifierMask.NumericPadKeyMask) == 0 && (m_remoteMasks & NSEventModifierMask.NumericPadKeyMask) != 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_RELEASE, scancode);
                }

                if ((mask & NSEventModifierMask.HelpKeyMask) != 0 && (m_remoteMasks & NSEventModifierMask.HelpKeyMask) == 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_DOWN, scancode);
                }
                else if ((mask & NSEventModifierMask.HelpKeyMask) == 0 && (m_remoteMasks & NSEventModifierMask.HelpKeyMask) != 0)
                {
                    m_rdpSession.SendKeyboardInput(flags | RDPConstants.KBD_FLAGS_RELEASE, scancode);
                }

                // Stored last, so every comparison above used the mask from the previous event.
                m_remoteMasks = mask;
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Needs a session created by CreateRdpSessionObject.
        /// </summary>
        public IMemoryBuffer GetBuffer()
        {
            return m_rdpSession.GetBuffer();
        }

        /// <summary>
        /// Returns an empty string when there is no session or the lookup fails over IPC.
        /// </summary>
        public String GetErrorDescription(int code)
        {
            if (m_rdpSession == null)
            {
                return String.Empty;
            }

            try
            {
                return m_rdpSession.GetErrorInfoString(code);
            }
            catch (RdpIpcException)
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Reports the session's actual size, which is the retina-scaled size when that option is
        /// on.
        /// </summary>
        public CGSize GetSessionSize()
        {
            return new CGSize((float)m_rdpSession.Width, (float)m_rdpSession.Height);
        }

        /// <summary>
        /// Turns a key press into a shortcut mapping, a Unicode character or a scan code. It also
        /// handles the Cmd-to-Ctrl letter option and wraps keys in a Windows press while the
        /// Windows-mapped modifier is held.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            bool isOsCopyPaste = false;

            if (!Connected || IsReadOnly)
                return;

            int flags = RDPConstants.KBD_FLAGS_DOWN;
            uint keyCode = theEvent.KeyCode;
            var modifierFlags = theEvent.ModifierFlags;
            var charactersIgnoringModifiers = theEvent.CharactersIgnoringModifiers;

            // ISO keyboards swap two key codes before lookup; other keyboard types pass through
            // unchanged.
            keyCode = ConvertCrossOSKeyCode(keyCode);

            // The extended marker of the scan code goes into flags. Both values are then cut to
            // their low byte, so winVK can be compared with letters. Example: a VK carrying extra
            // high bits still matches 'C' after masking.
            uint winVK = NativeRDP.GetVKFromKeyCode(keyCode + 8, RDPConstants.KEYCODE_TYPE_APPLE);
            uint scanCode = NativeRDP.GetScanCodeFromVK(winVK, 4);
            flags |= ((scanCode & RDPConstants.KBDEXT) == 0) ? 0 : RDPConstants.KBDEXT;
            scanCode &= 0xFF;
            winVK &= 0xFF;
            try 
            {
                // With the cut/paste option on, Cmd plus A, C, V, X or Z releases both Windows
                // keys and holds Ctrl, so the server sees Ctrl plus the letter. Example for Cmd+C:
                // Win up, Win up, Ctrl down, C down, then Ctrl up further down.
                if (winVK == 'A' || winVK == 'C' || winVK == 'V' || winVK == 'X' || winVK == 'Z')
                {
                    if ((modifierFlags & m_commandKeyMask) != 0)
                    {
                        if(EnableWinKeyCutPaste)
                        {
                            isOsCopyPaste = true;
                            // Cmd key unpressed
                            m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftWin);
                            m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeRightWin);
                        
                            // Control
                            m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftCtrl);

                            // Clearing this keeps the letter from also being wrapped in a Windows
                            // press below.
                            m_windowsKeyPressed = false;
                        }
                    }
                }

                // While the Windows-mapped modifier is held, every key other than VK 0x30 is sent
                // with Windows pressed around it. This also sets m_forceCtrlAlt, so releasing the
                // modifier adds no extra Windows tap.
                if (m_windowsKeyPressed)
                {
                    if (winVK == 0x30)
                    {
                        m_windowsKeyPressed = false;
                    }
                    else
                    {
                        m_forceCtrlAlt = true;

                        m_rdpSession.SendKeyboardInput(256 | RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftWin);

                        // Recorded here so the shortcut lookup sees Command held. It is cleared
                        // again after the key has been sent.
                        m_currentLocalModifierState |= NSEventModifierMask.CommandKeyMask;
                    }
                }

                // Looks up the converted key code together with the current remote-modifier state,
                // not the raw event flags.
                MappedShortcut mapping = LookupShortcutMapping(keyCode, m_currentLocalModifierState);
                
                bool sendAsWinHandled = false;

                if (mapping != null)
                {
                    PerformMapping(mapping);
                }
                else
                {
                    sendAsWinHandled = true;

                    // Unicode input applies only when no modifier other than Shift or Option is
                    // held and the first character is not in m_inputAsUnicodeCharSet. Example:
                    // Shift+a sends 'A' as Unicode and no scan code, while Return's character is
                    // in the set and goes out as a scan code.
                    if (SendInputAsUnicode && (m_currentLocalModifierState & ~(NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.AlternateKeyMask)) == 0)
                    {
                        if (string.IsNullOrEmpty(theEvent.Characters) || !m_inputAsUnicodeCharSet.Contains(theEvent.Characters[0]))
                        {
                            // Cmd-to-Ctrl letters stay on the scan-code path, because Ctrl is
                            // already down on the server.
                            if (!isOsCopyPaste)
                            {
                                if (!string.IsNullOrEmpty(theEvent.Characters))
                                {
                                    m_rdpSession.SendUnicodeKeyboardInput(theEvent.Characters[0]);
                                }
                                sendAsWinHandled = false;
                            }
                        }
                    }
                }

                // No scan code goes out when a mapping ran or the Unicode path handled the key.
                // That path also swallows keys whose event carries no characters.
                if (sendAsWinHandled)
                {
                    m_rdpSession.SendKeyboardInput(flags, scanCode);

                }

                // Releases the Ctrl that was held for the Cmd-to-Ctrl letter.
                if (isOsCopyPaste)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftCtrl);
                }

                // Releases the Windows press made above. The flag is false for VK 0x30 and for
                // Cmd-to-Ctrl letters, which had no Windows press.
                if (m_windowsKeyPressed)
                {
                    m_rdpSession.SendKeyboardInput(256 | RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftWin);
                    m_currentLocalModifierState &= ~NSEventModifierMask.CommandKeyMask;
                }
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
            
        }

        public override void KeyUp(NSEvent theEvent)
        {
            // Mirrors KeyDown's filter: a key sent as Unicode gets no key-up, because no key-down
            // scan code was sent for it.
            if (!Connected || IsReadOnly)
                return;

            // Char set, we still need KeyUp to trigger a KeyDown.
            if (SendInputAsUnicode)
            {
                // This matches no modifier other than Shift or Option, the same test as KeyDown.
                if ((m_currentLocalModifierState & ~(NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.AlternateKeyMask)) == 0)
                {
                    if (theEvent.Characters.Length < 1 || !m_inputAsUnicodeCharSet.Contains(theEvent.Characters[0]))
                    {
                        return;
                    }
                }
            }

            // Every other key gets a release for its converted scan code, with the extended marker
            // moved into flags as in KeyDown. A key that KeyDown handled through a shortcut
            // mapping still gets its own release here.
            int flags = RDPConstants.KBD_FLAGS_RELEASE;
            uint keyCode = theEvent.KeyCode;
            var charactersIgnoringModifiers = theEvent.CharactersIgnoringModifiers;

            keyCode = ConvertCrossOSKeyCode(keyCode);

            uint scanCode = NativeRDP.GetScanCodeFromVK(NativeRDP.GetVKFromKeyCode(keyCode + 8, RDPConstants.KEYCODE_TYPE_APPLE), 4); // + 8 needed for virtual key code conversion under Mac OS X
            flags |= (((scanCode & RDPConstants.KBDEXT) == 0) ? 0 : RDPConstants.KBDEXT);
            scanCode &= 0xFF;

            try
            {
                m_rdpSession.SendKeyboardInput(flags, scanCode);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Takes first responder so keyboard input follows a click, then sends a left-button press
        /// at the clicked point.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            base.MouseDown(theEvent);

            if (Window != null)
            {
                var result = Window.MakeFirstResponder(this);
            }

            // LocationInWindow is in window coordinates. MapMouseEvent converts it to renderer and
            // then session coordinates.
            MapMouseEvent((RDPConstants.PTRFLAGS_LBUTTON | RDPConstants.PTRFLAGS_DOWN), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            base.MouseDragged(theEvent);
            MapMouseEvent((RDPConstants.PTRFLAGS_MOVE), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            base.MouseMoved(theEvent);
            MapMouseEvent((RDPConstants.PTRFLAGS_MOVE), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// A release is the button flag without PTRFLAGS_DOWN.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            base.MouseUp(theEvent);
            MapMouseEvent((RDPConstants.PTRFLAGS_LBUTTON), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// Setup wires this into m_rdpSettings.OnError, so it runs before the caller's error
        /// handler. It stops clipboard sync, removes the display and asks the session to
        /// disconnect, and only logs an IPC failure.
        /// </summary>
        public void OnError()
        {
            PasteboardHelper.UnregisterCallback(new PasteboardHelper.PasteboardDelegate(HandlePasteboardStringUpdate));

            ResetBackground();

            try
            {
                m_rdpSession.Disconnect();
            }
            catch (RdpIpcException ex)
            {
                LogManager.LogError(ex);
            }
        }

        /// <summary>
        /// Middle-button press at the event's window position.
        /// </summary>
        public override void OtherMouseDown(NSEvent theEvent)
        {
            MapMouseEvent((RDPConstants.PTRFLAGS_MBUTTON | RDPConstants.PTRFLAGS_DOWN), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void OtherMouseDragged(NSEvent theEvent)
        {
            base.OtherMouseDragged(theEvent);
            MapMouseEvent((RDPConstants.PTRFLAGS_MOVE), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void OtherMouseUp(NSEvent theEvent)
        {
            MapMouseEvent((RDPConstants.PTRFLAGS_MBUTTON), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// Key equivalents that ShortcutManager filters go through AppKit's normal handling. Every
        /// other one, while this view is first responder, is handled as a key press and reported as
        /// consumed. When the view is not first responder, it returns false.
        /// </summary>
        public override bool PerformKeyEquivalent(NSEvent theEvent) //Hack to block some Mac shortcuts that caused issue , sounds, Command + comma, Command + vowels, Command + [,] etc,
        {
            if (ShortcutManager.IsFilteredEvent(theEvent))
            {
                return base.PerformKeyEquivalent(theEvent);
            }
            if (this.IsFirstResponder())
            {
                KeyDown(theEvent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored while a connect is still running. Otherwise it tears down, waits 500 ms on the
        /// calling thread and clears the closing and connected flags, so the new worker does not
        /// abort. Reconnecting stays true until a later connect succeeds.
        /// </summary>
        public void Reconnect()
        {
            if (m_connectWorkerTask != null)
            {
                if (m_connectWorkerTask.IsBusy)
                {
                    return;
                }
            }

            Reconnecting = true;
            Disconnecting();
            System.Threading.Thread.Sleep(500);
            m_closingSession = false;
            m_sessionConnectDone = false;

            var result = Connect();
        }

        /// <summary>
        /// Runs only if the base release succeeds. It closes the session unless closing has already
        /// started, removes every notification observer, disposes the renderer, detaches the
        /// callbacks Setup stored in the settings and stops clipboard sync.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (!m_closingSession)
            {
                CloseSession();
            }

            if (m_notifyDidResignActive != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyDidResignActive);
                m_notifyDidResignActive = null;
            }

            if (m_notifyWillEnterFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyWillEnterFullScreen);
                m_notifyWillEnterFullScreen = null;
            }

            if (m_notifyDidEnterFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyDidEnterFullScreen);
                m_notifyDidEnterFullScreen = null;
            }

            if (m_notifyWillExitFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyWillExitFullScreen);
                m_notifyWillExitFullScreen = null;
            }

            if (m_notifyDidExitFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyDidExitFullScreen);
                m_notifyDidExitFullScreen = null;
            }

            m_rendererView?.Dispose();
            m_rendererView = null;

            if (m_rdpSettings != null)
            {
                m_rdpSettings.OnError = null;
                m_rdpSettings.OnUnexpectedTermination = null;
            }

            PasteboardHelper.UnregisterCallback(new PasteboardHelper.PasteboardDelegate(HandlePasteboardStringUpdate));
            return true;
        }

        /// <summary>
        /// Shows the current remote cursor over the visible rect. OnSetCursor and OnDefaultCursor
        /// invalidate the cursor rects so that this runs again.
        /// </summary>
        public override void ResetCursorRects()
        {
            NSCursor aCursor = (m_nsCursor == null) ? NSCursor.ArrowCursor : m_nsCursor;

            AddCursorRect(VisibleRect(), aCursor);
        }

        /// <summary>
        /// Releases the modifiers on the server when focus leaves, so keys held at that moment do
        /// not stay down remotely.
        /// </summary>
        public override bool ResignFirstResponder()
        {
            ReleaseModifierKeys();
            return base.ResignFirstResponder();
        }

        public override void RightMouseDown(NSEvent theEvent)
        {
            MapMouseEvent((RDPConstants.PTRFLAGS_RBUTTON | RDPConstants.PTRFLAGS_DOWN), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void RightMouseDragged(NSEvent theEvent)
        {
            base.RightMouseDragged(theEvent);
            MapMouseEvent((RDPConstants.PTRFLAGS_MOVE), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        public override void RightMouseUp(NSEvent theEvent)
        {
            MapMouseEvent((RDPConstants.PTRFLAGS_RBUTTON), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
        }

        /// <summary>
        /// Only the sign of DeltaY counts. Each event sends one fixed wheel step: the negative flag
        /// is used for downward deltas, and a zero delta sends nothing. The constant ORed in is
        /// passed as written.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            if (theEvent.DeltaY < 0)
            {
                MapMouseEvent((RDPConstants.PTRFLAGS_WHEEL | RDPConstants.PTRFLAGS_WHEEL_NEGATIVE | 136), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            }
            else if (theEvent.DeltaY > 0)
            {
                MapMouseEvent((RDPConstants.PTRFLAGS_WHEEL | 120), (int)theEvent.LocationInWindow.X, (int)theEvent.LocationInWindow.Y);
            }
        }

        #endregion

        /// <summary>
        /// Ctrl and Alt go down, Delete is tapped with the extended flag, and then Alt and Ctrl are
        /// released in reverse order.
        /// </summary>
        public void SendCtrlAltDelete()
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftCtrl);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftAlt);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeDelete);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeDelete);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftAlt);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftCtrl);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Does nothing when there is no session.
        /// </summary>
        public void SendOnVirtualChannel(String channelName, String data)
        {
            m_rdpSession?.SendOnVirtualChannel(channelName, data);
        }

        /// <summary>
        /// Disposes the previous renderer before RendererHelper creates one for the engine.
        /// </summary>
        public void SetRendererView(RenderingEngine engine)
        {
            m_rendererView?.Dispose();
            m_rendererView = RendererHelper.GetRendererView(engine);
        }

        /// <summary>
        /// Turns the connection and global options into m_rdpSettings and the view's input flags.
        /// Nothing reaches a session until CreateRdpSessionObject copies these settings, so Setup
        /// must run before Connect. It always returns true.
        /// </summary>
        public Boolean Setup(Connection connection, OpenConnectionMode openConnectionMode, Daldevel.RemoteConnections.UnexpectedTerminationHandler unexpectedTermination, Daldevel.RemoteConnections.OnError onError)
        {
            enableSynchronizeKeyLock = connection.RDP.SendNumLockAfterConnect;
            m_applicationIntegrationMode = connection.ApplicationIntegrationMode;

            // Default defers to the global integration option.
            if (m_applicationIntegrationMode == ApplicationIntegrationMode.Default)
            {
                m_applicationIntegrationMode = OptionManager.Options.RDPApplicationIntegrationMode;
            }

            m_authentificationLevel = connection.AuthentificationLevel;

            m_rdpSettings.OnUnexpectedTermination = unexpectedTermination;
            // Wraps the caller's handler so that OnError tears down locally first.
            // CreateRdpSessionObject hands this wrapped delegate to the session.
            m_rdpSettings.OnError = (errorCode) => { OnError(); onError?.Invoke(errorCode); };

            m_rdpSettings.Host = connection.Host;
            // Any port that is zero or negative, including the -1 fallback passed here, becomes
            // 3389.
            int port = BusinessHelper.ExtractPort(connection.Url, -1);
            m_rdpSettings.Port = (uint)((port <= 0) ? 3389 : port);
            m_rdpSettings.Username = connection.RDP.UserName;

            if (!String.IsNullOrEmpty(connection.RDP.Domain))
            {
                m_rdpSettings.Domain = BusinessHelper.ExpandVariables(connection.RDP.Domain);
            }

            // Impersonate, Diagnose and No_Credential modes receive no saved or stored password.
            bool credentialsAllowed = !(openConnectionMode == OpenConnectionMode.Impersonate || openConnectionMode == OpenConnectionMode.Diagnose || openConnectionMode == OpenConnectionMode.No_Credential);

            // A saved password wins. Without one, the credential store is read for the host's
            // target, and an empty target gives an empty password. When credentials are prompted
            // or not allowed, Password keeps whatever m_rdpSettings already holds.
            if (!String.IsNullOrEmpty(connection.RDP.Password) && 
                credentialsAllowed &&
                !connection.PromptCredentials)
            {
                m_rdpSettings.Password = connection.RDP.Password;
            }
            else if(!connection.PromptCredentials && credentialsAllowed)
            {
                var target = Kernel.RDPService.BuildCredentialTarget(connection.Host);
                if (!string.IsNullOrEmpty(target))
                {
                    // Only the stored password is used; the stored username is discarded.
                    Kernel.CredentialService.Read(target, out var username, out var password);
                    m_rdpSettings.Password = StringUtils.NullToEmpty(password);
                }
                else
                {
                    m_rdpSettings.Password = string.Empty;
                }
            }

            m_rdpSettings.IsJumpHost = true;
            // Retina optimization is on when the connection says Yes, or says Default while the
            // global option is Yes.
            m_rdpSettings.OptimizeForRetinaDisplays = connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.Yes || (connection.RDP.OptimizeForRetinaDisplays == DefaultBoolean.Default && OptionManager.Options.RDPOptimizeForRetinaDisplays == DefaultBoolean.Yes);
            m_rdpSettings.DesktopScaleFactor = connection.RDP.DesktopScalingLevel;
            m_rdpSettings.DeviceScaleFactor = connection.RDP.DeviceScalingLevel;

            // The frame size is the starting value, and the screen-size branches below may replace
            // it.
            m_rdpSettings.Width = (int)Frame.Width;
            m_rdpSettings.Height = (int)Frame.Height;

            var screenSizingMode = connection.RDP.ScreenSizingMode;

            // The connection's mode, or the global mode when the connection says Default, chooses
            // SmartReconnect, SmartSizing or Specific1Monitor. SmartResolution is true only for
            // SmartReconnect combined with the current-screen size.
            if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.SmartReconnect || (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Default && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.SmartReconnect))
            {
                screenSizingMode = RDPScreenSizingMode.SmartReconnect;
                SmartResolution = connection.ScreenSize == ScreenSize.CurrentScreenSize;
            }

            else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.SmartSizing || (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Default && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.SmartSizing))
            {
                screenSizingMode = RDPScreenSizingMode.SmartSizing;
                SmartResolution = false;
            }

            else if (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Specific1Monitor || (connection.RDP.ScreenSizingMode == RDPScreenSizingMode.Default && OptionManager.Options.RDPScreenSizingMode == RDPScreenSizingMode.Specific1Monitor))
            {
                screenSizingMode = RDPScreenSizingMode.Specific1Monitor;
                SmartResolution = false;
            }

            // Full screen and developer mode use the bounds of the main destination screen. If no
            // screen is found, the frame size stays.
            if (connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.Developer)
            {
                var mainScreen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                if (mainScreen != null)
                {
                    m_rdpSettings.Width = (int)mainScreen.Bounds.Width;
                    m_rdpSettings.Height = (int)mainScreen.Bounds.Height;
                }
            }
            else if (connection.ScreenSize == ScreenSize.Custom)
            {
                m_rdpSettings.Width = connection.RDP.CustomWidth;
                m_rdpSettings.Height = connection.RDP.CustomHeight;
            }
            else if (connection.ScreenSize == ScreenSize.CurrentWorkAreaSize)
            {
                var mainScreen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                if (mainScreen != null)
                {
                    m_rdpSettings.Width = (int)mainScreen.WorkingArea.Width;
                    int height = (int)mainScreen.WorkingArea.Height;
                    // A docked window with chrome accommodation loses height for the window
                    // chrome. Example: a 900-point work area gives 900 - 22 - 1 = 877, or 852 when
                    // tabs are shown on undocked windows.
                    if (!connection.Undocked && connection.RDP.AccomodateWindowChromeMac)
                    {
                        height -= 22;

                        if (OptionManager.Options.ShowTabsOnUndockedWindows)
                            height -= 25;
                            
                        height -= 1;
                    }
                    m_rdpSettings.Height = (int)height;
                }
            }
            else if (connection.ScreenSize == ScreenSize.FullScreen)
            {
                var mainScreen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                if (mainScreen != null)
                {
                    m_rdpSettings.Width = (int)mainScreen.Bounds.Width;
                    m_rdpSettings.Height = (int)mainScreen.Bounds.Height;
                }
            }
            else if (connection.ScreenSize != ScreenSize.CurrentScreenSize)
            {
                // Any other preset size uses the width and height stored on the connection.
                m_rdpSettings.Width = (int)connection.RdpScreenWidth;
                m_rdpSettings.Height = (int)connection.RdpScreenHeight;
            }
            else if (connection.ScreenSize != ScreenSize.CurrentScreenSize && screenSizingMode != RDPScreenSizingMode.SmartReconnect && screenSizingMode != RDPScreenSizingMode.SmartSizing && screenSizingMode != RDPScreenSizingMode.Specific1Monitor)
            {
                var mainScreen = Kernel.ScreenHelperService.GetMainDestinationScreen();
                if (mainScreen != null)
                {
                    m_rdpSettings.Width = (int)mainScreen.WorkingArea.Width;
                    m_rdpSettings.Height = (int)mainScreen.WorkingArea.Height;
                }
            }
            else
            {
                // CurrentScreenSize ends here and uses the view's frame size.
                m_rdpSettings.Width = (int)Frame.Width;
                m_rdpSettings.Height = (int)Frame.Height;
            }

            // Only the smart-sizing mode turns on session scaling, and that choice later decides
            // whether SetupScreen builds a scroll view.
            if (screenSizingMode == RDPScreenSizingMode.SmartSizing)
            {
                m_rdpSettings.SmartSizing = true;
            }

            // Advertises the chosen desktop size in points, before any retina scaling.
            PreferredSize = new CGSize((float)m_rdpSettings.Width, (float)m_rdpSettings.Height);

            m_rdpSettings.ColorDepth = Kernel.RDPService.GetColorIntValue(connection.ScreenColor);
            
            m_rdpSettings.RestrictedAdminMode = connection.RDP.RestrictedAdminMode;
            m_rdpSettings.ConsoleMode = connection.Console;
            m_rdpSettings.LoadBalanceInfo = BuildLoadBalanceInfo(connection);

            // GetCodecLevel resolves Default through the global option first.
            m_rdpSettings.CodecLevel = GetCodecLevel(connection.RDP.FreeRDPCodecLevel);

            EnableWindowsKey = connection.RDP.WindowsKeyPassthroughMac;
            EnableWinKeyCutPaste = connection.RDP.WindowsKeyCutPasteMac;

            RedirectClipboard = connection.UsesClipboard;
            m_rdpSettings.RedirectClipboard = RedirectClipboard;
            // The connection's flag forces Unicode input on; otherwise the global option decides.
            SendInputAsUnicode = ((!connection.RDP.SendInputAsUnicode ? OptionManager.Options.RDPSendInputAsUnicode : DefaultBoolean.Yes) == DefaultBoolean.Yes);

            // The set is a HashSet, so repeated Setup calls add no duplicates.
            InitializeInputAsUnicodeCharSet();

            // Each local modifier is assigned to the remote modifier the connection names for it.
            // A field whose preference matches no case keeps its default bit.
            ApplyKeyMaskPreference(NSEventModifierMask.AlternateKeyMask, connection.RDP.AlternateKeyMask);
            ApplyKeyMaskPreference(NSEventModifierMask.CommandKeyMask, connection.RDP.CommandKeyMask);
            ApplyKeyMaskPreference(NSEventModifierMask.ControlKeyMask, connection.RDP.ControlKeyMask);
            ApplyKeyMaskPreference(NSEventModifierMask.ShiftKeyMask, connection.RDP.ShiftKeyMask);

            m_rdpSettings.RedirectAllDrives = (connection.UsesHardDrives && connection.RDP.RedirectRootMac);
            m_rdpSettings.RedirectHomeDrive = (connection.UsesHardDrives && connection.RDP.RedirectHomeMac);
            m_rdpSettings.RedirectPrinters = connection.UsesPrinters;
            m_rdpSettings.RedirectSmartcards = connection.UsesSmartDevices;
            m_rdpSettings.AlternateShell = connection.AlternateShell;
            m_rdpSettings.ShellWorkingDirectory = connection.ShellWorkingDirectory;
            // An explicit drive list is used only when drive redirection and the Mac drive-list
            // option are both on.
            if (connection.UsesHardDrives && connection.RDP.RedirectDrivesMac)
            {
                if (connection.RDP.RedirectedDrivesMac != null)
                {
                    m_rdpSettings.RedirectedDrivesMac = connection.RDP.RedirectedDrivesMac;
                }
            }

            m_rdpSettings.RedirectAudio = Kernel.RDPService.GetSoundHookIntValue(connection.SoundHook);
            m_rdpSettings.RedirectCapture = connection.RDP.AudioCaptureRedirectionMode;

            // A Hyper-V instance id changes the default port to 2179 and sends the id as the
            // pre-connection blob, with the enhanced-mode suffix when that mode is enabled.
            // Example: no port in the URL, id X and enhanced mode give port 2179 and blob
            // "X?EnhancedMode=1".
            if (!string.IsNullOrEmpty(connection.RDP.HyperVInstanceID))
            {
                m_rdpSettings.Port = (uint)((port <= 0) ? 2179 : port);
                var vmIdPrecon = StringUtils.NullToEmpty(connection.RDP.HyperVInstanceID);
                if (connection.RDP.UseEnhancedSessionMode)
                {
                    vmIdPrecon += "?EnhancedMode=1";
                }
                m_rdpSettings.PreConnectionBlob = vmIdPrecon;
            }
                
            // Gateway settings are applied only when a profile method is set and gateway use is
            // not DoNotUse. The port comes from the hostname, with 443 as the fallback.
            // PromptCredentialOnce reuses the host credentials as resolved above.
            if (connection.RDP.GatewayProfileUsageMethod != RDPGatewayProfileUsageMethod.Default
               && connection.RDP.GatewayUsageMethod != RDPGatewayUsageMethod.DoNotUse)
            {
                m_rdpSettings.GatewayHostname = BusinessHelper.TrimPort(connection.RDP.GatewayHostname);
                m_rdpSettings.GatewayPort = (uint)(BusinessHelper.ExtractPort(connection.RDP.GatewayHostname, 443));

                if (connection.RDP.PromptCredentialOnce)
                {
                    m_rdpSettings.GatewayUsername = m_rdpSettings.Username;
                    m_rdpSettings.GatewayPassword = m_rdpSettings.Password;
                    m_rdpSettings.GatewayDomain = m_rdpSettings.Domain;
                }
                else
                {
                    m_rdpSettings.GatewayUsername = connection.RDP.GatewayUserName;
                    m_rdpSettings.GatewayPassword = connection.RDP.GatewayPassword;
                    m_rdpSettings.GatewayDomain = connection.RDP.GatewayDomain;
                }

                m_rdpSettings.GatewayBypassLocal = connection.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.BypassRoutersOnLocal;
            }

            m_rdpSettings.UseNLA = connection.RDP.NetworkLevelAuthentication;
            m_rdpSettings.UseTLS = connection.RDP.TlsSecurity;

            AfterLoginProgram = connection.RDP.AfterLoginProgram;
            AfterLoginDelay = connection.RDP.AfterLoginDelay;

            // The connection's layout wins, and the global layout is the fallback. With neither,
            // KeyboardLayout keeps its prior value.
            String kbdLayout = connection.RDP.KeyboardLayoutStr;
            if (String.IsNullOrEmpty(kbdLayout))
            {
                kbdLayout = OptionManager.Options.RDPKeyboardLayout;
            }

            if (!String.IsNullOrEmpty(kbdLayout))
            {
                m_rdpSettings.KeyboardLayout = (uint)Kernel.RDPService.GetKeyboardLayoutId(kbdLayout);
            }

            // The previous log file is deleted on every Setup. A new path is set only when logging
            // is on and both path parts are non-blank.
            SessionLogsManager.DeleteLogFile(connection);
            if (OptionManager.Options.EnableSessionLogging)
            {
                var logFilePath = FileManager.CurrentDataSourceSessionLogsDirectory;
                var logFileName = SessionLogsManager.GetLogFileName(connection);
                if (!string.IsNullOrWhiteSpace(logFilePath) && !string.IsNullOrWhiteSpace(logFileName))
                {
                    m_rdpSettings.LogFilePath = logFilePath;
                    m_rdpSettings.LogFileName = logFileName;
                    
                }
            }
            m_rdpSettings.DisableWallpaper = connection.DisableWallpaper;
            m_rdpSettings.FontSmoothing = connection.FontSmoothing;
            m_rdpSettings.DesktopComposition = connection.DesktopComposition;
            m_rdpSettings.DisableBitmapCache = connection.DisableBitmapCache;
            m_rdpSettings.DisableFullWindowDrag = connection.DisableFullWindowDrag;
            m_rdpSettings.DisableMenuAnims = connection.DisableMenuAnims;
            m_rdpSettings.DisableThemes = connection.DisableThemes;

            return true;
        }

        /// <summary>
        /// Reconnects with the view's current frame size. A request made while a smart reconnect is
        /// running is deferred, and the completion handler replays it.
        /// </summary>
        public void SmartReconnect()
        {
            // Use a workaround if dimensions are the same
            // Trying to resize to the same dimension will freez the app
            if (m_rdpSettings.Width == (int)Frame.Width && m_rdpSettings.Height == (int)Frame.Height)
            {
                return;
            }

            if (SmartReconnecting)
            {
                m_postponeRedirectSmartResizeReconnect = true;
                return;
            }

            SmartReconnecting = true;
            Disconnecting();

            // The size is updated after Disconnecting and before Connect, so the new session is
            // created with it.
            m_rdpSettings.Width = (int)Frame.Width;
            m_rdpSettings.Height = (int)Frame.Height;

            // This pause blocks the calling thread between teardown and reconnect.
            System.Threading.Thread.Sleep(500);
            m_closingSession = false;
            m_sessionConnectDone = false;

            Connect();
        }

        /// <summary>
        /// Applies only under smart sizing. The renderer gets the session size, capped to this view
        /// per axis, and becomes flexible only in an axis that was capped. It is then centred.
        /// Example: a 1920x1080 session in a 1600x1200 view gives 1600x1080 with origin (0, 60).
        /// </summary>
        public void SmartResize()
        {
            if (m_rdpSettings == null)
            {
                return;
            }

            if (!m_rdpSettings.SmartSizing)
            {
                return;
            }

            if (m_viewToResize == null)
            {
                return;
            }

            nfloat newWidth = (nfloat)m_rdpSettings.Width;
            nfloat newHeight = (nfloat)m_rdpSettings.Height;

            m_viewToResize.AutoresizingMask = m_viewToResize.AutoresizingMask & ~NSViewResizingMask.WidthSizable;

            if (Frame.Width < newWidth)
            {
                newWidth = Frame.Width;
                m_viewToResize.AutoresizingMask = m_viewToResize.AutoresizingMask | NSViewResizingMask.WidthSizable;
            }

            m_viewToResize.AutoresizingMask = m_viewToResize.AutoresizingMask & ~NSViewResizingMask.HeightSizable;

            if (Frame.Height < newHeight)
            {
                m_viewToResize.AutoresizingMask = m_viewToResize.AutoresizingMask | NSViewResizingMask.HeightSizable;
                newHeight = Frame.Height;
            }

            m_viewToResize.SetFrameSize(new CGSize(newWidth, newHeight));
            m_viewToResize.SetFrameOrigin(new CGPoint(Math.Round((Frame.Width - newWidth) / 2), Math.Round((Frame.Height - newHeight) / 2)));
        }

        /// <summary>
        /// Replaces the previous area so mouse-moved events keep covering the current frame. The
        /// area is active while the view is first responder and during drags.
        /// </summary>
        public void UpdateTrackingArea()
        {
            if (m_trackingArea != null)
            {
                RemoveTrackingArea(m_trackingArea);
            }

            m_trackingArea = new NSTrackingArea(Frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.CursorUpdate | NSTrackingAreaOptions.ActiveWhenFirstResponder | NSTrackingAreaOptions.EnabledDuringMouseDrag, this, null);
            AddTrackingArea(m_trackingArea);
        }

        /// <summary>
        /// Moves the full-screen observers to the new window, and each observer only listens to
        /// that window. A null window leaves none registered. Will and did notifications share one
        /// handler per phase for entering and exiting.
        /// </summary>
        public override void ViewWillMoveToWindow(NSWindow window)
        {
            if (m_notifyWillEnterFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyWillEnterFullScreen);
                m_notifyWillEnterFullScreen = null;
            }

            if (m_notifyDidEnterFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyDidEnterFullScreen);
                m_notifyDidEnterFullScreen = null;
            }

            if (m_notifyWillExitFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyWillExitFullScreen);
                m_notifyWillExitFullScreen = null;
            }

            if (m_notifyDidExitFullScreen != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyDidExitFullScreen);
                m_notifyDidExitFullScreen = null;
            }

            if (window != null)
            {
                m_notifyWillEnterFullScreen = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.WillEnterFullScreenNotification, WillToggleFullScreen, window);

                m_notifyDidEnterFullScreen = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidEnterFullScreenNotification, DidToggleFullScreen, window);

                m_notifyWillExitFullScreen = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.WillExitFullScreenNotification, WillToggleFullScreen, window);

                m_notifyDidExitFullScreen = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidExitFullScreenNotification, DidToggleFullScreen, window);
            }
            base.ViewWillMoveToWindow(window);
        }

        #region Keyboard helpers

        /// <summary>
        /// Each of these helpers taps a Windows combination: Windows down with the extended flag,
        /// the key down, the key up, then Windows up. IPC failures go through the termination
        /// handler.
        /// </summary>
        internal void SendWindowsZ()
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeZ);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeZ);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        internal void SendWindowsTab()
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeTab);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeTab);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        internal void SendWindowsC()
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeC);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeC);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Sends a lone Windows key tap. FlagsChanged uses it when a key other than Command is
        /// mapped to Windows.
        /// </summary>
        internal void SendWindowsKey()
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Presses and releases one scan code, with the same extra flags on both events.
        /// </summary>
        internal void RdpKeyboardInput(uint scanCode, int extraFlags = 0)
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | extraFlags, scanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | extraFlags, scanCode);                
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Types the text one character at a time as Unicode key events instead of using the
        /// clipboard channel. The first IPC failure stops the loop. Empty or null text sends
        /// nothing.
        /// </summary>
        internal void ClipBoardSetText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            try
            {
                foreach (char singleChar in text)
                {
                    m_rdpSession.SendUnicodeKeyboardInput(singleChar);
                }
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Sends modifier down, key down, key up and modifier up, each with its own flags.
        /// </summary>
        internal void RdpComboKeyboardInputOne(uint scanCode, uint modifierScanCode, int scanCodeFlags = 0, int modifierFlags = 0)
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | modifierFlags, modifierScanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | scanCodeFlags, scanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | scanCodeFlags, scanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | modifierFlags, modifierScanCode);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);

            }
        }

        /// <summary>
        /// Taps NumLock once. SetupScreen calls it after connect when the connection asks for it.
        /// </summary>
        internal void SendNumLock()
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeNumLock);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeNumLock);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Like RdpComboKeyboardInputOne, but the modifier always gets the extended flag and the
        /// key never does. AfterLoginTimerProc uses it for Win+R and Ctrl+A.
        /// </summary>
        private void RdpComboKeyboardInput(uint modifierScanCode, uint scanCode)
        {
            try
            {
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, modifierScanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, scanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, scanCode);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, modifierScanCode);
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);

            }
        }

        #endregion

        /// <summary>
        /// Default resolves through the global option first. Auto maps to 6, Quality to 8 and every
        /// other level to 7, and these values are passed to the session as written.
        /// </summary>
        private static int GetCodecLevel(FreeRDPCodecLevel codecLevel)
        {
            if (codecLevel == FreeRDPCodecLevel.Default)
            {
                codecLevel = Kernel.OptionService.FreeRDPCodecLevel;
            }

            switch (codecLevel)
            {
                case FreeRDPCodecLevel.Auto:
                    return 6;
                case FreeRDPCodecLevel.Quality:
                    return 8;
                default:
                    return 7;
            }
        }

        #region Events

        /// <summary>
        /// Runs on the worker thread: it builds and configures the session, then blocks in Connect.
        /// A failure marks the run cancelled, so the completion handler skips it, and the error is
        /// reported here instead.
        /// </summary>
        private void ConnectWorkerTask_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (CreateRdpSessionObject(out var innerException))
            {
                try
                {
                    m_lastConnectError = (int)m_rdpSession.Connect();
                }
                catch (RdpIpcException ex)
                {
                    e.Cancel = true;
                    RdpIpcException_HandleError(ex, Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionFailed);
                }
            }
            else
            {
                e.Cancel = true;
                if (innerException != null)
                {
                    RdpIpcException_HandleError(innerException,
                        Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionFailed);
                }
                else
                {
                    // With no exception (closing, or the session process not launched), Error
                    // reports a failure without a message.
                    Error();
                }
            }
        }

        /// <summary>
        /// Runs when the worker finishes. A non-zero connect result either retries once with NLA
        /// flipped or is reported as a failure. Zero marks the session connected, builds the
        /// screen, starts updates, focuses the view, raises OnDidConnect and replays any deferred
        /// smart reconnect.
        /// </summary>
        private void ConnectWorkerTask_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }

            if (e.Error != null)
            {
                Kernel.UIService.Invoke(() => LogManager.LogError(e.Error));
                Error(MsgResources.ConnectionFailed, e.Error.Message);
                return;
            }

            if (m_lastConnectError != 0)
            {
                var error = RDPHelper.GetConnectError(m_lastConnectError);

                // Example: with NLA on, invalid credentials turn NLA off, close the session, clear
                // the closing flag so CreateRdpSessionObject does not abort, and start the worker
                // again. The cleared retry flag stops a second flip.
                if (m_allowNLASwitchRetry)
                {
                    if (error == RDPHelper.ConnectError.INVALID_CREDENTIALS || error == RDPHelper.ConnectError.KDC_UNREACHABLE)
                    {
                        m_allowNLASwitchRetry = false;

                        m_rdpSettings.UseNLA = !m_rdpSettings.UseNLA;
                        if (!m_connectWorkerTask.IsBusy)
                        {
                            CloseSession();
                            m_closingSession = false;
                            StartConnectWorkerTask();
                        }
                        return;
                    }
                }

                // Reports a failure without a message and marks closing, so the host-specific
                // message below is not sent as well.
                if (error == RDPHelper.ConnectError.MSTSC_AUTH)
                {
                    Error();
                    m_closingSession = true;
                }

                if (m_closingSession)
                {
                    return;
                }

                String host;
                try
                {
                    host = m_rdpSession.Host;
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleError(ex, Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionFailed);
                    return;
                }

                // The message names the host read from the session, and the detail comes from
                // RDPHelper for the stored error code.
                String errorInfo = RDPHelper.GetErrorInfo(m_lastConnectError);
                Error(String.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToConnectToHostX, host), errorInfo);
                
            }
            else
            {
                // Set before SetupScreen, so IPC failures from here on go to the
                // unexpected-termination callback through RdpIpcException_HandleTermination.
                m_sessionConnectDone = true;

                SetupScreen();

                try
                {
                    m_rdpSession.StartUpdateProcess();
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleError(ex, Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionFailed);
                    return;
                }

                if (Window != null)
                {
                    var result = Window.MakeFirstResponder(this);
                }

                OnDidConnect?.Invoke();

                SmartReconnecting = false;
                Reconnecting = false;

                // A SmartReconnect requested while this attempt was running is replayed now, using
                // the latest frame size.
                if (m_postponeRedirectSmartResizeReconnect)
                {
                    m_postponeRedirectSmartResizeReconnect = false;
                    SmartReconnect();
                }

                //This setting must only be used the first time
                DisableInitialSmartReconnect = false;
            }
        }

        #endregion

        /// <summary>
        /// Lists characters that bypass Unicode input and go out as scan codes: control characters,
        /// the private-use key characters AppKit reports, and F1 to F15. KeyDown and KeyUp check
        /// only the first character of each event against this set.
        /// </summary>
        private void InitializeInputAsUnicodeCharSet()
        {
            m_inputAsUnicodeCharSet.Add('\u007f');

            m_inputAsUnicodeCharSet.Add('\uf702'); // 63234
            m_inputAsUnicodeCharSet.Add('\uf700'); // 63232
            m_inputAsUnicodeCharSet.Add('\uf703'); // 63235
            m_inputAsUnicodeCharSet.Add('\uf701'); // 63233

            m_inputAsUnicodeCharSet.Add('\uf746'); // 63302
            m_inputAsUnicodeCharSet.Add('\uf729'); // 63273

            m_inputAsUnicodeCharSet.Add('\uf72c'); // 63276
            m_inputAsUnicodeCharSet.Add('\uf728'); // 63272
            m_inputAsUnicodeCharSet.Add('\uf72b'); // 63275
            m_inputAsUnicodeCharSet.Add('\uf72d'); // 63277

            m_inputAsUnicodeCharSet.Add('\uf739'); // 63289

            m_inputAsUnicodeCharSet.Add('\u0003'); // 3
            m_inputAsUnicodeCharSet.Add('\u0009'); // 9
            m_inputAsUnicodeCharSet.Add('\u000d'); // 13
            m_inputAsUnicodeCharSet.Add('\u001b'); // 27

            m_inputAsUnicodeCharSet.Add('\uF704'); // F1
            m_inputAsUnicodeCharSet.Add('\uF705'); // F2
            m_inputAsUnicodeCharSet.Add('\uF706'); // F3
            m_inputAsUnicodeCharSet.Add('\uF707'); // F4
            m_inputAsUnicodeCharSet.Add('\uF708'); // F5
            m_inputAsUnicodeCharSet.Add('\uF709'); // F6
            m_inputAsUnicodeCharSet.Add('\uF70A'); // F7
            m_inputAsUnicodeCharSet.Add('\uF70B'); // F8
            m_inputAsUnicodeCharSet.Add('\uF70C'); // F9
            m_inputAsUnicodeCharSet.Add('\uF70D'); // F10
            m_inputAsUnicodeCharSet.Add('\uF70E'); // F11
            m_inputAsUnicodeCharSet.Add('\uF70F'); // F12
            m_inputAsUnicodeCharSet.Add('\uF710'); // F13
            m_inputAsUnicodeCharSet.Add('\uF711'); // F14
            m_inputAsUnicodeCharSet.Add('\uF712'); // F15
        }

        /// <summary>
        /// Maps a point in renderer coordinates to session pixels. Retina mode multiplies the point
        /// and the view size by the scale factor. Without a scroll view, an axis is scaled only
        /// when the session is larger than the view. Example: factor 1, session width 1920, view
        /// width 960 and x = 480 give 960. It returns (0,0) without a display view or on IPC
        /// failure.
        /// </summary>
        private CGPoint ConvertCoordinatesFromViewToRDP(int x, int y)
        {
            if (m_viewToResize == null)
                return CGPoint.Empty;

            int rdpWidth;
            int rdpHeight;

            try
            {
                rdpWidth = m_rdpSession.Width;
                rdpHeight = m_rdpSession.Height;
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
                return CGPoint.Empty;
            }

            nfloat RdpViewWidth = m_viewToResize.Frame.Width;
            nfloat RdpViewHeight = m_viewToResize.Frame.Height;

            if (m_rdpSettings.OptimizeForRetinaDisplays)
            {
                x = (int)(x * m_preferredSizeRetinaFactor);
                y = (int)(y * m_preferredSizeRetinaFactor);

                RdpViewWidth *= m_preferredSizeRetinaFactor;
                RdpViewHeight *= m_preferredSizeRetinaFactor;
            }

            int newX = x;

            if (m_scrollView == null)
            {
                if (rdpWidth > RdpViewWidth)
                {
                    newX = (int)((x * rdpWidth) / RdpViewWidth);
                }
            }

            int newY = y;

            if (m_scrollView == null)
            {
                if (rdpHeight > RdpViewHeight)
                {
                    newY = (int)((y * rdpHeight) / RdpViewHeight);
                }
            }

            return new CGPoint(newX, newY);
        }

        private void Error()
        {
            Error(null, null);
        }

        /// <summary>
        /// Removes the display and raises OnDidDisconnect. Connect failures and IPC errors both end
        /// here.
        /// </summary>
        private void Error(String message, String info)
        {
            ResetBackground();
            OnDidDisconnect?.Invoke(message, info);
        }

        /// <summary>
        /// Listeners are told before the worker starts, so they see a connect beginning even if it
        /// fails at once.
        /// </summary>
        private void StartConnectWorkerTask()
        {
            OnWillConnect?.Invoke();
            m_connectWorkerTask.RunWorkerAsync();
        }

        /// <summary>
        /// When an after-login program is set, a System.Timers.Timer fires once after
        /// AfterLoginDelay milliseconds. If the session is still connected, it opens Run with
        /// Win+R, selects the existing text with Ctrl+A, types the program as Unicode and presses
        /// Enter.
        /// </summary>
        private void AfterLoginTimerProc()
        {
            if (String.IsNullOrEmpty(AfterLoginProgram))
            {
                return;
            }

            // The handler runs on a timer thread, not the UI thread, and stops the timer so it
            // fires only once.
            var timer = new System.Timers.Timer(AfterLoginDelay);
            timer.Elapsed += (source, e) =>
            {
                timer.Stop();
                if (!Connected)
                {
                    return;
                }

                // Open the Run dialog
                RdpComboKeyboardInput(ScanCodeLeftWin, ScanCodeR);

                // The pauses give the remote Run dialog time to open and take the text before
                // Enter is sent.
                Kernel.UIService.Sleep(250);

                // Select the current text and type the program
                RdpComboKeyboardInput(ScanCodeLeftCtrl, ScanCodeA);

                ClipBoardSetText(AfterLoginProgram);

                Kernel.UIService.Sleep(100);

                // Enter
                RdpKeyboardInput(ScanCodeEnter, 0);
            };

            timer.Start();
        }

        /// <summary>
        /// Swaps the section and grave key codes on ISO keyboards. Other keyboard types return the
        /// code unchanged.
        /// </summary>
        private uint ConvertCrossOSKeyCode(uint keyCode)
        {
            switch(OptionManager.Options.KeyboardType)
            {
                case KeyboardType.ISO:

                    // Convert KeyCode for ISO Keyboard Layout (FreeRDP uses ANSI scancode format)
                    if (keyCode == RDPConstants.APPLE_VK_ISO_Section)
                    {
                        return RDPConstants.APPLE_VK_ANSI_Grave;
                    }
                    else if (keyCode == RDPConstants.APPLE_VK_ANSI_Grave)
                    {
                        return RDPConstants.APPLE_VK_ISO_Section;
                    }
                    break;
            }

            return keyCode;
        }

        /// <summary>
        /// Returns the first enabled mapping whose local key code and whole modifier mask both
        /// match. Because the masks must be equal, holding an extra modifier gives no match.
        /// Returns null when no mapping list is configured.
        /// </summary>
        private MappedShortcut LookupShortcutMapping(uint keyCode, NSEventModifierMask modifiers)
        {
            if (OptionManager.Options.RDPMappedShortcutsArray != null)
            {
                return OptionManager.Options.RDPMappedShortcutsArray.FirstOrDefault((x) => x.Enabled && x.LocalKeyCode == keyCode &&(uint)modifiers == (uint)x.LocalMasks);
            }
            return null;
        }

        /// <summary>
        /// An Azure role name takes precedence over explicit load-balance info. With neither set,
        /// the result is an empty string.
        /// </summary>
        private string BuildLoadBalanceInfo(Connection connection)
        {
            var loadInfo = string.Empty;

            if (!string.IsNullOrEmpty(connection.RDP.AzureRoleName))
            {
                // On Azure, with support for random VM name (Role Name) , we need to append the value to the cookie
                loadInfo = $"vmconnect/{connection.RDP.AzureRoleName}/{connection.RDP.AzureInstanceID}";

            }
            else if (!string.IsNullOrEmpty(connection.RDP.LoadBalanceInfo))
            {
                loadInfo = connection.RDP.LoadBalanceInfo;
            }

            return loadInfo;
        }

        /// <summary>
        /// Logs the failure and reports it through Error, with an empty message when none is given
        /// and the exception text as detail.
        /// </summary>
        private void RdpIpcException_HandleError(RdpIpcException ex, String error = null)
        {
            var result = LogManager.LogError(ex);
            Error(StringUtils.NullToEmpty(error), ex.Message);
        }

        /// <summary>
        /// Logs the failure. Only a session that has connected triggers the unexpected-termination
        /// callback, so failures while connecting are only logged here.
        /// </summary>
        private void RdpIpcException_HandleTermination(RdpIpcException ex)
        {
            var result = LogManager.LogError(ex);
            if (m_sessionConnectDone)
            {
                m_rdpSettings.OnUnexpectedTermination?.Invoke();
            }
        }

        /// <summary>
        /// Sends a mapped remote key with its own modifiers. It releases the left Win, Shift, Ctrl
        /// and Alt keys, presses the modifiers named in RemoteMasks (read with AppKit bit values),
        /// taps the key with the extended flag where needed, then releases those modifiers.
        /// Example: a mapping to Ctrl+Z sends Ctrl down, Z down, Z up, Ctrl up.
        /// </summary>
        private void PerformMapping(MappedShortcut mapping)
        {
            // The remote key code is converted the same way as local key codes in KeyDown.
            uint remoteScanCode = NativeRDP.GetScanCodeFromVK(NativeRDP.GetVKFromKeyCode((uint)(mapping.RemoteKeyCode + 8), RDPConstants.KEYCODE_TYPE_APPLE), 4);

            try
            {
                // Release all modifier
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftWin);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftShift);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftCtrl);
                m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftAlt);

                var winMask = (mapping.RemoteMasks & (uint)NSEventModifierMask.CommandKeyMask) != 0;
                var shiftMask = (mapping.RemoteMasks & (uint)NSEventModifierMask.ShiftKeyMask) != 0;
                var ctrlMask = (mapping.RemoteMasks & (uint)NSEventModifierMask.ControlKeyMask) != 0;
                var altMask = (mapping.RemoteMasks & (uint)NSEventModifierMask.AlternateKeyMask) != 0;

                // Press new modifier.
                if (winMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
                }

                if (shiftMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftShift);
                }

                if (ctrlMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftCtrl);
                }

                if (altMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_DOWN, ScanCodeLeftAlt);
                }

                var flags = RDPConstants.KBD_FLAGS_DOWN;
                var releaseFlags = RDPConstants.KBD_FLAGS_RELEASE;
                if (ExtendedKeyCodes.Contains(mapping.RemoteKeyCode))
                {
                    flags |= RDPConstants.KBD_FLAGS_EXTENDED;
                    releaseFlags |= RDPConstants.KBD_FLAGS_EXTENDED;
                }
                m_rdpSession.SendKeyboardInput(flags, remoteScanCode);
                m_rdpSession.SendKeyboardInput(releaseFlags, remoteScanCode);

                // Release new modifier.
                if (winMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE | RDPConstants.KBD_FLAGS_EXTENDED, ScanCodeLeftWin);
                }

                if (shiftMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftShift);
                }

                if (ctrlMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftCtrl);
                }

                if (altMask)
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftAlt);
                }
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
            }
        }

        /// <summary>
        /// Returns the ANSI keyboard type unless language is 1452 and scanCode lies in 512..618. In
        /// that case it reads APPLE_KEYBOARDS at index scanCode - 512; for example, 512 reads entry
        /// 0.
        /// </summary>
        private int SwitchKeyboardIfNeeded(int language, int scanCode)
        {
            int toReturn = RDPConstants.APPLE_KEYBOARD_TYPE_ANSI;

            if (language == 1452)
            {
                if (scanCode >= 512 && scanCode <= 618)
                {
                    toReturn = (RDPConstants.APPLE_KEYBOARDS[scanCode - 512]);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Runs on the worker thread. It creates a sandboxed or in-process session, wires the
        /// callbacks and copies every setting. It returns false when closing has started, when the
        /// session process did not launch, or when setting a property fails over IPC, and only that
        /// last case sets innerException.
        /// </summary>
        private bool CreateRdpSessionObject(out RdpIpcException innerException)
        {
            innerException = null;

            m_rdpSession = m_applicationIntegrationMode == ApplicationIntegrationMode.Sandboxed ? new Daldevel.RemoteConnections.SandboxedRDPSession(Kernel.OptionService.RDPApplicationPathOverride) : new Daldevel.RemoteConnections.RDPSession() as Daldevel.RemoteConnections.IRDPSession;

            // CloseSession may have run while the worker was starting. This closes the new session
            // instead of connecting it.
            if (m_closingSession)
            {
                CloseSession();
                return false;
            }

            if (!m_rdpSession.Launched)
            {
                LogManager.LogSilentError("rdpsession not launched", true);
                return false;
            }

            // Setup session related event
            if (m_notifyDidResignActive != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(m_notifyDidResignActive);
                m_notifyDidResignActive = null;
            }
            // Releases the modifiers whenever the app loses focus.
            m_notifyDidResignActive = NSNotificationCenter.DefaultCenter.AddObserver(NSApplication.DidResignActiveNotification, (x) => { ReleaseModifierKeys(); });

            m_rdpSession.OnUnexpectedTermination = m_rdpSettings.OnUnexpectedTermination;
            m_rdpSession.OnError = m_rdpSettings.OnError;
            m_rdpSession.OnConnectionLost = ConnectionLost;
            m_rdpSession.OnJumpMessageReceived = OnJumpMessageReceived;
            m_rdpSession.OnDisconnectionCompleted = DisconnectionCompleted;
            m_rdpSession.OnRegionUpdated = RegionUpdated;
            m_rdpSession.OnDesktopSizeChanged = DesktopSizeChanged;
            m_rdpSession.OnServerClipboard = OnServerClipboard;
            m_rdpSession.OnVerifyX509Certificate = OnVerifyX509Certificate;
            m_rdpSession.OnAuthentication = OnAuthentication;
            m_rdpSession.OnGatewayAuthentication = OnGatewayAuthentication;

            //Session Set up
            try
            {
                m_rdpSession.Host = m_rdpSettings.Host;
                m_rdpSession.Host = m_rdpSettings.Host;
                m_rdpSession.Port = m_rdpSettings.Port;
                m_rdpSession.Username = m_rdpSettings.Username;
                m_rdpSession.Domain = m_rdpSettings.Domain;
                m_rdpSession.Password = m_rdpSettings.Password;
                m_rdpSession.IsJumpHost = m_rdpSettings.IsJumpHost;

                // The backing scale factor is read through ThreadManager. It stays 1 when retina
                // optimization is off.
                m_preferredSizeRetinaFactor = m_rdpSettings.OptimizeForRetinaDisplays ? ThreadManager.InvokeAndReturn<nfloat>(GetBackingScaleFactor, false, false) : 1;

                // Retina mode sets the desktop scale to the factor in percent. Example: factor 2
                // gives 200, and a 1280x800 setting becomes a 2560x1600 session.
                m_rdpSession.DesktopScaleFactor = m_rdpSettings.OptimizeForRetinaDisplays ? (int)(m_preferredSizeRetinaFactor * 100) : m_rdpSettings.DesktopScaleFactor;
                m_rdpSession.DeviceScaleFactor = m_rdpSettings.DeviceScaleFactor;

                // Desktop size
                m_rdpSession.Width = m_rdpSettings.OptimizeForRetinaDisplays ? (int)(m_rdpSettings.Width * m_preferredSizeRetinaFactor) : m_rdpSettings.Width;
                m_rdpSession.Height = m_rdpSettings.OptimizeForRetinaDisplays ? (int)(m_rdpSettings.Height * m_preferredSizeRetinaFactor) : m_rdpSettings.Height;

                m_rdpSession.SmartSizing = m_rdpSettings.SmartSizing;
                m_rdpSession.ColorDepth = m_rdpSettings.ColorDepth;
                m_rdpSession.RestrictedAdminMode = m_rdpSettings.RestrictedAdminMode;
                m_rdpSession.ConsoleMode = m_rdpSettings.ConsoleMode;
                m_rdpSession.LoadBalanceInfo = m_rdpSettings.LoadBalanceInfo;

                m_rdpSession.CodecLevel = m_rdpSettings.CodecLevel;

                m_rdpSession.RedirectClipboard = m_rdpSettings.RedirectClipboard;
                m_rdpSession.RedirectAllDrives = m_rdpSettings.RedirectAllDrives;
                m_rdpSession.RedirectHomeDrive = m_rdpSettings.RedirectHomeDrive;
                m_rdpSession.RedirectPrinters = m_rdpSettings.RedirectPrinters;
                m_rdpSession.RedirectSmartcards = m_rdpSettings.RedirectSmartcards;

                m_rdpSession.AlternateShell = m_rdpSettings.AlternateShell;
                m_rdpSession.ShellWorkingDirectory = m_rdpSettings.ShellWorkingDirectory;

                if (m_rdpSettings.RedirectedDrivesMac != null)
                {
                    foreach (var path in m_rdpSettings.RedirectedDrivesMac)
                    {
                        string drive_Name;
                        // Each path is named by its last segment, and blank paths or "/" become
                        // RootDrive. Example: "/Volumes/Data" is shared as "Data".
                        if (!string.IsNullOrWhiteSpace(path) && path != "/")
                            drive_Name = path.Split('/', StringSplitOptions.None).Last();
                        else
                            drive_Name = "RootDrive";

                        m_rdpSession.AddRedirectedDrive(drive_Name, path);

                    }
                }

                m_rdpSession.RedirectAudio = m_rdpSettings.RedirectAudio;
                m_rdpSession.RedirectCapture = m_rdpSettings.RedirectCapture;

                // Pre connection blob
                if (!string.IsNullOrEmpty(m_rdpSettings.PreConnectionBlob))
                    m_rdpSession.PreConnectionBlob = m_rdpSettings.PreConnectionBlob;

                // Gateway values go to the session only when Setup chose a gateway host.
                if (!string.IsNullOrEmpty(m_rdpSettings.GatewayHostname))
                {
                    m_rdpSession.GatewayHostname = m_rdpSettings.GatewayHostname;
                    m_rdpSession.GatewayPort = m_rdpSettings.GatewayPort;
                    m_rdpSession.GatewayUsername = m_rdpSettings.GatewayUsername;
                    m_rdpSession.GatewayPassword = m_rdpSettings.GatewayPassword;
                    m_rdpSession.GatewayDomain = m_rdpSettings.GatewayDomain;
                    m_rdpSession.GatewayBypassLocal = m_rdpSettings.GatewayBypassLocal;
                }

                m_rdpSession.UseNLA = m_rdpSettings.UseNLA;

                // Setup RDP security
                m_rdpSession.UseTLS = m_rdpSettings.UseTLS;

                // RDP keyboard layout
                m_rdpSession.KeyboardLayout = (int)m_rdpSettings.KeyboardLayout;

                // Setup logging
                m_rdpSession.LogFilePath = m_rdpSettings.LogFilePath;
                m_rdpSession.LogFileName = m_rdpSettings.LogFileName;

                // RDP optimizations
                m_rdpSession.DisableWallpaper = m_rdpSettings.DisableWallpaper;
                m_rdpSession.AllowFontSmoothing = m_rdpSettings.FontSmoothing;
                m_rdpSession.AllowDesktopComposition = m_rdpSettings.DesktopComposition;
                m_rdpSession.BitmapCacheEnabled = !m_rdpSettings.DisableBitmapCache;
                m_rdpSession.DisableFullWindowDrag = m_rdpSettings.DisableFullWindowDrag;
                m_rdpSession.DisableMenuAnims = m_rdpSettings.DisableMenuAnims;
                m_rdpSession.DisableThemes = m_rdpSettings.DisableThemes;

                // Cursor callbacks are wired last, after every setting has been applied.
                m_rdpSession.OnNewCursor = OnNewCursor;
                m_rdpSession.OnFreeCursor = OnFreeCursor;
                m_rdpSession.OnSetCursor = OnSetCursor;
                m_rdpSession.OnDefaultCursor = OnDefaultCursor;
            }

            catch (RdpIpcException ex)
            {
                innerException = ex;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called by the session when it needs credentials. A credential sheet is shown through
        /// ThreadManager, prefilled with the offered user and domain. On OK, the answers are copied
        /// to the ref parameters and into m_rdpSettings, so later reconnects reuse them. It returns
        /// false on cancel or on an IPC failure while reading the host.
        /// </summary>
        private bool OnAuthentication(ref string username, ref string password, ref string domain)
        {
            bool bReturn = false;
            string promptUsername = username;
            string promptDomain = domain;
            // The offered password is not shown. A null answer from the sheet becomes an empty
            // string.
            string promptPassword = string.Empty;

            ThreadManager.Invoke(() =>
            {
                string host;
                try
                {
                    host = m_rdpSession.Host;
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleTermination(ex);
                    return;
                }

                RDPCredentialPromptViewController controller = new RDPCredentialPromptViewController(host);
                controller.Username = promptUsername;
                controller.Domain = promptDomain;
                controller.ServerExplanation = string.Format(MsgResources.PleaseEnterYourCredentialsForX, host);
                controller.Title = null;

                if (DialogHelper.RunSheetForController(controller, Window) == DialogResult.OK)
                {
                    promptUsername = controller.Username ?? string.Empty;
                    promptPassword = controller.Password ?? string.Empty;
                    promptDomain = controller.Domain ?? string.Empty;
                    bReturn = true;
                }

            }, false, false);

            if (bReturn)
            {
                username = promptUsername;
                domain = promptDomain;
                password = promptPassword;
                m_rdpSettings.Username = username;
                m_rdpSettings.Domain = domain;
                m_rdpSettings.Password = password;
            }
            return bReturn;
        }

        /// <summary>
        /// Works like OnAuthentication but stores the answers in the gateway fields of
        /// m_rdpSettings. The sheet shows the session host, not the gateway host.
        /// </summary>
        private bool OnGatewayAuthentication(ref string username, ref string password, ref string domain)
        {
            bool bReturn = false;
            string promptUsername = username;
            string promptDomain = domain;
            string promptPassword = string.Empty;

            ThreadManager.Invoke(() =>
            {
                string host;
                try
                {
                    host = m_rdpSession.Host;
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleTermination(ex);
                    return;
                }

                RDPCredentialPromptViewController controller = new RDPCredentialPromptViewController(host);
                controller.Username = promptUsername;
                controller.Domain = promptDomain;
                controller.ServerExplanation = string.Format(MsgResources.PleaseEnterYourCredentialsForX, host);
                controller.Title = null;    

                if (DialogHelper.RunSheetForController(controller, Window) == DialogResult.OK)
                {
                    promptUsername = controller.Username ?? string.Empty;
                    promptPassword = controller.Password ?? string.Empty;
                    promptDomain = controller.Domain ?? string.Empty;
                    bReturn = true;
                }

            }, false, false);

            if (bReturn)
            {
                username = promptUsername;
                domain = promptDomain;
                password = promptPassword;
                m_rdpSettings.GatewayUsername = username;
                m_rdpSettings.GatewayDomain = domain;
                m_rdpSettings.GatewayPassword = password;
            }
            return bReturn;
        }

        /// <summary>
        /// Forwards the message to JumpManager through ThreadManager.
        /// </summary>
        private void OnJumpMessageReceived(String data, String host)
        {
            ThreadManager.Invoke(() => JumpManager.OnJumpMessageReceived(this, data, host), false, false);
        }

        /// <summary>
        /// Builds the display after connect. Without smart sizing, the renderer becomes the
        /// document of a scroll view that fills this view, and CenteredClipView centres it. With
        /// smart sizing, the renderer itself is added and SmartResize fits it. Then it tracks the
        /// mouse, initializes the renderer, schedules the after-login program, starts clipboard
        /// sync and sends NumLock once when asked.
        /// </summary>
        private void SetupScreen()
        {
            var viewToResize = m_rendererView as NSView;
            if (viewToResize == null)
            {
                return;
            }

            try
            {
                if (!m_rdpSession.SmartSizing)
                {
                    // The document frame uses the settings size in points. With retina
                    // optimization, the session buffer is larger by the scale factor.
                    viewToResize.Frame = new CGRect(0.0f, 0.0f, m_rdpSettings.Width, m_rdpSettings.Height);

                    m_scrollView = new DaldevelScrollView()
                    {
                        AutohidesScrollers = true,
                        HasHorizontalScroller = true,
                        HasVerticalScroller = true,
                        ScrollerStyle = NSScrollerStyle.Legacy,
                        DisableScrollWheel = true

                    };

                    //Center resized session when scrollbars not used
                    m_scrollView.ContentView = new CenteredClipView(m_scrollView.Frame) { BackgroundColor = BackgroundColour };

                    // Fills this view and grows with it, so only the document inside scrolls.
                    m_scrollView.Frame = new CGRect(0, 0, Frame.Width, Frame.Height);
                    m_scrollView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    m_scrollView.BorderType = NSBorderType.NoBorder;

                    m_viewToResize = m_scrollView;

                    AddSubview(m_viewToResize);

                    m_scrollView.ContentView.DocumentView = viewToResize;
                }
                else
                {
                    viewToResize.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable | NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;

                    m_viewToResize = viewToResize;
                    AddSubview(m_viewToResize);

                    SmartResize();
                }

                UpdateTrackingArea();

                // Client might have forced new dimensions based on servers capabilities
                int width = m_rdpSession.Width;
                // The renderer is initialized on the UI thread with the session's buffer and these
                // dimensions.
                int height = m_rdpSession.Height;

                ThreadManager.Invoke(() =>
                {
                    IRendererView rendererView = m_rendererView;
                    if (rendererView != null)
                    {
                        rendererView.Initialize(m_rdpSession.GetBuffer(), width, height);
                    }
                }, false, false);

                AfterLoginTimerProc();

                // Local pasteboard changes reach the server through HandlePasteboardStringUpdate
                // from here on.
                PasteboardHelper.RegisterCallback(new PasteboardHelper.PasteboardDelegate(HandlePasteboardStringUpdate));

                if (enableSynchronizeKeyLock)
                {
                    SendNumLock();
                    enableSynchronizeKeyLock = false;
                }
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleError(ex, Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionFailed);
            }
        }

        /// <summary>
        /// Removes the display view on the UI thread. The field stays set until the next
        /// SetupScreen replaces it.
        /// </summary>
        private void ResetBackground()
        {
            if (m_viewToResize != null)
            {
                Kernel.UIService.Invoke(new System.Action(() =>
                {
                    m_viewToResize.RemoveFromSuperview();
                }));
            }
        }

        /// <summary>
        /// Converts a window point to renderer coordinates. It subtracts the reference view's
        /// window origin, adds the scroll offset, and flips Y against the renderer height because
        /// window coordinates grow upward. Example: point (110, 50), origin (10, 0), no scroll and
        /// renderer height 800 give (100, 750). Points outside the renderer are dropped.
        /// </summary>
        private void MapMouseEvent(int flags, int x, int y)
        {
            if (!Connected || IsReadOnly)
                return;

            if (m_viewToResize == null)
                return;

            NSView referenceView = m_viewToResize;
            // With a scroll view, the clip view gives the window position of the visible region.
            if (referenceView == m_scrollView)
            {
                referenceView = m_scrollView.ContentView;
            }

            CGRect referenceRect = referenceView.ConvertRectToView(referenceView.Bounds, null);

            var rendererView = m_rendererView as NSView;
            if (rendererView != null)
            {
                int posX = (int)(x - referenceRect.X + VisibleRectPosX);
                int posY = (int)(rendererView.Frame.Height - (y - referenceRect.Y + VisibleRectPosY));

                if (!rendererView.Bounds.Contains((float)posX, (float)posY))
                    return;

                CGPoint point = ConvertCoordinatesFromViewToRDP(posX, posY);

                try
                {
                    m_rdpSession.SendMouseInput(flags, Convert.ToInt32((double)point.X), Convert.ToInt32((double)point.Y));
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleTermination(ex);
                }
            }
        }

        /// <summary>
        /// Assigns the local modifier bit to the field of the remote modifier the preference names.
        /// Any other preference value changes nothing.
        /// </summary>
        private void ApplyKeyMaskPreference(NSEventModifierMask localMask, RDPKeyMask keyMask)
        {
            switch (keyMask)
            {
                case RDPKeyMask.Shift:
                    m_shiftKeyMask = localMask;
                    break;
                case RDPKeyMask.Control:
                    m_controlKeyMask = localMask;
                    break;
                case RDPKeyMask.Alt:
                    m_alternateKeyMask = localMask;
                    break;
                case RDPKeyMask.Windows:
                    m_commandKeyMask = localMask;
                    break;
            }
        }

        /// <summary>
        /// Called by the session for each changed region and ignored when not connected. The
        /// renderer records the rectangle, then a redraw is requested on the UI thread.
        /// </summary>
        private void RegionUpdated(int x, int y, int width, int height)
        {
            IRendererView rendererView;
            try
            {
                if (!m_rdpSession.Connected)
                    return;
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
                return;
            }

            rendererView = m_rendererView;
            if (rendererView != null)
            {
                rendererView.RegionUpdated(new CGRect(x, y, width, height));

                var nsview = rendererView as NSView;
                if (nsview != null)
                {
                    Kernel.UIService.Invoke(() =>
                    {
                        nsview.NeedsDisplay = true;
                    });
                }
            }
        }

        /// <summary>
        /// The passed values are not used. Instead the session's width and height are read again
        /// through ThreadManager, and the renderer is reinitialized with the buffer and resized to
        /// match.
        /// </summary>
        private void DesktopSizeChanged(int x, int y)
        {
            try
            {
                if (!m_rdpSession.Connected)
                    return;
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
                return;
            }

            ThreadManager.Invoke(() => 
            {
                int width, height;
                try
                {
                    width = m_rdpSession.Width;
                    height = m_rdpSession.Height;
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleTermination(ex);
                    return;
                }

                IRendererView rendererView = m_rendererView;
                if (rendererView != null)
                {
                    rendererView.Initialize(m_rdpSession.GetBuffer(), width, height);
                    rendererView.SetFrameSize(new CGSize(width, height));
                }
            }, false, false);
        }

        /// <summary>
        /// Removes the cursor and returns the bitmap data value it was created with, or 0 for an
        /// unknown id.
        /// </summary>
        private long OnFreeCursor(long cursorId)
        {
            if (!cursorDictionary.ContainsKey(cursorId))
            {
                return 0;
            }

            RDPCursor oldCursor = cursorDictionary[cursorId];
            bool res = cursorDictionary.Remove(cursorId);
            return oldCursor.data;
        }

        /// <summary>
        /// Builds an NSCursor on the UI thread from a 32-bit RGBA bitmap with 4 bytes per pixel and
        /// width * 4 bytes per row, and stores it under the id. In retina mode the image's point
        /// size and the hot spot are divided by the scale factor. Example: a 64x64 bitmap with hot
        /// spot (32, 32) and factor 2 gives 32x32 points and (16, 16). Dictionary.Add throws on a
        /// repeated id.
        /// </summary>
        private void OnNewCursor(long id, long bitmapData, uint x, uint y, uint width, uint height, uint hotx, uint hoty)
        {
            Kernel.UIService.Invoke(() =>
           {
               GCHandle planesHandle = GCHandle.Alloc(bitmapData, GCHandleType.Pinned);

               var imgRepresentation = new NSBitmapImageRep(planesHandle.AddrOfPinnedObject(), (nint)width, (nint)height, 8, 4, true, false, (string)NSColorSpace.DeviceRGB, 0, (nint)(width * 4), 0);

               CGSize size = imgRepresentation.Size;
               float finalX = hotx;
               float finalY = hoty;

               if (m_rdpSettings.OptimizeForRetinaDisplays)
               {
                   size = new CGSize(size.Width / m_preferredSizeRetinaFactor, size.Height / m_preferredSizeRetinaFactor);

                   finalX = hotx / (float)m_preferredSizeRetinaFactor;
                   finalY = hoty / (float)m_preferredSizeRetinaFactor;
               }

               planesHandle.Free();

               var image = new NSImage(size);
               image.AddRepresentation(imgRepresentation);

               var rdpCursor = new RDPCursor();

               rdpCursor.id = id;
               rdpCursor.data = bitmapData;
               rdpCursor.cursor = new NSCursor(image, new CGPoint(finalX, finalY));

               cursorDictionary.Add(id, rdpCursor);
           });
        }

        /// <summary>
        /// An unknown id clears m_nsCursor, so ResetCursorRects falls back to the arrow. A known id
        /// is shown by invalidating the cursor rects on the UI thread.
        /// </summary>
        private void OnSetCursor(long cursorId)
        {
            if (!cursorDictionary.ContainsKey(cursorId))
            {
                m_nsCursor = null;
                return;
            }

            m_nsCursor = cursorDictionary[cursorId].cursor;

            Kernel.UIService.Invoke(() =>
            {
                if (Window != null)
                {
                    Window.InvalidateCursorRectsForView(this);
                }
            }); // To actualize cursor
        }

        /// <summary>
        /// Back to the arrow cursor: clears the remote cursor and invalidates the cursor rects.
        /// </summary>
        private void OnDefaultCursor()
        {
            m_nsCursor = null;

            Kernel.UIService.Invoke(() =>
            {
                if (Window != null)
                {
                    Window.InvalidateCursorRectsForView(this);
                }
            });
        }

        /// <summary>
        /// Writes server text to the general pasteboard through ThreadManager.
        /// m_ignoreClipboardOnce is set first, so the pasteboard callback does not send the text
        /// back. Empty text is ignored.
        /// </summary>
        private void OnServerClipboard(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            ThreadManager.Invoke(() =>
            {
                m_ignoreClipboardOnce = true;
                NSPasteboard pasteboard = NSPasteboard.GeneralPasteboard;
                pasteboard.ClearContents();
                pasteboard.SetStringForType(value, (string)NSPasteboard.NSStringType);
            }, false, false);
        }

        /// <summary>
        /// Returns 1 to accept and 0 to reject. ConnectDontWarnMe accepts without checking.
        /// Otherwise the certificate is evaluated with an SSL policy for the session host, and
        /// Proceed or Unspecified accepts. A failed evaluation under WarnMe asks the user once per
        /// host in this view, and every other level rejects.
        /// </summary>
        private int OnVerifyX509Certificate(String c, String subject, int length, uint flags)
        {
            if (m_rdpSession == null)
            {
                return 0;
            }

            AuthentificationLevel authentificationLevel = m_authentificationLevel == AuthentificationLevel.Default ? OptionManager.Options.RDPAuthenticationLevel : m_authentificationLevel;

            if (authentificationLevel == AuthentificationLevel.ConnectDontWarnMe)
            {
                return 1;
            }

            var cert = new System.Security.Cryptography.X509Certificates.X509Certificate(NSData.FromString(c).ToArray());
            string host;
            try
            {
                host = m_rdpSession.Host;
            }
            catch (RdpIpcException ex)
            {
                RdpIpcException_HandleTermination(ex);
                return 0;
            }
            var sslPolicy = SecPolicy.CreateSslPolicy(true, host);
            var t = new SecTrust(cert, sslPolicy);           
            var e = t.Evaluate();

            if (e == SecTrustResult.Proceed || e == SecTrustResult.Unspecified)
            {
                return 1;
            }

            if (authentificationLevel == AuthentificationLevel.WarnMe)
            {
                // ExitFullScreen blocks until the undocked window controller reports it has left
                // full screen.
                ExitFullScreen();

                if (trustsHosts.Contains(host))
                {
                    return 1;
                }

                int result = 0;

                ThreadManager.Invoke(() =>
                {
                    var trustPanel = Daldevel.NativeHelper.CertificateTrustPanel.SharedCertificateTrustPanel;
                    trustPanel.AlternateButtonTitle = UIResources.butCancel;

                    // A result of 1 from the trust panel accepts the certificate and records the
                    // host.
                    result = trustPanel.RunModal(t.Handle, string.Format(UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, host));

                    if (result == 1)
                    {
                        trustsHosts.Add(host);
                    }
                }, false, false);

                return result;
            }

            return 0;
        }

        /// <summary>
        /// Sends local pasteboard text to the server along with its UTF-8 byte count. Nothing is
        /// sent after release, or for the one change caused by OnServerClipboard. Null becomes
        /// empty. Example: "é" counts 2 bytes.
        /// </summary>
        private void HandlePasteboardStringUpdate(string value)
        {
            if(!Released)
            {
                if (m_ignoreClipboardOnce)
                {
                    m_ignoreClipboardOnce = false;
                    return;
                }

                value = StringUtils.NullToEmpty(value);

                try
                {
                    var dwSize = System.Text.Encoding.UTF8.GetByteCount(value);
                    m_rdpSession.SendClipboard(value, dwSize);
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleTermination(ex);
                }
            }
        }

        /// <summary>
        /// Marks the next DisconnectionCompleted as a lost connection rather than a normal
        /// disconnect.
        /// </summary>
        private void ConnectionLost()
        {
            m_allowSmartReconnect = true;
        }

        /// <summary>
        /// Clears the Windows-key tracking and sends releases for both Shift keys, Alt and Ctrl
        /// when connected. m_remoteMasks is left unchanged.
        /// </summary>
        private void ReleaseModifierKeys()
        {
            m_windowsKeyPressed = false;
            m_forceCtrlAlt = false;

            if (Connected)
            {
                try
                {
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftShift);
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeRightShift);
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftAlt);
                    m_rdpSession.SendKeyboardInput(RDPConstants.KBD_FLAGS_RELEASE, ScanCodeLeftCtrl);
                }
                catch (RdpIpcException ex)
                {
                    RdpIpcException_HandleTermination(ex);
                }
            }
        }

        /// <summary>
        /// Ignores other windows. After a 500 ms delay on a task thread, it clears the toggle flag
        /// and, when requested, runs SmartReconnect through ThreadManager so the new window size is
        /// used.
        /// </summary>
        private void DidToggleFullScreen(NSNotification notification)
        {
            if (notification.Object != Window)
                return;

            System.Threading.Tasks.Task.Delay(500).ContinueWith((t) =>
            {
                IsTogglingFullscreen = false;
                if (ShouldSmartReconnectAfterFullScreenToggle)
                {
                    ThreadManager.Invoke(() =>
                    {
                        SmartReconnect();
                    }, false, false);
                }
            });
        }

        /// <summary>
        /// Ignores notifications from other windows.
        /// </summary>
        private void WillToggleFullScreen(NSNotification notification)
        {
            if (notification.Object != Window)
                return;

            IsTogglingFullscreen = true;
        }

        /// <summary>
        /// Acts only when FullScreen is set. It clears the flag, finds the undocked window
        /// controller through ThreadManager, and polls every 20 ms until that controller is out of
        /// full screen. Without such a controller it returns at once.
        /// </summary>
        private void ExitFullScreen()
        {
            if (FullScreen)
            {
                FullScreen = false;

                UndockedContainerWindowController controller = null;
                ThreadManager.Invoke(() =>
                {
                    if (Window != null)
                    {
                        controller = Window.WindowController as UndockedContainerWindowController;
                    }
                }, false, false);

                if (controller != null)
                {
                    while (controller.FullScreen)
                    {
                        System.Threading.Thread.Sleep(20);
                    }
                }
            }
        }

        /// <summary>
        /// After a lost connection, it calls the unexpected-termination handler once. After a
        /// normal disconnect, it closes the session.
        /// </summary>
        private void DisconnectionCompleted()
        {
            m_sessionConnectDone = false;

            if (m_allowSmartReconnect)
            {
                m_allowSmartReconnect = false;
                UnexpectedTerminationHandler onUnexpected = m_rdpSettings.OnUnexpectedTermination;
                if (onUnexpected != null)
                {
                    onUnexpected();
                }
            }
            else
            {
                CloseSession();
            }
        }

        /// <summary>
        /// Returns 1 when the view has no window or the window has no screen.
        /// </summary>
        private nfloat GetBackingScaleFactor()
        {
            var scaleFactor = Window?.Screen?.BackingScaleFactor;

            if (scaleFactor == null)
            {
                 return 1;
            }
            else
            {
                return (nfloat)scaleFactor; 
            }
            
        }

        /// <summary>
        /// When the clip area is wider or taller than the document, it moves the bounds origin
        /// negative by half the spare space, so the document sits in the centre instead of the
        /// corner. Example: clip width 1600 and document width 1280 give X = -160. An axis where
        /// the document is larger keeps AppKit's normal constraint.
        /// </summary>
        private class CenteredClipView : NSClipView
        {
            public CenteredClipView(CGRect frame) : base(frame)
            {
            }

            public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
            {
                CGRect constrained = base.ConstrainBoundsRect(proposedBounds);

                if (DocumentView == null)
                {
                    return constrained;
                }

                CGRect documentFrame = DocumentView.Frame;

                if (proposedBounds.Width >= documentFrame.Width)
                {
                    constrained.X = (nfloat)Math.Round((double)((proposedBounds.Width - documentFrame.Width) / -2));
                }

                if (proposedBounds.Height >= documentFrame.Height)
                {
                    constrained.Y = (nfloat)Math.Round((double)((proposedBounds.Height - documentFrame.Height) / -2));
                }

                return constrained;
            }
        }
    }
}
