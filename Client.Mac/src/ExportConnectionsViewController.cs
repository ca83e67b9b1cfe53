/*
 * Drives a dialog in which the user checks connections to export, picks an export format and
 * enters a password twice. LoadConnections wraps each Connection in a nested ConnectionListModel
 * whose Selected flag is observable; the array controller and table show these items, and
 * SelectedConnections later collects the checked ones. The two password properties are bound to
 * text fields in AwakeFromNib, and each change re-evaluates the host dialog's OK button.
 * OnBeforeOKClick does the final check. AwakeFromNib checks every loaded item, so the list is
 * expected to be filled by LoadConnections before the nib wakes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ExportConnectionsViewController")]
    public class ExportConnectionsViewController : BaseViewController
    {
        /// <summary>
        /// Holds the current format. It starts at Html, is set by the format constructor or the
        /// ExportTypeOption setter, and decides the header title and notice text.
        /// </summary>
        private ConnectionExportType _connectionExportType = ConnectionExportType.Html;

        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public ExportConnectionsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is decoded from an archived nib.
        /// </summary>
        [Export("initWithCoder:")]
        public ExportConnectionsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "ExportConnectionsView" nib from the main bundle and keeps the requested
        /// format for the bindings to read.
        /// </summary>
        public ExportConnectionsViewController(ConnectionExportType connectionExportType) : base("ExportConnectionsView", NSBundle.MainBundle)
        {
            this._connectionExportType = connectionExportType;
        }

        #region model

        /// <summary>
        /// Stays null until LoadConnections runs. LoadConnections assigns this field directly, not
        /// through the property setter.
        /// </summary>
        private ConnectionListModel[] _connectionListModel = null;

        /// <summary>
        /// Exported so nib bindings can reach the array through key-value coding. The setter wraps
        /// the assignment in change notifications.
        /// </summary>
        [Export("connectionListModel")]
        private ConnectionListModel[] ConnectionListModels
        {
            get { return this._connectionListModel; }
            set
            {
                this.WillChangeValue("connectionListModel");
                this._connectionListModel = value;
                this.DidChangeValue("connectionListModel");
            }
        }

        [Outlet("acConnections")]
        private NSArrayController acConnections { get; set; }

        [Outlet("confirmPasswordView")]
        private RDMPasswordView confirmPasswordView { get; set; }

        [Outlet("headerView")]
        private HeaderView headerView { get; set; }

        [Outlet("passwordQualityView")]
        private PasswordQualityView passwordQualityView { get; set; }

        [Outlet("passwordView")]
        private RDMPasswordView passwordView { get; set; }

        [Outlet("tvConnections")]
        private NSTableView tvConnections { get; set; }

        [Action("butSelectAll_Click:")]
        private void SelectAll(NSObject sender)
        {
            this.SelectAll();
        }

        /// <summary>
        /// Touches only items whose underlying connection type is DataEntry. All other rows keep
        /// their current check state.
        /// </summary>
        [Action("butSelectAllDataEntrie_Click:")]
        private void SelectAllDataEntries(NSObject sender)
        {
            foreach (var item in this._connectionListModel)
            {
                if (item.Connection.Connection.ConnectionType == ConnectionType.DataEntry)
                {
                    item.Selected = true;
                }
            }
        }

        [Action("butUnselectAll_Click:")]
        private void UnselectAll(NSObject sender)
        {
            this.UnselectAll();
        }

        /// <summary>
        /// Mirror of SelectAllDataEntries. It clears only DataEntry rows and leaves the others
        /// unchanged.
        /// </summary>
        [Action("butUnselectAllDataEntries:")]
        private void UnselectAllDataEntries(NSObject sender)
        {
            foreach (var item in this._connectionListModel)
            {
                if (item.Connection.Connection.ConnectionType == ConnectionType.DataEntry)
                {
                    item.Selected = false;
                }
            }
        }

        #endregion

        #region dispose

        /// <summary>
        /// Releases each outlet and then nulls it. Because of the null checks, a second call skips
        /// anything already released.
        /// </summary>
        private void InternalDispose()
        {
            if (headerView != null)
            {
                this.headerView.Dispose();
                this.headerView = null;
            }
            if (acConnections != null)
            {
                this.acConnections.Dispose();
                this.acConnections = null;
            }
            if (confirmPasswordView != null)
            {
                this.confirmPasswordView.Dispose();
                this.confirmPasswordView = null;
            }
            if (passwordQualityView != null)
            {
                this.passwordQualityView.Dispose();
                this.passwordQualityView = null;
            }
            if (passwordView != null)
            {
                this.passwordView.Dispose();
                this.passwordView = null;
            }
            if (tvConnections != null)
            {
                this.tvConnections.Dispose();
                this.tvConnections = null;
            }
        }
        #endregion

        #region bindings

        /// <summary>
        /// Bound to the confirmation text field. After notifying observers, the setter recomputes
        /// whether OK may be enabled.
        /// </summary>
        [Export("confirmationPassword")]
        public string ConfirmationPassword
        {
            get { return this._confirmationPassword; }
            set
            {
                this.WillChangeValue("confirmationPassword");
                this._confirmationPassword = value;
                this.DidChangeValue("confirmationPassword");
                this.RefreshOkState();
            }
        }
        private string _confirmationPassword = null;

        /// <summary>
        /// Reads through ExportTypeOption, so the value comes from the matching option model rather
        /// than from the field itself.
        /// </summary>
        public ConnectionExportType ConnectionExportType
        {
            get { return (ConnectionExportType)this.ExportTypeOption.Value; }
        }

        /// <summary>
        /// Builds the option list once per controller on first access and reuses it afterwards.
        /// </summary>
        [Export("connectionExportTypes")]
        public NSArray ConnectionExportTypes
        {
            get {
                if (this._connectionExportTypes == null)
                {
                    this._connectionExportTypes = UIHelper.GetEnumValues<ConnectionExportType>(null);
                }

                return this._connectionExportTypes;
            }
        }
        private NSArray _connectionExportTypes = null;

        /// <summary>
        /// Index-set storage for the table's selection binding. Each change is wrapped in change
        /// notifications.
        /// </summary>
        [Export("connectionSelectedIndexes")]
        public NSIndexSet ConnectionSelectedIndexes
        {
            get { return this._connectionSelectedIndexes; }
            set
            {
                this.WillChangeValue("connectionSelectedIndexes");
                this._connectionSelectedIndexes = value;
                this.DidChangeValue("connectionSelectedIndexes");
            }
        }
        private NSIndexSet _connectionSelectedIndexes = null;

        /// <summary>
        /// The getter scans the cached option list for the entry whose Value equals the current
        /// format cast to int. The setter accepts only integers defined in the enum. A null option
        /// or an undefined integer resets the format to Html.
        /// </summary>
        [Export("exportTypeOption")]
        public EnumValueModel ExportTypeOption
        {
            get { return this.ConnectionExportTypes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (int)this._connectionExportType); }
            set
            {
                this.WillChangeValue("exportTypeOption");
                if (value != null && Enum.IsDefined(typeof(ConnectionExportType), value.Value))
                {
                    this._connectionExportType = (ConnectionExportType)value.Value;
                }
                else
                {
                    this._connectionExportType = ConnectionExportType.Html;
                }
                
                this.DidChangeValue("exportTypeOption");
            }
        }

        /// <summary>
        /// Maps the current format to its localized wizard title. Any value other than Csv, Html or
        /// Xml gets the Html title.
        /// </summary>
        [Export("headerText")]
        public string HeaderText
        {
            get
            {
                switch (this._connectionExportType)
                {
                    case ConnectionExportType.Csv:
                        return UIResources.FrmExportConnections_WizardTitle_Csv;
                    case ConnectionExportType.Html:
                        return UIResources.FrmExportConnections_WizardTitle_Html;
                    case ConnectionExportType.Xml:
                        return UIResources.FrmExportConnections_WizardTitle_Xml;
                    default:
                        return UIResources.FrmExportConnections_WizardTitle_Html;
                }
            }
        }

        /// <summary>
        /// Csv and Xml share the Zip notice, and Html has its own. Any other value also gets the
        /// Zip notice.
        /// </summary>
        [Export("noticeTranslation")]
        public string NoticeTranslation
        {
            get
            {
                switch (this._connectionExportType)
                {
                    case ConnectionExportType.Csv:
                        return UIResources.lblForSecurityReasons_Zip;
                    case ConnectionExportType.Html:
                        return UIResources.lblForSecurityReasons_Html;
                    case ConnectionExportType.Xml:
                        return UIResources.lblForSecurityReasons_Zip;
                    default:
                        return UIResources.lblForSecurityReasons_Zip;
                }
            }
        }

        /// <summary>
        /// Bound to the main password field. Like the confirmation setter, it recomputes OK
        /// enablement after notifying observers.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get { return this._password; }
            set
            {
                this.WillChangeValue("password");
                this._password = value;
                this.DidChangeValue("password");
                this.RefreshOkState();
            }
        }
        private string _password = null;

        /// <summary>
        /// Walks the controller's arranged objects, so the result follows the table's sort order,
        /// group first and then name. Only checked items are included. The array is empty when
        /// nothing is checked.
        /// </summary>
        public Connection[] SelectedConnections
        {
            get
            {
                List<Connection> lstConnections = new List<Connection>();
                foreach(var item in this.acConnections.ArrangedObjects().Cast<ConnectionListModel>().ToArray())
                {
                    if (item.Selected)
                    {
                        lstConnections.Add(item.Connection.Connection);
                    }
                }
                return lstConnections.ToArray();
            }
        }

        /// <summary>
        /// Narrows the base view to the concrete view class named by the nib.
        /// </summary>
        public new ExportConnectionsView View
        {
            get { return (ExportConnectionsView)base.View; }
        }

        #endregion

        #region key value observing
        /// <summary>
        /// Declares that observers of "password" or "confirmationPassword" are also notified when
        /// "exportTypeOption" changes. The base set is copied first, so inherited dependencies are
        /// kept.
        /// </summary>
        [Export("keyPathsForValuesAffectingValueForKey:")]
        public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
        {
            var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));
            if (key == "confirmationPassword" || key == "password")
            {
                var arrKeyPath = new NSObject[] { new NSString("exportTypeOption") };
                keyPaths.AddObjects(arrKeyPath);
            }
            return keyPaths;
        }
        #endregion

        #region public

        /// <summary>
        /// Runs once the nib's outlets are connected, so every outlet used here is set by this
        /// point.
        /// </summary>
        public override void AwakeFromNib()
        {
            // Only the main password view offers the option button. Both views offer the
            // visibility toggle.
            this.passwordView.ShowOptionButton = true;
            this.passwordView.ShowToggleButton = true;
            this.confirmPasswordView.ShowToggleButton = true;
            this.confirmPasswordView.ShowOptionButton = false;

            // The HeaderText property gives the title for the type actually chosen.
            this.headerView.Title = this.HeaderText;
            this.headerView.Image = ImageResources.RibbonExportLarge;

            ((NSObject)this.passwordView.TextField).Bind(new NSString("value"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            ((NSObject)this.confirmPasswordView.TextField).Bind(new NSString("value"), this, "confirmationPassword", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            ((NSObject)this.passwordQualityView).Bind(new NSString("password"), this, "password", ObjectHelper.NSDictionaryEmpty);

            // Both passwords start empty, so OK starts disabled. RefreshOkState re-enables it as
            // the fields fill. The null check lets the controller run without a hosting dialog.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Enabled = false;
            }

            // A double-click toggles a row's check mark. ClickedRow is -1 when the click lands
            // outside any row, such as on the header or empty space.
            this.tvConnections.DoubleClick += (sender, e) => {
                var row = this.tvConnections.ClickedRow;
                if (row == -1)
                {
                    return;
                }

                // ClickedRow indexes the table's sorted arrangement, so the lookup goes through the
                // arranged objects too.
                var item = this.acConnections.ArrangedObjects().Cast<ConnectionListModel>().ToArray()[(int)row];
                // Setting Selected raises its change notification, so the bound checkbox redraws.
                item.Selected = !item.Selected;
            };

            // Sorts ascending by group and then by connection name. Each key is the localized
            // header label with colons removed, so it must match the column keys the nib binds to.
            this.acConnections.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor(UIResources.lblGroupHeader.Replace(":", string.Empty), true), new NSSortDescriptor(UIResources.lblHeaderConnectionName.Replace(":", string.Empty), true) };

            // Builds the table's context menu. Ampersands are stripped from the resource strings
            // before they become item titles.
            var insideMenu = new NSMenu();
            var miSelectAll = new NSMenuItem(UIResources.mnuSelectAll.Replace("&", string.Empty));
            miSelectAll.Enabled = true;
            miSelectAll.Activated += (sender, e) =>
            {
                this.SelectAll();
            };
            var miUnselectAll = new NSMenuItem(UIResources.mnuUnselectAll.Replace("&", string.Empty));
            miUnselectAll.Enabled = true;
            miUnselectAll.Activated += (sender, e) =>
            {
                this.UnselectAll();
            };

            insideMenu.AddItem(miSelectAll);
            insideMenu.AddItem(miUnselectAll);

            this.tvConnections.Menu = insideMenu;

            //Default select all
            this.SelectAll();
        }

        /// <summary>
        /// Wraps each connection in a new list item, and every item starts unchecked. The array
        /// replaces any earlier one wholesale.
        /// </summary>
        public void LoadConnections(Connection[] connections)
        {
            var lstConnections = new List<ConnectionListModel>();
            foreach (var conn in connections)
            {
                lstConnections.Add(new ConnectionListModel(conn));
            }
            this._connectionListModel = lstConnections.ToArray();
        }

        /// <summary>
        /// Checks run in this order: password present, confirmation present, the two equal. The
        /// first failure shows its message and returns false, which keeps the dialog open. The
        /// equality test is an exact, case-sensitive string comparison.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(this._password))
            {
                UIService.ShowValidationMessage(MsgResources.ThePasswordIsRequired);
                return false;
            }
            else if (string.IsNullOrEmpty(this._confirmationPassword))
            {
                UIService.ShowValidationMessage(MsgResources.TheConfirmPasswordIsRequired);
                return false;
            }
            else if (this._password != this._confirmationPassword)
            {
                UIService.ShowValidationMessage(MsgResources.YourPasswordsDonTMatch);
                return false;
            }

            return base.OnBeforeOKClick();
        }
        #endregion

        #region private 

        /// <summary>
        /// Checks every item in the loaded list. Each item notifies its own observers, so the table
        /// updates row by row.
        /// </summary>
        private void SelectAll()
        {
            foreach (var item in this._connectionListModel)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Enables OK only when both fields are non-empty; equality is left to OnBeforeOKClick. For
        /// example, "abc" and "abd" enable OK, but the click is then rejected.
        /// </summary>
        private void RefreshOkState()
        {
            if(this.DialogHost != null)
            {
                NSButton btnOk = this.DialogHost.OKButton;

                btnOk.Enabled = !string.IsNullOrEmpty(this._password) && !string.IsNullOrEmpty(this._confirmationPassword);
            }
        }

        private void UnselectAll()
        {
            foreach (var item in this._connectionListModel)
            {
                item.Selected = false;
            }
        }

        #endregion

        #region sub

        /// <summary>
        /// NSObject wrapper so bindings can observe a row's check state. The wrapped
        /// ConnectionModel is built once in the constructor and exposed read-only.
        /// </summary>
        class ConnectionListModel : NSObject
        {
            private bool _selected = false;
            private ConnectionModel _connection;

            public ConnectionListModel(Connection connection)
            {
                this.Connection = new ConnectionModel(connection);
            }

            [Export("connection")]
            public ConnectionModel Connection
            {
                get { return this._connection; }
                private set { this._connection = value; }
            }

            [Export("selected")]
            public bool Selected
            {
                get { return this._selected; }
                set
                {
                    this.WillChangeValue("selected");
                    this._selected = value;
                    this.DidChangeValue("selected");
                }
            }
        }
        #endregion
    }
}
