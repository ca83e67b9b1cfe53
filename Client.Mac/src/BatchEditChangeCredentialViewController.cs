/*
 * A macOS view controller for a dialog that collects one credential setting to apply to many
 * connections at once, keeping every edit in a scratch ConnectionModel that wraps a blank
 * Connection. Six key-value observable mode flags are bound to the view, and they are kept
 * mutually exclusive: setting one true clears the other five. CredentialConnectionID converts
 * between those flags and a single ID string. UserName, Password and Domain read back empty unless
 * specified mode and the matching has-flag are on. ObserveValue reacts to changes of the scratch
 * model's CredentialConnectionID and CredentialDynamicDescription, and Release detaches the
 * controller from both before OnBeforeOKClick's counterpart lifecycle ends.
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
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Register exposes the class to Objective-C under this name, so the XIB and bindings can
	/// create it and reach its exported keys.
	/// </summary>
	[Register ("BatchEditChangeCredentialViewController")]
	public class BatchEditChangeCredentialViewController : BaseViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public BatchEditChangeCredentialViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public BatchEditChangeCredentialViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public BatchEditChangeCredentialViewController () : base ("BatchEditChangeCredentialView", NSBundle.MainBundle)
		{
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Created lazily on first access and then reused, so every property, button action and
		/// observer in this class reads and writes the same model instance until the dialog is
		/// released.
		/// </summary>
		[Export("batchEditConnection")]
		ConnectionModel batchEditConnection {
			get {
				if (_BatchEditConnection == null) {
					_BatchEditConnection = new ConnectionModel (new Connection ());
				}
				return _BatchEditConnection;
			}
		}

		/// <summary>
		/// Like the other exported flags, the setter brackets the write with WillChangeValue and
		/// DidChangeValue so bound controls refresh; the value is computed in
		/// CheckCredentialRepositorySource.
		/// </summary>
		[Export("canChangeCredentialGroup")]
		bool canChangeCredentialGroup {
			get { return _CanChangeCredentialGroup; }
			set {
				WillChangeValue("canChangeCredentialGroup");
				_CanChangeCredentialGroup = value;
				DidChangeValue("canChangeCredentialGroup");
			}
		}

		[Export("canSelectFromCredentialList")]
		bool canSelectFromCredentialList {
			get { return _CanSelectFromCredentialList; }
			set {
				WillChangeValue("canSelectFromCredentialList");
				_CanSelectFromCredentialList = value;
				DidChangeValue("canSelectFromCredentialList");
			}
		}

		/// <summary>
		/// Setting true clears the other five modes; their setters are called with false, which
		/// skips their own clearing branch, so the mutual calls stop after one level.
		/// </summary>
		[Export("credentialRepository")]
		bool credentialRepository {
			get { return _CredentialRepository; }
			set {
				WillChangeValue("credentialRepository");
				_CredentialRepository = value;
				if (value)
				{
					specifiedCredentials = false;
					inheritedCredential = false;
					personalCredentials = false;
					noCredentials = false;
					privateVaultSearchCredential = false;
				}
				DidChangeValue("credentialRepository");
			}
		}

		/// <summary>
		/// Turning the flag off also wipes the stored Domain, so re-enabling it starts from an
		/// empty field rather than the old text.
		/// </summary>
		[Export("hasDomain")]
		bool hasDomain {
			get { return _HasDomain; }
			set {
				WillChangeValue("hasDomain");
				_HasDomain = value;
				if (!value)
				{
					batchEditConnection.Credentials.Domain = string.Empty;	
				}
				DidChangeValue("hasDomain");
			}
		}

		[Export("hasDynamicCredential")]
		bool hasDynamicCredential {
			get { return _HasDynamicCredential; }
			set {
				WillChangeValue("hasDynamicCredential");
				_HasDynamicCredential = value;
				DidChangeValue("hasDynamicCredential");
			}
		}

		/// <summary>
		/// Same pattern as hasDomain: switching off erases the stored password in the scratch
		/// model.
		/// </summary>
		[Export("hasPassword")]
		bool hasPassword {
			get { return _HasPassword; }
			set {
				WillChangeValue("hasPassword");
				_HasPassword = value;
				if (!value)
				{
					batchEditConnection.Credentials.Password = string.Empty;
				}
				DidChangeValue("hasPassword");
			}
		}
		
		/// <summary>
		/// Same pattern as hasDomain: switching off erases the stored user name.
		/// </summary>
		[Export("hasUserName")]
		bool hasUserName {
			get { return _HasUserName; }
			set {
				WillChangeValue("hasUserName");
				_HasUserName = value;
				if (!value)
				{
					batchEditConnection.Credentials.UserName = string.Empty;	
				}
				DidChangeValue("hasUserName");
			}
		}

		[Export("inheritedCredential")]
		bool inheritedCredential {
			get { return _InheritedCredential; }
			set {
				WillChangeValue("inheritedCredential");
				_InheritedCredential = value;
				// The six mode setters all follow this pattern; only the true branch cascades, so
				// a false assignment never disturbs the other flags.
				if (value)
				{//none already set, by setting this one to yes, we must deselect other optoins
					specifiedCredentials = false;
					credentialRepository = false;
					personalCredentials = false;
					noCredentials = false;
					privateVaultSearchCredential = false;
				}
				DidChangeValue("inheritedCredential");
			}
		}
		
		[Export("noCredentials")]
		bool noCredentials {
			get { return _NoCredentials; }
			set {
				WillChangeValue("noCredentials");
				_NoCredentials = value;
				if (value)
				{//none already set, by setting this one to yes, we must deselect other optoins
					specifiedCredentials = false;
					credentialRepository = false;
					inheritedCredential = false;
					personalCredentials = false;
					privateVaultSearchCredential = false;
				}
				DidChangeValue("noCredentials");
			}
		}

		[Export("personalCredentials")]
		bool personalCredentials {
			get { return _PersonalCredentials; }
			set {
				WillChangeValue("personalCredentials");
				_PersonalCredentials = value;
				if (value)
				{//none already set, by setting this one to yes, we must deselect other optoins
					specifiedCredentials = false;
					credentialRepository = false;
					inheritedCredential = false;
					noCredentials = false;
					privateVaultSearchCredential = false;
				}
				DidChangeValue("personalCredentials");
			}
		}

		[Export("privateVaultSearchCredential")]
		bool privateVaultSearchCredential {
			get { return _PrivateVaultSearchCredential; }
			set {
				WillChangeValue("privateVaultSearchCredential");
				_PrivateVaultSearchCredential = value;
				if (value)
				{//none already set, by setting this one to yes, we must deselect other optoins
					credentialRepository = false;
					inheritedCredential = false;
					personalCredentials = false;
					noCredentials = false;
					specifiedCredentials = false;
				}
				DidChangeValue("privateVaultSearchCredential");
			}
		}

		[Export("specifiedCredentials")]
		bool specifiedCredentials {
			get { return _SpecifiedCredentials; }
			set {
				WillChangeValue("specifiedCredentials");
				_SpecifiedCredentials = value;
				if (value)
				{//none already set, by setting this one to yes, we must deselect other optoins
					credentialRepository = false;
					inheritedCredential = false;
					personalCredentials = false;
					noCredentials = false;
					privateVaultSearchCredential = false;
				}
				DidChangeValue("specifiedCredentials");
			}
		}

		#endregion

		[Outlet]
		HeaderView headerView { get; set; } 

		[Outlet]
		PasswordQualityView pqvPassword { get; set; } 
		
		[Outlet]
		RDMPasswordView pvPassword { get; set; } 
		
		/// <summary>
		/// Specify additionals controls to disable or enable when some UI events occurs.
		/// </summary>
		/// <value>The additional dialog controls.</value>
		public override IEnumerable<NSControl> AdditionalDialogControls
		{
			// Returns a one-element array holding the button created in the field initializer.
			get { return new []{ _ButSelectFromList }; }
		}

		public string CredentialConnectionGroup
		{
			get { return batchEditConnection.CredentialConnectionGroup; }
			set { batchEditConnection.CredentialConnectionGroup = value; }
		}

		/// <summary>
		/// Checked in priority order; specified mode yields null, so a caller cannot tell it apart
		/// from repository mode with no credential chosen.
		/// </summary>
		public String CredentialConnectionID
		{
			get
			{
				// Example: with personalCredentials true and specifiedCredentials false, the
				// result is ConnectionModel.PERSONAL_CREDENTIAL.
				if (specifiedCredentials)
				{
					return null;
				}

				if (inheritedCredential)
				{
					return ConnectionModel.INHERITED_CREDENTIAL;
				}
				if (noCredentials)
				{
					return ConnectionModel.NO_CREDENTIAL;
				}
				if (personalCredentials)
				{
					return ConnectionModel.PERSONAL_CREDENTIAL;
				}
				if (privateVaultSearchCredential)
				{
					return ConnectionModel.PRIVATE_VAULT_SEARCH_CREDENTIAL;
				}

				return batchEditConnection.CredentialConnection == null ? null : batchEditConnection.CredentialConnection.ID;
			}
			set
			{
				// Switching to specified mode first clears the other modes, so a null, empty or
				// unmatched value leaves the dialog in specified mode.
				specifiedCredentials = true;
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				// The special constants are compared case-insensitively, so any casing of
				// INHERITED_CREDENTIAL selects inherited mode.
				if (StringUtils.AreCaseInsensitiveEquals(ConnectionModel.INHERITED_CREDENTIAL, value))
				{
					inheritedCredential = true;
					return;
				}
				if (StringUtils.AreCaseInsensitiveEquals(ConnectionModel.NO_CREDENTIAL, value))
				{
					noCredentials = true;
					return;
				}
				if (StringUtils.AreCaseInsensitiveEquals(ConnectionModel.PERSONAL_CREDENTIAL, value))
				{
					personalCredentials = true;
					return;
				}
				if (StringUtils.AreCaseInsensitiveEquals(ConnectionModel.PRIVATE_VAULT_SEARCH_CREDENTIAL, value))
				{
					privateVaultSearchCredential = true;
					return;
				}

				// A value that matches no special constant is looked up among the model's
				// available credentials by upper-cased ID; for example, an ID typed in lower case
				// still matches and switches to repository mode.
				ConnectionModel[] conn = batchEditConnection.AvailableCredentials.ToManagedArray<ConnectionModel>();

				foreach (ConnectionModel c in conn)
				{
					if (c.ID.ToUpper() == value.ToUpper())
					{
						//set that to true since we are ins pecific mode
						credentialRepository = true;

						batchEditConnection.CredentialConnection = c;
						return;
					}
				}
			}
		}

		public String CredentialDynamicConnectionID
		{
			get
			{
				return batchEditConnection.CredentialConnectionID;
			}
			set
			{
				batchEditConnection.CredentialConnectionID = value;
			}
		}

		public String CredentialDynamicDescription
		{
			get
			{
				return batchEditConnection.CredentialDynamicDescription;
			}
			set
			{
				batchEditConnection.CredentialDynamicDescription = value;
			}
		}

		public String CredentialDynamicValue
		{
			get
			{
				return batchEditConnection.CredentialDynamicValue;
			}
			set
			{
				batchEditConnection.CredentialDynamicValue = value;
			}
		}

		public string CredentialPrivateVaultSearchString
		{
			get
			{
				return batchEditConnection.CredentialPrivateVaultSearchString;
			}
			set
			{
				batchEditConnection.CredentialPrivateVaultSearchString = value;
			}
		}

		/// <summary>
		/// The getter hides the stored domain unless specified mode and hasDomain are both on, but
		/// the setter writes through regardless of mode.
		/// </summary>
		public String Domain
		{
			get
			{
				if(!specifiedCredentials)
				{
					return string.Empty;
				}

				if (!hasDomain)
				{
					return string.Empty;
				}
				return batchEditConnection.Credentials.Domain;
			}
			set
			{
				batchEditConnection.Credentials.Domain = value;
			}
		}
		
		/// <summary>
		/// Read-only here; it returns empty under the same two conditions as Domain.
		/// </summary>
		public String Password
		{
			get
			{
				if(!specifiedCredentials)
				{
					return string.Empty;
				}
				
				if (!hasPassword)
				{
					return string.Empty;
				}
				return batchEditConnection.Credentials.Password;
			}
		}

		/// <summary>
		/// Only butOKClick sets this true; its private setter keeps outside code from changing it.
		/// </summary>
		public bool ResetCredentials
		{
			get { return _ResetCredentials; }
			private set { _ResetCredentials = value; }
		}

		public String UserName 
		{ 
			get
			{
				if(!specifiedCredentials)
				{
					return string.Empty;
				}
				if (!hasUserName)
				{
					return string.Empty;
				}

				return batchEditConnection.Credentials.UserName;
			}
			set
			{
				batchEditConnection.Credentials.UserName = value;
			}
		}

		private ConnectionModel _BatchEditConnection;

		private bool _CanChangeCredentialGroup = false;
		
		private bool _CanSelectFromCredentialList = false;

		private bool _CredentialRepository = false;

		private bool _HasDomain = true;
		
		private bool _HasDynamicCredential = false;
		
		private bool _HasPassword = true;
		
		private bool _HasUserName = true;

		private bool _InheritedCredential = false;

		private bool _NoCredentials = false;

		private bool _PersonalCredentials = false;

		private bool _PrivateVaultSearchCredential = false;

		private bool _ResetCredentials = false;

		/// <summary>
		/// Specified mode starts true, so the dialog opens with the explicit user name, password
		/// and domain option selected.
		/// </summary>
		private bool _SpecifiedCredentials = true;

		private readonly NSButton _ButSelectFromList = new NSButton();


		/// <summary>
		/// Only notifications from the scratch model on these two key paths are handled here;
		/// everything else goes to the base implementation.
		/// </summary>
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if((string)keyPath == "CredentialConnectionID")
			{
				if (ofObject == batchEditConnection)
				{
					// clear
					batchEditConnection.CredentialDynamicValue = string.Empty;
					// The dynamic value belongs to the previous credential, so it is cleared
					// before CheckCredentialRepositorySource runs; that call then sees an empty
					// description and turns hasDynamicCredential off.
					batchEditConnection.CredentialDynamicDescription = string.Empty;

					// Recomputes the group button, the list button and the dynamic flag; the group
					// can change only when the source mode is NoFolder and the credential ID
					// equals the empty-Guid string.
					this.CheckCredentialRepositorySource();
					return;
				}
			}

			if ((string)keyPath == "CredentialDynamicDescription")
			{
				if (ofObject == batchEditConnection)
				{
					// Keeps the flag in step with the description, whether that description was
					// set by the browse sheet or by the clear button.
					hasDynamicCredential = !string.IsNullOrEmpty(batchEditConnection.CredentialDynamicDescription);
					return;
				}
			}
			base.ObserveValue (keyPath, ofObject, change, context);
		}

		/// <summary>
		/// Opens the credential browser over the current engine's credential entries; a null
		/// result, which is returned on cancel, leaves the current choice unchanged.
		/// </summary>
		[Action("butBrowseCredentialsClick:")]
		private void butBrowseCredentialsClick(NSObject sender)
		{
			//Action:
			Connection c = ActionManager.BrowseCredentials(EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries);

			if (c != null)
			{
				batchEditConnection.CredentialConnection = new ConnectionModel(c);
			}
		}

		[Action("butChangeCredentialConnectionGroupClick:")]
		private void butChangeCredentialConnectionGroupClick(NSObject sender)
		{
			//Action:
			SelectGroupController controller = new SelectGroupController
			{
				ShowCredentialGroup = true,
				ShowSessionGroup = false,
				AllowsMultipleSelection = false
			};
			
			controller.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Credentials);
			
			// Cancelling the sheet or confirming with nothing selected leaves the stored group as
			// it was.
			if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.Cancel || ArrayUtils.IsNullOrEmpty(controller.SelectedNodes))
			{
				return;
			}
			
			String path = string.Empty;
			// Nodes without a parent are skipped and the remaining tags are joined with the group
			// separator; with single selection, choosing only the root yields an empty path, which
			// clears the group.
			foreach (TreeListNode node in controller.SelectedNodes)
			{
				if (node.ParentNode != null)
				{
					if (!string.IsNullOrEmpty(path))
					{
						path += DmMacStrings.GroupSeparator;
					}
					path += node.Tag.ToString();
				}
			}
			
			batchEditConnection.CredentialConnectionGroup = path;
		}

		[Action("butClearCredentialDynamicValueClick:")]
		private void butClearCredentialDynamicValueClick(NSObject sender)
		{
			//Action:
			batchEditConnection.CredentialDynamicValue = string.Empty;
			batchEditConnection.CredentialDynamicDescription = string.Empty;
		}

		/// <summary>
		/// The browse call receives a blank Connection, the credential looked up by the current ID,
		/// and the current value and description, so the sheet can preselect them.
		/// </summary>
		[Action("butSelectDynamicValueClick:")]
		private void butSelectDynamicValueClick(NSObject sender)
		{
			//Action:
			var args = CredentialTypeManager.BrowseDynamicValue(
				new Connection(),
				EngineCurrencyManager.DataSourceEngine.FindConnection(batchEditConnection.CredentialConnectionID),
				batchEditConnection.CredentialDynamicValue,
				batchEditConnection.CredentialDynamicDescription
			);
			// A null result or a false Result means the user made no choice, so the stored value
			// and description are kept.
			if (args == null || !args.Result)
			{
				return;
			}

			batchEditConnection.CredentialDynamicValue = args.Value;
			batchEditConnection.CredentialDynamicDescription = args.Description;
		}

		#region Private Functions

		/// <summary>
		/// check and setup the variable used to control what action can be done in batch connection credential modification
		/// this is required to prevent applying a credential to missiong action (SSI custom)
		/// </summary>
		private void CheckCredentialRepositorySource()
		{
			//since change this connection, we must disable the group select button, SSI for example dont allow a Credential Fodler
			this.canChangeCredentialGroup = batchEditConnection != null 
				&& batchEditConnection.CredentialSourceModeValue != null
				&& batchEditConnection.CredentialSourceModeValue.Value == (int)CredentialSourceMode.NoFolder
				&& batchEditConnection.CredentialConnectionID == Guid.Empty.ToString();

			// The select-from-list control is enabled only when the credential type behind the
			// current ID supports dynamic values.
			this.canSelectFromCredentialList = CredentialTypeManager.SupportCredentialDynamicValue(batchEditConnection.CredentialConnectionID, false);

			// Recomputed here as well as in ObserveValue, so the flag is also right after a
			// credential change.
			this.hasDynamicCredential = ! string.IsNullOrEmpty(batchEditConnection.CredentialDynamicDescription);
		}

		/// <summary>
		/// Records that credentials should be reset before closing the dialog host with OK.
		/// </summary>
		private void butOKClick(object sender, EventArgs e)
		{
			//Action:
			this.ResetCredentials = true;
			DialogHost.Close(System.Windows.Forms.DialogResult.OK);
		}

		/// <summary>
		/// Each outlet is nulled after disposal, so a second call does nothing.
		/// </summary>
		private void DisposeResources()
		{
			if (headerView != null) { headerView.Dispose(); headerView = null; }
			if (pqvPassword != null) { pqvPassword.Dispose(); pqvPassword = null; }
			if (pvPassword != null) { pvPassword.Dispose(); pvPassword = null; }
		}

		#endregion

		#region Overrides

		public override bool OnBeforeOKClick()
		{
			// A veto from the base class stops the OK handling before any fields are blanked.
			if (!base.OnBeforeOKClick())
			{
				return false;		
			}

			// Fields that do not belong to the chosen mode are emptied so they are not applied;
			// for example, inherited mode blanks user name, password, domain, dynamic value and
			// description.
			if (!specifiedCredentials)
			{
				batchEditConnection.Credentials.UserName = string.Empty;
				batchEditConnection.Credentials.Password = string.Empty;
				batchEditConnection.Credentials.Domain = string.Empty;
			}

			if (!credentialRepository)
			{
				batchEditConnection.CredentialDynamicValue = string.Empty;
				batchEditConnection.CredentialDynamicDescription = string.Empty;
			}

			return true;
		}

		public override bool Release()
		{
			// The observers are removed only when the base release succeeds; a false result leaves
			// them attached.
			if (!base.Release())
			{
				return false;
			}
			
			batchEditConnection.RemoveObserver(this, "CredentialConnectionID", IntPtr.Zero);
			batchEditConnection.RemoveObserver(this, "CredentialDynamicDescription", IntPtr.Zero);
			return true;
		}

		#endregion

		/// <summary>
		/// The new modifier hides the base View with a typed cast; the cast throws if the loaded
		/// view is of another type.
		/// </summary>
		public new BatchEditChangeCredentialView View {
			get { return (BatchEditChangeCredentialView)base.View; }
		}

	}
}
