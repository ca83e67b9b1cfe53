/*
 * Backs the Advanced tab of the connection editor and exposes flags for Cocoa bindings through
 * exported keys. The flags say whether the edited connection is a session, a group or a credential
 * entry. The answers come from Kernel.ConnectionDefinitionService applied to
 * ConnectionModel.Connection, which is supplied by the base class. Editability is fixed once in
 * the code constructor from the edit mode. AwakeFromNib then uses the type flags to decide which
 * of the two outlet boxes stay visible.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using AppKit;
    using Daldevel.RemoteDesktopManager.Business;
    using Foundation;

    [Register("ConnectionAdvancedViewController")]
    public class ConnectionAdvancedViewController : ConnectionModelViewController
    {
        /// <summary>
        /// Backing field for the exported isEditable key; it is set from the edit mode in the code
        /// constructor.
        /// </summary>
        bool isEditable;
        ConnectionEditMode connectionEditMode;

        public ConnectionAdvancedViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionAdvancedViewController(NSCoder coder)
            : base(coder)
        {
        }

        public ConnectionAdvancedViewController(ConnectionEditMode connectionEditMode)
            : base("ConnectionAdvancedView")
        {
            this.ConnectionEditMode = connectionEditMode;
            // Only View mode makes the tab read-only; every other ConnectionEditMode value leaves
            // it editable.
            this.IsEditable = this.ConnectionEditMode != ConnectionEditMode.View;
        }

        [Outlet]
        private AppKit.NSBox gbMiscellaneousGroup { get; set; }

        [Outlet]
        private AppKit.NSBox gbMiscellanous { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (gbMiscellaneousGroup != null)
            {
                gbMiscellaneousGroup.Dispose();
                gbMiscellaneousGroup = null;
            }

            if (gbMiscellanous != null)
            {
                gbMiscellanous.Dispose();
                gbMiscellanous = null;
            }
        }

        [Export("isEditable")]
        public bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                isEditable = value;
            }
        }

        [Export("isSession")]
        public bool IsSession
        {
            get
            {
                // A play list counts as a session type for the definition service, but it is
                // excluded here, so IsSession is false for it.
                return Kernel.ConnectionDefinitionService.IsSessionType(ConnectionModel.Connection)
                    && ConnectionModel.Connection.ConnectionType != ConnectionType.PlayList;
            }
        }

        [Export("isGroup")]
        public bool IsGroup
        {
            get
            {
                return Kernel.ConnectionDefinitionService.IsGroupType(ConnectionModel.Connection);
            }
        }

        /// <summary>
        /// For UI Bindings
        /// </summary>
        [Export("isCredentialType")]
        public bool IsCredentialType
        {
            get
            {
                return Kernel.ConnectionDefinitionService.IsCredentialType(ConnectionModel.Connection);
            }
        }

        /// <summary>
        /// For UI Bindings
        /// </summary>
        [Export("isSessionOrCredential")]
        public bool IsSessionOrCredential
        {
            get
            {
                // True for sessions (play lists excluded) and for credential entries; AwakeFromNib
                // reads this to decide whether gbMiscellanous is shown.
                return this.IsSession || this.IsCredentialType;
            }
        }

        public new ConnectionAdvancedView View
        {
            get
            {
                return (ConnectionAdvancedView)base.View;
            }
        }

        private ConnectionEditMode ConnectionEditMode
        {
            get
            {
                return connectionEditMode;
            }
            set
            {
                connectionEditMode = value;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // gbMiscellanous is only ever hidden here, never shown, so for sessions and
            // credentials it keeps whatever visibility the nib gives it.
            if (!this.IsSessionOrCredential)
                this.gbMiscellanous.Hidden = true;

            if (this.IsGroup)
            {
                // gbMiscellaneousGroup is revealed only for a group while running as Remote
                // Desktop Manager; in every other case its nib visibility is left as it is.
                if (Managers.ApplicationManager.IsRemoteDesktopManager)
                    this.gbMiscellaneousGroup.Hidden = false;
            }
        }
    }
}
