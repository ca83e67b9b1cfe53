/*
 * Presents an AppKit credential editor whose layout comes from the CredentialSelector nib and
 * whose fields are bound to a key-value-observable CredentialsModel. Callers fill it with
 * LoadCredentialModeInfo and read it back with GetCredentialModeInfo. In between, the user's
 * choices reach the model either through Cocoa bindings or through action methods that open browse
 * dialogs and write the picked IDs or values. Observers on the source mode and the two repository
 * IDs switch tab views so that only the controls for the current choice are shown. Every notifying
 * model setter raises will/did-change by hand, and that is what lets these observers and bindings
 * react.
 */
using AppKit;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Scaffolds;

namespace Client
{
	/// <summary>
	/// Registered under this name so the nib and Objective-C runtime can instantiate it; the view's
	/// content lives in topView, which Initialize pulls out of the nib and pins to all four edges.
	/// </summary>
	[Register("CredentialSelector")]
	public class CredentialSelector : BaseCredentialSelector
	{
		/// <summary>
		/// Context connection passed to the dynamic-value browse dialogs; when it is null those
		/// actions build a fresh Connection instead.
		/// </summary>
		public Connection Connection { get; set; }

		/// <summary>
		/// Backing field for Enabled; it starts true, so the password view begins enabled and
		/// visible.
		/// </summary>
		bool enabled = true;

		/// <summary>
		/// Exported so bindings can follow it; the password view's enabled and hidden bindings both
		/// read this key.
		/// </summary>
		[Export("enabled")]
		public bool Enabled
		{
			get { return this.enabled; }
			set 
			{ 
				// The manual will/did-change pair is what notifies the bindings made in
				// Initialize, because the setter assigns a plain field.
				this.WillChangeValue("enabled");
				this.enabled = value; 
				this.DidChangeValue("enabled");
			}
		}

		/// <summary>
		/// Write-only: assigning one width sets the constant of all eight label width constraints,
		/// so every label column lines up at the same width.
		/// </summary>
		public nfloat LabelWidth
		{
			set
			{
				this.credentialsLabelWidthConstraint.Constant = value;
				this.usernameLabelWidthConstraint.Constant = value;
				this.domainLabelWidthConstraint.Constant = value;
				this.passwordLabelWidthConstraint.Constant = value;
				this.passwordQualityLabelWidthConstraint.Constant = value;
				this.repositoryLabelWidthConstraint.Constant = value;
				this.privateRepositoryLabelWidthConstraint.Constant = value;
				this.searchValueLabelWidthConstraint.Constant = value;
			}
		}

		/// <summary>
		/// Created once with the view and never replaced, so bindings to "credentials.*" key paths
		/// stay attached to the same object.
		/// </summary>
		readonly CredentialsModel credentials = new CredentialsModel();

		[Export("credentials")]
		public CredentialsModel Credentials { get { return this.credentials; } }

		#region Life cycle

