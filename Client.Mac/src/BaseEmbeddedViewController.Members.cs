using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The embedded session contract of the controllers shown in connection tabs: the entry, its connection result and
    /// container, and the session steps each kind overrides.
    /// </summary>
    public partial class BaseEmbeddedViewController : IEmbeddedView
    {
        public BaseEmbeddedViewController(IntPtr handle) : base(handle)
        {
        }

        public BaseEmbeddedViewController(string nibName) : base(nibName, NSBundle.MainBundle)
        {
        }

        public BaseEmbeddedViewController(EmbeddedConnectionResult connectionResult) : this(connectionResult, null)
        {
        }

        public BaseEmbeddedViewController(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>The engine-first form: the engine is set before the same setup as the (result, nibName) form runs.</summary>
        public BaseEmbeddedViewController(ConnectionEngine engine, EmbeddedConnectionResult connectionResult, string nibName) : base(engine)
        {
            EmbeddedContainingWindow = (AppUIEditorTabControllerItem)connectionResult?.EmbeddedContainingWindow;
            EmbeddedContainer = connectionResult?.EmbeddedContainer as IFormConnectionContainer;
            ConnectionResult = connectionResult;
            Connection = connectionResult?.Connection;
            LoadView();
        }

        public virtual bool CanClose => true;

        public virtual bool Connected => false;

        /// <summary>
        /// Whether the session's view shows; a reconnect shows it again.
        /// </summary>
        public bool Visible
        {
            get => View != null && !View.Hidden;
            set
            {
                if (View != null)
                    View.Hidden = !value;
            }
        }

        public Connection Connection { get; set; }

        public virtual EmbeddedConnectionResult ConnectionResult { get; set; }

        public virtual IEnumerable<IToolStripMenuItem> ContextualActions => null;

        public AppUIEditorTabControllerItem EmbeddedContainingWindow { get; set; }

        public IFormConnectionContainer EmbeddedContainer { get; set; }

        public virtual bool IsRDP => false;

        public virtual bool IsSSHTerminal => false;

        public virtual string Text { get; set; }

        BaseView IEmbeddedView.View => View as BaseView;

        /// <summary>
        /// Closes the session's tab through the view's container; EmbeddedViewManager.Close clears that back-reference
        /// before it calls this, so closing from there doesn't reach the container again.
        /// </summary>
        public virtual void Close()
        {
            if (EmbeddedContainer != null)
            {
                Kernel.EmbeddedViewService.Close(EmbeddedContainer);
            }
        }

        public virtual bool Connect()
        {
            return true;
        }

        public virtual void Disconnecting()
        {
        }

        public virtual void ExecuteTypingMacro()
        {
        }

        public void FocusContent()
        {
            DoFocusContent();
        }

        /// <summary>
        /// The embedded views' root is a BaseEmbeddedView, which holds the session's view (ConnectionView): a controller
        /// whose nib or code gives it no view of its own (the one that hosts a list in a tab) gets one.
        /// </summary>
        public override void LoadView()
        {
            base.LoadView();
            if (!ViewLoaded || View is not BaseView)
            {
                View = new BaseEmbeddedView();
            }
        }

        public virtual void LoadSessionTools()
        {
        }

        public virtual void LogOffMacro()
        {
        }

        /// <summary>
        /// The session ended: the tab closes, unless the entry is pinned in embedded mode.
        /// </summary>
        public virtual void NotifyPinnedClose()
        {
            if (Connection?.PinEmbeddedMode != DefaultBoolean.True)
            {
                Close();
            }
        }

        public virtual void Reconnect()
        {
            Disconnecting();
            Connect();
        }

        public virtual void SaveOptions()
        {
        }

        public virtual void SetControlStates()
        {
        }

        public virtual void SetControlStates(Connection currentConnection)
        {
            SetControlStates();
        }

        public virtual bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            Connection = connection;
            return true;
        }

        public virtual bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode openConnectionMode)
        {
            Engine = engine;
            return Setup(connection, openConnectionMode);
        }

        public virtual void Terminate()
        {
        }

        public NSObject ToNSObject()
        {
            return this;
        }

        public bool ValidateMenuItem(ToolStripMenuItem item)
        {
            return true;
        }

        public bool ValidateToolbarItem(NSToolbarItem item, ToolStripMenuItem toolStripItem)
        {
            item.Enabled = toolStripItem.ShouldEnable();
            return item.Enabled;
        }

        protected virtual void DoFocusContent()
        {
            View.Window?.MakeFirstResponder(View);
        }
    }
}
