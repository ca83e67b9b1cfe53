/*
 * Backs a macOS credential-override tab around one lazily created CredentialOverrideDataModel.
 * Key-value-observed flags let Cocoa bindings enable or disable controls. Button actions fill the
 * model from the shared credential list, the private vault, a PAM prompt or an embedded-credential
 * sheet. Observer-style handlers (keyPath, obj, change) react to list and mode changes: they reset
 * the dynamic value, recompute whether one can be picked, and switch the tab page by its label.
 * _selectedCredentialSourceMode is written only through the exported SelectedCredentialSourceMode
 * setter. It is read both by rdo_Type_SelectionChanged and by OnBeforeOKClick, which clears every
 * model field the chosen mode does not use.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CredentialOverrideTabViewController")]
    public class CredentialOverrideTabViewController : BaseViewController
    {
        /// <summary>
        /// Credential source modes this tab offers. The constructor may drop PAM from it, and
        /// IsCredentialTypeSupported checks candidate modes against whatever remains.
        /// </summary>
        CredentialSourceMode[] credentialTypes = { CredentialSourceMode.NoCredential, CredentialSourceMode.ManualUserName, CredentialSourceMode.ManualUserNameAndPassword,
            CredentialSourceMode.Inherit, CredentialSourceMode.UseCredentialObject, CredentialSourceMode.BrowseCredentials, CredentialSourceMode.BrowseVault, CredentialSourceMode.EmbeddedCredentials, CredentialSourceMode.PAM };

        NSArray _supportedCredentialTypes;

        bool _supportPrivateVault;
        bool _showEmbeddedCredentials;
        bool _canSelectFromCredentialList;
        CredentialOverrideDataModel _credentialOverrideDataModel;
        /// <summary>
        /// Backing field for EmbeddedCredentialsSetted. It becomes true only after the
        /// embedded-credential editor opened from butSetEmbeddedCredentialsClick is confirmed.
        /// </summary>
        bool _embeddedCredentialsSetted;

        bool _canSelectFromPrivateVaultList;
        bool _hasDynamicCredential;

        /// <summary>
        /// Mode read by OnBeforeOKClick and rdo_Type_SelectionChanged. Its setter coerces null or
        /// undefined input to NoCredential.
        /// </summary>
        CredentialSourceMode _selectedCredentialSourceMode;

        /// <summary>
        /// Without supportPamOption the tab offers no PAM credential.
        /// </summary>
        public CredentialOverrideTabViewController(bool supportPamOption) : base("CredentialOverrideTabViewController")
        {
            // Filtering happens once, here, so a controller built without PAM support reports PAM
            // as unsupported for its whole lifetime.
            if (!supportPamOption)
            {
                credentialTypes = credentialTypes.Where(mode => mode != CredentialSourceMode.PAM).ToArray();
            }
        }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        [Outlet]
        NSTabView tabVModes { get; set; }

        [Export ("supportPrivateVault")]
        public bool SupportPrivateVault
        {
            get
            {
                // Computed on every read from the private connection service with a null argument,
                // so the result is never cached.
                return Kernel.PrivateConnectionService.IsSupported(null);
            }
        }

        [Export ("showEmbeddedCredentials")]
        public bool ShowEmbeddedCredentials
        {
            // Unlike the other exported flags, this setter raises no change notifications.
            // Bindings only see the value Initialize sets before the view is bound.
            set { _showEmbeddedCredentials = value; }
            get { return _showEmbeddedCredentials; }
        }

        [Export ("canSelectFromCredentialList")]
        public bool CanSelectFromCredentialList
        {
            get
            {
                return _canSelectFromCredentialList;
            }
            set
            {
                // The WillChangeValue/DidChangeValue pair around the assignment notifies Cocoa
                // bindings observing "canSelectFromCredentialList". Without it, bound controls
                // would not refresh. The other notifying setters follow the same pattern.
                WillChangeValue("canSelectFromCredentialList");
                _canSelectFromCredentialList = value;
                DidChangeValue("canSelectFromCredentialList");
            }
        }

        [Export ("credentialOverrideDataModel")]
        public CredentialOverrideDataModel CredentialOverrideDataModel
        {
            get
            {
                // Created on first access around a fresh CredentialOverrideData, so every later
                // caller shares this one instance.
                if(_credentialOverrideDataModel == null)
                {
                    _credentialOverrideDataModel = new CredentialOverrideDataModel(new CredentialOverrideData());
                }

                return _credentialOverrideDataModel;
            }
        }

        [Export ("embeddedCredentialsSetted")]
        public bool EmbeddedCredentialsSetted
        {
            get
            {
                return _embeddedCredentialsSetted;
            }
            set
            {
                WillChangeValue("embeddedCredentialsSetted");
                _embeddedCredentialsSetted = value;
                DidChangeValue("embeddedCredentialsSetted");
            }
        }

        [Export ("canSelectFromPrivateVaultList")]
        public bool CanSelectFromPrivateVaultList
        {
            get
            {
                return _canSelectFromPrivateVaultList;
            }
            set
            {
                WillChangeValue("canSelectFromPrivateVaultList");
                _canSelectFromPrivateVaultList = value;
                DidChangeValue("canSelectFromPrivateVaultList");
            }
        }

        [Export ("hasDynamicCredential")]
        public bool HasDynamicCredential
        {
            get
            {
                return _hasDynamicCredential;
            }
            set
            {
                WillChangeValue("hasDynamicCredential");
                _hasDynamicCredential = value;
                DidChangeValue("hasDynamicCredential");
            }
        }


        /// <summary>
        /// Write-only to managed code. Only the binding layer sets it, and the value is kept as a
        /// CredentialSourceMode in _selectedCredentialSourceMode.
        /// </summary>
        [Export("selectedCredentialSourceMode")]
        EnumValueModel SelectedCredentialSourceMode
        {
            set
            {
                WillChangeValue("selectedCredentialSourceMode");

                // Guards against a null model or an integer outside the enum. For example, a value
                // of 999 fails Enum.IsDefined and falls back to NoCredential.
                if (value == null || !Enum.IsDefined(typeof(CredentialSourceMode), value.Value))
                {
                    _selectedCredentialSourceMode = CredentialSourceMode.NoCredential;
                }
                else
                {
                    _selectedCredentialSourceMode = (CredentialSourceMode)value.Value;
                }
                DidChangeValue("selectedCredentialSourceMode");
            }
        }


        /// <summary>
        /// Hides the base View with a typed cast. The cast throws if the loaded view is not a
        /// CredentialOverrideTabView.
        /// </summary>
        public new CredentialOverrideTabView View
        {
            get
            {
                return (CredentialOverrideTabView)base.View;
            }
        }

        /// <summary>
        /// Returns false only when the base validation rejects. Otherwise it strips the fields that
        /// don't belong to the selected source, so only data for that mode survives, and returns
        /// true.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // With overriding switched off, every credential field is cleared whatever mode is
            // selected, and the switch below is skipped.
            if(!CredentialOverrideDataModel.OverrideCredential)
            {
                CredentialOverrideDataModel.Domain = string.Empty;
                CredentialOverrideDataModel.UserName = string.Empty;
                CredentialOverrideDataModel.Password = string.Empty;
                CredentialOverrideDataModel.CredentialConnection = null;
                CredentialOverrideDataModel.PersonalCredentialConnectionID = string.Empty;
                return true;
            }

            switch (_selectedCredentialSourceMode)
            {
                // Keeps domain and user name, drops the password and any linked credential entry.
                case CredentialSourceMode.ManualUserName:
                    {
                        CredentialOverrideDataModel.Password = string.Empty;
                        CredentialOverrideDataModel.CredentialConnection = null;
                        CredentialOverrideDataModel.PersonalCredentialConnectionID = string.Empty;
                        break;
                    }
                // Keeps domain, user name and password; only the links to credential entries are
                // cleared.
                case CredentialSourceMode.ManualUserNameAndPassword:
                    {
                        CredentialOverrideDataModel.CredentialConnection = null;
                        CredentialOverrideDataModel.PersonalCredentialConnectionID = string.Empty;
                        break;
                    }
                // Inherit and NoCredential clear the same fields. They reset the link through
                // CredentialConnectionID = Connection.NoGuid rather than setting
                // CredentialConnection to null.
                case CredentialSourceMode.Inherit:
                    {
                        CredentialOverrideDataModel.Domain = string.Empty;
                        CredentialOverrideDataModel.UserName = string.Empty;
                        CredentialOverrideDataModel.Password = string.Empty;
                        CredentialOverrideDataModel.PersonalCredentialConnectionID = string.Empty;
                        CredentialOverrideDataModel.CredentialConnectionID = Connection.NoGuid;
                        break;
                    }
                case CredentialSourceMode.NoCredential:
                    {
                        CredentialOverrideDataModel.Domain = string.Empty;
                        CredentialOverrideDataModel.UserName = string.Empty;
                        CredentialOverrideDataModel.Password = string.Empty;
                        CredentialOverrideDataModel.PersonalCredentialConnectionID = string.Empty;
                        CredentialOverrideDataModel.CredentialConnectionID = Connection.NoGuid;
                        break;
                    }
                // Keeps PersonalCredentialConnectionID, the private-vault link, and clears manual
                // fields and the shared credential link.
                case CredentialSourceMode.BrowseVault:
                    {
                        CredentialOverrideDataModel.Domain = string.Empty;
                        CredentialOverrideDataModel.UserName = string.Empty;
                        CredentialOverrideDataModel.Password = string.Empty;
                        CredentialOverrideDataModel.CredentialConnectionID = Connection.NoGuid;
                        break;
                    }
                // Clears the same fields as BrowseVault, leaving the PAM fields and
                // PersonalCredentialConnectionID untouched.
                case CredentialSourceMode.PAM:
                    {
                        CredentialOverrideDataModel.Domain = string.Empty;
                        CredentialOverrideDataModel.UserName = string.Empty;
                        CredentialOverrideDataModel.Password = string.Empty;
                        CredentialOverrideDataModel.CredentialConnectionID = Connection.NoGuid;
                        break;
                    }
                // Reached by UseCredentialObject, BrowseCredentials and EmbeddedCredentials. The
                // shared credential link is kept while manual fields and the private-vault ID are
                // cleared.
                default:
                    {
                        CredentialOverrideDataModel.Domain = string.Empty;
                        CredentialOverrideDataModel.UserName = string.Empty;
                        CredentialOverrideDataModel.Password = string.Empty;
                        CredentialOverrideDataModel.PersonalCredentialConnectionID = string.Empty;
                        break;
                    }
            }

            return true;
        }

        [Action("butBrowseCredentialsClick:")]
        void butBrowseCredentialsClick(Foundation.NSObject sender)
        {
            // Offers the credential and credential-data entries of the current UI engine. A null
            // return leaves the model as it was.
            var connections = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;

            var c = Kernel.ActionService.BrowseCredentials(connections);

            if (c != null)
            {
                CredentialOverrideDataModel.CredentialConnection = new ConnectionModel(c);
            }
        }

        [Action("butBrowsePrivateVaultClick:")]
        void butBrowsePrivateVaultClick(Foundation.NSObject sender)
        {
            // Same chooser as butBrowseCredentialsClick, but sourced from the private vault
            // engine. The pick is stored as PersonalCredentialConnection.
            var connections = EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;

            var c = Kernel.ActionService.BrowseCredentials(connections);

            if (c != null)
            {
                CredentialOverrideDataModel.PersonalCredentialConnection = new ConnectionModel(c);
            }
        }

        [Action("butChangeEmbeddedCredentialsClick:")]
        void butChangeEmbeddedCredentialsClick(Foundation.NSObject sender)
        {
            // The returned flag is discarded, so EmbeddedCredentialsSetted keeps its previous
            // value after editing existing embedded credentials.
            var result = OpenConnectionCredential();
        }

        [Action("butDeleteSelectedCredentialEntryClick:")]
        void butDeleteSelectedCredentialEntryClick(Foundation.NSObject sender)
        {
            // Clearing the description also makes lbl_HasDynamicCredential report no dynamic
            // credential. The private-vault delete button performs the same two assignments.
            CredentialOverrideDataModel.CredentialDynamicValue = String.Empty;
            CredentialOverrideDataModel.CredentialDynamicDescription = String.Empty;
        }

        [Action("butDeleteSelectedPrivateVaultEntryClick:")]
        void butDeleteSelectedPrivateVaultEntryClick(Foundation.NSObject sender)
        {
            CredentialOverrideDataModel.CredentialDynamicValue = String.Empty;
            CredentialOverrideDataModel.CredentialDynamicDescription = String.Empty;
        }

        [Action("butMyPersonalCredentialsClick:")]
        void butMyPersonalCredentialsClick(Foundation.NSObject sender)
        {
            // Opens the personal credential editor for the current UI engine. This controller's
            // model is not changed here.
            Kernel.ActionService.EditMyPersonalCredentials(EngineCurrencyManager.CurrentUIEngine);
        }

        [Action("butPAMBrowse_Click:")]
        void butPAMBrowse_Click(Foundation.NSObject sender)
        {
            // The returned id and name are written without a check, so whatever the prompt yields
            // replaces the previous PAM selection.
            var (id, name) = PAMManager.SelectPAMCredentialFromPrompt();

            CredentialOverrideDataModel.PamCredentialId = id;
            CredentialOverrideDataModel.PamCredentialName = name;
        }

        [Action("butSelectFromCredentialListClick:")]
        void butSelectFromCredentialListClick(Foundation.NSObject sender)
        {
            // Looks up the shared entry by CredentialConnectionID in the data source engine and
            // passes the current value and description as the starting selection. Only a non-null
            // result with Result true changes the model.
            var result = CredentialTypeManager.BrowseDynamicValue(new Connection(), EngineCurrencyManager.DataSourceEngine.FindConnection(CredentialOverrideDataModel.CredentialConnectionID),CredentialOverrideDataModel.CredentialDynamicValue,CredentialOverrideDataModel.CredentialDynamicDescription);

            if (result == null || !result.Result)
                return;
            
            CredentialOverrideDataModel.CredentialDynamicValue = result.Value;
            CredentialOverrideDataModel.CredentialDynamicDescription = result.Description;
        }

        [Action("butSelectFromPrivateVaultListClick:")]
        void butSelectFromPrivateVaultListClick(Foundation.NSObject sender)
        {
            // Mirror of butSelectFromCredentialListClick for the private vault. The entry is found
            // by PersonalCredentialConnectionID in the private vault engine.
            var result = CredentialTypeManager.BrowseDynamicValue(new Connection(), EngineCurrencyManager.PrivateVaultEngine.FindConnection(CredentialOverrideDataModel.PersonalCredentialConnectionID), CredentialOverrideDataModel.CredentialDynamicValue, CredentialOverrideDataModel.CredentialDynamicDescription);

            if (result == null || !result.Result)
                return;

            CredentialOverrideDataModel.CredentialDynamicValue = result.Value;
            CredentialOverrideDataModel.CredentialDynamicDescription = result.Description;
        }

        [Action("butSetEmbeddedCredentialsClick:")]
        void butSetEmbeddedCredentialsClick(Foundation.NSObject sender)
        {
            // The add-connection sheet is restricted to credential types only and to add mode, so
            // the user picks just a credential kind.
            AddConnectionViewController controller = new AddConnectionViewController(
            new ConnectionItemListViewModel()
            {
                CanLoadContactTypes = false,
                CanLoadCredentialTypes = true,
                CanLoadDataEntryTypes = false,
                CanLoadDataEntryTemplates = false,
                CanLoadGroupTypes = false,
                CanLoadImportTypes = false,
                CanLoadSessionScriptToolTypes = false,
                CanLoadSessionTypes = false,
                CanLoadSyncTypes = false,
                CanLoadTemplates = false,
                CanLoadDocumentTypes = false,
                CanLoadVPNTypes = false,
                CanShowGeneral = false,
                ImportOnly = false,
                IsChild = false,
                AddOnly = true
            });



            // A cancelled sheet leaves the model and EmbeddedCredentialsSetted unchanged.
            if (!DialogHelper.RunSheetForController(controller).Equals(DialogResult.OK))
                return;

            var value = controller.GetList();

            // Only the first returned entry's credential type is copied. The editor opened next
            // fills in that type's details, and its confirmation decides
            // EmbeddedCredentialsSetted.
            CredentialOverrideDataModel.Credentials.CredentialType = value[0].Credentials.CredentialType;

            EmbeddedCredentialsSetted = OpenConnectionCredential();
        }

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (tabVModes != null)
            {
                tabVModes.Dispose();
                tabVModes = null;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Embedded credentials are shown by default once base initialization has run.
            ShowEmbeddedCredentials = true;
        }

        /// <summary>
        /// Edits a clone of the model's credentials on a temporary RDPConfigured connection inside
        /// a sheet. It returns true and replaces the model's Credentials only when the sheet ends
        /// with OK.
        /// </summary>
        private bool OpenConnectionCredential()
        {
            var tmpConnection = Kernel.ConnectionService.CreateConnectionInstance(ConnectionType.RDPConfigured, false);
            // Cloning keeps a cancelled edit from touching the model's credentials.
            tmpConnection.Credentials = CredentialOverrideDataModel.CredentialOverrideData.Credentials.Clone();

            var viewController = new ConnectionCredentialsViewController(tmpConnection);
            var parentController = new ConnectionHostViewController(viewController, tmpConnection, ConnectionType.CredentialEntry, ConnectionOverrideMode.DisableAll, ConnectionEditMode.SingleConnectionEdit, false);
            try
            {
                parentController.CanChangeType = true;
                parentController.ShowSidebar = true;
                // Any result other than OK returns false. The finally block still releases both
                // controllers.
                if (!DialogHelper.RunSheetForController(parentController).Equals(DialogResult.OK))
                    return false;
                // Wraps the edited credentials in a new CredentialsConnectionModel rather than
                // updating the old one in place.
                CredentialOverrideDataModel.Credentials = new CredentialsConnectionModel(tmpConnection.Credentials);
                return true;
            }
            finally
            {
                parentController.Release();
                viewController.Release();
            }
        }

        void cbo_CredentialList_SelectionChanged(string keyPath, NSObject obj, NSDictionary change)
        {
            // The flag argument is false for the shared list and true in the private-vault
            // handler. The dynamic value is cleared because it belonged to the previously selected
            // entry.
            CanSelectFromCredentialList = CredentialTypeManager.SupportCredentialDynamicValue(CredentialOverrideDataModel.CredentialConnectionID, false);
            CredentialOverrideDataModel.CredentialDynamicValue = String.Empty;
            CredentialOverrideDataModel.CredentialDynamicDescription = String.Empty;
        }

        void cbo_PersonalCredentialList_SelectionChanged(string keyPath, NSObject obj, NSDictionary change)
        {
            // Same reset as cbo_CredentialList_SelectionChanged, but the check runs against the
            // private-vault entry.
            CanSelectFromPrivateVaultList = CredentialTypeManager.SupportCredentialDynamicValue(CredentialOverrideDataModel.PersonalCredentialConnectionID, true);
            CredentialOverrideDataModel.CredentialDynamicValue = String.Empty;
            CredentialOverrideDataModel.CredentialDynamicDescription = String.Empty;
        }

        void lbl_HasDynamicCredential(string keyPath, NSObject obj, NSDictionary change)
        {
            // Derived from the description only. For example, an empty description gives false
            // even if CredentialDynamicValue still holds text.
            HasDynamicCredential = !string.IsNullOrEmpty(CredentialOverrideDataModel.CredentialDynamicDescription);
        }

        void rdo_Type_SelectionChanged(string keyPath, NSObject obj, NSDictionary change)
        {
            // Maps the mode to a tab page by its label text, so renaming a tab label breaks the
            // match. ManualUserName, BrowseCredentials and EmbeddedCredentials have no case and
            // leave the current page selected.
            NSTabViewItem[] itemArray = tabVModes.Items;

            switch (_selectedCredentialSourceMode)
            {
                case CredentialSourceMode.NoCredential:
                    tabVModes.Select(itemArray.FirstOrDefault(item => item.Label == "None"));
                    break;
                case CredentialSourceMode.ManualUserNameAndPassword:
                    tabVModes.Select(itemArray.FirstOrDefault(item => item.Label == "Manual"));
                    break;
                case CredentialSourceMode.UseCredentialObject:
                    tabVModes.Select(itemArray.FirstOrDefault(item => item.Label == "Credentials"));
                    break;
                case CredentialSourceMode.BrowseVault:
                    tabVModes.Select(itemArray.FirstOrDefault(item => item.Label == "PrivateVault"));
                    break;
                case CredentialSourceMode.Inherit:
                    tabVModes.Select(itemArray.FirstOrDefault(item => item.Label == "Inherit"));
                    break;
                case CredentialSourceMode.PAM:
                    tabVModes.Select(itemArray.FirstOrDefault(item => item.Label == "PAM"));
                    break;

            }
        }

        bool IsCredentialTypeSupported(EnumValueModel model)
        {
            // Casts the raw value to the enum and checks it against credentialTypes. For example,
            // a PAM model returns false when the constructor removed PAM.
            return credentialTypes.Contains((CredentialSourceMode)model.Value);
        }

        bool IsSelectedCredentialType(EnumValueModel model)
        {
            // Compares the raw integer with the stored mode, so an undefined value coerced to
            // NoCredential by the setter no longer matches its own model.
            return model.Value == (int)_selectedCredentialSourceMode;
        }

    }
}
