/*
 * Runs an RDP session whose FreeRDP controller lives behind a BrowserSandbox connection, while a
 * local view draws it. The constructor connects the sandbox, makes this object the controller's
 * delegate and picks a rendering view; Connect later sizes that view and starts authentication.
 * Key masks, read-only mode and shortcuts are kept in fields and pushed to the controller only if
 * the sandbox is connected when they are set. Most commands and queries are skipped or return 0,
 * false or null while the sandbox is down. A sandbox drop that Disconnect did not request is
 * reported through DidError.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using CoreGraphics;
    using Foundation;

    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Shared.Types;
    using Client;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Utils.Types;
    using Daldevel.RemoteDesktopManager.Business.Types;
    using Client.RemoteDesktopManager;
    using Shared;
	using Daldevel.RemoteDesktopManager.Business.Sandboxes;
	using Daldevel.FreeRDP.ObjCShared;
	using Daldevel.FreeRDP.Shared.Protocol;
	using Daldevel.RemoteDesktopManager.Utils.Types.Protocols;

public class SandboxedFreeRDPClient : BaseFreeRDPClient
{
    /// <summary>
    /// Set by Disconnect and never cleared, so OnBrowserDisconnected can tell a requested shutdown
    /// from a failure.
    /// </summary>
    private bool _disconnectRequested = false;
    private bool _invertHungarianCharacter;
    /// <summary>
    /// Created in Init; most members check its Connected flag before touching
    /// RemoteFXViewController.
    /// </summary>
    private BrowserSandbox _fuSandbox;
    private ISandboxedFreeRDPView _view;
    private NSDictionary[] _mappedShortcuts;

    /// <summary>
    /// Registers the assembly holding MRDPViewController with the Objective-C runtime once, before
    /// any instance is created.
    /// </summary>
    static SandboxedFreeRDPClient()
    {
        ObjCRuntime.Runtime.RegisterAssembly(typeof(Daldevel.FreeRDP.MRDPViewController).Assembly);
    }

    /// <summary>
    /// Start as the standard AppKit masks; the setters below replace them.
    /// </summary>
    private NSEventModifierMask _alternateKeyMask = NSEventModifierMask.AlternateKeyMask;
    private NSEventModifierMask _commandKeyMask = NSEventModifierMask.CommandKeyMask;
    private NSEventModifierMask _controlKeyMask = NSEventModifierMask.ControlKeyMask;
    private NSEventModifierMask _shiftKeyMask = NSEventModifierMask.ShiftKeyMask;

    public SandboxedFreeRDPClient(Connection connection) : base(connection)
    {
        Init(connection);
    }

    /// <summary>
    /// Handlers are attached directly to the view, so they depend on Init having set _view.
    /// </summary>
    public override event IpcExceptionHandler OnIpcException
    {
        add => _view.OnIpcException += value;
        remove => _view.OnIpcException -= value;
    }

    /// <summary>
    /// The field is updated even while disconnected, but the controller only receives the value if
    /// the sandbox is connected at that moment; a later connection does not resend it.
    /// </summary>
    public override NSEventModifierMask AlternateKeyMask
    {
        get => _alternateKeyMask;
        set
        {
            _alternateKeyMask = value;
            if (_fuSandbox.Connected)
                _fuSandbox.RemoteFXViewController.AlernateKeyModifierMask = value;
        }
    }

    public override NSEventModifierMask CommandKeyMask
    {
        get => _commandKeyMask;
        set
        {
            _commandKeyMask = value;
            if (_fuSandbox.Connected)
                _fuSandbox.RemoteFXViewController.CommandKeyModifierMask = value;
        }
    }

    /// <summary>
    /// Gives the controller's own state value, or 0 when the sandbox link is down.
    /// </summary>
    public override short Connected => _fuSandbox.Connected ? _fuSandbox.RemoteFXViewController.Connected : (short)0;

    public override NSEventModifierMask ControlKeyMask
    {
        get => _controlKeyMask;
        set
        {
            _controlKeyMask = value;
            if (_fuSandbox.Connected)
                _fuSandbox.RemoteFXViewController.ControlKeyModifierMask = value;
        }
    }

    /// <summary>
    /// Follows the same pattern as the key masks: stored always, forwarded only while connected.
    /// </summary>
    public override bool InvertHungarianCharacter
    {
        get => _invertHungarianCharacter;
        set
        {
            _invertHungarianCharacter = value;
            if (_fuSandbox.Connected)
                _fuSandbox.RemoteFXViewController.InvertHungarianChar = value;
        }
    }

    /// <summary>
    /// The read-only flag is stored by the base class and mirrored to the controller through
    /// SetReadOnly.
    /// </summary>
    public override bool IsReadOnly
    {
        get => base.IsReadOnly;
        set
        {
            base.IsReadOnly = value;
            if (_fuSandbox.Connected)
                _fuSandbox.RemoteFXViewController.SetReadOnly(value);
        }
    }

    public override NSDictionary[] MappedShortcuts
    {
        get => _mappedShortcuts;
        set
        {
            _mappedShortcuts = value;
            if (_fuSandbox.Connected)
                _fuSandbox.RemoteFXViewController.DictShortcuts = value;
        }
    }

    /// <summary>
    /// Null if the chosen view type is not an NSView.
    /// </summary>
    public override NSView RDPView => _view as NSView;

    public override NSEventModifierMask ShiftKeyMask
    {
        get => _shiftKeyMask;
        set
        {
            _shiftKeyMask = value;
            if (_fuSandbox.Connected)
                _fuSandbox.RemoteFXViewController.ShiftKeyModifierMask = value;
        }
    }

    /// <summary>
    /// Exported as viewFrame so Objective-C code can ask for the frame. The read runs through
    /// InvokeOnMainThread, which waits for the block, so result is set before it is returned; if
    /// reading the frame throws, the error is logged and null is returned.
    /// </summary>
    [Export("viewFrame")]
    private NSValue GetViewFrame()
    {
        NSValue result = null;
        InvokeOnMainThread(() =>
        {
            try
            {
                result = NSValue.FromCGRect(_view.Frame);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        });
        return result;
    }
    
    /// <summary>
    /// Does nothing unless the sandbox is connected. The view is set to the desktop size at the
    /// origin before authenticating, for example a 1920 by 1080 desktop gives the frame (0, 0,
    /// 1920, 1080).
    /// </summary>
    public override void Connect()
    {
        if (_fuSandbox.Connected)
        {
	        _view.Frame = new CGRect(0, 0, DesktopWidth, DesktopHeight);
			_fuSandbox.RemoteFXViewController.Authenticate();
        }
    }

    public override void Disconnect()
    {
    	// Set before the early returns, so even a call with no sandbox or a dropped one marks the
    	// shutdown as requested.
    	_disconnectRequested = true;
        if (_fuSandbox == null)
            return;

        if (!_fuSandbox.Connected)
            return;
        
        // The controller session is closed before the sandbox link it is reached through.
        _fuSandbox.RemoteFXViewController?.Disconnect();
        _fuSandbox.Disconnect();
    }

    public override bool Focus()
    {
        // Returns false when the view is not in a window.
        if (RDPView.Window != null)
            return RDPView.Window.MakeFirstResponder(RDPView);
        return false;
    }

    /// <summary>
    /// Only discReason is passed on; extendedDisconnectReason is ignored. The cast to int turns
    /// values above int.MaxValue negative, for example 0x80000000 becomes -2147483648.
    /// </summary>
    public override string GetErrorDescription(uint discReason, uint extendedDisconnectReason)
    {
		if (!_fuSandbox.Connected)
			return null;

		return _fuSandbox.RemoteFXViewController.GetErrorDescription((int)discReason);
    }

    public override void Reconnect()
    {
        // Always throws.
        throw new NotSupportedException();
    }

    public override void RedirectDrive(string name, string path)
    {
        if (_fuSandbox.Connected)
            _fuSandbox.RemoteFXViewController.RedirectDrive(name, path);
    }

    public override void SendAppSwitch()
    {
        if (_fuSandbox.Connected)
            _fuSandbox.RemoteFXViewController.SendAppSwitch();
    }

    public override void SendCtrlAltDelete()
    {
        if (_fuSandbox.Connected)
            _fuSandbox.RemoteFXViewController.SendCtrlAltDelete();
    }

    public override void SendKey(ushort key)
    {
        if (_fuSandbox.Connected)
            _fuSandbox.RemoteFXViewController.SendKey(key);
    }

    public override void SendKey(ushort key, ushort modifier)
    {
        if (_fuSandbox.Connected)
            _fuSandbox.RemoteFXViewController.SendKey(key, modifier);
    }

    public override void SendKeystrokes(string keys)
    {
        if (_fuSandbox.Connected)
            _fuSandbox.RemoteFXViewController.SendKeystrokes(keys);
    }

    public override void SendStart()
    {
        if (_fuSandbox.Connected)
            _fuSandbox.RemoteFXViewController.SendStart();
    }

    /// <summary>
    /// Checks only that a view exists, not the sandbox state.
    /// </summary>
    public override void SmartResize()
    {
        if (_view != null)
            _view.SmartResize();
    }

    /// <summary>
    /// ServerFeature values are passed to the controller as plain ints; this and the methods below
    /// return false, 0 or null, or do nothing, while the sandbox is down.
    /// </summary>
    internal override bool IsRdpServerFeatureSupported(ServerFeature serverFeature)
    {
        if (!_fuSandbox.Connected)
            return false;

        return _fuSandbox.RemoteFXViewController.IsRdpServerFeatureSupported((int)serverFeature);
    }

    internal override uint GetRdpServerFeatureFlags(ServerFeature serverFeature)
    {
        if (!_fuSandbox.Connected)
            return 0;

        return _fuSandbox.RemoteFXViewController.GetRdpServerFeatureFlags((int)serverFeature);
    }

    internal override int GetFreeRdpDataStream(ServerFeature serverFeature)
    {
        if (!_fuSandbox.Connected)
            return 0;

        return _fuSandbox.RemoteFXViewController.GetFreeRdpDataStream((int)serverFeature);
    }

    internal override string GetFreeRdpDataString(ServerFeature serverFeature)
    {
        if (!_fuSandbox.Connected)
            return null;

        return _fuSandbox.RemoteFXViewController.GetFreeRdpDataString((int)serverFeature);
    }

    /// <summary>
    /// Exported so Objective-C code can call it. It returns early when session logging is off or
    /// when the log directory or file name is blank.
    /// </summary>
    [Export("initializeLogging")]
    internal void InitializeLogging()
    {
        try
        {
            if (!OptionManager.Options.EnableSessionLogging)
            {
                return;
            }

            var logDirectory = FileManager.CurrentDataSourceSessionLogsDirectory;
            var logFileName = SessionLogsManager.GetLogFileName(Connection);

            if (string.IsNullOrWhiteSpace(logDirectory) || string.IsNullOrWhiteSpace(logFileName))
            {
                return;
            }

            try
            {
                // Unlike most members, this does not check Connected first. Any failure here is
                // logged and not rethrown.
                _fuSandbox.RemoteFXViewController.EnableLog("0b1000011101", logDirectory, logFileName);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
        }
        finally
        {
            // Runs on every exit, early returns included, so the Connection reference is dropped
            // after the first call whether or not logging was enabled.
            Connection = null;
        }
    }

    internal override void SetRdpHeightForProtocol(ServerFeature serverFeature, bool value)
    {
        if (!_fuSandbox.Connected)
            return;

        _fuSandbox.RemoteFXViewController.SetRdpHeightForProtocol((int)serverFeature, value);
    }

    internal override void SetFreeRdpDataStream(ServerFeature serverFeature, uint value)
    {
        if (!_fuSandbox.Connected)
            return;

        _fuSandbox.RemoteFXViewController.SetFreeRdpDataStream((int)serverFeature, value);
    }

    internal override void SetFreeRdpDataString(ServerFeature serverFeature, int value)
    {
        if (!_fuSandbox.Connected)
            return;

        _fuSandbox.RemoteFXViewController.SetFreeRdpDataString((int)serverFeature, value);
    }

    internal override void SetFreeRdpDataString(ServerFeature serverFeature, string value)
    {
        if (!_fuSandbox.Connected)
            return;

        _fuSandbox.RemoteFXViewController.SetFreeRdpDataString((int)serverFeature, value);
    }

    internal override void SetRedirectUsbDevices(string value)
    {
        if (!_fuSandbox.Connected)
            return;

        _fuSandbox.RemoteFXViewController.SetRedirectUsbDevices(value);
    }

    protected override void Dispose(bool disposing)
    {
        // Called before the Disposed check, so every Dispose call, finalizer path included,
        // requests a disconnect.
        Disconnect();

        if (!Disposed)
        {
            // Sandbox and view are disposed only on an explicit dispose and only the first time.
            if (disposing)
            {
                _fuSandbox.Dispose();
                _view.Dispose();
            }
            Disposed = true;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// A connection left at Undefined falls back to the global rendering option.
    /// </summary>
    private static RenderingEngine GetRenderingEngine(Connection connection) =>
        connection.RDP.RenderingEngineMac == RenderingEngine.Undefined ? OptionManager.Options.RDPRenderingEngine : connection.RDP.RenderingEngineMac;

    private void OnBrowserDisconnected(object sender, EventArgs e)
    {
		// Raises an error only when the link is down and Disconnect was not called first; a
		// requested shutdown stays silent.
		if (!_fuSandbox.Connected && !_disconnectRequested)
			DidError(NSNumber.FromInt32(464367618));
    }

    private void Init(Connection connection)
    {
        _fuSandbox = new BrowserSandbox();
        // Subscribed before Connect so a drop during or right after connecting is seen.
        _fuSandbox.OnBrowserDisconnected += OnBrowserDisconnected;

        // A failed sandbox connection aborts construction with an exception.
        if (!_fuSandbox.Connect())
            throw new Exception($"Unable to initialize {nameof(Daldevel.FreeRDP.Wrapper.FuService)} process connection.");
        
        // After this the controller can call back into this object's exported members.
        _fuSandbox.RemoteFXViewController.Delegate = this;
        _fuSandbox.RemoteFXViewController.SetInfoForProtocol();

        // An engine value not listed here leaves _view null.
        switch (GetRenderingEngine(connection))
        {
            case RenderingEngine.Metal:
                // Metal is used only if the system reports support; otherwise the CoreGraphics
                // view is used.
                if (Daldevel.RemoteDesktopManager.Kernel.SystemService.MetalSupported)
                {
                    _view = new MetalRDPView(_fuSandbox.RemoteFXViewController);
                }
                else
                {
                    _view = new CoreGraphicsRDPView(_fuSandbox.RemoteFXViewController);
                }
                break;
            case RenderingEngine.CoreAnimation:
                _view = new CoreGraphicsRDPView(_fuSandbox.RemoteFXViewController);
                break;
            // The OpenGL choice maps to MRDPView.
            case RenderingEngine.OpenGL:
                _view = new MRDPView(_fuSandbox.RemoteFXViewController);
                break;
        }
        
        System.Threading.Thread.Sleep(50);
    }
}
}