		public CredentialSelector(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CredentialSelector(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Shows or collapses the custom domain row; the getter reads the state back from the text
		/// field height, so any height above zero counts as shown.
		/// </summary>
		[Export("showCustomCredentialsDomain")]
		public bool ShowCustomCredentialsDomain
		{
			get { return this.domainTextFieldHeight.Constant > 0; }
			set
			{
				this.WillChangeValue("showCustomCredentialsDomain");
				// Hiding zeroes both heights and both top gaps, so the row takes no vertical
				// space; showing restores 22/8 for the field and 16/14 for the label.
				this.domainTextFieldHeight.Constant = value ? 22 : 0;
				this.domainTextFieldTop.Constant = value ? 8 : 0;

				this.domainLabelHeight.Constant = value ? 16 : 0;
				this.domainLabelTop.Constant = value ? 14 : 0;

				this.DidChangeValue("showCustomCredentialsDomain");
			}
		}

		/// <summary>
		/// Loads the nib with this view as owner, which fills the outlet properties, then wires
		/// bindings and observers; it needs the outlets in place before any binding or Select call.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// The out parameter for the top-level objects is discarded; the outlets are what the
			// code goes on to use.
			NSBundle.MainBundle.LoadNibNamed("CredentialSelector", this, out _);

			// topView opts out of autoresizing constraints so the four edge constraints below
			// decide its frame; the selector itself keeps autoresizing constraints so its host can
			// size it by frame.
			this.topView.TranslatesAutoresizingMaskIntoConstraints = false;
			this.AddSubview(this.topView);

			this.TranslatesAutoresizingMaskIntoConstraints = true;
			this.AddConstraints(
				NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
				NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
				NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
				NSLayoutConstraint.Create(this.topView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0.0f));

			this.passwordView.ShowOptionButton = true;
			this.passwordView.ShowToggleButton = true;

			// Enabled drives the password view twice: directly, and negated into hidden, so
			// disabling the selector also hides the password view.
			this.passwordView.Bind("enabled", this, "enabled", null);
			this.passwordView.Bind("hidden", this, "enabled", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

			// Continuous update writes credentials.password on each keystroke, so the quality view
			// bound to the same key path refreshes while the user types.
			this.passwordView.TextField.Bind(
				"stringValue",
				this, "credentials.password",
				new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true }
			);
			this.passwordQualityView.Bind("password", this, "credentials.password", null);

			// Each observer asks for the Initial option, so the handler also runs at registration
			// and the tabs match the model's starting values.
			this.ObservingHandler.StartObserving(this, "credentials.credentialSourceMode", NSKeyValueObservingOptions.Initial, CredentialSourceChanged);
			this.ObservingHandler.StartObserving(this, "credentials.repositoryID", NSKeyValueObservingOptions.Initial, RepositoryChanged);
			this.ObservingHandler.StartObserving(this, "credentials.personalRepositoryID", NSKeyValueObservingOptions.Initial, PersonalRepositoryChanged);
		}

		/// <summary>
		/// Maps the source mode to the tab of the main tab view; None, Custom, PersonalRepository
		/// and any mode not listed all share noneTab.
		/// </summary>
		void CredentialSourceChanged()
		{
			switch (this.Credentials.CredentialSourceMode)
			{
				case CredentialSourceMode.Credential:
					this.tabView.Select(defaultTab);
					break;
				case CredentialSourceMode.CredentialRepository:
					this.tabView.Select(credentialRepositoryTab);
					break;
				case CredentialSourceMode.Inherit:
					this.tabView.Select(embeddedTab);
					break;
				case CredentialSourceMode.UserVault:
					this.tabView.Select(userVaultTab);
					break;
				case CredentialSourceMode.UserVaultSearch:
					this.tabView.Select(userVaultSearchTab);
					break;
				case CredentialSourceMode.PrivilegedAccount:
					this.tabView.Select(privilegedAccountTab);
					break;
				case CredentialSourceMode.None:
				case CredentialSourceMode.Custom:
				case CredentialSourceMode.PersonalRepository:
				default:
					this.tabView.Select(noneTab);
					break;
			}
		}

		/// <summary>
		/// Shows the list picker only when the chosen personal repository supports a dynamic value;
		/// otherwise the empty tab.
		/// </summary>
		void PersonalRepositoryChanged()
		{
			if (CredentialTypeManager.SupportCredentialDynamicValue(this.Credentials.PersonalRepositoryID.ToString(), false))
			{
				this.personalRepositoryTabView.Select(this.personalRepositorySelectFromListTab);
			}
			else
			{
				this.personalRepositoryTabView.Select(this.personalRepositoryNoneTab);
			}
		}

		/// <summary>
		/// Guid.Empty means no specific repository is chosen, which shows the group picker instead;
		/// a chosen repository gets the list picker or the empty tab depending on dynamic-value
		/// support.
		/// </summary>
		void RepositoryChanged()
		{
			if(this.Credentials.RepositoryID == Guid.Empty)
			{
				this.repositoryTabView.Select(this.repositoryGroupTab);
			}
			else if (CredentialTypeManager.SupportCredentialDynamicValue(this.Credentials.RepositoryID.ToString(), false))
			{
				this.repositoryTabView.Select(this.repositorySelectFromListTab);
			}
			else
			{
				this.repositoryTabView.Select(this.repositoryNoneTab);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Raw connection ID string as last loaded; GetCredentialModeInfo compares it with the
		/// current RepositoryID to tell whether the repository changed.
		/// </summary>
		protected string CredentialDynamicConnectionID { get; set; }
		protected string CredentialConnectionGroup { get; set; }

		/// <summary>
		/// Copies a CredentialModeInfo into the model; each notifying setter fires the observers,
		/// so tabs follow as the fields are set.
		/// </summary>
		public void LoadCredentialModeInfo(CredentialModeInfo infos)
		{
			this.Credentials.CredentialSourceMode = infos.CredentialSource;
			this.Credentials.Username = infos.UserName;
			this.Credentials.Domain = infos.Domain;
			this.Credentials.Password = infos.Password;
			this.Credentials.AlwaysAskForPassword = infos.PromptForCredentials;
			this.Credentials.RepositoryDynamicValue = infos.CredentialDynamicValue;
			this.Credentials.RepositoryDynamicDescription = infos.CredentialDynamicDescription;
			this.CredentialDynamicConnectionID = infos.CredentialConnectionID;
			// A connection ID that doesn't parse as a GUID, including null or empty, becomes
			// Guid.Empty, which RepositoryChanged treats as no repository and answers with the
			// group tab.
			this.Credentials.RepositoryID = Guid.TryParse(infos.CredentialConnectionID, out var repositoryID) ? repositoryID : Guid.Empty;
			this.Credentials.RepositoryGroup = infos.CredentialConnectionGroup;
			this.Credentials.PrivateVaultSearchString = infos.PrivateVaultSearchString;
		}

		/// <summary>
		/// Builds a CredentialModeInfo from the model, starting with every string empty and filling
		/// only the fields of the current source mode; modes not in the switch return the mode with
		/// those strings still empty.
		/// </summary>
		public CredentialModeInfo GetCredentialModeInfo()
		{
			CredentialModeInfo infos = new CredentialModeInfo();
			infos.UserName = string.Empty;
			infos.Domain = string.Empty;
			infos.Password = string.Empty;
			infos.CredentialConnectionID = string.Empty;
			infos.CredentialDynamicValue = string.Empty;
			infos.CredentialDynamicDescription = string.Empty;
			infos.CredentialConnectionID = string.Empty;
			infos.CredentialConnectionGroup = string.Empty;
			infos.PrivateVaultSearchString = string.Empty;

			// This also changes the model: if the repository now differs from the one loaded, the
			// dynamic value and description belonged to the old repository and are cleared. For
			// example, loaded with repository A and switched to B, both become empty.
			if (this.CredentialDynamicConnectionID != this.Credentials.RepositoryID.ToString())
			{
                this.Credentials.RepositoryDynamicValue = string.Empty;
                this.Credentials.RepositoryDynamicDescription = string.Empty;
			}
			// A specific repository and a group are alternatives, so a chosen repository clears
			// any group.
			if (this.Credentials.RepositoryID != Guid.Empty)
			{
				this.Credentials.RepositoryGroup = string.Empty;
			}

			infos.CredentialSource = this.Credentials.CredentialSourceMode;
			switch (infos.CredentialSource)
			{
				case CredentialSourceMode.Credential:
					infos.UserName = this.Credentials.Username;
					infos.Domain = this.Credentials.Domain;
					infos.Password = this.Credentials.Password;
					infos.PromptForCredentials = this.Credentials.AlwaysAskForPassword;
					break;
				case CredentialSourceMode.CredentialRepository:
				// UserVault shares the repository fields with CredentialRepository, so both modes
				// write the same ID, dynamic value, description and group.
				case CredentialSourceMode.UserVault:
					infos.CredentialConnectionID = this.Credentials.RepositoryID.ToString();
					infos.CredentialDynamicValue = this.Credentials.RepositoryDynamicValue;
					infos.CredentialDynamicDescription = this.Credentials.RepositoryDynamicDescription;
					infos.CredentialConnectionGroup = this.Credentials.RepositoryGroup;
					break;

				case CredentialSourceMode.UserVaultSearch:
					infos.PrivateVaultSearchString = this.Credentials.PrivateVaultSearchString;
					break;
			}
			return infos;
		}

		#region Outlets and Actions

		[Outlet]
		NSTabViewItem credentialRepositoryTab { get; set; }

		[Outlet]
		NSLayoutConstraint credentialsLabelWidthConstraint { get; set; }

		[Outlet]
		NSTabViewItem defaultTab { get; set; }

		[Outlet]
		NSLayoutConstraint domainLabelHeight { get; set; }

		[Outlet]
		NSLayoutConstraint domainLabelTop { get; set; }

		[Outlet]
		NSLayoutConstraint domainLabelWidthConstraint { get; set; }

		[Outlet]
		NSLayoutConstraint domainTextFieldHeight { get; set; }

		[Outlet]
		NSLayoutConstraint domainTextFieldTop { get; set; }

		[Outlet]
		NSTabViewItem embeddedTab { get; set; }

		[Outlet]
		NSTabViewItem noneTab { get; set; }

		[Outlet]
		NSLayoutConstraint passwordLabelWidthConstraint { get; set; }

		[Outlet]
		NSLayoutConstraint passwordQualityLabelWidthConstraint { get; set; }

		[Outlet]
		PasswordQualityView passwordQualityView { get; set; }

		[Outlet]
		RDMPasswordView passwordView { get; set; }

		[Outlet]
		NSTabViewItem personalRepositoryNoneTab { get; set; }

		[Outlet]
		NSTabViewItem personalRepositorySelectFromListTab { get; set; }

		[Outlet]
		NSTabView personalRepositoryTabView { get; set; }

		[Outlet]
		NSLayoutConstraint privateRepositoryLabelWidthConstraint { get; set; }

		[Outlet]
		NSTabViewItem privilegedAccountTab { get; set; }

		[Outlet]
		NSTabViewItem repositoryGroupTab { get; set; }

		[Outlet]
		NSLayoutConstraint repositoryLabelWidthConstraint { get; set; }

		[Outlet]
		NSTabViewItem repositoryNoneTab { get; set; }

		[Outlet]
		NSTabViewItem repositorySelectFromListTab { get; set; }

		[Outlet]
		NSTabView repositoryTabView { get; set; }

		[Outlet]
		NSLayoutConstraint searchValueLabelWidthConstraint { get; set; }

		[Outlet]
		NSTabView tabView { get; set; }

		[Outlet]
		NSView topView { get; set; }

		[Outlet]
		NSLayoutConstraint usernameLabelWidthConstraint { get; set; }

		[Outlet]
		NSTabViewItem userVaultSearchTab { get; set; }

		[Outlet]
		NSTabViewItem userVaultTab { get; set; }

		/// <summary>
		/// Opens the credential browser over the current engine's entries; cancelling leaves the
		/// model unchanged, while a pick sets RepositoryID and so triggers RepositoryChanged.
		/// </summary>
		[Action("SelectRepository:")]
		void SelectRepository(NSObject sender)
		{
			var con = ActionService.BrowseCredentials(EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries);
			if (con != null)
			{
				this.Credentials.RepositoryID = con.ID;
			}
		}

		/// <summary>
		/// Lets the user pick a credential group as a sheet and stores its path; a cancelled or
		/// empty selection leaves RepositoryGroup unchanged.
		/// </summary>
		[Action("SelectRepositoryGroup:")]
		void SelectRepositoryGroup(NSObject sender)
		{
			SelectGroupController dialog = new SelectGroupController
			{
				ShowCredentialGroup = true,
				ShowSessionGroup = false,
				AllowsMultipleSelection = false,
			};
            dialog.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);

			if (DialogHelper.RunSheetForController(dialog) != System.Windows.Forms.DialogResult.Cancel && !ArrayUtils.IsNullOrEmpty(dialog.SelectedNodes))
			{
				string groupresult = string.Empty;

				// Joins the Tag of each selected node that has a parent with " > ", skipping root
				// nodes; tags "Servers" and "Web" give "Servers > Web". Selecting only a root
				// yields an empty string, which RepositoryGroupText shows as the "all" label.
				foreach (var node in dialog.SelectedNodes)
				{
					if (node.ParentNode != null)
					{
						if (!string.IsNullOrEmpty(groupresult))
							groupresult = groupresult + " > ";
						groupresult = groupresult + node.Tag.ToString();
					}
				}
				this.Credentials.RepositoryGroup = groupresult;
			}
			
		}

		[Action("SelectPersonalRepository:")]
		void SelectPersonalRepository(NSObject sender)
		{
			// Same as SelectRepository but browses the private vault engine and sets
			// PersonalRepositoryID, which triggers PersonalRepositoryChanged.
			var con = ActionService.BrowseCredentials(EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries);
			if (con != null)
			{
				this.Credentials.PersonalRepositoryID = con.ID;
			}
		}

		[Action("EditMyPersonalCredentials:")]
		void EditMyPersonalCredentials(NSObject sender)
		{
			ActionService.EditMyPersonalCredentials(EngineCurrencyManager.CurrentUIEngine);
		}

		/// <summary>
		/// Browses dynamic values of the chosen repository, looked up in the data source engine by
		/// RepositoryID; the lookup may yield null when no entry is a Connection. The current value
		/// and description are passed in as the starting selection.
		/// </summary>
		[Action("SelectCredentialFromRepositoryList:")]
		void SelectCredentialFromRepositoryList(NSObject sender)
		{
			var connection = this.Connection != null
				? this.Connection
				: new Connection();
		
			CredentialDynamicParameterBrowseResult result = CredentialTypeManager.BrowseDynamicValue(connection, EngineCurrencyManager.DataSourceEngine.FindConnection(this.Credentials.RepositoryID, null) as Connection, this.Credentials.RepositoryDynamicValue, this.Credentials.RepositoryDynamicDescription);
			// A null result or a false Result counts as cancelled, so the stored value stays.
			if (result == null || !result.Result)
				return;

			this.Credentials.RepositoryDynamicValue = result.Value;
			this.Credentials.RepositoryDynamicDescription = result.Description;
		}

		/// <summary>
		/// Personal counterpart of SelectCredentialFromRepositoryList, looking up the repository in
		/// the private vault engine.
		/// </summary>
		[Action("SelectCredentialFromPersonalRepositoryList:")]
		void SelectCredentialFromPersonalRepositoryList(NSObject sender)
		{
			var connection = this.Connection != null
				? this.Connection
				: new Connection();

			CredentialDynamicParameterBrowseResult result = CredentialTypeManager.BrowseDynamicValue(connection, EngineCurrencyManager.PrivateVaultEngine.FindConnection(this.Credentials.PersonalRepositoryID, null) as Connection, this.Credentials.PersonalRepositoryDynamicValue, this.Credentials.PersonalRepositoryDynamicDescription);
			if (result == null || !result.Result)
				return;

			this.Credentials.PersonalRepositoryDynamicValue = result.Value;
			this.Credentials.PersonalRepositoryDynamicDescription = result.Description;
		}

		/// <summary>
		/// Clearing the description also flips canDeleteRepositoryDynamicValue to false through its
		/// dependent-key declaration, and the display text falls back to the default button label.
		/// </summary>
		[Action("DeleteRepositoryDynamicValue:")]
		void DeleteRepositoryDynamicValue(NSObject sender)
		{
			this.Credentials.RepositoryDynamicValue = string.Empty;
			this.Credentials.RepositoryDynamicDescription = string.Empty;
		}

		[Action("DeletePersonalRepositoryDynamicValue:")]
		void DeletePersonalRepositoryDynamicValue(NSObject sender)
		{
			this.Credentials.PersonalRepositoryDynamicValue = string.Empty;
			this.Credentials.PersonalRepositoryDynamicDescription = string.Empty;
		}

		/// <summary>
		/// Disposes each outlet that is set and nulls its property, so a second call finds nothing
		/// left to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (this.credentialRepositoryTab != null)
			{
				this.credentialRepositoryTab.Dispose();
				this.credentialRepositoryTab = null;
			}

			if (this.credentialsLabelWidthConstraint != null)
			{
				this.credentialsLabelWidthConstraint.Dispose();
				this.credentialsLabelWidthConstraint = null;
			}

			if (this.defaultTab != null)
			{
				this.defaultTab.Dispose();
				this.defaultTab = null;
			}

			if (this.domainLabelWidthConstraint != null)
			{
				this.domainLabelWidthConstraint.Dispose();
				this.domainLabelWidthConstraint = null;
			}

			if (this.embeddedTab != null)
			{
				this.embeddedTab.Dispose();
				this.embeddedTab = null;
			}

			if (this.noneTab != null)
			{
				this.noneTab.Dispose();
				this.noneTab = null;
			}

			if (this.passwordLabelWidthConstraint != null)
			{
				this.passwordLabelWidthConstraint.Dispose();
				this.passwordLabelWidthConstraint = null;
			}

			if (this.passwordQualityLabelWidthConstraint != null)
			{
				this.passwordQualityLabelWidthConstraint.Dispose();
				this.passwordQualityLabelWidthConstraint = null;
			}

			if (this.passwordQualityView != null)
			{
				this.passwordQualityView.Dispose();
				this.passwordQualityView = null;
			}

			if (this.passwordView != null)
			{
				this.passwordView.Dispose();
				this.passwordView = null;
			}

			if (this.personalRepositoryNoneTab != null)
			{
				this.personalRepositoryNoneTab.Dispose();
				this.personalRepositoryNoneTab = null;
			}

			if (this.personalRepositorySelectFromListTab != null)
			{
				this.personalRepositorySelectFromListTab.Dispose();
				this.personalRepositorySelectFromListTab = null;
			}

			if (this.personalRepositoryTabView != null)
			{
				this.personalRepositoryTabView.Dispose();
				this.personalRepositoryTabView = null;
			}

			if (this.privateRepositoryLabelWidthConstraint != null)
			{
				this.privateRepositoryLabelWidthConstraint.Dispose();
				this.privateRepositoryLabelWidthConstraint = null;
			}

			if (this.privilegedAccountTab != null)
			{
				this.privilegedAccountTab.Dispose();
				this.privilegedAccountTab = null;
			}

			if (this.repositoryGroupTab != null)
			{
				this.repositoryGroupTab.Dispose();
				this.repositoryGroupTab = null;
			}

			if (this.repositoryLabelWidthConstraint != null)
			{
				this.repositoryLabelWidthConstraint.Dispose();
				this.repositoryLabelWidthConstraint = null;
			}

			if (this.repositoryNoneTab != null)
			{
				this.repositoryNoneTab.Dispose();
				this.repositoryNoneTab = null;
			}

			if (this.repositorySelectFromListTab != null)
			{
				this.repositorySelectFromListTab.Dispose();
				this.repositorySelectFromListTab = null;
			}

			if (this.repositoryTabView != null)
			{
				this.repositoryTabView.Dispose();
				this.repositoryTabView = null;
			}

			if (this.searchValueLabelWidthConstraint != null)
			{
				this.searchValueLabelWidthConstraint.Dispose();
				this.searchValueLabelWidthConstraint = null;
			}

			if (this.tabView != null)
			{
				this.tabView.Dispose();
				this.tabView = null;
			}

			if (this.topView != null)
			{
				this.topView.Dispose();
				this.topView = null;
			}

			if (this.usernameLabelWidthConstraint != null)
			{
				this.usernameLabelWidthConstraint.Dispose();
				this.usernameLabelWidthConstraint = null;
			}

			if (this.userVaultSearchTab != null)
			{
				this.userVaultSearchTab.Dispose();
				this.userVaultSearchTab = null;
			}

			if (this.userVaultTab != null)
			{
				this.userVaultTab.Dispose();
				this.userVaultTab = null;
			}

			if (this.domainTextFieldHeight != null)
			{
				this.domainTextFieldHeight.Dispose();
				this.domainTextFieldHeight = null;
			}

			if (this.domainLabelHeight != null)
			{
				this.domainLabelHeight.Dispose();
				this.domainLabelHeight = null;
			}

			if (this.domainLabelTop != null)
			{
				this.domainLabelTop.Dispose();
				this.domainLabelTop = null;
			}

			if (this.domainTextFieldTop != null)
			{
				this.domainTextFieldTop.Dispose();
				this.domainTextFieldTop = null;
			}
		}

		#endregion

		#region Support

		/// <summary>
		/// Key-value-coding model behind the bindings; its exported keys are the targets of
		/// "credentials.*" key paths, and its setters post change notifications by hand.
		/// </summary>
		public class CredentialsModel : NSObject
		{
			CredentialSourceMode credentialSourceMode;
			bool alwaysAskForPassword;
			
			/// <summary>
			/// Lazily built option lists; only the source-mode list can be replaced later, through
			/// SetExcludedCredentialsSourceModes.
			/// </summary>
			NSArray availableCredentialSourceModes;
			NSArray availablePersonalRepositories;
			NSArray availableRepositories;

			string password = string.Empty;
			
			string personalRepositoryDynamicValue;
			string personalRepositoryDynamicDescription = String.Empty;

			Guid personalRepositoryID = Guid.Empty;

            string privateVaultSearchString = string.Empty;

			string repositoryDynamicValue;
			string repositoryDynamicDescription = string.Empty;

			string repositoryGroup = string.Empty;

			Guid repositoryID = Guid.Empty;

			string domain = string.Empty;

			string username = string.Empty;
			
			public CredentialsModel()
			{
			}

			public CredentialSourceMode CredentialSourceMode
			{
				get { return this.credentialSourceMode; }
				set
				{
					this.WillChangeValue("credentialSourceMode");

					this.credentialSourceMode = value;

					this.DidChangeValue("credentialSourceMode");					
				}
			}

			/// <summary>
			/// Write-only key shared with the CredentialSourceMode property's notifications; it
			/// takes an EnumValueModel and falls back to Credential when the value is null or not a
			/// defined mode.
			/// </summary>
			[Export("credentialSourceMode")]
			EnumValueModel SelectedCredentialSourceMode
			{
				set
				{
					this.CredentialSourceMode = (value != null && Enum.IsDefined(typeof(CredentialSourceMode), value.Value))
						? (CredentialSourceMode)value.Value
						: CredentialSourceMode.Credential;
				}
			}

			/// <summary>
			/// Write-only: a chosen ConnectionModel sets RepositoryID from its connection, and null
			/// clears it to Guid.Empty.
			/// </summary>
			[Export("repository")]
			ConnectionModel RepositoryModel
			{
				set
				{
					this.RepositoryID = value != null ? value.Connection.ID : Guid.Empty;
				}
			}

			[Export("personalRepository")]
			ConnectionModel PersonalRepositoryModel
			{
				set
				{
					this.PersonalRepositoryID = value != null ? value.Connection.ID : Guid.Empty;
				}
			}

			/// <summary>
			/// Display text for the dynamic-value control: the stored description, or the default
			/// button label when none is set.
			/// </summary>
			[Export("repositoryDynamicDescription")]
			string RepositoryDynamicDescriptionText
			{
				get
				{
					if (!string.IsNullOrEmpty(this.RepositoryDynamicDescription))
						return this.RepositoryDynamicDescription;
					else
						return UIResources.butCredentialDynamicValue;

				}
			}

			/// <summary>
			/// Display text for the group: the stored path, or the "all" label when none is set.
			/// </summary>
			[Export("repositoryGroup")]
			string RepositoryGroupText
			{
				get
				{
					if (!string.IsNullOrEmpty(this.RepositoryGroup))
						return this.RepositoryGroup;
					else
						return UIResources.lblAll;

				}
			}

			[Export("personalRepositoryDynamicDescription")]
			string PersonalRepositoryDynamicDescriptionText
			{
				get
				{
					if (!string.IsNullOrEmpty(this.PersonalRepositoryDynamicDescription))
						return this.PersonalRepositoryDynamicDescription;
					else
						return UIResources.butCredentialDynamicValue;

				}
			}

			/// <summary>
			/// True only in PersonalRepository mode; its dependent-key method below makes it
			/// re-evaluate when credentialSourceMode changes.
			/// </summary>
			[Export("isMyPersonalCredentialMode")]
			bool IsMyPersonalCredentialMode { get { return this.CredentialSourceMode == CredentialSourceMode.PersonalRepository; } }

			[Export("availableCredentialSourceModes")]
			NSArray AvailableCredentialSourceModes
			{
				get 
				{
                    // Built on first read from the mode enum minus the default exclusions, then
                    // cached until the setter replaces it.
                    return this.availableCredentialSourceModes ?? (this.availableCredentialSourceModes = UIHelper.GetEnumValues<CredentialSourceMode>(this.GetExcludedCredentialsSourceModes(), null));
                }
				set
				{
					this.WillChangeValue("availableCredentialSourceModes");

					this.availableCredentialSourceModes = value;

					this.DidChangeValue("availableCredentialSourceModes");
				}
			}

			[Export("availablePersonalRepositories")]
			NSArray AvailablePersonalRepositories
			{
				// Fetched once on first read and kept for the life of the model; these two lists
				// have no setter.
				get { return availablePersonalRepositories ?? (availablePersonalRepositories = UIHelper.GetAvailablePersonalCredentials()); }
			}

			[Export("availableRepositories")]
			NSArray AvailableRepositories
			{
				get { return availableRepositories ?? (availableRepositories = UIHelper.GetAvailableCredentials()); }
			}
			
			public string PersonalRepositoryDynamicDescription
			{
				get { return this.personalRepositoryDynamicDescription; }
				set
				{
					this.WillChangeValue("personalRepositoryDynamicDescription");

					this.personalRepositoryDynamicDescription = value;

					this.DidChangeValue("personalRepositoryDynamicDescription");
				}
			}

			public string PersonalRepositoryDynamicValue
			{
				get { return this.personalRepositoryDynamicValue; }
				// Unlike most setters here, this one posts no change notification.
				set { this.personalRepositoryDynamicValue = value; }
			}

			public Guid PersonalRepositoryID
			{
				get { return this.personalRepositoryID; }
				set
				{
					this.WillChangeValue("personalRepositoryID");

					this.personalRepositoryID = value;

					this.DidChangeValue("personalRepositoryID");	
				}
			}

            [Export("privateVaultSearchString")]
            public string PrivateVaultSearchString
            {
                get { return this.privateVaultSearchString; }
                set
                {
                    this.WillChangeValue("privateVaultSearchString");

                    this.privateVaultSearchString = value;

                    this.DidChangeValue("privateVaultSearchString");
                }
            }

			public string RepositoryDynamicDescription
			{
				get { return this.repositoryDynamicDescription; }
				set
				{
					this.WillChangeValue("repositoryDynamicDescription");

					this.repositoryDynamicDescription = value;

					this.DidChangeValue("repositoryDynamicDescription");
				}
			}

			/// <summary>
			/// Also posts no notification; it is read back by GetCredentialModeInfo and the browse
			/// actions.
			/// </summary>
			public string RepositoryDynamicValue
			{
				get { return this.repositoryDynamicValue; }
				set { this.repositoryDynamicValue = value; }
			}

			public string RepositoryGroup
			{
				get { return this.repositoryGroup; }
				set 
				{
					this.WillChangeValue("repositoryGroup");
					this.repositoryGroup = value;
					this.DidChangeValue("repositoryGroup");
				}
			}

			public Guid RepositoryID
			{
				get { return this.repositoryID; }
				set
				{
					this.WillChangeValue("repositoryID");

					this.repositoryID = value;

					this.DidChangeValue("repositoryID");
				}
			}

            /// <summary>
            /// Unions the caller's exclusions with the default ones, so a caller can hide more
            /// modes but cannot bring back a default-excluded one; assigning through the setter
            /// notifies bound pop-ups.
            /// </summary>
            public void SetExcludedCredentialsSourceModes(IEnumerable<CredentialSourceMode> excludedModes)
            {
                this.AvailableCredentialSourceModes = UIHelper.GetEnumValues<CredentialSourceMode>(excludedModes.Union(this.GetExcludedCredentialsSourceModes()), null);
            }
            /// <summary>
            /// Iterator, so the service checks run again on each enumeration. UserVault appears
            /// only when the private connection service is current, and UserVaultSearch only when
            /// it is not current but supported; when neither holds both are hidden. Four more modes
            /// are always hidden.
            /// </summary>
            IEnumerable<CredentialSourceMode> GetExcludedCredentialsSourceModes()
            {
                if (PrivateConnectionService.IsCurrent || !PrivateConnectionService.IsSupported(null))
                    yield return CredentialSourceMode.UserVaultSearch;

                if (!PrivateConnectionService.IsCurrent)
                    yield return CredentialSourceMode.UserVault;

                yield return CredentialSourceMode.Reference;
                yield return CredentialSourceMode.Prompt;
                yield return CredentialSourceMode.LinkedVault;
                yield return CredentialSourceMode.CustomPrompt;

            }

            [Export("username")]
			public string Username
			{
				get { return this.username; }
				set
				{
					this.WillChangeValue("username");

					this.username = value;

					this.DidChangeValue("username");
				}
			}			

			[Export("domain")]
			public string Domain
			{
				get { return this.domain; }
				set
				{
					this.WillChangeValue("domain");

					this.domain = value;

					this.DidChangeValue("domain");
				}
			}

			[Export("password")]
			public string Password
			{
				get { return this.password; }
				set
				{
					this.WillChangeValue("password");

					this.password = value;

					this.DidChangeValue("password");
				}
			}

			[Export("alwaysAskForPassword")]
			public bool AlwaysAskForPassword
			{
				get { return this.alwaysAskForPassword; }
				set
				{
					this.WillChangeValue("alwaysAskForPassword");

					this.alwaysAskForPassword = value;

					this.DidChangeValue("alwaysAskForPassword");
				}
			}

			/// <summary>
			/// Enables the delete button only while a repository dynamic description exists.
			/// </summary>
			[Export("canDeleteRepositoryDynamicValue")]
			bool CanDeleteRepositoryDynamicValue { get { return !string.IsNullOrEmpty(this.RepositoryDynamicDescription); } }

			/// <summary>
			/// Declares repositoryDynamicDescription as the key this computed property depends on,
			/// so observers of canDeleteRepositoryDynamicValue get notified when the description
			/// changes.
			/// </summary>
			[Export("keyPathsForValuesAffectingCanDeleteRepositoryDynamicValue")]
			public static NSSet GetKeyPathsForValuesAffectingCanDeleteRepositoryDynamicValue()
			{
				return new NSSet("repositoryDynamicDescription");
			}

			/// <summary>
			/// Personal counterpart of CanDeleteRepositoryDynamicValue, driven by the personal
			/// description.
			/// </summary>
			[Export("canDeletePersonalRepositoryDynamicValue")]
			bool CanDeletePersonalRepositoryDynamicValue { get { return !string.IsNullOrEmpty(this.PersonalRepositoryDynamicDescription); } }

			[Export("keyPathsForValuesAffectingCanDeletePersonalRepositoryDynamicValue")]
			public static NSSet GetKeyPathsForValuesAffectingCanDeletePersonalRepositoryDynamicValue()
			{
				return new NSSet("personalRepositoryDynamicDescription");
			}

			/// <summary>
			/// Makes isMyPersonalCredentialMode re-evaluate for observers whenever
			/// credentialSourceMode posts a change.
			/// </summary>
			[Export("keyPathsForValuesAffectingIsMyPersonalCredentialMode")]
			public static NSSet GetKeyPathsForValuesAffectingIsMyPersonalCredentialMode()
			{
				return new NSSet("credentialSourceMode");
			}

		}

		#endregion
    }
}
