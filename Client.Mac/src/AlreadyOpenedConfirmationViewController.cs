/*
 * Backs a confirmation dialog for a connection that is already open, exposing the machine name,
 * user name, comment and opening time as exported string properties for interface bindings. A
 * caller sets these and Connection, then the view loads and AwakeFromNib renames the dialog host's
 * OK button. When a connection is present, AwakeFromNib also builds a connection log table for it
 * and embeds that table inside the logListView placeholder. ShowLogs is not stored; it is read
 * from the security manager each time it is asked for.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AlreadyOpenedConfirmationViewController")]
    public class AlreadyOpenedConfirmationViewController : BaseViewController
    {
        #region Variables
        /// <summary>
        /// Backing fields for the exported properties; they are written only through the setters,
        /// so every change raises key-value notifications.
        /// </summary>
        string _machineName;
        string _userName;
        string _comment;
        string _openedSince;
        /// <summary>
        /// Kept as a field so the embedded table's controller lives as long as this controller, not
        /// just for the duration of AwakeFromNib.
        /// </summary>
        ConnectionLogListViewController _logTable;
        #endregion

        #region Constructors
        public AlreadyOpenedConfirmationViewController(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public AlreadyOpenedConfirmationViewController(NSCoder coder) : base(coder)
        {
        }
        /// <summary>
        /// Loads the view from the interface file named AlreadyOpenedConfirmationView in the main
        /// bundle.
        /// </summary>
        public AlreadyOpenedConfirmationViewController() : base("AlreadyOpenedConfirmationView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Outlets
        [Outlet] NSView logListView { get; set; }

        /// <summary>
        /// The null check means a second call does nothing instead of disposing an already-cleared
        /// outlet.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (logListView != null)
            {
                logListView.Dispose();
                logListView = null;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each setter wraps the assignment in will/did change notifications so bound controls
        /// refresh; writing the field directly would leave them showing the old value.
        /// </summary>
        [Export("comment")]
        public string Comment
        {
            get { return _comment; }
            set { WillChangeValue("comment"); _comment = value; DidChangeValue("comment"); }
        }

        /// <summary>
        /// Plain property with no notifications; it is read only in AwakeFromNib, so it has to be
        /// assigned before the view awakes or no log table is built.
        /// </summary>
        public Connection Connection { get; set; }

        [Export("machineName")]
        public string MachineName
        {
            get { return _machineName; }
            set { WillChangeValue("machineName"); _machineName = value; DidChangeValue("machineName"); }
        }

        [Export("openedSince")]
        public string OpenedSince
        {
            get { return _openedSince; }
            set { WillChangeValue("openedSince"); _openedSince = value; DidChangeValue("openedSince"); }
        }

        [Export("showLogs")]
        public bool ShowLogs => SecurityManager.CustomSecurity.CanViewGlobalLogs;

        [Export("userName")]
        public string UserName
        {
            get { return _userName; }
            set { WillChangeValue("userName"); _userName = value; DidChangeValue("userName"); }
        }

        /// <summary>
        /// Hides the base View with a cast, which throws if the loaded view is of another type.
        /// </summary>
        new public AlreadyOpenedConfirmationView View => (AlreadyOpenedConfirmationView)base.View;
        #endregion

        #region Methods
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Returning here also skips the log table, so a dialog without a host never shows
            // logs.
            if (DialogHost == null)
                return;

            DialogHost.OKButton.Title = UIResources.butContinue;

            // With no connection the placeholder stays empty.
            if (Connection == null)
                return;

            _logTable = new ConnectionLogListViewController(Connection);
            
            // Data is loaded before the table view is placed, so it appears already filled.
            _logTable.LoadData();
            // The table takes the placeholder's bounds so it fills the same area.
            _logTable.View.Frame = logListView.Bounds;

            logListView.AddSubview(_logTable.View);
        }
        #endregion
    }
}
