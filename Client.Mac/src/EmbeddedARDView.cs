/*
 * Embeds a remote desktop session (VNC or Apple Remote Desktop) in a macOS view and drives it
 * through the native AR.A.Session API. Setup stores the connection options, credentials and native
 * callbacks, and it must run before Connect, which reads what Setup stored. Connect runs the
 * blocking native connect on a BackgroundWorker; on success the completion handler adds the
 * renderer view and starts a Render thread that copies the server framebuffer into the renderer's
 * memory buffer until the session ends. Native callbacks receive only a context handle, so a
 * static dictionary maps each context to its view; callbacks ignore contexts that are no longer
 * registered. AppKit mouse, key and modifier events are turned into keysyms and pointer masks
 * scaled to the remote screen.
 */
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using CoreGraphics;
	using Foundation;
	using Daldevel.RemoteDesktopManager.Business;
	using global::RemoteDesktopManager.Business;
	using Daldevel.RemoteConnections;
	using Daldevel.RemoteDesktopManager.BusinessObject;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Services;
	using Daldevel.RemoteDesktopManager.Utils;
	using Daldevel.Utils;
	using global::Security;
	using AR;
	using Exception = System.Exception;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography.X509Certificates;
	using System.Threading;
	using System.Timers;
	using Daldevel.RemoteConnections.Shared;
	using Array = System.Array;
	using Timer = System.Timers.Timer;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.NativeHelper;

	public class EmbeddedARDView : Client.Controls.RDMBaseView
	{
		// state.buttonMask constants
		private const byte rfbButton2Mask = 0x02;
		private const byte rfbButton1Mask = 0x01;
		// AppleKeyboarMode
		private const uint kARDKeyboardModeISO = 4;
		private const uint kARDKeyboardModeJIS = 3;
		// CursorMode
		private const uint kARDCursorModeMoveMouseToInitialCursorPosition = 1;
		private const uint kARDCursorModeShowPrimaryRect = 2;

		/// <summary>
		/// Runs the blocking native connect. Each Connect call creates a new one, and it supports
		/// cancellation only for authentication types other than Password and VNC.
		/// </summary>
		private BackgroundWorker _backgroundWorker;
		/// <summary>
		/// Set once a key has been sent while a Super key was held, so the later Super release is
		/// not also forwarded as a lone press.
		/// </summary>
		private bool _gotMouseKeyModifierStates = false;
		/// <summary>
		/// KEYMOD mode: set while a Super key is held (see enableDisableVNCKeys). While it is set,
		/// each key press is wrapped in a left Super press and release.
		/// </summary>
		private bool _mouseKeymodModifierStates = false;
		/// <summary>
		/// 15-second watchdog that Connect starts only for cancellable connections. It is stopped
		/// on completion, when a certificate prompt appears, and by Disconnecting.
		/// </summary>
		private Timer _timerConnect;
		/// <summary>
		/// Last display list accepted by displayInfoCb. A numberOfDisplays of zero means no list
		/// yet, and GetCursorPosition then scales against the whole server size.
		/// </summary>
		private DisplayInfo2 _displayInfo;
		private DisplayInfo2Callback _displayInfoCallback;
		private bool _fullscreenChecked;
		private string _clientName;
		private bool _copyingFromClient;
		private string _logName;
		private string _logPath;
		/// <summary>
		/// Observer token returned by the resign-active registration in Constructor; Disconnecting
		/// passes it back to remove the observer.
		/// </summary>
		private NSObject _resignNSObj;
		private int _port;
		private uint _encryptionType;
		private uint _colorDepth;
		private string _proxyHost;
		private RegionUpdatedCallback _regionUpdatedCallback;
		/// <summary>
		/// Pending UTF-16 high surrogate per direction, where index 0 is key up and index 1 is key
		/// down. This lets a pair that arrives as two separate units be combined into one keysym.
		/// </summary>
		private readonly ushort[] s_utf16HighSurrogate = new ushort[2];
		/// <summary>
		/// Pressed state indexed by the low byte of a keysym. KeyDown reads entries 0xE3 and 0xE1
		/// (left Control and left Shift) to detect the option toggle shortcut.
		/// </summary>
		private readonly bool[] _keyStates = new bool[256];
		/// <summary>
		/// On-screen size of the renderer: the scaled, centred frame in scaled mode, and the full
		/// server size in scroll mode. Mouse coordinates are mapped through it.
		/// </summary>
		private CGSize _serverSize;
		private IRendererView _erendererView;
		private Timer _timerBufferResize;
		private bool _fullscreenChanged = false;
		private bool _connected = false;
		private Client.DaldevelScrollView _scrollView;
		private ServerClipboardCallback _clipboardCallback;
		/// <summary>
		/// Result of VncConnect; any negative value is treated as a failed connection by
		/// RunWorkerCompleted.
		/// </summary>
		private int _connectionStatus;
		/// <summary>
		/// Index into _displayInfo.displays, or -1 until displayInfoCb picks a display. It is kept
		/// across callbacks so AskOnEachConnection does not ask again.
		/// </summary>
		private int _selectedDisplayIndex = -1;
		/// <summary>
		/// Native session handle, zero until ConnectToVNC returns in DoWork. It also serves as this
		/// view's key in ARDDict.
		/// </summary>
		private nint _vncContext;
		private VncDisplayChangeCallback _vncDisplayChangeCallback;
		private VNCConnectionInformation _vncConnectionInformation;
		private VncVerifyCertificateCallback _vncVerifyCertificateCallback;
		/// <summary>
		/// Indexed by MouseButton (0 left, 1 middle, 2 right). GetMouseButtonFlag reads it to
		/// emulate a middle click when left and right are both down.
		/// </summary>
		private readonly bool[] _mouseDown = new bool[5];
		private string _password = string.Empty;
		private string _userName = string.Empty;
		private bool _showConnectionFailure = true;
		/// <summary>
		/// Toggled by Control+Shift+L in KeyDown; the new value is sent as the left Alt state.
		/// </summary>
		private bool _leftOptionPressed = true;
		/// <summary>
		/// Preferred encoding passed to the native session; Setup overwrites it for most encodings.
		/// </summary>
		private uint _selectedEncoding = 5;

		public bool PromptForCredentialsEnabled { get; set; } = true;

		/// <summary>
		/// Gets the X of the control's scrollview. Returns 0 if no scrollview found.
		/// </summary>
		private nfloat HorizontalScroll => _scrollView?.DocumentVisibleRect.X ?? 0;

		/// <summary>
		/// Gets the Y of the control's scrollview. Returns 0 if no scrollview found.
		/// </summary>
		private nfloat VerticalScroll => _scrollView?.DocumentVisibleRect.Y ?? 0;

		// Dictionary that contains all pointer to this class to be access by callback
		private static readonly Dictionary<nint, EmbeddedARDView> ARDDict = new Dictionary<nint, EmbeddedARDView>();

		/// <summary>
		/// Looks up the view registered for a native context, returning null after Disconnecting or
		/// a failed connect removed it, so late callbacks become no-ops. The lock is needed because
		/// the dictionary is written from the worker and UI threads and read from callbacks.
		/// </summary>
		private static EmbeddedARDView FindView(nint context)
		{
			lock (ARDDict)
			{
				return ARDDict.TryGetValue(context, out var view) ? view : null;
			}
		}

		/// <summary>
		/// OnConnected fires after the renderer is attached, OnConnectionLost fires from the render
		/// thread when updates fail, and OnDisconnect fires when the connect attempt fails or is
		/// cancelled.
		/// </summary>
		public event EventHandler OnConnected;
		public event EventHandler OnConnectionLost;
		public event EventHandler OnDisconnect;

		/// <summary>
		/// Every constructor runs Constructor, which registers the resign-active observer and
		/// creates the buffer-resize timer.
		/// </summary>
		public EmbeddedARDView()
		{
			Constructor();
		}

		public EmbeddedARDView(NSCoder coder) : base(coder)
		{
			Constructor();
		}

		public EmbeddedARDView(nint handle) : base(handle)
		{
			Constructor();
		}

		public EmbeddedARDView(CGRect frameRect) : base(frameRect)
		{
			Constructor();
		}

		/// <summary>
		/// Returning true lets the view become first responder, so it receives the key events
		/// forwarded to the server.
		/// </summary>
		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		/// <summary>
		/// Connect to a VNC server
		/// </summary>
		/// <returns></returns>
		public bool Connect()
		{
			// Only authentication types other than Password and VNC get cancellation and the
			// 15-second connect timeout. For Password or VNC, Disconnecting cannot cancel or abort
			// an attempt still in progress.
			bool backgroundThreadCanceled = _vncConnectionInformation.AuthentificationType != VNCAuthentificationType.Password && _vncConnectionInformation.AuthentificationType != VNCAuthentificationType.VNC;

			_backgroundWorker = new BackgroundWorker
			{
				WorkerSupportsCancellation = backgroundThreadCanceled
			};
			_backgroundWorker.DoWork += _backgroundWorker_DoWork;
			_backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
			// DoWork runs on a worker thread and blocks in VncConnect; RunWorkerCompleted handles
			// the result once DoWork returns.
			_backgroundWorker.RunWorkerAsync();

			if (backgroundThreadCanceled)
			{
				// If the connect is still running after 15000 ms, _backgroundWorkerTimer_Elapsed
				// cancels it and aborts the native attempt.
				_timerConnect = new Timer(15000);
				_timerConnect.Elapsed += _backgroundWorkerTimer_Elapsed;
				_timerConnect.Start();
			}

			// Always returns true; the real outcome arrives later through OnConnected or
			// OnDisconnect.
			return true;
		}

		/// <summary>
		/// Disconnect from the server
		/// </summary>
		public void Disconnecting()
		{
			// Teardown order: stop observing resign-active, detach the renderer, stop clipboard
			// sync, then unregister the context so later native callbacks find no view.
			NSNotificationCenter.DefaultCenter.RemoveObserver(_resignNSObj);

			RemoveView();

			if (_connected)
			{
				// Clearing _connected also ends the Render loop at its next check, and that loop
				// then does the native Cleanup itself.
				_connected = false;
				AR.A.Session.StopVNCClipboardSync(_vncContext, false);
			}

			bool isRemoved;
			lock (ARDDict) isRemoved = ARDDict.Remove(_vncContext);

			if (_backgroundWorker != null)
			{
				if (_backgroundWorker.WorkerSupportsCancellation && _backgroundWorker.IsBusy)
				{
					// Suppresses the "unable to connect" text in RunWorkerCompleted, because this
					// failure comes from a cancel requested here.
					_showConnectionFailure = false;
					_backgroundWorker.CancelAsync();

					// Aborts the native connect in progress; DoWork then sees CancellationPending
					// and tears down the context.
					int res = AR.A.Session.AbortConnection(_vncContext);
				}
			}

			if (_timerConnect != null)
			{
				_timerConnect.Stop();
			}
		}

		/// <summary>
		/// When FlagsChanged event there is a Flag change on the keyboard 
		/// </summary>
		/// <param name="theEvent"></param>
		public override void FlagsChanged(NSEvent theEvent)
		{
			// Modifier changes arrive here rather than in KeyDown; WriteAllModifierKeys forwards
			// the state of each modifier to the server.
			this.WriteAllModifierKeys(theEvent.ModifierFlags);

			base.FlagsChanged(theEvent);
		}

		/// <summary>
		/// Return the memory buffer of the selected renderer engine
		/// </summary>
		/// <returns></returns>
		public IMemoryBuffer GetBuffer()
		{
			return _erendererView.MemoryBuffer;
		}

		/// <summary>
		/// Return the current size of the server
		/// </summary>
		/// <returns></returns>
		public CGSize GetSessionSize()
		{
			// Asks the native session for the current server framebuffer size; this is not the
			// on-screen renderer size.
			return new CGSize(AR.A.Session.GetServerWidth(_vncContext), AR.A.Session.GetServerHeight(_vncContext));
		}

		/// <summary>
		/// When KeyDown event there was a Keydown on the keyboard
		/// </summary>
		/// <param name="theEvent"></param>
		public override void KeyDown(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (!_connected || (_vncConnectionInformation.ViewOnly))
				return;

			// ARD sessions (IsVNC false) skip the keysym lookup, the option toggle and key-state
			// tracking, and go straight to SendMacKeyPress.
			if (!AR.A.Session.IsVNC(_vncContext))
			{
				// macOS ARD send the correct char with modifiers. No need to use ascii key and other magic.
				SendMacKeyPress(theEvent, true);
				return;
			}

			// GetAsciiKey returns 0 for events it cannot map, and those are dropped for VNC
			// sessions.
			uint key = Client.KeyConversionHelper.GetAsciiKey(theEvent);

			if (key == 0)
				return;

			// Control_L + Shift_L + l
			if (_keyStates[0xE3] && _keyStates[0xE1] && key == 'l')
			{
				// The shortcut is handled locally: the 'l' is never sent, and left Alt is pressed
				// or released on the remote according to the new toggle value.
				_leftOptionPressed = !_leftOptionPressed;
				AR.A.Session.SendKeyOption(_vncContext, _leftOptionPressed, KeyCodeGetter.KEY_Alt_L);
				return;
			}

			if (_mouseKeymodModifierStates) // KEYMOD, only enable after got the mouse and key modifier states syncronization
			{
				if (key == 0xFF09) // Tab
				{
					_mouseKeymodModifierStates = false;
				}
				else
				{
					// The remote expects the left Super key to be held down before we can send mod and mouse clicks
					_gotMouseKeyModifierStates = true;
					AR.A.Session.SendKey(_vncContext, 0, 0xFFEB, true);
				}
			}

			// Only the low byte is used as the index so any keysym fits the 256-entry table; left
			// Control 0xFFE3, for example, lands at 0xE3, which the toggle check above reads.
			_keyStates[key & 0xFF] = true;

			SendMacKeyPress(theEvent, true);

			// Releases the left Super key that was pressed before the key, as long as KEYMOD mode
			// is still active.
			if (_mouseKeymodModifierStates)
			{
				AR.A.Session.SendKey(_vncContext, 0, 0xFFEB, false);
			}
		}

		/// <summary>
		/// When KeyUp event there is a Keyup on the keyboard 
		/// </summary>
		/// <param name="theEvent"></param>
		public override void KeyUp(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (!_connected || (_vncConnectionInformation.ViewOnly))
				return;

			if (!AR.A.Session.IsVNC(_vncContext))
			{
				// macOS ARD send the correct char with modifiers. No need to use ascii key and other magic.
				SendMacKeyPress(theEvent, false);
				return;
			}

			uint key = Client.KeyConversionHelper.GetAsciiKey(theEvent);

			if (key == 0)
				return;

			// KeyUp only clears the tracked state; unlike KeyDown it never wraps the key in a
			// Super press.
			_keyStates[key & 0xFF] = false;

			SendMacKeyPress(theEvent, false);
		}

		/// <summary>
		/// When MouseDown event a click on the left mouse button is performed
		/// </summary>
		/// <param name="theEvent"></param>
		public override void MouseDown(NSEvent theEvent)
		{
			// Takes keyboard focus even when input is blocked below, so the view still receives
			// key events afterwards.
			Window?.MakeFirstResponder(this);

			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;

			// The button is recorded before the flag is computed, so a later right press can see
			// that left is already down and emulate a middle click.
			_mouseDown[0] = true;
			// Window coordinates are passed through; SendMouseEvent converts them into remote
			// pixels.
			this.SendMouseEvent(GetMouseButtonFlag(MouseButton.Left), (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.MouseDown(theEvent);
		}

		/// <summary>
		/// When MouseDragged event a movement has been done while pressing left click on the mouse
		/// </summary>
		/// <param name="theEvent"></param>
		public override void MouseDragged(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;

			this.SendMouseEvent(GetMouseButtonFlag(MouseButton.Left), (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.MouseDragged(theEvent);
		}

		/// <summary>
		/// When MouseMoved event a movement with the mouse has been done
		/// </summary>
		/// <param name="theEvent"></param>
		public override void MouseMoved(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;

			// A mask of 0 reports movement with no button pressed; moves with a button held arrive
			// through the Dragged handlers instead.
			this.SendMouseEvent(0, (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.MouseMoved(theEvent);
		}

		/// <summary>
		/// When MouseUp event a release has been done on the left click of the mouse
		/// </summary>
		/// <param name="theEvent"></param>
		public override void MouseUp(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;

			_mouseDown[0] = false;
			// A mask of 0 reports every button as released, because each pointer event carries the
			// full button state.
			this.SendMouseEvent(0, (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.MouseUp(theEvent);
		}

		/// <summary>
		/// When OtherMouseDown event a click on a non left mouse button is performed
		/// </summary>
		/// <param name="theEvent"></param> 
		public override void OtherMouseDown(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;
			
			// Every non-left, non-right button is reported as the middle button.
			_mouseDown[1] = true;
			this.SendMouseEvent(GetMouseButtonFlag(MouseButton.Middle), (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.OtherMouseDown(theEvent);
		}

		/// <summary>
		/// When OtherMouseDragged event a movement has been done while pressing a non left click on the mouse
		/// </summary>
		/// <param name="theEvent"></param>
		public override void OtherMouseDragged(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;

			// Dragging with the middle button keeps the middle-button mask so the remote sees it
			// as still held.
			this.SendMouseEvent(GetMouseButtonFlag(MouseButton.Middle), (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.OtherMouseDragged(theEvent);
		}

		/// <summary>
		/// When OtherMouseUp event a release has been done on the left click of the mouse
		/// </summary>
		/// <param name="theEvent"></param>
		public override void OtherMouseUp(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;
			
			// Clears the middle-button state and sends an all-released mask.
			_mouseDown[1] = false;
			this.SendMouseEvent(0, (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.OtherMouseUp(theEvent);
		}

		/// <summary>
		/// Perform a paste of the remote content to the mac clip board
		/// </summary>
		public void PasteToDistantClipboard()
		{
			if (!_connected)
				return;

			// Whatever the local pasteboard holds is sent; a null value becomes an empty string.
			string val = PasteboardHelper.PasteboardContent;
			val = StringUtils.NullToEmpty(val);
            
			// The length argument is the UTF-8 byte count, not the character count; for example
			// "é" is 1 character but 2 bytes.
			AR.A.Session.SendClipboardData(_vncContext, val, System.Text.Encoding.UTF8.GetByteCount(val));
		}

		/// <summary>
		/// If normal event process it normally, if key down from SendCtrlAltDelete, SendAltF4 or other 
		/// </summary>
		/// <param name="theEvent"></param>
		/// <returns></returns>
		public override bool PerformKeyEquivalent(NSEvent theEvent)
		{
			// Shortcuts that ShortcutManager filters keep their normal AppKit handling; other key
			// equivalents are sent to the server while this view has focus.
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
		/// Send a clipboard request to the server
		/// </summary>
		public void RequestDistantClipboard()
		{
			// The server's reply arrives later through OnServerClipboard.
			AR.A.Session.RetreiveDistantClipboard(_vncContext);
		}

		/// <summary>
		/// Resign as first responder
		/// </summary>
		/// <returns></returns>
		public override bool ResignFirstResponder()
		{
			// Losing focus releases the emulated modifiers, so the remote does not keep them held.
			DeactivateEmulationInputs();
			return base.ResignFirstResponder();
		}

		/// <summary>
		/// Resize the control with the correct proportion
		/// </summary>
		public void ResizeControl()
		{
			NSView renderer = _erendererView as NSView;

			// Applies only in scaled mode (no scroll view), once connected with a renderer and a
			// native context.
			if (_scrollView != null || renderer == null || !_connected || _vncContext == nint.Zero)
			{
				return;
			}

			int remoteServerWidth = (int) AR.A.Session.GetServerWidth(_vncContext);
			int remoteServerHeight = (int) AR.A.Session.GetServerHeight(_vncContext);

			// While the server reports a pending buffer resize, restarting the 500 ms timer delays
			// Timer_Elapsed until resizes stop arriving.
			if (AR.A.Session.IsBufferResizePending(_vncContext))
			{
				_timerBufferResize.Stop();
				_timerBufferResize.Start();
			}

			// Scales by whichever side limits the fit. For example, a 1000x600 frame (ratio 1.67)
			// and a 1920x1080 server (ratio 1.78) use width: 1000/1920 = 0.52, which gives a
			// 1000x562 renderer centred at y = 19.
			nfloat serverRatio = this.Frame.Width / (nfloat) Frame.Height;
			nfloat imageRatio = (nfloat) ((float) remoteServerWidth / remoteServerHeight);
			float resize = (serverRatio > imageRatio) ? ((float) Frame.Height / remoteServerHeight) : ((float) Frame.Width / remoteServerWidth);

			int rendererWidth = (int) (remoteServerWidth * resize);
			int rendererHeight = (int) (remoteServerHeight * resize);

			int x = ((int) Frame.Width - rendererWidth) / 2;
			int y = ((int) Frame.Height - rendererHeight) / 2;

			renderer.Frame = new CGRect(x, y, rendererWidth, rendererHeight);

			// Mouse mapping reads this scaled size to convert view points back into server pixels.
			_serverSize = renderer.Frame.Size;
		}

		/// <summary>
		/// When RightMouseDown event a click on the right mouse button is performed
		/// </summary>
		/// <param name="theEvent"></param>
		public override void RightMouseDown(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;

			// Records right as held so a left press during it can emulate a middle click.
			_mouseDown[2] = true;
			this.SendMouseEvent(GetMouseButtonFlag(MouseButton.Right), (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.RightMouseDown(theEvent);
		}

		/// <summary>
		/// When RightMouseDragged event a movement has been done while pressing right click on the mouse
		/// </summary>
		/// <param name="theEvent"></param>
		public override void RightMouseDragged(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;

			this.SendMouseEvent(GetMouseButtonFlag(MouseButton.Right), (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.RightMouseDragged(theEvent);
		}


		/// <summary>
		/// When RightMouseUp event a release has been done on the right click of the mouse
		/// </summary>
		/// <param name="theEvent"></param>
		public override void RightMouseUp(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (_vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;
			
			// Clears the right-button state before sending the all-released mask.
			_mouseDown[2] = false;
			this.SendMouseEvent(0, (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);

			base.RightMouseUp(theEvent);
		}

		/// <summary>
		/// When ScrollWheel event there was a scroll with the mouse wheel
		/// </summary>
		/// <param name="theEvent"></param>
		public override void ScrollWheel(NSEvent theEvent)
		{
			// Prevent client input if ViewOnly is enabled
			if (theEvent.DeltaY == 0 || _vncContext == nint.Zero || _vncConnectionInformation.ViewOnly)
				return;
			
			// Each wheel step is sent as a press and release of the up (mask 8) or down (mask 16)
			// button; a positive DeltaY means up.
			MouseButton button = theEvent.DeltaY > 0 ? MouseButton.Up : MouseButton.Down;

			this.SendMouseEvent(GetMouseButtonFlag(button), (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);
			this.SendMouseEvent(0, (int) theEvent.LocationInWindow.X, (int) theEvent.LocationInWindow.Y);
		}

		/// <summary>
		/// Send an ALT+F4 to the remote server
		/// </summary>
		public void SendAltF4()
		{
			// alt
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE9, true);
			// F4
			AR.A.Session.SendKey(_vncContext, 0, 0xFFC1, true);

			// Keys are released in the reverse order they were pressed.
			AR.A.Session.SendKey(_vncContext, 0, 0xFFC1, false);
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE9, false);
		}

		/// <summary>
		/// Send an Ctrl+Alt+Del to the remote server
		/// </summary>
		public void SendCtrlAltDelete()
		{
			//ctrl
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE3, true);
			// alt
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE9, true);
			// delete
			AR.A.Session.SendKey(_vncContext, 0, 0xFFFF, true);

			// Releases run in reverse order: delete, then alt, then ctrl.
			AR.A.Session.SendKey(_vncContext, 0, 0xFFFF, false);
			// alt
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE9, false);
			// ctrl
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE3, false);
		}

		/// <summary>
		/// Send an Ctrl+Esc to the remote server
		/// </summary>
		public void SendCtrlEscape()
		{
			//ctrl
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE3, true);
			// escape
			AR.A.Session.SendKey(_vncContext, 0, 0xFF1B, true);

			// Escape is released before ctrl, the reverse of the press order.
			AR.A.Session.SendKey(_vncContext, 0, 0xFF1B, false);
			AR.A.Session.SendKey(_vncContext, 0, 0xFFE3, false);
		}

		/// <summary>
		/// Set the Renderer View according to the engine entered as parameter
		/// </summary>
		/// <param name="engine"></param>
		public void SetRendererView(RenderingEngine engine)
		{
			// Must be called before Connect: AddView, Render and the native callbacks all use the
			// renderer chosen here.
			_erendererView = RendererHelper.GetRendererView(engine);
		}

		/// <summary>
		/// Set up the Embedded ARD with all the necessary informations
		/// </summary>
		/// <param name="vncInfo"></param>
		/// <returns></returns>
		public bool Setup(VNCConnectionInformation vncInfo)
		{
			// Default values to use to use
			bool scaled = vncInfo.Scaled;

			_logPath = vncInfo.LogPath;
			_logName = vncInfo.LogName;
			_clientName = vncInfo.Host;
			// A port of zero or less falls back to 5900.
			_port = vncInfo.Port > 0 ? vncInfo.Port : 5900;
			_proxyHost = vncInfo.ProxyHost;
			// The delegates are kept in fields so they stay reachable for as long as native code
			// may call them; a delegate held only by native code could be garbage collected.
			_displayInfoCallback = new DisplayInfo2Callback(displayInfoCb);
			_vncDisplayChangeCallback = new VncDisplayChangeCallback(vncDisplayInfoCb);
			_vncVerifyCertificateCallback = new VncVerifyCertificateCallback(OnVerifyCertificate);
			_regionUpdatedCallback = new RegionUpdatedCallback(RegionUpdated);
			_clipboardCallback = new ServerClipboardCallback(OnServerClipboard);

			// Credential precedence: username with MsPassword, then Password alone, then a login
			// prompt. If prompting is disabled and nothing is set, the connection proceeds with
			// empty credentials.
			if (!string.IsNullOrWhiteSpace(vncInfo.Username) && !string.IsNullOrWhiteSpace(vncInfo.MsPassword))
			{
				_userName = vncInfo.Username ?? string.Empty;
				_password = vncInfo.MsPassword ?? string.Empty;
			}
			else if (!string.IsNullOrWhiteSpace(vncInfo.Password))
			{
				_password = vncInfo.Password ?? string.Empty;
			}
			else if(PromptForCredentialsEnabled)
			{
				// The last argument is true only for VNC connections. Cancelling the prompt makes
				// Setup return false before the connection information is stored.
				IUserLoginResult info = Kernel.UIService.ShowVNCLogin(_clientName, true, null, vncInfo.ConnectionType == ConnectionType.VNC);
				if (!info.Cancel)
				{
					// Domain and user name are combined into one full user name by the domain
					// service.
					_userName = Kernel.DomainService.GetUserFullName(info.Domain, info.UserName) ?? string.Empty;
					_password = info.Password ?? string.Empty;
				}
				else
				{
					return false;
				}
			}

			// Unscaled sessions show the renderer at server size inside a scroll view. From here
			// on, a non-null _scrollView is what marks unscaled mode throughout the class.
			if (!scaled)
			{
				_scrollView = new Client.DaldevelScrollView
				{
					AutohidesScrollers = true,
					HasHorizontalScroller = true,
					HasVerticalScroller = true,
					ScrollerStyle = NSScrollerStyle.Legacy, // le style Overlay fonctionne mal avec les scrollbar du renderer
					DisableScrollWheel = true
				};

				// custom clip view to center the document view
				_scrollView.ContentView = new CenteringClipView(_scrollView.Frame)
				{
					BackgroundColor = BackgroundColour
				};
			}

			// Authentication types not listed here keep the previous _encryptionType, which is 0
			// on a new view.
			switch (vncInfo.AuthentificationType)
			{
				case VNCAuthentificationType.ARD:
					_encryptionType = 30;
					break;

				case VNCAuthentificationType.VNC:
					_encryptionType = 31;
					break;

				case VNCAuthentificationType.Password:
					_encryptionType = 32;
					break;

				case VNCAuthentificationType.RSAAES:
					_encryptionType = 113;
					break;

				case VNCAuthentificationType.NotSet:
					_encryptionType = 17;
					break;

				case VNCAuthentificationType.Default:
					_encryptionType = 2;
					break;
			}

			// Some cases set only the colour depth and others only the encoding; the other value
			// keeps what it had. For example, Hextile on a new view sends encoding 5 with colour
			// depth 0.
			switch (vncInfo.Encoding)
			{
				case VNCEncoding.TRLE:
					_selectedEncoding = 6;
					_colorDepth = 4;
					break;
				case VNCEncoding.Zrle:
					_colorDepth = 2;
					break;
				case VNCEncoding.Zlib:
					_colorDepth = 1;
					break;
				case VNCEncoding.Hextile:
					_selectedEncoding = 5;
					break;
				case VNCEncoding.CopyRect:
					_selectedEncoding = 16;
					break;
				case VNCEncoding.RRE:
					_selectedEncoding = 0;
					break;
				case VNCEncoding.Tight:
					_selectedEncoding = 7;
					break;
				default:
					_selectedEncoding = 5;
					_colorDepth = 3;
					break;
			}

			// Stored last; if the login prompt was cancelled above, it is never set.
			_vncConnectionInformation = vncInfo;

			return true;
		}

		private static SessionSelectRequestType MapARDSessionSelectToDVLSessionSelect(ARDSessionSelectRequestType type)
		{
			// Any request type not listed maps to Virtual.
			switch (type)
			{
				case ARDSessionSelectRequestType.AskToShare:
					return SessionSelectRequestType.AskToShare;
				case ARDSessionSelectRequestType.Share:
					return SessionSelectRequestType.Share;
				default:
					return SessionSelectRequestType.Virtual;
			}
		}

		private static Core.DataTable GetDisplayDataTable(ushort numberOfDisplay, Display2[] displays)
		{
			// Builds the table for the display selection dialog, with one row per display in array
			// order and a 1-based number in the first column. Only the first numberOfDisplay
			// entries of displays are read.
			var displaysToSelect = new Core.DataTable();
			displaysToSelect.Columns.Add(new Core.DataColumn(LanguageJig.t(LanguageItem.Number)));
			displaysToSelect.Columns.Add(new Core.DataColumn(LanguageJig.t(LanguageItem.Primary)));
			displaysToSelect.Columns.Add(new Core.DataColumn(LanguageJig.t(LanguageItem.Resolution)));
			displaysToSelect.Columns.Add(new Core.DataColumn(LanguageJig.t(LanguageItem.Bits_per_pixel)));

			for (int i = 0; i < numberOfDisplay; ++i)
			{
				int number = i + 1;
				bool primary = displays[i].IsPrimary;
				int displayWidth = displays[i].Width;
				int displayHeight = displays[i].Height;

				displaysToSelect.Rows.Add(new object[]
				{
					number.ToString(),
					primary.ToString(),
					displayHeight.ToString(),
					displayWidth.ToString()
				});
			}

			return displaysToSelect;
		}

		private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread. It creates the native context, configures it, registers
			// callbacks and the dictionary entry, and then blocks in VncConnect.
			_vncContext = AR.A.Session.ConnectToVNC(_clientName, _port, _userName, _password, false);

			if (OptionManager.Options.EnableSessionLogging)
			{
				// A log file is created only when session logging is enabled and both the path and
				// the name are set.
				if (!string.IsNullOrWhiteSpace(_logPath) && !string.IsNullOrWhiteSpace(_logName))
				{

					AR.A.Session.CreateLogFile(_logPath, _logName);
				}
			}

			if (!string.IsNullOrEmpty(_proxyHost))
			{
				AR.A.Session.SetProxy(_vncContext, _proxyHost);
			}

			// Transport options have to be set on the context before VncConnect starts the
			// handshake.
			AR.A.Session.SetCryptType(_vncContext, _encryptionType);
			AR.A.Session.SetColourDepth(_vncContext, _colorDepth);
			AR.A.Session.SetPreferredEncoding(_vncContext, _selectedEncoding);

			// Callbacks are registered before connecting so that display and certificate callbacks
			// raised during the handshake are handled.
			AR.A.Session.SetDisplayInfo2CallbackOnVNCContext(_vncContext, _displayInfoCallback);
			AR.A.Session.SetOnServerClipboardCallback(_vncContext, _clipboardCallback);
			AR.A.Session.EnableClipboardSync(_vncContext, _clipboardCallback);
			AR.A.Session.SetUpdateRectCallback(_vncContext, _regionUpdatedCallback);
			AR.A.Session.SetDisplayChangeCallback(_vncContext, _vncDisplayChangeCallback);
			AR.A.Session.SetVerifyServerCertificateCallback(_vncContext, _vncVerifyCertificateCallback);
			AR.A.Session.SetARDClipboardCapability(_vncContext, _vncConnectionInformation.IsAppleRemoteDesktop ? (byte)0x02 : (byte)0x01);
			AR.A.Session.SetSessionSelectRequestType(_vncContext, (uint) MapARDSessionSelectToDVLSessionSelect(_vncConnectionInformation.SessionSelectRequestType));

			// Registration must come before VncConnect, since callbacks during the handshake look
			// the view up by context. Dictionary.Add throws if the same context is already
			// present.
			lock (ARDDict) ARDDict.Add(_vncContext, this);

			_connectionStatus = AR.A.Session.VncConnect(_vncContext);
			// On cancel, a connection that did succeed is cleaned up, and the status is forced
			// negative so RunWorkerCompleted takes the failure path.
			if (_backgroundWorker.WorkerSupportsCancellation && _backgroundWorker.CancellationPending)
			{
				_timerConnect?.Stop();

				if (_connectionStatus >= 0)
				{
					_connectionStatus = -1;
					int res = AR.A.Session.Cleanup(_vncContext);
				}
			}
		}

		private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			_timerConnect?.Stop();

			// Failure path: unregister the context, show the failure text unless the user
			// cancelled, and raise OnDisconnect.
			if (_connectionStatus < 0)
			{
				bool isRemoved;
				lock (ARDDict) isRemoved = ARDDict.Remove(_vncContext);

				if (_showConnectionFailure)
				{
					base.Text = string.Format(MsgResources.UnableToConnectToHostX, _clientName).ToNSString();
				}

				OnDisconnect?.Invoke(this, EventArgs.Empty);
				return;
			}

			// _connected must be true before AddView and before the render thread starts, because
			// the Render loop runs only while it stays true.
			_connected = true;
			AddView();

			OnConnected?.Invoke(this, EventArgs.Empty);

			// The render loop gets its own thread and runs until _connected is cleared.
			new Thread(Render).Start();

			// Focuses the view so typing goes to the session right away.
			Window?.MakeFirstResponder(this);
		}

		private CGPoint GetCursorPosition(int x, int y)
		{
			// In scroll mode the renderer is at server size, so view points are already remote
			// pixels.
			if (_scrollView != null)
				return new CGPoint(x, y);

			nfloat serverWidth = _serverSize.Width;
			nfloat serverHeight = _serverSize.Height;
			// In scaled mode the point is scaled from the renderer size to the selected display,
			// or to the whole server when there is no display list. For example, renderer 960x540
			// and remote 1920x1080 map (480,270) to (960,540).
			int remoteScreenWidth = (int) (_displayInfo.numberOfDisplays > 0 ? (uint) _displayInfo.displays[_selectedDisplayIndex].Width : AR.A.Session.GetServerWidth(_vncContext));
			int remoteScreenHeight = (int) (_displayInfo.numberOfDisplays > 0 ? (uint) _displayInfo.displays[_selectedDisplayIndex].Height : AR.A.Session.GetServerHeight(_vncContext));

			return new CGPoint((int)((x * remoteScreenWidth) / serverWidth), (int)((y * remoteScreenHeight) / serverHeight));
		}


		private byte GetMouseButtonFlag(MouseButton button)
		{
			// The right button maps to 3 for VNC connections and 4 otherwise; InvertMouseButtons
			// swaps left and right.
			int dvMacRight = _vncConnectionInformation.ConnectionType == ConnectionType.VNC ? 3 : 4;

			int buttonFlag = 0;
			switch (button)
			{
				case MouseButton.Left:
					buttonFlag = _vncConnectionInformation.InvertMouseButtons ? dvMacRight : 1;
					// With EmulateMiddleMouseButton on, pressing left while right is held (or
					// right while left is held) sends 2 instead.
					if (_vncConnectionInformation.EmulateMiddleMouseButton && _mouseDown[2])
					{
						buttonFlag = 2;
					}
					break;
				case MouseButton.Middle:
					buttonFlag = 2;
					break;
				case MouseButton.Right:
					buttonFlag = _vncConnectionInformation.InvertMouseButtons ? 1 : dvMacRight;
					if (_vncConnectionInformation.EmulateMiddleMouseButton && _mouseDown[0])
					{
						buttonFlag = 2;
					}
					break;
				case MouseButton.Up:
					// Wheel directions use masks 8 and 16, which ScrollWheel sends and then
					// clears.
					buttonFlag = 8;
					break;
				case MouseButton.Down:
					buttonFlag = 16; //0x10
					break;
			}

			return (byte)buttonFlag;
		}

		// Enable/disable Apple mouse/keyboard modifier keys
		private bool enableDisableVNCKeys(VNCKeySymbol keyvalue, bool state)
		{
			// Handles only Super_L and Super_R, returning true so WriteAllModifierKeys does not
			// forward them directly. A press arms KEYMOD mode; a release ends it.
			bool isKeyMatched = false;

			if ((keyvalue == VNCKeySymbol.XK_Super_L) || (keyvalue == VNCKeySymbol.XK_Super_R))
			{
				if (state)
				{
					this._mouseKeymodModifierStates = true;
				}
				else
				{
					// KEYMOD: a lone press and release of the key is forwarded as is
					if ((_mouseKeymodModifierStates == true) && (this._gotMouseKeyModifierStates == false))
					{
						AR.A.Session.SendKey(_vncContext, 0, (uint) keyvalue, true);
						AR.A.Session.SendKey(_vncContext, 0, (uint) keyvalue, false);
					}

					this._mouseKeymodModifierStates = false;
					this._gotMouseKeyModifierStates = false;
				}

				isKeyMatched = true;
			}

			return isKeyMatched;
		}

		private void Constructor()
		{
			// The observer releases emulated modifiers when the app goes inactive. The 500 ms
			// timer debounces buffer resizes: ResizeControl restarts it, so it fires only after
			// resizes stop.
			_resignNSObj = NSNotificationCenter.DefaultCenter.AddObserver(NSApplication.DidResignActiveNotification, ApplicationDidResignActiveCallback);
			_timerBufferResize = new Timer(500);
			_timerBufferResize.Elapsed += Timer_Elapsed;
		}

		private void Disconnected()
		{
			// Called on the render thread. RemoveView moves the detach onto the main thread, while
			// OnConnectionLost is raised on the render thread itself.
			RemoveView();

			// ReSharper disable once UseNullPropagation
			if (OnConnectionLost != null)
			{
				OnConnectionLost(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Receives local pasteboard changes once AddView has registered it. _copyingFromClient
		/// skips one change in each direction to stop echoes: after the server writes the
		/// pasteboard the resulting local change is dropped, and after this sends data the server's
		/// echoed copy is dropped.
		/// </summary>
		private void distantClipboardReceived(string content)
		{
			if (!_connected)
				return;

			if (_copyingFromClient)
			{
                _copyingFromClient = false;
				return;
			}

			content = StringUtils.NullToEmpty(content);

			// The length passed is the UTF-8 byte count, as in PasteToDistantClipboard().
			int len = System.Text.Encoding.UTF8.GetByteCount(content);

			_copyingFromClient = true;

			AR.A.Session.SendClipboardData(_vncContext, content, len);
		}

		/// <summary>
		/// Receives the server's display list and returns the displayId of the chosen display, or 0
		/// when none is chosen, in which case the stored list is left unchanged.
		/// </summary>
		private uint displayInfoCb(nint context, nint buffer, nint ptr)
		{
			var displayIndex = -1;
			
			EmbeddedARDView v = FindView(context);
			if (v == null)
			{
				return 0;
			}

			// Marshal from nint to managed structure
			DisplayInfo2 displayInfo = (DisplayInfo2)Marshal.PtrToStructure(ptr, typeof(DisplayInfo2));
			ushort numberOfDisplay = displayInfo.numberOfDisplays;

			if (numberOfDisplay == 0)
			{
				return 0;
			}

			VNCSelectDisplayMode selectMode = v._vncConnectionInformation.SelectDisplay;

			if (selectMode == VNCSelectDisplayMode.NotSet)
			{
				// NotSet falls back to the application's default selection mode.
				selectMode = Kernel.OptionService.DefaultVNCSelectDisplayMode;
			}

			switch (selectMode)
			{
				case VNCSelectDisplayMode.Index:
					// An out-of-range configured index leaves the choice to the primary-display
					// fallback below.
					if (v._vncConnectionInformation.SelectDisplayIndex < numberOfDisplay)
					{
						displayIndex = v._vncConnectionInformation.SelectDisplayIndex;
					}

					break;
				case VNCSelectDisplayMode.AskOnEachConnection:
					if (v._selectedDisplayIndex != -1 && v._selectedDisplayIndex < numberOfDisplay)
					{
						displayIndex = v._selectedDisplayIndex;
					}

					else if (numberOfDisplay == 1)
					{
						displayIndex = 0;
					}
					else
					{
						Core.DataTable displaysToSelect = GetDisplayDataTable(numberOfDisplay, displayInfo.displays);

						// InvokeOnMainThread waits for the dialog to close, so displayIndex is set
						// before it is used below.
						v.InvokeOnMainThread(() =>
						{
							displayIndex = Kernel.UIService.ShowSelectScreenDisplay(displaysToSelect);
						});
					}

					break;
			}


			// Default the first display to the main screen selected
			if (displayIndex == -1)
			{
				// The fallback picks the first display flagged primary; if none is flagged
				// primary, nothing is selected.
				for (int i = 0; i < numberOfDisplay; i++)
				{
					if (displayInfo.displays[i].IsPrimary)
					{
						displayIndex = i;
						break;
					}
				}
			}

			// Detect if size change and if selected screen changed
			if ( displayIndex > -1)
			{
				// The first time through, the old size is 0x0, so any chosen display counts as a
				// size change, and the Render loop will then reallocate the buffer.
				int oldWidth = v._displayInfo.numberOfDisplays == 0 ? 0 : v._displayInfo.displays[v._selectedDisplayIndex].Width;
				int oldHeight = v._displayInfo.numberOfDisplays == 0 ? 0 : v._displayInfo.displays[v._selectedDisplayIndex].Height;

				var newDisplay = displayInfo.displays[displayIndex];
				if (oldWidth != newDisplay.Width || oldHeight != newDisplay.Height)
				{
					_fullscreenChanged = true;
				}
			}
			
			// Keep a copy of the display info and copy the selected display, when one was chosen
			if (displayIndex > -1)
			{
				// The list and the index are stored together so GetCursorPosition always indexes a
				// valid entry.
				v._displayInfo = displayInfo;
				v._selectedDisplayIndex = displayIndex;
			}

			if (displayIndex <= -1)
			{
				return 0;
			}

			return displayInfo.displays[displayIndex].displayId;
		}

		private void RegionUpdated(nint context, int x, int y, int width, int height)
		{
			var v = FindView(context);
			if (v != null)
			{
				// Forwards the dirty rectangle so the renderer can redraw just that area.
				v._erendererView.RegionUpdated(new CGRect(x, y, width, height));
			}
		}

		private void ResizeControl(nint context, int width, int height)
		{
			EmbeddedARDView c = FindView(context);
			if (c != null)
			{
				if (c._erendererView is NSView renderer)
				{
					// In scroll mode the renderer frame is set to server size so the scroll view
					// can scroll across it; in scaled mode the frame is handled by the
					// parameterless ResizeControl.
					if (_scrollView != null)
					{
						renderer.Frame = new CGRect(0, 0, width, height);
					}

					// A new buffer of 4 bytes per pixel is allocated; for example, 1920x1080 needs
					// 8,294,400 bytes.
					c._erendererView.Initialize(UnmanagedMemoryBuffer.NewInstance(width * height * 4), width, height);
				}
			}
		}

		private void OnServerClipboard(nint context, nint buffer, int length)
		{
			if (context == nint.Zero) return;

			// A null buffer, or text that cannot be converted, is ignored.
			if (buffer == nint.Zero)
				return;

			string clipboard = Marshal.PtrToStringAuto(buffer, length);
			if (clipboard == null)
				return;


			// Drops the server's echo of text that distantClipboardReceived just sent.
			if (_copyingFromClient)
			{
                _copyingFromClient = false;
				return;
			}

			var owner = FindView(context);
			if (owner != null)
			{
				if (!owner._vncConnectionInformation.DisableClipboard)
				{
					// The text is trimmed to at most length characters.
					var clipboardString = clipboard.Substring(0, clipboard.Length > length ? length : clipboard.Length);
					InvokeOnMainThread(() =>
					{
						// Setting the flag before writing makes distantClipboardReceived drop the
						// local change that this write triggers.
						_copyingFromClient = true;
						NSPasteboard pboard = NSPasteboard.GeneralPasteboard;
						pboard.ClearContents();
						pboard.SetStringForType(clipboardString, (string) NSPasteboard.NSStringType);
					});
				}
			}
		}

		private void vncDisplayInfoCb(nint context, nint info)
		{
			EmbeddedARDView c = FindView(context);

			if (c != null)
			{
				// The buffer resize is queued on the main thread without waiting; the framebuffer
				// copy follows right away on this thread.
				c.BeginInvokeOnMainThread(() =>
				{
					c.ResizeControl(_vncContext, (int) AR.A.Session.GetServerWidth(_vncContext), (int) AR.A.Session.GetServerHeight(_vncContext));
				});

				c.CopyFrameBuffer();
			}
		}

		private int OnVerifyCertificate(nint context, nint derBuf, int buflen)
		{
			EmbeddedARDView c = FindView(context);

			if (c != null)
			{

				// Stops the connect watchdog so the timeout cannot abort the attempt while the
				// user reads the prompt.
				if (c._timerConnect != null)
				{
					c._timerConnect.Stop();
				}

				// get the data from the pointer received
				byte[] dataArray = new byte[buflen];
				// The certificate arrives as buflen DER bytes and is copied into managed memory.
				Marshal.Copy(derBuf, dataArray, 0, buflen);

				// create X509Certificate
				var mycert = new X509Certificate(dataArray);

				// create policy
				SecPolicy policy = SecPolicy.CreateSslPolicy(true, this._clientName);
				// create security trust
				var secTrust = new SecTrust(mycert, policy);

				// evaluates certificate
				SecTrustResult result = secTrust.Evaluate();
				// Proceed and Unspecified both count as trusted, and 0 is returned without asking
				// the user.
				if (result == SecTrustResult.Proceed || result == SecTrustResult.Unspecified)

				{
					return 0;
				}

				// Waits for any pending full-screen start before the panel is shown.
				SetFullScreen();

				int validate = -1;
				ThreadManager.Invoke(() =>
				{
					CertificateTrustPanel panel = CertificateTrustPanel.SharedCertificateTrustPanel;
					panel.AlternateButtonTitle = UIResources.butCancel;
					// The panel's RunModal result minus one is returned to native code as the
					// verdict.
					validate = panel.RunModal(secTrust.Handle, string.Format(UIResources.lblTheCertificateForXCouldntBeVerifiedDoYouWantToContinue, this._clientName)) - 1;
				}, false, false);

				return validate;
			}

			// Returns -1 when the context has no registered view.
			return -1;
		}

		private void AddView()
		{
			NSView renderer = _erendererView as NSView;
			int serverWidth = (int) AR.A.Session.GetServerWidth(_vncContext);
			int serverHeight = (int) AR.A.Session.GetServerHeight(_vncContext);

			if (_scrollView != null)
			{
				// Scroll mode: the scroll view fills this view and hosts the renderer as its
				// document, at full server size.
				_scrollView.Frame = new CGRect(0, 0, Frame.Width, Frame.Height);
				_scrollView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
				_scrollView.BorderType = NSBorderType.NoBorder;
				AddSubview(_scrollView);
				_serverSize = new CGSize(serverWidth, serverHeight);
				_scrollView.ContentView.DocumentView = renderer;
			}
			else if (renderer != null)
			{
				// Scaled mode: sizes and centres the renderer before adding it as a direct
				// subview.
				ResizeControl();
				renderer.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
				AddSubview(renderer);
			}

			NSTrackingAreaOptions options = NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.InVisibleRect;
			// MouseMoved in the tracking options is what makes MouseMoved events arrive without a
			// button held; InVisibleRect keeps the area matched to the visible bounds.
			AddTrackingArea(new NSTrackingArea(Bounds, options, this, null));

			// Allocates the renderer buffer at server size once the renderer has been placed.
			ResizeControl(_vncContext, serverWidth, serverHeight);

			PasteboardHelper.RegisterCallback(distantClipboardReceived);
		}

		private void RemoveView()
		{
			var renderer = _erendererView as NSView;

			// Detaching is done on the main thread so the render thread can call this too.
			renderer?.InvokeOnMainThread(() => renderer.RemoveFromSuperview());
		}

		private void Timer_Elapsed(object sender, EventArgs e)
		{
			// Stops the timer so it fires only once per restart.
			_timerBufferResize.Stop();

			if (_vncContext == nint.Zero)
				return;

			uint serverWidth = AR.A.Session.GetServerWidth(_vncContext);
			uint serverHeight = AR.A.Session.GetServerHeight(_vncContext);

			InvokeOnMainThread(() =>
			{
				// When the view frame differs from the server size, the renderer is resized to the
				// frame and the server is asked for a matching desktop size. For example, a
				// 1440x900 frame sends SetDesktopSize(1440, 900).
				if (Frame.Width == (nfloat) serverWidth && Frame.Height == (nfloat) serverHeight)
					return;

				if (_erendererView is NSView renderer)
				{
					renderer.Frame = new CGRect(0, 0, Frame.Width, Frame.Height);
					_serverSize = renderer.Frame.Size;
					AR.A.Session.SetDesktopSize(_vncContext, (ushort) Frame.Width, (ushort) Frame.Height);
				}
			});
		}

		private void SendMacKeyPress(NSEvent ns_evt, bool isDown)
		{
			// Picks which characters to send for the event, then sends each UTF-16 unit through
			// the ushort overload.
			String unmodified = ns_evt.CharactersIgnoringModifiers;
			String rawChars = ns_evt.Characters;
			NSEventModifierMask flags = ns_evt.ModifierFlags;

			// With Caps Lock on, the unmodified characters are upper-cased.
			if ((flags & NSEventModifierMask.AlphaShiftKeyMask) != 0) // ? NSEventModifierFlagCapsLock
			{
				unmodified = unmodified.ToUpper();
			}

			String raw;

			// Fix for cmd+c and similar combos. https://bugs.chromium.org/p/chromium/issues/detail?id=23393#c112
			if (rawChars.Length > 0 && rawChars[0] < 0x20)
			{
				raw = unmodified;
			}
			else if (rawChars.Length > 0 && rawChars[0] < 0x80 && (flags & NSEventModifierMask.CommandKeyMask) == 0 && !rawChars.Equals(unmodified))
			{
				// For an ASCII character produced by a modifier without Command, the typed
				// character itself is sent.
				raw = rawChars;
			}
			else
			{
				raw = rawChars;

				if ((flags & (NSEventModifierMask.AlphaShiftKeyMask | NSEventModifierMask.ShiftKeyMask)) != 0 && (flags & NSEventModifierMask.CommandKeyMask) != 0)
				{
					// Shift or Caps Lock with Command: send the upper case character
					raw = raw.ToUpper();
				}
			}


			for (int i = 0; i < raw.Length; i++)
			{
				char c = raw[i];
				ushort keycode = c;

				// Keypad characters below 0x40 are moved into the 0xF600 block; for example,
				// keypad '5' (0x35) becomes 0xF635.
				if ((flags & NSEventModifierMask.NumericPadKeyMask) != 0 && c < 0x40)
				{
					keycode += 0xF600;
				}

				SendMacKeyPress(keycode, isDown);
			}
		}

		private void SendMacKeyPress(ushort key, bool isDown)
		{
			// The 0 or 1 value selects the surrogate slot, so a pending press pair never mixes
			// with a release.
			int down = isDown ? 1 : 0;

			uint keyCode = 0;

			// Surrogate handling: a high surrogate is stored and not sent, and a low surrogate is
			// combined with it into one Unicode keysym. For example, U+1F600 (D83D, DE00) gives
			// 0x01010000 + 0xF400 + 0x200 = 0x0101F600, which is 0x01000000 + 0x1F600.
			if ((key & 0xF800) == 0xD800)
			{
				if ((key & 0x400) != 0)
				{
					if (s_utf16HighSurrogate[down] != 0)
					{
						keyCode = 0x01010000 + (s_utf16HighSurrogate[down] - 0xD800u << 10) + (key - 0xDC00u);
						s_utf16HighSurrogate[down] = 0;
					}
					else
					{
						// There is no valid hight surrogate to match with this lower surrogate
						return;
					}
				}
				else
				{
					s_utf16HighSurrogate[down] = key;
					return;
				}
			}
			else
			{
				// Any non-surrogate unit discards a pending high surrogate.
				s_utf16HighSurrogate[down] = 0;

				// key & 0xFF80 picks the 128-unit block, and each table is indexed by the low
				// bits. A zero from the page 0, F6 or F7 tables drops the key.
				switch (key & 0xFF80)
				{
					case 0x0000:
					case 0x0080:
						keyCode = Client.KeyConversionHelper.GetPage0()[key];
						if (keyCode == 0)
						{
							return;
						}

						break;
					case 0x0100:
						keyCode = Client.KeyConversionHelper.GetPage1()[key & 0x007F];
						break;
					case 0x0380:
						keyCode = Client.KeyConversionHelper.GetPage3()[key & 0x007F];
						break;
					case 0x0400:
						keyCode = Client.KeyConversionHelper.GetPage4()[key & 0x007F];
						break;
					case 0x0580:
						if ((key & 0x0040) != 0)
						{
							keyCode = Client.KeyConversionHelper.GetPage5()[key & 0x003F];
						}
						break;
					case 0x0600:
						keyCode = Client.KeyConversionHelper.GetPage6()[key & 0x007F];
						break;
					case 0x0E00:
						keyCode = Client.KeyConversionHelper.GetPagee()[key & 0x007F];
						break;
					case 0x3080:
						keyCode = Client.KeyConversionHelper.GetPage30()[key & 0x007F];
						break;
					case 0xF600:
						if (key < 0xF640)
						{
							keyCode = Client.KeyConversionHelper.GetPagef6()[key & 0x003F];
							if (keyCode == 0)
							{
								return;
							}
						}

						break;
					case 0xF700:
						keyCode = Client.KeyConversionHelper.GetPagef7()[key & 0x007F];
						if (keyCode == 0)
						{
							return;
						}

						break;
				}

				if (keyCode == 0u)
				{
					// Units with no table entry fall back to the Unicode keysym 0x01000000 + code
					// unit; for example, U+4E2D becomes 0x01004E2D.
					keyCode = key + 0x01000000u;
				}
			}

			// Applies the same KEYMOD wrapping as KeyDown, but to presses only.
			if (isDown && _mouseKeymodModifierStates)
			{
				if (keyCode == 0xFF09) // Tab
				{
					_mouseKeymodModifierStates = false;
				}
				else
				{
					// The remote expects the left Super key to be held down before we can send mod and mouse clicks
					_gotMouseKeyModifierStates = true;
					AR.A.Session.SendKey(_vncContext, 0, 0xFFEB, true);
				}
			}

			AR.A.Session.SendKey(_vncContext, 0, keyCode, isDown);

			if (isDown && _mouseKeymodModifierStates)
			{
				AR.A.Session.SendKey(_vncContext, 0, 0xFFEB, false);
			}
		}

		private void SendMouseEvent(byte buttonMask, int x, int y)
		{
			if (!_connected)
				return;

			NSView renderer = _erendererView as NSView;

			if (renderer != null)
			{
				CGRect rect;
				if (_scrollView != null)
				{
					NSView contentView = _scrollView.ContentView;
					// rect gives the content origin in window coordinates, which is used to make
					// the point local.
					rect = contentView.ConvertRectToView(contentView.Bounds, null);
				}
				else
				{
					rect = ConvertRectToView(renderer.Bounds, null);
				}

				nfloat offsetX = 0;
				nfloat offsetY = 0;
				if (_scrollView == null)
				{
					// In scaled mode the renderer is centred, so the margins are removed. For
					// example, a 1000x600 view with a 960x540 renderer gives offsets of 20 and 30.
					offsetX = ((int) Frame.Width - _serverSize.Width) / 2;
					offsetY = ((int) Frame.Height - _serverSize.Height) / 2;
				}

				int localX = (int) (x - rect.X + HorizontalScroll - offsetX);
				// AppKit's window Y grows upward, so Y is flipped to be measured from the renderer
				// top. With the view at the window origin, a click at (500,300) in the example
				// above becomes (480,270).
				int localY = (int) (_serverSize.Height + offsetY - (y - rect.Y + VerticalScroll));

				CGPoint cursorPosition = GetCursorPosition(localX, localY);

				// The remote coordinates are sent as unsigned 16-bit values.
				AR.A.Session.SendCursor(_vncContext, buttonMask, (ushort) cursorPosition.X, (ushort) cursorPosition.Y);
			}
		}

		private void CopyFrameBuffer()
		{
			// Copies the native framebuffer into the renderer's memory buffer through its handle.
			int res = AR.A.Session.CopyFrameBuffer(_vncContext, _erendererView.MemoryBuffer.Handle);
		}

		private void WriteAllModifierKeys(NSEventModifierMask myFlags)
		{
			if (!_connected)
				return;

			// Check the state of each modifier and generate remote key events if the states are different from remote server

			if (!enableDisableVNCKeys(_vncConnectionInformation.AltKeySymbol, (myFlags & NSEventModifierMask.AlternateKeyMask) == NSEventModifierMask.AlternateKeyMask))
			{
				AR.A.Session.SendKey(_vncContext, 0, (uint)_vncConnectionInformation.AltKeySymbol, (myFlags & NSEventModifierMask.AlternateKeyMask) == NSEventModifierMask.AlternateKeyMask);
				_keyStates[(uint)_vncConnectionInformation.AltKeySymbol & 0xFF] = (myFlags & NSEventModifierMask.AlternateKeyMask) == NSEventModifierMask.AlternateKeyMask;
			}

			if (!enableDisableVNCKeys(_vncConnectionInformation.CtrlKeySymbol, (myFlags & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask))
			{
				AR.A.Session.SendKey(_vncContext, 0, (uint)_vncConnectionInformation.CtrlKeySymbol, (myFlags & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask);
				_keyStates[(uint)_vncConnectionInformation.CtrlKeySymbol & 0xFF] = (myFlags & NSEventModifierMask.ControlKeyMask) == NSEventModifierMask.ControlKeyMask;
			}

			if (!enableDisableVNCKeys(_vncConnectionInformation.ShiftKeySymbol, (myFlags & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask))
			{
				AR.A.Session.SendKey(_vncContext, 0, (uint)_vncConnectionInformation.ShiftKeySymbol, (myFlags & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask);
				_keyStates[(uint)_vncConnectionInformation.ShiftKeySymbol & 0xFF] = (myFlags & NSEventModifierMask.ShiftKeyMask) == NSEventModifierMask.ShiftKeyMask;
			}

			if (!enableDisableVNCKeys(_vncConnectionInformation.CommandKeySymbol, (myFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask))
			{
				AR.A.Session.SendKey(_vncContext, 0, (uint)_vncConnectionInformation.CommandKeySymbol, (myFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask);
				_keyStates[(uint)_vncConnectionInformation.CommandKeySymbol & 0xFF] = (myFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask;
			}
		}

		private void Render()
		{
			// The loop runs until the connection fails or Disconnecting clears _connected.
			while (_connected)
			{
				AR.A.Session.BufferLock(_vncContext);

				int rendererStatus = -1;
				// The copy and the native update both run under the buffer's lock object.
				lock (_erendererView.MemoryBuffer.Lock)
				{
					CopyFrameBuffer();
					rendererStatus = AR.A.Session.RendererUpdate(_vncContext);
				}

				// A negative update status means the connection is lost: the loop stops and
				// OnConnectionLost is raised.
				if (rendererStatus < 0)
				{
					_connected = false;
					Disconnected();
					break;
				}

				if (_erendererView is NSView scaledImageView)
				{
					// A size change flagged by displayInfoCb reallocates the buffer. The server
					// size is read here and then passed to the main thread.
					if (_fullscreenChanged)
					{
						var tmpWidth = (int)AR.A.Session.GetServerWidth(_vncContext);
						var tmpHeight = (int)AR.A.Session.GetServerHeight(_vncContext);
						_fullscreenChanged = false;

						InvokeOnMainThread(() => this.ResizeControl(_vncContext, tmpWidth, tmpHeight));
					}

					InvokeOnMainThread(() => scaledImageView.NeedsDisplay = true);
				}
			}

			// This cleanup runs however the loop ended. It unhooks the timer and pasteboard
			// callback, frees the native context, and drops the renderer.
			_timerBufferResize.Stop();
			_timerBufferResize.Elapsed -= Timer_Elapsed;
			PasteboardHelper.UnregisterCallback(distantClipboardReceived);
			int res = AR.A.Session.Cleanup(_vncContext);
			_erendererView = null;
		}

		private void SetFullScreen()
		{
			// Runs at most once per view. The window controller is read on the main thread, and
			// the calling thread then polls every 20 ms until the window is full screen.
			if (_vncConnectionInformation.StartFullscreen && !_fullscreenChecked)
			{
				UndockedContainerWindowController delegateWindow = null;
				InvokeOnMainThread(() =>
				{
					if (Window != null)
					{
						delegateWindow = Window.WindowController as UndockedContainerWindowController;
					}
				});

				if (delegateWindow != null)
				{
					while (!delegateWindow.FullScreen)
					{
						Thread.Sleep(20);
					}
				}

				_fullscreenChecked = true;
			}
		}

		private void _backgroundWorkerTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Stops first so the watchdog fires only once; a still-running connect is cancelled
			// and aborted, and DoWork then cleans up.
			_timerConnect.Stop();
			
			if (_backgroundWorker.IsBusy)
			{
				_backgroundWorker.CancelAsync();
				AR.A.Session.AbortConnection(_vncContext);
			}
		}

		private void ApplicationDidResignActiveCallback(NSNotification obj)
		{
			// Modifier releases that happen while another app is active never reach this view, so
			// they are released remotely here.
			DeactivateEmulationInputs();
		}

		private void DeactivateEmulationInputs()
		{
			// Ends KEYMOD mode, then releases alt, ctrl and shift on the server.
			_mouseKeymodModifierStates = false;
			_gotMouseKeyModifierStates = false;

			if (_connected)
			{
				if (_vncContext != nint.Zero)
				{
					// alt, ctrl, shift
					AR.A.Session.SendKey(_vncContext, 0, 0xFFE9, false);
					AR.A.Session.SendKey(_vncContext, 0, 0xFFE3, false);
					AR.A.Session.SendKey(_vncContext, 0, 0xFFE1, false);
				}
			}
		}

		private class CenteringClipView : NSClipView
		{
			public CenteringClipView(CGRect frameRect) : base(frameRect)
			{
			}

			public CenteringClipView()
			{
			}

			// to center the document in the scrollview when smaller than the frame
			public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
			{
				// When the visible area is larger than the document, a negative origin centres the
				// document. For example, a 1200-wide clip and a 1000-wide document give X = -100,
				// leaving a 100-point margin on each side.
				CGRect constrained = base.ConstrainBoundsRect(proposedBounds);

				if (DocumentView == null)
				{
					return constrained;
				}

				CGRect frame = DocumentView.Frame;
				if (proposedBounds.Width >= frame.Width)
				{
					constrained.X = (proposedBounds.Width - frame.Width) / -2;
				}

				if (proposedBounds.Height >= frame.Height)
				{
					constrained.Y = (proposedBounds.Height - frame.Height) / -2;
				}

				return constrained;
			}
		}

		private enum MouseButton
		{
			/// <summary>
			/// Left, Middle and Right double as indices into _mouseDown.
			/// </summary>
			Left = 0,
			Middle = 1,
			Right = 2,
			Up = 3,
			Down = 4
		}
	}
}
