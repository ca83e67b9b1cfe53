/*
 * Controls a page that edits a connection's user-interface settings, exposing key-value-coding
 * properties that read and write the inherited ConnectionModel. The edit mode passed at
 * construction decides IsEditable, which is false only for Preview. Once the nib loads,
 * AwakeFromNib hides the tab-page box for connections that are not session types and shifts the
 * other box into its place. ReleaseDesignerOutlets disposes both boxes.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionUserInterfaceViewController")]
    public class ConnectionUserInterfaceViewController : ConnectionModelViewController
    {
        #region Variables

        /// <summary>
        /// Set only by the mode constructor; the handle and coder constructors leave it at its
        /// default.
        /// </summary>
        private ConnectionEditMode ConnectionEditMode { get; set; }

        #endregion
        #region Outlets

        [Outlet]
        private NSBox gbOther { get; set; }

        [Outlet]
        private NSBox gbTabPage { get; set; }

        #endregion
        #region Properties

        [Export("isEditable")]
        public bool IsEditable { get; set; }

        [Export("isSessionType")]
        public bool IsSessionType
        {
            get
            {
                if (ConnectionModel != null && ConnectionModel.Connection != null)
                {
                    // The definition service decides (this version has no Pum entry type to
                    // exclude).
                    return Kernel.ConnectionDefinitionService.IsSessionType(ConnectionModel.Connection, false);
                }
    
                return false;
            }
        }
        
        [Export("sortPriority")]
        public NSNumber SortPriority
        {
            get
            {
                return (NSNumber)ConnectionModel.SortPriority;
            }

            set
            {
                // The change notifications are sent even when a null value leaves the priority
                // unchanged, so observers re-read the current value.
                WillChangeValue("sortPriority");
                if (value != null)
                {
                    ConnectionModel.SortPriority = value.Int32Value;
                }
                DidChangeValue("sortPriority");
            }
        }

        /// <summary>
        /// The cast assumes the view loaded from the nib is a ConnectionUserInterfaceView.
        /// </summary>
        new public ConnectionUserInterfaceView View
        {
            get
            {
                return (ConnectionUserInterfaceView)base.View;
            }
        }

        [Export("visibilitySupported")]
        private bool VisibilitySupported
        {
            get
            {
                // True for a session or VPN connection unless it is also a sync type; a VPN
                // connection that is not sync gives true, while one that is also sync gives false.
                return (ConnectionDefinitionManager.IsSessionType(ConnectionModel.Connection, false) ||
                       ConnectionDefinitionManager.IsVPNType(ConnectionModel.Connection, false)) &&
                       !ConnectionDefinitionManager.IsSyncType(ConnectionModel.Connection, false);
            }
        }

        #endregion
        #region Constructors

        public ConnectionUserInterfaceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionUserInterfaceViewController (NSCoder coder) : base (coder)
        {
        }


        public ConnectionUserInterfaceViewController(ConnectionEditMode connectionEditMode) : base("ConnectionUserInterfaceViewController")
        {
            ConnectionEditMode = connectionEditMode;
            // Every mode except Preview makes the page editable.
            IsEditable = ConnectionEditMode != ConnectionEditMode.Preview;
        }

        #endregion
        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (IsSessionType == false)
            {
                gbTabPage.Hidden = true;
                // Aligns the far edges so gbOther's Y plus height equals gbTabPage's: with the tab
                // box at Y 100 and height 80 and gbOther 50 high, gbOther's Y becomes 130, and its
                // X stays the same.
                gbOther.SetFrameOrigin(new CGPoint(gbOther.Frame.X, gbTabPage.Frame.Y +
                    gbTabPage.Frame.Height - gbOther.Frame.Height));
            }
        }

        void ReleaseDesignerOutlets()
        {
            // Each box is disposed and its reference cleared, so a second call finds null and
            // skips it.
            if (gbTabPage != null)
            {
                gbTabPage.Dispose();
                gbTabPage = null;
            }

            if (gbOther != null)
            {
                gbOther.Dispose();
                gbOther = null;
            }
        }
        #endregion
    }
}
