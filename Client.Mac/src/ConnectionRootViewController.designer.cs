namespace Daldevel.RemoteDesktopManager
{
	using System.CodeDom.Compiler;
	using Foundation;
	using System;

	[Foundation.RegisterAttribute("ConnectionRootViewController")]
	public partial class ConnectionRootViewController : BaseConnectionViewController
	{
		public ConnectionRootViewController (IntPtr handle) : base (handle)
		{
		}

		[global::Foundation.ExportAttribute ("initWithCoder:")]
		public ConnectionRootViewController (global::Foundation.NSCoder coder) : base (coder)
		{
		}


		public ConnectionRootViewController (global::Daldevel.RemoteDesktopManager.Business.Connection connection) : base (connection, "ConnectionRootViewController", NSBundle.MainBundle)
		{
		}

		[global::Foundation.OutletAttribute]
		private global::Client.Controls.PasswordQualityView pqvPassword {
			get;
			set;
		}

		[global::Foundation.OutletAttribute]
		private global::Client.Controls.RDMPasswordView pvPassword {
			get;
			set;
		}

		[global::Foundation.OutletAttribute]
		private global::AppKit.NSTextField txtName {
			get;
			set;
		}

		[global::Foundation.ActionAttribute ("btnDeleteSelectedLastPass_Click:")]
		private void btnDeleteSelectedLastPass_Click (global::Foundation.NSObject sender)
		{
            ConnectionModel.CredentialDynamicValue = String.Empty;
            ConnectionModel.CredentialDynamicDescription = String.Empty;

            UpdateSelectFromList();
        }

        [global::Foundation.ActionAttribute ("btnSelectFromList_Click:")]
        private void btnSelectFromList_Click(NSObject sender)
        {
            var result = Daldevel.RemoteDesktopManager.Managers.CredentialTypeManager.BrowseDynamicValue(Connection, Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine.FindConnection(ConnectionModel.CredentialConnectionID), ConnectionModel.CredentialDynamicValue, ConnectionModel.CredentialDynamicDescription);
            if (result == null || !result.Result)
            {
                return;
            }
            ConnectionModel.CredentialDynamicValue = result.Value;
            ConnectionModel.CredentialDynamicDescription = result.Description;

            CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;

            UpdateSelectFromList();
        }

        [global::Foundation.ActionAttribute ("butBrowseCredentialsClick:")]
        private void butBrowseCredentialsClick (global::Foundation.NSObject sender)
		{
            Business.Connection[] connections;
            if (this.ConnectionModel.CredentialSourceModeValue.Value == 1)
            {
                connections = Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;
            }
            else
            {
                connections = Daldevel.RemoteDesktopManager.Managers.PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries;
            }
            var con = Daldevel.RemoteDesktopManager.Managers.ActionManager.BrowseCredentials(connections);
            if (con != null)
            {
                if (this.ConnectionModel.CredentialSourceModeValue.Value == 1)
                {
                    this.ConnectionModel.CredentialConnection = new global::Client.Scaffolds.ConnectionModel(con);
                }
                else
                {
                    this.ConnectionModel.PersonalCredentialConnection = new global::Client.Scaffolds.ConnectionModel(con);
                }
            }
        }

        [global::Foundation.ActionAttribute ("butChangeCredentialsGroupClick:")]
        private void butChangeCredentialsGroupClick (global::Foundation.NSObject sender)
		{
            var selectFolderController = new SelectGroupController() { ShowCredentialGroup = true, ShowSessionGroup = false, AllowsMultipleSelection = false };
            selectFolderController.LoadConnectionList(Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.CurrentUIEngine.Credentials);
            var ret = DialogHelper.RunSheetForController(selectFolderController);
            if (ret == System.Windows.Forms.DialogResult.Cancel || Daldevel.Utils.ArrayUtils.IsNullOrEmpty(selectFolderController.SelectedNodes))
            {
                return;
            }

            string tag = string.Empty;
            foreach (var node in selectFolderController.SelectedNodes)
            {
                if (node.ParentNode != null)
                {
                    if (!string.IsNullOrEmpty(tag))
                    {
                        tag += ";";
                    }
                    tag += node.Tag.ToString();
                }
            }

            ConnectionModel.CredentialConnectionGroup = tag;
        }

        [global::Foundation.ActionAttribute ("butChangeEmbeddedCredentialsClick:")]
        private void butChangeEmbeddedCredentialsClick (global::Foundation.NSObject sender)
        {
            this.SetCredentialsConnection();
        }

        [global::Foundation.ActionAttribute ("butMyCredentialsClick:")]
        private void butMyCredentialsClick (global::Foundation.NSObject sender)
		{
            Daldevel.RemoteDesktopManager.Managers.ActionManager.EditMyPersonalCredentials();
        }

        [global::Foundation.ActionAttribute ("butSetEmbeddedCredentialsClick:")]
        private void butSetEmbeddedCredentialsClick (global::Foundation.NSObject sender)
        {
            var dialog = new AddConnectionViewController(new global::Client.ConnectionItemListViewModel()
            {
                CanLoadContactTypes = false,
                CanLoadCredentialTypes = true,
                CanLoadDataEntryTypes = false,
                CanLoadDataEntryTemplates = false,
                CanLoadDocumentTypes = false,
                CanLoadGroupTypes = false,
                CanLoadImportTypes = false,
                CanLoadSessionScriptToolTypes = false,
                CanLoadSessionTypes = false,
                CanLoadSyncTypes = false,
                CanLoadTemplates = false,
                CanLoadVPNTypes = false,
                CanShowGeneral = false,
                ImportOnly = false,
                IsChild = false,
                AddOnly = true
            });
            var showDialog = DialogHelper.RunSheetForController(dialog);
            if (showDialog != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var list = dialog.GetList();

            Connection.Credentials.CredentialType = list[0].Credentials.CredentialType;

	        _cHasCredentialSourceModePassword = SetCredentialsConnection();

            _cConnectionCredentialsConnectionChanged();
        }

	    void ReleaseDesignerOutlets ()
		{
			if (pqvPassword != null) {
				pqvPassword.Dispose ();
				pqvPassword = null;
			}
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}
			if (txtName != null) {
				txtName.Dispose ();
				txtName = null;
			}
		}
	}
}
