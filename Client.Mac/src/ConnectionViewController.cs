/*
 * Backs the Mac editor for a connection's general settings: name, group, image, display mode, jump
 * host and the credential source. Exported properties raise key-value notifications so view
 * bindings follow them. ObserveValue reacts to five key paths on ConnectionModel by refreshing
 * which credential controls are visible and which display modes are offered, and Release removes
 * those same five observers. Button actions open sheets and write their results back into
 * ConnectionModel or Connection. OnBeforeOKClick validates the name and group and clears
 * credential fields that the chosen source mode does not use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using CoreGraphics;
using Client;
using Client.Scaffolds;
using Daldevel.Mac.UI;
using Daldevel.Mac.UI.Collections;
using Daldevel.Mac.UI.Collections.Databinding;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Types;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Client.Model;
using Daldevel.Resources;
using Foundation;
using ObjCRuntime;
using MarkdownSharp;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Presentation.Views;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ConnectionViewController : Daldevel.RemoteDesktopManager.BaseConnectionViewController
    {
        /// <summary>
        /// Backing field for CredentialsVisible; SetCredentialsVisible assigns it through the
        /// property so bound views are notified.
        /// </summary>
        bool credentialsVisible;

        /// <summary>
        /// Exported so bindings can read it. The setter brackets the assignment with
        /// WillChangeValue and DidChangeValue on the same key, and the other exported flags below
        /// follow the same pattern; writing the field directly skips both notifications.
        /// </summary>
        [Export("credentialsVisible")]
        private bool CredentialsVisible
        {
            get
            {
                return this.credentialsVisible;
            }
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18425));
                this.credentialsVisible = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18425));
            }
        }

        /// <summary>
        /// Assigned only from SetEmbeddedCredential's result in butSetEmbeddedCredentialClick. It
        /// decides which of ShowEmbeddedCredential and ShowSetEmbededCredential is true.
        /// </summary>
        bool embeddedCredentialSet;

        #region Constructors

        /// <summary>
        /// Used when the runtime wraps an existing native object. InitializeComponent reads
        /// ConnectionModel.Connection, so the base constructor must already have made a model
        /// available.
        /// </summary>
        public ConnectionViewController (nint handle) : base (handle)
        {
            InitializeComponent ();
        }
        /// <summary>
        /// Used when the controller is unarchived. It runs the same InitializeComponent step as the
        /// other constructors.
        /// </summary>
        [Export ("initWithCoder:")]
        public ConnectionViewController (NSCoder coder) : base (coder)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the connection, a nib name taken from the resource table, and the main bundle to
        /// the base controller.
        /// </summary>
        public ConnectionViewController(Business.Connection connection) : base(connection, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18462), NSBundle.MainBundle)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base View with a typed cast; the cast throws if the loaded view is not a
        /// ConnectionView.
        /// </summary>
        public new ConnectionView View => (ConnectionView)base.View;

		#endregion

		/// <summary>
		/// Seeded in InitializeComponent and recomputed in ObserveValue; true unless the display
		/// mode is Fullscreen or MultiMon.
		/// </summary>
		bool displayMonitorEnabled;

		[Export("displayMonitorEnabled")]
		public bool DisplayMonitorEnabled
		{
			get
			{
				return this.displayMonitorEnabled;
			}
			set
			{
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17343));
				this.displayMonitorEnabled = value;
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17343));
			}
		}

		/// <summary>
		/// ObserveValue sets this to true when the credential source mode value is 13, and to false
		/// for any other value or for null.
		/// </summary>
		bool privilegedAccount;

		[Export("privilegedAccount")]
		public bool PrivilegedAccount
		{
			get
			{
				return this.privilegedAccount;
			}
			set
			{
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18337));
				this.privilegedAccount = value;
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18337));
			}
		}

		/// <summary>
		/// ObserveValue sets this to true when the credential source mode value is 11.
		/// </summary>
		bool privateVaultSearch;

		[Export("privateVaultSearch")]
		public bool PrivateVaultSearch
		{
			get
			{
				return this.privateVaultSearch;
			}
			set
			{
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17706));
				this.privateVaultSearch = value;
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17706));
			}
		}

		/// <summary>
		/// ObserveValue sets this to true when the credential source mode is null or has value 0.
		/// </summary>
		bool sessionSpecificCredentials;

		[Export("sessionSpecificCredentials")]
		public bool SessionSpecificCredentials
		{
			get
			{
				return this.sessionSpecificCredentials;
			}
			set
			{
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18372));
				this.sessionSpecificCredentials = value;
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18372));
			}
		}

		/// <summary>
		/// True only when the model exists, its mode value is 2 and embeddedCredentialSet is true.
		/// For example, mode 2 with no credential set gives false here and true for
		/// ShowSetEmbededCredential, while any other mode makes both false. These getters raise no
		/// notification of their own; EnableCredentialsRelatedControls reads them.
		/// </summary>
		[Export("showEmbeddedCredential")]
		public bool ShowEmbeddedCredential => (ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 2) ? embeddedCredentialSet : false;

		/// <summary>
		/// The complement of ShowEmbeddedCredential within mode 2, so at most one of the two is
		/// true.
		/// </summary>
		[Export("showSetEmbeddedCredential")]
		public bool ShowSetEmbededCredential => (ConnectionModel != null && ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 2) ? !embeddedCredentialSet : false;

		/// <summary>
		/// Written by SetSupportedDisplayModes from the connection type service. When false and
		/// external is supported, the Integrated and MultiMon modes are removed from the offered
		/// list.
		/// </summary>
		bool supportEmbedded;

		[Export("supportEmbedded")]
		public bool SupportEmbedded
		{
			get
			{
				return this.supportEmbedded;
			}
			set
			{
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17524));
				this.supportEmbedded = value;
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17524));
			}
		}

		/// <summary>
		/// Written by SetSupportedDisplayModes. When false, External is removed from the offered
		/// list, and a current External selection is switched to Integrated.
		/// </summary>
		bool supportExternal;

		[Export("supportExternal")]
		public bool SupportExternal
		{
			get
			{
				return this.supportExternal;
			}
			set
			{
				WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17555));
				this.supportExternal = value;
				DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17555));
			}
		}

		/// <summary>
		/// ObserveValue sets this to true after it handles a credential-related change. Nothing in
		/// this class sets it back to false.
		/// </summary>
		bool canChangeCredentialsMode;

		[Export("canChangeCredentialsMode")]
        public bool CanChangeCredentialsMode
        {
            get
            {
                return this.canChangeCredentialsMode;
            }
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18288));
                this.canChangeCredentialsMode = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18288));
            }
        }

        /// <summary>
        /// Reset to false in InitializeComponent and again whenever the display mode changes.
        /// </summary>
        bool unsupportedDisplayMode;

        [Export("unsupportedDisplayMode")]
        public bool UnsupportedDisplayMode
        {
            get
            {
                return this.unsupportedDisplayMode;
            }
            set
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17586));
                this.unsupportedDisplayMode = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17586));
            }
        }


        /// <summary>
        /// Records the credential connection for which the current dynamic value was chosen.
        /// EnableDynamicSelectionCredentialsControls compares it with
        /// ConnectionModel.CredentialConnectionID; when they differ, the select button is hidden
        /// and the dynamic value and description are cleared.
        /// </summary>
        string CredentialDynamicConnectionID { get; set; } = null;

        /// <summary>
        /// Starts empty. SetSupportedDisplayModes replaces it with the model's display modes minus
        /// those the type cannot use.
        /// </summary>
        NSArray availableDisplayModes = new NSArray();

        [Export("availableDisplayModes")]
        public NSArray AvailableDisplayModes 
        {
            get
            {
                return this.availableDisplayModes;
            }
            set 
            {
                WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17481));
                this.availableDisplayModes = value;
                DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(17481));
            }
        
        }

        /// <summary>
        /// The preferred size is taken from the header box frame alone, so nothing laid out outside
        /// bHeader adds to it.
        /// </summary>
        public override void CalculatePreferredSize()
        {
            var height = bHeader.Frame.Height;
            var width = bHeader.Frame.Width;
            this.View.PreferredSize = new CoreGraphics.CGSize(width, height);
        }

        /// <summary>
        /// True only for an advanced data source whose edit mode is not OnlyMandatory; every other
        /// data source gives false.
        /// </summary>
        [Export("isSecurityGroupAvailable")]
        public bool IsSecurityGroupAvailable 
        {
            get 
            {
                if (Kernel.ConnectionService.DataSource.IsAdvancedDataSource)
                {
                    return base.ConnectionEditMode != ConnectionEditMode.OnlyMandatory;
                }
                return false;
            }
        }

        /// <summary>
        /// Chooses the template or the regular name label and appends the same suffix string from
        /// the resource table to both.
        /// </summary>
        [Export("lblNameText")]
        public string LblNameText
        {
            get
            {
                if (IsTemplateMode)
                {
                    return UIResources.lblTemplateName + A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3559);
                }

                return UIResources.lblName + A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3559);
            }
        }

        /// <summary>
        /// The label is drawn in the highlighted gray in template mode and in the standard control
        /// text color otherwise.
        /// </summary>
        [Export("lblNameTextColor")]
        public NSColor LblNameTextColor
        {
            get
            {
                if (IsTemplateMode)
                {
                    return ColorConstants.HightlightedGray;
                }

                return NSColor.ControlText;
            }
        }

        /// <summary>
        /// Dispatches on the key path. Each branch acts only when the sender is ConnectionModel and
        /// then returns, so the base class does not see those notifications. A matching key from
        /// another sender falls through to the later checks and then to the base.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context)
        {
            if (keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3958) || 
                keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18097) || 
                keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18138))
            {
                if (control == ConnectionModel)
                {
                    // The visibility refreshes run before CredentialDynamicConnectionID is
                    // updated. On a change to the second key path, the dynamic-value check
                    // therefore compares against the previously stored ID; if the two IDs differ,
                    // the dynamic value and description are cleared.
                    SetCredentialsVisible();
                    EnableCredentialsRelatedControls();
                    EnableCredentialSelectionControls();
                    if (keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18097))
                    {
                        this.CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
                    }
                    EnablePersonalCredentialPopup();
                    HandlePrivateVaultSearch();

                    // The three flags are mutually exclusive. Null gives
                    // SessionSpecificCredentials, 11 gives PrivateVaultSearch, 13 gives
                    // PrivilegedAccount, and a value such as 1 leaves all three false.
                    SessionSpecificCredentials = ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value == 0;
                    PrivateVaultSearch = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 11;
                    PrivilegedAccount = ConnectionModel.CredentialSourceModeValue != null && ConnectionModel.CredentialSourceModeValue.Value == 13;
                    this.CanChangeCredentialsMode = true;
                    return;
                }
            }

            if (keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(6799))
            {
                if (control == ConnectionModel)
                {
                    // For example, Fullscreen or MultiMon gives false, and External gives true.
                    this.DisplayMonitorEnabled = !(this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Fullscreen) && !(this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.MultiMon);
                    this.UnsupportedDisplayMode = false;
                    return;
                }
            }

            if (keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(5482))
            {
                if (control == ConnectionModel)
                {
                    // The new value is read from the change dictionary. Anything that is not an
                    // NSNumber leaves the display lists as they are, but the branch still returns
                    // without calling the base.
                    if (change[AppkitConstants.NSKeyValueChangeNewKey] is NSNumber val)
                    {
                        SetSupportedDisplayModes(val.Int32Value);
                    }
                    return;
                }
            }

            base.ObserveValue(keyPath, control, change, context);
        }

        /// <summary>
        /// Returns false to keep the dialog open. The steps run in order: group check, name check,
        /// clearing of unused credential fields, base validation, then final naming. Fields cleared
        /// before a base rejection stay cleared.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // The group is sanitized before CanSaveInGroup checks it, and it is written back only
            // when saving in that group is allowed.
            var group = GroupConnectionTypeManager.SanitizeGroup(base.ConnectionModel.Group);

            if (!CanSaveInGroup(group, IsNew))
            {
                return false;
            }

            base.ConnectionModel.Group = group;

            // A blank name is accepted for a non-template connection when DefaultName is set; the
            // final step fills the name from DefaultName.
            if (string.IsNullOrWhiteSpace(base.ConnectionModel.Name))
            {
                if (this.IsTemplateMode)
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheTemplateNameIsRequired);
                    return false;
                }
                else if (string.IsNullOrWhiteSpace(this.DefaultName))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheSessionNameIsRequired);
                    return false;
                }
            }

            if (base.ConnectionModel.CredentialSourceModeValue.Value == (long)CredentialSourceMode.CredentialEntry)
            {
                // Credential-entry mode without a chosen credential falls back to the
                // SessionSpecific option from AvailableCredentialModes. FirstOrDefault yields null
                // if that option is not offered.
                if (ConnectionModel.CredentialConnection == null)
                {
                    ConnectionModel.CredentialSourceModeValue = ConnectionModel.AvailableCredentialModes.ToManagedArray<EnumValueModel>().FirstOrDefault(x => x.Value == (long)CredentialSourceMode.SessionSpecific);
                }
            }
            
            // Cleanup by final mode. For example, SessionSpecific clears the credential connection
            // ID and the credential group, and any mode other than 13 also clears the PAM ID and
            // name.
            if (base.ConnectionModel.CredentialSourceModeValue.Value == (long)CredentialSourceMode.SessionSpecific)
            {
                base.Connection.CredentialConnectionID = string.Empty;
            }
            
            if (base.ConnectionModel.CredentialSourceModeValue.Value != (long)CredentialSourceMode.CredentialEntry)
            {
                base.Connection.CredentialConnectionGroup = string.Empty;
            }

            if (base.ConnectionModel.CredentialSourceModeValue.Value != 13)
            {
                base.Connection.PamCredentialID = string.Empty;
                base.Connection.PamCredentialName = string.Empty;
            }

            // When a credential connection is referenced, the connection's own user name, domain
            // and password are emptied, so they are not stored alongside the reference.
            if (!string.IsNullOrEmpty(Connection.CredentialConnectionID))
            {
                bool b1 = Connection.SetUserName(string.Empty);
                bool b2 = Connection.SetDomain(string.Empty);
                Connection.SetPassword(string.Empty);
            }

            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (this.IsTemplateMode)
            {
                // In template mode the entered name moves to TemplateName and Name is left empty.
                base.ConnectionModel.TemplateName = ConnectionModel.Name;
                base.ConnectionModel.Name = string.Empty;
            }
            else if(string.IsNullOrWhiteSpace(base.ConnectionModel.Name))
            {
                base.ConnectionModel.Name = this.DefaultName;
            }

            return true;
        }
		
        #region Events

        void SetCredentialsVisible()
        {
            // True when the type supports credentials, or when a credential connection is already
            // referenced even though the type does not support credentials.
            CredentialsVisible = ConnectionTypeManager.SupportCredentials(Connection.ConnectionType, Connection.ConnectionSubType) || (Connection != null && !string.IsNullOrEmpty(Connection.CredentialConnectionID));
        }

        /// <summary>
        /// The mode selects both the source list and the target. Credential-entry mode browses the
        /// current UI engine and sets CredentialConnection; any other mode browses the private
        /// vault engine and sets PersonalCredentialConnection. A null result changes nothing.
        /// </summary>
        partial void butBrowseCredentialsClick (Foundation.NSObject sender)
        {
	        Business.Connection[] credentials;
	        
	        if (ConnectionModel.CredentialSourceModeValue.Value == (int) CredentialSourceMode.CredentialEntry)
	        {
		        credentials = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;
	        }
	        else
	        {
		        credentials = EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries;
	        }
	        
            var result = ActionManager.BrowseCredentials(credentials);

            if (result != null)
            {
	            if (ConnectionModel.CredentialSourceModeValue.Value == (int) CredentialSourceMode.CredentialEntry)
	            {
		            ConnectionModel.CredentialConnection = new Client.Scaffolds.ConnectionModel(result);
	            }
	            else
	            {
		            ConnectionModel.PersonalCredentialConnection = new Client.Scaffolds.ConnectionModel(result);		            
	            }
            }
        }

        void EnableCredentialSelectionControls()
        {
            // Group controls are refreshed first; the dynamic-value refresh follows and may clear
            // the dynamic value and description.
            EnableCredentialsSelectionGroupControls();

            EnableDynamicSelectionCredentialsControls();
        }

        partial void btnSelectFromList_Click(Foundation.NSObject sender)
        {
            // Finds the credential connection by ID in the data source engine and passes the
            // current dynamic value and description as the starting selection.
            CredentialDynamicParameterBrowseResult result = CredentialTypeManager.BrowseDynamicValue (Connection, EngineCurrencyManager.DataSourceEngine.FindConnection(ConnectionModel.CredentialConnectionID), ConnectionModel.CredentialDynamicValue, ConnectionModel.CredentialDynamicDescription);

            if (result == null || !result.Result)
                return;
            
            ConnectionModel.CredentialDynamicValue = result.Value;
            ConnectionModel.CredentialDynamicDescription = result.Description;
            // Storing the ID before the refresh makes the IDs match, so the refresh keeps the
            // select button visible and keeps the newly chosen value.
            this.CredentialDynamicConnectionID = ConnectionModel.CredentialConnectionID;
                        
            EnableCredentialSelectionControls();
        }

        partial void btnDeleteSelectedLastPass_Click(Foundation.NSObject sender)
        {
            // Clearing the description makes the following refresh hide this delete button.
            ConnectionModel.CredentialDynamicValue = string.Empty;
            ConnectionModel.CredentialDynamicDescription = string.Empty;
            
            EnableCredentialSelectionControls();
        }

        #region CredentialsSelectionGroup

        partial void butBrowseClick(Foundation.NSObject sender)
        {
            // The picker lists the private service's connections when that service is current,
            // otherwise the shared service's. Several groups can be selected.
            var vc = new SelectGroupController();

            vc.ShowSessionGroup = true;
            vc.AllowsMultipleSelection = true;

            if (Kernel.PrivateConnectionService.IsCurrent)
            {
                vc.LoadConnectionList(Kernel.PrivateConnectionService.Connections);
            }
            else
            {
                vc.LoadConnectionList(Kernel.ConnectionService.Connections);
            }

            if (DialogHelper.RunSheetForController(vc) != DialogResult.Cancel && !ArrayUtils.IsNullOrEmpty(vc.SelectedNodes))
            {
                var test = string.Empty;
                // Nodes without a parent are skipped, and the rest are joined with a separator
                // string from the resource table. For example, selecting A, B and a root gives A,
                // the separator, then B. Selecting only roots sets Group to an empty string.
                foreach (var node in vc.SelectedNodes)
                {
                    if (node.ParentNode != null)
                    {
                        if (!string.IsNullOrEmpty(test))
                        {
                            test += A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3614);
                        }
                        test += node.Tag.ToString();
                    }
                }

                base.ConnectionModel.Group = test;
            }
        }
        
        partial void butChangeCredentialsGroupClick(Foundation.NSObject sender)
        {
            // Same joining as the session-group picker, but for credential groups: one selection,
            // drawn from the current UI engine's credentials.
            var groupSelector = new SelectGroupController();

            groupSelector.ShowCredentialGroup = true;
            groupSelector.ShowSessionGroup = false;
            groupSelector.AllowsMultipleSelection = false;

            groupSelector.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);

            if (DialogHelper.RunSheetForController(groupSelector) != DialogResult.Cancel && !ArrayUtils.IsNullOrEmpty(groupSelector.SelectedNodes))
            {
                var test = string.Empty;
                foreach (var node in groupSelector.SelectedNodes)
                {
                    if (node.ParentNode != null)
                    {
                        if (!string.IsNullOrEmpty(test))
                        {
                            test += A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3614);
                        }
                        test += node.Tag.ToString();
                    }
                }

                base.ConnectionModel.CredentialConnectionGroup = test;
            }

        }

        #endregion

        #region EmbeddedCredential

        partial void butSetEmbeddedCredentialClick(Foundation.NSObject sender)
        {
            // The add dialog is limited to credential types, with AddOnly set; every other
            // category is turned off.
            var vc = new AddConnectionViewController(new ConnectionItemListViewModel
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
                AddOnly = true,
            });

            if (DialogHelper.RunSheetForController(vc) != DialogResult.OK)
            {
                return;
            }
            var connections = vc.GetList();

            // Only the credential type of the first returned entry is copied. The embedded
            // credential itself is then edited in the SetEmbeddedCredential sheet, and the flag
            // records whether that sheet was confirmed.
            base.Connection.Credentials.CredentialType = connections[0].Credentials.CredentialType;
            embeddedCredentialSet = SetEmbeddedCredential();
            EnableCredentialsRelatedControls();
        }

        partial void butChangeEmbededCredentialClick(Foundation.NSObject sender)
        {
            // The result is discarded, so embeddedCredentialSet and control visibility stay as
            // they were even if the sheet is cancelled.
            SetEmbeddedCredential();
        }

        bool SetEmbeddedCredential()
        {
            // Edits a clone, so cancelling leaves the real connection's credentials untouched. On
            // OK the clone's credentials replace the originals and the credentials model is reset.
            // Both controllers are released in every case.
            var connection = Connection.Clone(true, true);
            var vc = new ConnectionCredentialsViewController(connection);

            var host = new ConnectionHostViewController(vc, connection, ConnectionType.Credential, ConnectionOverrideMode.Session);
            try
            {
                host.CanChangeType = true;
                host.ShowSidebar = true;
                if (DialogHelper.RunSheetForController(host) != DialogResult.OK)
                {
                    return false;
                }

                base.Connection.Credentials = connection.Credentials;
                base.ConnectionModel.ResetCredentialsModel();

                return true;
            }
            finally
            {
                host.Release();
                vc.Release();
            }
        }

        #endregion

        /// <summary>
        /// Builds the image list with the type's default large image first, using the VPN
        /// application for VPN connections, followed by any colored defaults. With no default image
        /// the array is empty, even if colored images exist.
        /// </summary>
        private RDMImage[] GetAvailableImages()
        {
            IImage img;

            if (base.Connection.ConnectionType == ConnectionType.VPN)
            {
                img = Kernel.ImageService.GetDefaultLargeImage(base.ConnectionModel.Connection.VPN.Application, base.ConnectionModel.Connection.VPN.ApplicationSubType);
            }
            else
            {
                img = Kernel.ImageService.GetDefaultLargeImage(base.ConnectionModel.Connection.ConnectionType, base.ConnectionModel.Connection.ConnectionSubType);
            }

            if (img != null)
            {
                var list = new List<RDMImage>();
                list.Add(new RDMImage(img, null, null));

                var defaultImages = RDMImagePicker.GetDefaultColoredLargeImages(base.Connection)?.ToArray();

                if (defaultImages != null)
                {
                    list.AddRange(defaultImages);
                }

                return list.ToArray();
            }

            return new RDMImage[] { };
        }

        /// <summary>
        /// Writes the backing fields directly, so no change notifications fire while the controller
        /// is being built. MultiMon is treated like Fullscreen when deciding the monitor flag.
        /// </summary>
        void InitializeComponent()
        {
            var vc = this;

            // Handle different strategies for display mode in Mac OS
            // Mac OS doesn't support multi-monitor yet. Therefore, ConnectionDisplayMode.MultiMon is the same as ConnectionDisplayMode.Fullscreen
            vc.displayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.Fullscreen && 
                ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.MultiMon;

			unsupportedDisplayMode = false;
        }

        /// <summary>
        /// The jump dialog is released even if it throws, and the button title is refreshed
        /// afterwards whatever the user chose.
        /// </summary>
        partial void butJumpClick(Foundation.NSObject sender)
        {
            var vc = new ConnectionJumpViewController(Connection.ID, ConnectionModel.Jump);
            try
            {
                vc.ShowDialog();
            }
            finally
            {
                vc.Release();
            }
            UpdateJumpButtonTitle();
        }
        
        partial void butMyCredentialsClick(NSObject sender)
        {
            ActionManager.EditMyPersonalCredentials();
        }

        partial void butBrowsePrivilegedAccessesClick(NSObject sender)
        {
	        // The ID and name returned by the prompt are written to the model as they come, with
	        // no check here.
	        var (pamId, pamName) = PAMManager.SelectPAMCredentialFromPrompt();
	        ConnectionModel.PamCredentialID = pamId;
	        ConnectionModel.PamCredentialName = pamName;
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Only the first descriptor is used, and a null list, a null model or an empty list leaves
        /// the model unchanged. VPN and Sync descriptors set their own sub-objects; any other
        /// descriptor is converted to a connection type together with its subtype.
        /// </summary>
        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
		{
			if (selectedTypeDescriptors == null || ConnectionModel == null)
			{
				return;
			}

			IConnectionTypeDescriptor typeDescriptor = selectedTypeDescriptors.FirstOrDefault();
			
			if (typeDescriptor == null)
			{
				return;
			}

			if (typeDescriptor.TypeValue is VPNApplication)
			{
				ConnectionModel.Connection.ConnectionType = ConnectionType.VPN;
				ConnectionModel.Connection.VPN.Application = (VPNApplication)typeDescriptor.TypeValue;
				ConnectionModel.VPN.ApplicationSubType = typeDescriptor.SubType;
			}
			else if (typeDescriptor.TypeValue is SyncConnectionType)
			{
				ConnectionModel.Connection.ConnectionType = ConnectionType.Sync;
				ConnectionModel.Connection.Sync.SyncType = (SyncConnectionType) typeDescriptor.TypeValue;
				ConnectionModel.Connection.Sync.ConnectionSubType = typeDescriptor.SubType;
			}
			else
			{
				ConnectionModel.Connection.ConnectionType = ConnectionTypeDescriptor.ToConnectionType(typeDescriptor.TypeValue);
				ConnectionModel.ConnectionSubType = typeDescriptor.SubType;
			}
		}
        
	    #endregion

        /// <summary>
        /// When the base release reports false, this controller's observers, handler and outlets
        /// are left in place. Otherwise it removes the five observed key paths, detaches the window
        /// handler, and disposes the outlets, which become null.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            if (ConnectionModel != null)
            {
                ConnectionModel.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3958), (IntPtr)0);
                ConnectionModel.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18097), (IntPtr)0);
                ConnectionModel.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(18138), (IntPtr)0);
                ConnectionModel.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(6799), (IntPtr)0);
                ConnectionModel.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(5482), (IntPtr)0);
            }

            View.DidMoveToWindow -= ViewDidMoveToWindow;

            ReleaseDesignerOutlets();
            return true;
        }

        /// <summary>
        /// Gives the name field keyboard focus once the view is in a window; Release detaches this
        /// handler.
        /// </summary>
        private void ViewDidMoveToWindow()
        {
            txtName.BecomeFirstResponder();
        }

        private void UpdateJumpButtonTitle()
        {
			// With a null ConnectionModel, null is passed as the jump connection. SizeToFit
			// resizes the button to the new title.
			butJump.Title = JumpManager.GetJumpLabel(ConnectionModel?.Jump.JumpConnection);
			butJump.SizeToFit();
        }

        /// <summary>
        /// The select button is shown only when the mode value is 1, the credential supports
        /// dynamic values, and the stored ID matches the current one. Otherwise it is hidden and
        /// the dynamic value and description are wiped. The delete button needs the select button
        /// visible and a non-empty description.
        /// </summary>
        void EnableDynamicSelectionCredentialsControls()
        {
            if (ConnectionModel.CredentialSourceModeValue.Value == 1
                && CredentialTypeManager.SupportCredentialDynamicValue(ConnectionModel.CredentialConnectionID, false)
                && CredentialDynamicConnectionID == ConnectionModel.CredentialConnectionID)
            {
                btnSelectFromList.Hidden = false;
            }
            else
            {
                btnSelectFromList.Hidden = true;
                ConnectionModel.CredentialDynamicValue = string.Empty;
                ConnectionModel.CredentialDynamicDescription = string.Empty;
            }

            if (!btnSelectFromList.Hidden && !string.IsNullOrEmpty(ConnectionModel.CredentialDynamicDescription))
            {
                btnDeleteSelectedLastPass.Hidden = false;
            }
            else
            {
                btnDeleteSelectedLastPass.Hidden = true;
            }
        }

        void EnableCredentialsSelectionGroupControls()
        {
            // Hidden outside credential-entry mode. The group label and its change button also
            // need CredentialConnectionID to equal Guid.Empty's string form.
            bool shouldHide = ConnectionModel == null || ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value != (int) CredentialSourceMode.CredentialEntry;

            this.lblCredentialGroupName.Hidden = shouldHide || ConnectionModel.CredentialConnectionID != Guid.Empty.ToString();
            this.butChangeCredentialsGroup.Hidden = shouldHide || ConnectionModel.CredentialConnectionID != Guid.Empty.ToString();
            this.cbCredentials.Hidden = shouldHide;
            // In Embedded mode the browse button keeps whatever visibility it already had.
            if (ConnectionModel.CredentialSourceModeValue.Value != (int) CredentialSourceMode.Embedded)
            {
                this.btnBrowseCredentials.Hidden = shouldHide;
            }            
        }

        void HandlePrivateVaultSearch()
        {
	        // Visible only in Personal mode.
	        butMyCredentials.Hidden = !(ConnectionModel.CredentialSourceModeValue.Value == (int) CredentialSourceMode.Personal);
        }

        private void EnablePersonalCredentialPopup()
        {
	        // Visible only in Embedded mode; a null model or a null mode hides it.
	        bool shouldHide = ConnectionModel == null || ConnectionModel.CredentialSourceModeValue == null || ConnectionModel.CredentialSourceModeValue.Value != (int) CredentialSourceMode.Embedded;
            cbPersonalCredential.Hidden = shouldHide;
        }

        void EnableCredentialsRelatedControls()
        {
            this.lblEmbededCredentialName.Hidden = !ShowEmbeddedCredential;
            this.butChangeEmbeddedCredential.Hidden = !ShowEmbeddedCredential;
            this.butSetEmbeddedCredential.Hidden = !ShowSetEmbededCredential;
        }

        /// <summary>
        /// Only one branch runs. Without external support, External is removed and an External
        /// selection becomes Integrated. Otherwise, without embedded support, Integrated and
        /// MultiMon are removed and any non-External selection becomes External. If neither is
        /// supported, only External is removed. A FirstOrDefault selection is null when that mode
        /// is not available.
        /// </summary>
        void SetSupportedDisplayModes(int connectionType)
        {
            SupportEmbedded = Kernel.ConnectionTypeService.SupportEmbedded(Connection.ConnectionType, Connection.ConnectionSubType, connectionType);
            SupportExternal = Kernel.ConnectionTypeService.SupportExternal(Connection.ConnectionType, Connection.ConnectionSubType, connectionType);

            // Get supported display modes
            List<ConnectionDisplayMode> unsupportedDisplayModes = new List<ConnectionDisplayMode>();

            if (!SupportExternal)
            {
                unsupportedDisplayModes.Add(ConnectionDisplayMode.External);

                if (ConnectionModel.DisplayModeValue.Value == (long) ConnectionDisplayMode.External)
                {
                    var displayMode = ConnectionModel.AvailableDisplayModes.ToManagedArray<EnumValueModel>();
                    ConnectionModel.DisplayModeValue = displayMode.FirstOrDefault(c => c.Value == (long)ConnectionDisplayMode.Integrated);
                }
            }
            else if (!SupportEmbedded)
            {
                unsupportedDisplayModes.Add(ConnectionDisplayMode.Integrated);
                unsupportedDisplayModes.Add(ConnectionDisplayMode.MultiMon);

                if (ConnectionModel.DisplayModeValue.Value != (long)ConnectionDisplayMode.External)
                {
                    var displayMode = ConnectionModel.AvailableDisplayModes.ToManagedArray<EnumValueModel>();
                    ConnectionModel.DisplayModeValue = displayMode.FirstOrDefault(c => c.Value == (long)ConnectionDisplayMode.External);
                }
            }


            var displayModes = ConnectionModel.AvailableDisplayModes.ToManagedArray<EnumValueModel>();
            // Each offered value is cast to ConnectionDisplayMode and kept unless it is in the
            // unsupported list. Publishing through the property notifies bound views.
            var filteredDisplayModes = displayModes.Where(c => !unsupportedDisplayModes.Contains((ConnectionDisplayMode) c.Value)).ToArray();
            AvailableDisplayModes = NSArray.FromNSObjects(filteredDisplayModes);
        }
    }
}
