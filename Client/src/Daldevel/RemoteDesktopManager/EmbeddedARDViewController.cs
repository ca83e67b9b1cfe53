/*
 * Hosts an embedded Apple Remote Desktop or VNC session inside a tab. The constructor picks the
 * rendering engine, wires the view's connect and disconnect events and builds the key-combination
 * menu items. Setup copies the connection's VNC settings into a VNCConnectionInformation for the
 * view, then Connect starts the session. Connect and disconnect events update the status text and
 * the container's processing flag. Connecting starts recording, and a disconnect can close the tab
 * after a 500 ms timer unless the tab is pinned. Thumbnails and recording sizes scale the session
 * image down without enlarging it. Release detaches the timer, observer and handlers.
 */
using Foundation;
using AppKit;
using CoreGraphics;

using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client;
using Daldevel.RemoteConnections;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedARDViewController : BaseEmbeddedViewController, IARDView, IVNCView, IWebMRecordingViewController
    {
        #region Constructors

        public EmbeddedARDViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, null)
        {
            // The 500 ms timer is created stopped; View_OnDisconnect starts it only when
            // auto-close-on-disconnect is on, and ClosedTime stops it on its first tick.
            _timer = new System.Timers.Timer(500);
            _timer.Enabled = false;
            _timer.Elapsed += ClosedTime;

            // Reading View here loads it through LoadView, so the EmbeddedARDView and its frame
            // observer exist before the renderer is assigned and the events are hooked.
            View.SetRendererView(GetRendererSelected(embeddedConnectionResult.Connection));
            View.OnConnected += View_OnConnected;
            View.OnDisconnect += View_OnDisconnect;
            
            // The three menu items are built once and reused by ContextualActions; each Command
            // routes back to this controller's handler.
            _sendCtrlAltDelete = new ToolStripMenuItem()
            {
                Name = "mnuSendCtrlAltDelete",
                Text = UIResources.mnuSendCtrlAltDelete,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuSendCtrlAltDelete_Click
                }
            };

            _sendARDAltF4 = new ToolStripMenuItem()
            {
                Name = "mnuSendAltF4",
                Text = UIResources.mnuSendAltF4,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuSendAltF4Click
                }
            };

            _sendCtrlEscape = new ToolStripMenuItem()
            {
                Name = "mnuSendCtrlEscape",
                Text = UIResources.mnuSendCtrlEscape,
                Command = new Command
                {
                    Target = this,
                    Handler = mnuCtrlEscapeClick
                }
            };
        }

        #endregion Constructors

        #region Fields

        private readonly System.Timers.Timer _timer;
        private readonly IToolStripMenuItem _sendARDAltF4;
        private readonly IToolStripMenuItem _sendCtrlAltDelete;
        private readonly IToolStripMenuItem _sendCtrlEscape;

        #endregion

        #region Methods

        private void ClosedTime(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Disabled first, so the repeating timer closes the tab once per start instead of on
            // every tick.
            _timer.Enabled = false;

            // Pinned tabs stay open; the close is marshalled onto the main thread because
            // System.Timers.Timer raises Elapsed on a thread-pool thread.
            if (Connection.PinEmbeddedMode != DefaultBoolean.True)
            {
                new NSObject().InvokeOnMainThread(() =>
                {
                    ConnectionResult.Close();
                });
            }
        }

        #region PrivatePublicMethodes

        /// <summary>
        /// Each exported NSObject overload serves the AppKit selector and forwards to the (object,
        /// EventArgs) overload, which sends the key combination through the view.
        /// </summary>
        [Export("mnuCtrlEscapeClick:")]
        private void mnuCtrlEscapeClick(NSObject sender)
        {
            mnuCtrlEscapeClick(sender, EventArgs.Empty);
        }

        private void mnuCtrlEscapeClick(object sender, EventArgs e)
        {
            View.SendCtrlEscape();
        }

        [Export("mnuSendAltF4Click:")]
        private void mnuSendAltF4Click(NSObject sender)
        {
            mnuSendAltF4Click(sender, EventArgs.Empty);
        }

        private void mnuSendAltF4Click(object sender, EventArgs e)
        {
            View.SendAltF4();
        }

        [Export("mnuSendCtrlAltDelete_Click:")]
        private void mnuSendCtrlAltDelete_Click(NSObject sender)
        {
            mnuSendCtrlAltDelete_Click(sender, EventArgs.Empty);
        }

        private void mnuSendCtrlAltDelete_Click(object sender, EventArgs e)
        {
            View.SendCtrlAltDelete();
        }

        #endregion PrivatePublicMethodes

        #endregion Methods

        #region Properties

        public EmbeddedARDView View { get { return base.View as EmbeddedARDView; } set { base.View = value; } }

        public override IEnumerable<IToolStripMenuItem> ContextualActions
        {
            get
            {
                // The key-combination items are offered only for connection types other than Apple
                // Remote Desktop, and only those still visible; ARD connections, or no connection,
                // get the base list.
                if (Connection != null && Connection.ConnectionType != ConnectionType.AppleRemoteDesktop)
                {
                    return new List<IToolStripMenuItem>()
                    {
                        _sendCtrlAltDelete,
                        _sendCtrlEscape,
                        _sendARDAltF4
                    }.Where(c => c.Visible).ToArray();
                }

                return base.ContextualActions;
            }
        }

        #endregion Properties

        #region IARDView

        /// <summary>
        /// Starts the session the view was set up for.
        /// </summary>
        public override bool Connect()
        {
            return View.Connect();
        }

        /// <summary>
        /// The base class runs first, then the view disconnects, and recording for this controller
        /// stops last.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            View.Disconnecting();
            RecorderManager.StopRecording(this);
        }

        /// <summary>
        /// The raw session buffer is wrapped in a bitmap context, snapshotted to a CGImage and
        /// redrawn into a smaller context. Example: a 1920x1080 session with a 320x240 recorder
        /// gives factors 0.1667 and 0.2222; the smaller one gives 320x180.
        /// </summary>
        public ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight)
        {
            using (CGBitmapContext bc = CreateBitmapContext())
            using (CGImage rawShot = bc.ToImage())
            {
                CGSize finalSize = new CGSize(recorderWidth, recorderHeight);
                CGSize rawShotSize = new CGSize(rawShot.Width, rawShot.Height);

                CGSize newImageSize = ComputeResize(rawShotSize, finalSize);

                var confirmedRect = new CGRect(0, 0, newImageSize.Width, newImageSize.Height);
                // Passing IntPtr.Zero lets CoreGraphics allocate the pixels, using the same 32-bit
                // little-endian no-alpha layout as the source. The context goes to ThumbnailInfo
                // and is not disposed here.
                var resized = new CGBitmapContext(IntPtr.Zero, (nint)newImageSize.Width, (nint)newImageSize.Height, 8, (nint)newImageSize.Width * 4, bc.ColorSpace, CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);

                resized.DrawImage(confirmedRect, rawShot);

                return new ThumbnailInfo(this, resized);
            }
        }

        public override void LoadView()
        {
            View = new EmbeddedARDView();
            View.BackgroundColour = ColorConstants.DefaultBackground;
            // This placeholder stays until View_OnConnected clears it or a disconnect replaces it.
            View.Text = "Connecting ARD".ToNSString();
            View.PreventDrawingWithSubViews = false;
            View.OnConnectionLost += View_OnConnectionLost;

            // Frame changes are observed so the remote control resizes with the view; Release
            // removes this observer, and the two calls must stay paired.
            View.AddObserver(this, "frame", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            // Only frame changes of this controller's own view are handled here; any other
            // notification goes to the base class.
            if ((string)keyPath == "frame" && observed == View)
            {
                View.ResizeControl();
                return;
            }


            base.ObserveValue(keyPath, observed, change, context);
        }

        public void PasteToDistantClipboard()
        {
            View.PasteToDistantClipboard();
        }

        /// <summary>
        /// Applies the same no-upscale scaling as the thumbnails to the live session size.
        /// </summary>
        public CGSize RecordingSize(CGSize recorderSize)
        {
            CGSize sessionSize = View.GetSessionSize();

            CGSize newImageSize = ComputeResize(sessionSize, recorderSize);

            return newImageSize;
        }

        public void RequestDistantClipboard()
        {
            View.RequestDistantClipboard();
        }

        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // If the base setup fails, the view receives no connection information.
            if (!base.Setup(connection, openConnectionMode))
                return false;

            VNCConnectionInformation vncInfo = new VNCConnectionInformation();

            // VNCUrl supplies the host and port, but a positive VNC.Port on the connection takes
            // precedence over the URL's port.
            vncInfo.Host = BusinessHelper.TrimPort(connection.VNCUrl);
            vncInfo.Port = BusinessHelper.ExtractPort(connection.VNCUrl, -1);
            vncInfo.LogPath = FileManager.CurrentDataSourceSessionLogsDirectory;
            vncInfo.LogName = SessionLogsManager.GetLogFileName(connection);

            if (connection.VNC.Port > 0)
            {
                vncInfo.Port = connection.VNC.Port;
            }

            vncInfo.ProxyHost = connection.VNC.ProxyHost;
            vncInfo.Username = DomainService.GetUserFullName(connection.VNC.MsDomain, connection.VNC.MsUser);
            vncInfo.Password = connection.VNC.Password;
            vncInfo.MsPassword = connection.VNC.MsPassword;
            vncInfo.DisableClipboard = connection.VNC.DisableClipboard;
            vncInfo.ViewOnly = connection.VNC.ViewOnly;
            vncInfo.Scaled = connection.VNC.Scaled;
            vncInfo.ColorDepth = connection.VNC.ScreenColorDepth;
            vncInfo.AuthentificationType = connection.VNC.AuthentificationType;
            vncInfo.SelectDisplay = connection.VNC.SelectDisplayMode;
            vncInfo.SelectDisplayIndex = connection.VNC.SelectDisplayIndex;
            vncInfo.Encoding = connection.VNC.PreferredEncoding;
            // ARD connections always use UTF-8 for the clipboard and the ARD-specific Alt key
            // symbol; other types use their configured values.
            vncInfo.ClipboardEncoding = connection.ConnectionType == ConnectionType.AppleRemoteDesktop ? VNCClipboardEncoding.UTF8 : connection.VNC.ClipboardEncoding;
            vncInfo.MouseCursorMode = connection.VNC.MouseCursorMode;
            vncInfo.InvertMouseButtons = connection.VNC.SwapMouseButtons;
            vncInfo.EmulateMiddleMouseButton = connection.VNC.EmulateThreeButton;
            vncInfo.JpegCompression = connection.VNC.JPEGCompressionLevel;
            vncInfo.ZLibCompression = connection.VNC.CustomCompressionLevel;
            vncInfo.TrackMouseMovement = connection.VNC.TrackMouseMovement;
            vncInfo.IsAppleRemoteDesktop = connection.ConnectionType == ConnectionType.AppleRemoteDesktop;
            vncInfo.AltKeySymbol = connection.ConnectionType == ConnectionType.AppleRemoteDesktop ? connection.VNC.ARDAltKeySymbol : connection.VNC.AltKeySymbol;
            vncInfo.CommandKeySymbol = connection.VNC.CommandKeySymbol;
            vncInfo.CtrlKeySymbol = connection.VNC.CtrlKeySymbol;
            vncInfo.ShiftKeySymbol = connection.VNC.ShiftKeySymbol;
            // Starts full screen when the connection is set to full screen or the open mode forces
            // it.
            vncInfo.StartFullscreen = (connection.ScreenSize == ScreenSize.FullScreen || openConnectionMode == OpenConnectionMode.ForceFullScreen);
            vncInfo.SessionSelectRequestType = connection.VNC.ARDSessionSelectRequestType;
            vncInfo.ConnectionType = connection.ConnectionType;

            return View.Setup(vncInfo);
        }

        public override bool Release()
        {
            // If the base release fails, the timer, observer and handlers all stay attached.
            if (!base.Release())
                return false;

            // The timer is stopped and unhooked before disposal so no pending tick can close the
            // tab after release.
            _timer.Stop();
            _timer.Elapsed -= ClosedTime;
            _timer.Dispose();

            if (View != null)
            {
                // Undoes everything LoadView and the constructor attached, including the frame
                // observer, before releasing the view.
                View.RemoveObserver(this, "frame");
                View.OnConnected -= View_OnConnected;
                View.OnDisconnect -= View_OnDisconnect;
                View.OnConnectionLost -= View_OnConnectionLost;
                View.Release();
            }

            return true;
        }

        #endregion

        #region Protected methods

        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            // Keyboard focus goes to the session view only once it is in a window, so typed keys
            // reach the remote session.
            if (View != null)
            {
                if (View.Window != null)
                {
                    bool b = View.Window.MakeFirstResponder(View);
                }
            }
        }

        #endregion Protected methods


        #region Private methods

        private void View_OnDisconnect(object sender, EventArgs e)
        {
            View.Text = MsgResources.Disconnected.ToNSString();
            View.ShowProgressIndicator = false;
            if (EmbeddedContainer != null)
            {
                EmbeddedContainer.IsProcessing = false;
            }

            // With auto-close on, the tab closes 500 ms later through ClosedTime rather than
            // immediately.
            if (OptionManager.Options.AutoCloseTabOnDisconnect)
            {
                _timer.Start();
            }
        }

        private void View_OnConnectionLost(object sender, EventArgs e)
        {
            // All work is done on the main thread because it updates the view and closes the tab.
            InvokeOnMainThread(() =>
            {
                View.Text = MsgResources.Disconnected.ToNSString();
                View.ShowProgressIndicator = false;
                if (EmbeddedContainer != null)
                {
                    EmbeddedContainer.IsProcessing = false;
                }

                // An unpinned tab is closed, and then the same connection is opened again in
                // Normal mode either way.
                if (Connection.PinEmbeddedMode != DefaultBoolean.True)
                {
                    ConnectionResult.Close();
                }

                var result = ActionManager.OpenConnection(Connection, OpenConnectionMode.Normal);
            });
        }

        private void View_OnConnected(object sender, EventArgs e)
        {
            View.Text = NSString.Empty;
            View.ShowProgressIndicator = false;
            EmbeddedContainer.IsProcessing = false;

            // If recording cannot start, the whole session is closed.
            if (!RecorderManager.StartRecording(this))
            {
                Close();
                return;
            }
        }

        private static RenderingEngine GetRendererSelected(Connection connection)
        {
            // A zero per-connection engine defers to the application-wide option, the ARD option
            // for Apple Remote Desktop and the VNC option otherwise.
            if (connection.VNC.RenderingEngineMac == 0)
            {
                if (connection.ConnectionType == ConnectionType.AppleRemoteDesktop)
                    return OptionManager.Options.ARDRenderingEngine;
                
                return OptionManager.Options.VNCRenderingEngine;
            }

            return connection.VNC.RenderingEngineMac;
        }

        /// <summary>
        /// Create CGBitmapContext from raw session image buffer
        /// </summary>
        /// <returns>CGBitmapContext over the buffer without requiring copies.</returns>
        private CGBitmapContext CreateBitmapContext()
        {
            // The context wraps the view's buffer directly, 4 bytes per pixel with a row stride of
            // width×4, so the buffer must match the session size; the caller disposes the context.
            IMemoryBuffer mem = View.GetBuffer(); //raw bits of the session image
            CGSize imageSize = View.GetSessionSize(); //(width x height) size of the image.

            using (CGColorSpace space = CGColorSpace.CreateDeviceRGB())
            {
                return new CGBitmapContext(mem.Handle, (nint)imageSize.Width, (nint)imageSize.Height, 8, (nint)imageSize.Width * 4, space, CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);
            }
        }

        /// <summary>
        /// Both sides are multiplied by one factor and truncated to whole pixels, which keeps the
        /// aspect ratio.
        /// </summary>
        private CGSize ComputeResize(CGSize boundingRect, CGSize thumbnailSize)
        {
            double scaleFactor = GetScaleFactor(boundingRect, thumbnailSize);
            nint scaledWidth = (nint)((double)(boundingRect.Width) * scaleFactor);
            nint scaledHeight = (nint)((double)(boundingRect.Height) * scaleFactor);
            return new CGSize(scaledWidth, scaledHeight);
        }

        private double GetScaleFactor(CGSize boundingRect, CGSize thumbnailSize)
        {
            // The smaller ratio is used so both sides fit, capped at 1 so nothing is enlarged:
            // 800x600 into 1280x720 gives min(1.6, 1.2) = 1.2, capped to 1, so the size stays
            // 800x600.
            var scaleFactor = Math.Min(thumbnailSize.Width / boundingRect.Width, thumbnailSize.Height / boundingRect.Height);
            if (scaleFactor > 1f)
                scaleFactor = 1f;
            return scaleFactor;
        }

        #endregion
    }
}
