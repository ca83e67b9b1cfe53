/*
 * Edits the private vault settings of one connection data source: the connection type, the file
 * picked from the online drive, and the master key along with whether to prompt for it. Controls
 * reach the state through key-value-observed properties whose setters send change notifications.
 * AwakeFromNib binds the master key field and then calls LoadDatasource to fill the values. A host
 * calls SaveDataSource to copy them back. The connection type is not held locally: it reads and
 * writes the data source given to the constructor, so changing it alters that object right away.
 */
using System;
using System.Collections.Generic;
using System.Web;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PrivateVaultDataSourceViewController")]
    public class PrivateVaultDataSourceViewController : BgalvoTecSourceViewController
    {
        /// <summary>
        /// Only the data-source constructor sets this field, and _privateVaultConnectionType reads
        /// and writes straight through it, so the handle and coder constructors leave it null.
        /// </summary>
        private readonly BaseConnectionDataSource _datasource;

        public PrivateVaultDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public PrivateVaultDataSourceViewController (NSCoder coder) : base (coder)
        {
        }

        public PrivateVaultDataSourceViewController(BaseConnectionDataSource datasource) : base(nameof(PrivateVaultDataSourceViewController), NSBundle.MainBundle, datasource)
        {
            _datasource = datasource;
        }

        #region IBOutlets

        [Outlet]
        private NSButton chkPromptMasterKey { get; set; }

        [Outlet]
        private RDMPasswordView pvMasterKey { get; set; }

        /// <summary>
        /// Starts true, so the master key field begins enabled and visible through the bindings
        /// made in AwakeFromNib.
        /// </summary>
        private bool _alwaysAskMasterKey = true;

        [Export("alwaysAskMasterKey")]
        public bool AlwaysAskMasterKey
        {
            get => _alwaysAskMasterKey;
            set
            {

                // The notifications bracket the assignment so the Enabled and Hidden bindings on
                // the master key field refresh.
                this.WillChangeValue("alwaysAskMasterKey");
                _alwaysAskMasterKey = value;
                this.DidChangeValue("alwaysAskMasterKey");
                // Turning the option on discards any typed key; turning it off leaves masterKey as
                // it was.
                if (_alwaysAskMasterKey)
                {
                    masterKey = string.Empty;
                }
            }
        }

        private NSArray _availablePrivateVaultConnectionType;

        [Export("availablePrivateVaultConnectionType")]
        public NSArray AvailablePrivateVaultConnectionType
        {
            get
            {
                // Built on the first read and cached after that, listing only Disabled and
                // DataSource.
                if (_availablePrivateVaultConnectionType == null)
                {
                    _availablePrivateVaultConnectionType = UIHelper.GetEnumValues(new[] { PrivateVaultConnectionType.Disabled, PrivateVaultConnectionType.DataSource }, null);
                }

                return _availablePrivateVaultConnectionType;
            }
        }

        [Export("currentPrivateVaultConnectionType")]
        public EnumValueModel CurrentPrivateVaultConnectionType
        {
            set
            {
                this.WillChangeValue("currentPrivateVaultConnectionType");
                // A null model or a value outside the enum falls back to UserDrive and leaves
                // IsOnlineDrive untouched. For example, a model holding OnlineDrive sets the type
                // and raises IsOnlineDrive, and any other defined value clears it. Each assignment
                // writes through to the data source.
                if (value == null || !Enum.IsDefined(typeof(PrivateVaultConnectionType), value.Value))
                {
                    _privateVaultConnectionType = PrivateVaultConnectionType.UserDrive;
                }
                else
                {
                    _privateVaultConnectionType = (PrivateVaultConnectionType) value.Value;

                    if (_privateVaultConnectionType == PrivateVaultConnectionType.OnlineDrive)
                    {
                        this.IsOnlineDrive = true;
                    }
                    else
                    {
                        this.IsOnlineDrive = false;
                    }
                }

                this.DidChangeValue("currentPrivateVaultConnectionType");
            }
        }

        private bool _isOnlineDrive;

        [Export("isOnlineDrive")]
        public bool IsOnlineDrive
        {
            get => _isOnlineDrive;
            set
            {
                this.WillChangeValue("isOnlineDrive");
                _isOnlineDrive = value;
                this.DidChangeValue("isOnlineDrive");
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the loaded
        /// view is of another class.
        /// </summary>
        public new PrivateVaultDataSourceView View => (PrivateVaultDataSourceView)base.View;

        [Action("btnSelect_Click:")]
        private void btnSelect_Click(NSObject sender)
        {
            // Logs in first when needed; if Login returns false the click ends without fetching
            // anything.
            if (!RDMOManager.IsLogged)
            {
                if (!RDMOManager.Login(false, false))
                {
                    return;
                }
            }

            try
            {
                // Lists the online drive's data sources; a null or empty result returns before any
                // sheet is shown.
                var dsl = RDMOManager.WebProxy.GetDriveDataSources();

                var l = new List<string>();

                if (ArrayUtils.IsNullOrEmpty(dsl))
                {
                    return;
                }

                foreach (var dataSource in dsl)
                {
                    // Names are URL-decoded for display, so "My%20Vault" becomes "My Vault".
                    l.Add(HttpUtility.UrlDecode(dataSource.Name));
                }

                using (var selectDataSourceFileViewController = new SelectDataSourceFileViewController(l))
                {
                    // Runs the picker as a sheet. Only an OK result copies its SelectedFiles into
                    // fileName, whose setter notifies observers.
                    var r = DialogHelper.RunSheetForController(selectDataSourceFileViewController);

                    if (r == System.Windows.Forms.DialogResult.OK)
                    {
                        fileName = selectDataSourceFileViewController.SelectedFiles;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while fetching or picking is logged and swallowed, so fileName keeps
                // its previous value.
                LogManager.LogSilentError(ex, true);
            }
        }

        private string _fileName;

        /// <summary>
        /// Private but exported, so bindings can reach it by key.
        /// </summary>
        [Export("fileName")]
        private string fileName
        {
            get => _fileName;
            set
            {
                this.WillChangeValue("fileName");
                _fileName = value;
                this.DidChangeValue("fileName");
            }
        }

        private string _masterKey;

        /// <summary>
        /// Bound in AwakeFromNib to the password field's value with continuous updates, so it
        /// follows each keystroke.
        /// </summary>
        [Export("masterKey")]
        private string masterKey
        {
            get => _masterKey;
            set
            {
                this.WillChangeValue("masterKey");
                _masterKey = value;
                this.DidChangeValue("masterKey");
            }
        }

        /// <summary>
        /// Has no backing field: both LoadDatasource and the CurrentPrivateVaultConnectionType
        /// setter change the edited data source immediately, not only on save.
        /// </summary>
        private PrivateVaultConnectionType _privateVaultConnectionType
        {
            get => _datasource.PrivateVaultConnectionType;
            set => _datasource.PrivateVaultConnectionType = value;
        }

        #endregion

        #region Overriden

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The field is bound before LoadDatasource fills the properties. Hidden goes through
            // the negate transformer, so the field hides whenever alwaysAskMasterKey is false.
            pvMasterKey.TextField.Bind(AppkitConstants.Value, this, "masterKey", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true});
            pvMasterKey.TextField.Bind(AppkitConstants.Enabled, this, "alwaysAskMasterKey", null);
            pvMasterKey.TextField.Bind(AppkitConstants.Hidden, this, "alwaysAskMasterKey", new NSObjectExtensions.BindingOptions() { ValueTransformerName = Client.AppkitConstants.NSNegateBooleanTransformerName });

            LoadDatasource(_datasource);
        }

        #endregion

        #region Private

        /// <summary>
        /// Hides the password view's toggle and option buttons in every case. A null argument
        /// leaves the values untouched but still runs UpdateIsOnlineDrive.
        /// </summary>
        public void LoadDatasource(BaseConnectionDataSource connectionDataSource)
        {
            pvMasterKey.ShowToggleButton = false;
            pvMasterKey.ShowOptionButton = false;

            if (connectionDataSource != null)
            {
                fileName = connectionDataSource.PrivateVaultFileName.NullToEmpty();

                _privateVaultConnectionType = connectionDataSource.PrivateVaultConnectionType;

                // SaveDataSource reads this checkbox, not AlwaysAskMasterKey, for the prompt flag.
                this.chkPromptMasterKey.State = connectionDataSource.PrivateVaultPromptForMasterKeyPassword
                    ? NSCellStateValue.On
                    : NSCellStateValue.Off;

                masterKey = connectionDataSource.PrivateVaultMasterKeyPassword;
            }

            UpdateIsOnlineDrive();
        }

        public void SaveDataSource(BaseConnectionDataSource connectionDataSource)
        {
            if (connectionDataSource == null) {return; }

            connectionDataSource.PrivateVaultConnectionType = _privateVaultConnectionType;

            // The file name is kept only for OnlineDrive; every other type stores an empty string
            // and drops any picked name.
            if (connectionDataSource.PrivateVaultConnectionType == PrivateVaultConnectionType.OnlineDrive)
            {
                connectionDataSource.PrivateVaultFileName = this.fileName;
            }
            else
            {
                connectionDataSource.PrivateVaultFileName = string.Empty;
            }

            connectionDataSource.PrivateVaultPromptForMasterKeyPassword = this.chkPromptMasterKey.State == NSCellStateValue.On;

            // A checked box stores an empty key, so a checked box with "abc" typed saves prompt
            // true and key "". An unchecked box saves masterKey as it stands.
            if (chkPromptMasterKey.State == NSCellStateValue.On)
            {
                connectionDataSource.PrivateVaultMasterKeyPassword = string.Empty;
            }
            else
            {
                connectionDataSource.PrivateVaultMasterKeyPassword = this.masterKey;
            }
        }

        /// <summary>
        /// Only ever sets IsOnlineDrive to true; for other types the flag keeps whatever value it
        /// already had.
        /// </summary>
        void UpdateIsOnlineDrive()
        {
            if (_privateVaultConnectionType == PrivateVaultConnectionType.OnlineDrive)
            {
                this.IsOnlineDrive = true;
            }
        }

        private bool compareCurrentPrivateVaultConnectionType(EnumValueModel item)
        {
            return (item.Value == (int)_privateVaultConnectionType);
        }

        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (chkPromptMasterKey != null)
            {
                chkPromptMasterKey.Dispose();
                chkPromptMasterKey = null;
            }

            if (pvMasterKey != null)
            {
                pvMasterKey.Dispose();
                pvMasterKey = null;
            }
        }

        #endregion
    }
}
