using System;
using System.Collections.Generic;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The tab of one embedded session: EmbeddedViewManager creates it for an entry, puts the
    /// session's view (EmbeddedView) inside it and hands it to a tab host (the main window or an
    /// undocked window). The tab shows the custom title when there is one, else the standard one.
    /// </summary>
    public class EmbeddedContainerViewController : BaseViewController, IEmbeddedContainerView, Daldevel.RemoteDesktopManager.Services.IEmbeddedConnectionConnected
    {
        private string customTitle;
        private string standardTitle;
        private bool closed;

        public EmbeddedContainerViewController(Connection connection, bool isConnected, OpenConnectionMode openConnectionMode, IImage image, bool isEmbeddedConnection)
        {
            Connection = connection;
            IsConnected = isConnected;
            OpenConnectionMode = openConnectionMode;
            Image = image;
            IsEmbeddedConnection = isEmbeddedConnection;
            StartTime = DateTime.Now;
        }

        public EmbeddedContainerViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedContainerViewController(NSCoder coder) : base(coder)
        {
        }

        public Connection Connection { get; }

        public OpenConnectionMode OpenConnectionMode { get; }

        public bool IsEmbeddedConnection { get; }

        public IEmbeddedView EmbeddedView { get; set; }

        /// <summary>
        /// The session's view as the controller it is.
        /// </summary>
        public BaseEmbeddedViewController EmbeddedViewContext => EmbeddedView as BaseEmbeddedViewController;

        public bool HasEmbeddedView => EmbeddedView != null;

        /// <summary>
        /// The tab's place in the main window, -1 when it isn't there.
        /// </summary>
        public int TabPageIndex => GlobalManager.MainForm?.GetTabPageIndex(this) ?? -1;

        public DateTime StartTime { get; }

        public IEnumerable<IEmbeddedView> EmbeddedViews
        {
            get
            {
                if (EmbeddedView != null)
                {
                    yield return EmbeddedView;
                }
            }
        }

        public bool CanClose => EmbeddedView?.CanClose ?? true;

        public IImage Image { get; set; }

        Daldevel.Drawing.Image IFormConnectionContainer.Image
        {
            get { return Image as Daldevel.Drawing.Image; }
            set { Image = value; }
        }

        public string CustomTitle
        {
            get { return customTitle; }
            set
            {
                customTitle = value;
                UpdateTitle();
            }
        }

        public string StandardTitle
        {
            get { return standardTitle; }
            set
            {
                standardTitle = value;
                UpdateTitle();
            }
        }

        public string GroupTab { get; set; }

        public bool IsBroadcasting { get; set; }

        public bool IsRecording { get; set; }

        public bool IsConnected { get; set; }

        public bool IsProcessing { get; set; }

        public bool ReadOnly { get; set; }

        public bool InTabBar { get; set; }

        public bool ShouldCloseAfterDrop { get; set; }

        public int Height => (int)View.Frame.Height;

        public int Width => (int)View.Frame.Width;

        public NSButton ActiveMdiChildButton => (TabHost as IFormMac)?.ActiveMdiChildButton;

        public override void LoadView()
        {
            View = new BaseView(new CGRect(0, 0, 100, 100))
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
            };
        }

        public BaseWindowController ToForm() => View.Window?.WindowController as BaseWindowController;

        /// <summary>
        /// Called on each application tick while this session is the current one: its connection
        /// result counts one more second of active time.
        /// </summary>
        public void ElapseActiveTime()
        {
            var connectionResult = EmbeddedView?.ConnectionResult;

            if (closed || connectionResult == null)
            {
                return;
            }

            connectionResult.ActiveTime = (connectionResult.ActiveTime ?? 0) + 1;
        }

        /// <summary>
        /// The tab is about to close: it stops counting active time.
        /// </summary>
        public void NotifyClose()
        {
            closed = true;
        }

        /// <summary>
        /// As for an undocked window, a pinned session closing leaves its tab as it is.
        /// </summary>
        public void NotifyPinnedClose()
        {
        }

        private void UpdateTitle()
        {
            Title = string.IsNullOrEmpty(customTitle) ? standardTitle : customTitle;
        }
    }
}
