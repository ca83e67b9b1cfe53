/*
 * Runs the port-forward settings page of a connection. AwakeFromNib binds the port, password and
 * private key controls to the data source and adds a KVO observer that switches the login fields
 * on and off. It also wires the add, edit and remove buttons, double-click and the delete key to
 * the list held by the array controller. Add and edit open a modal EditPortForwardViewController
 * and copy its result back. Validate needs at least one port forward and a host, then defers to
 * the private key view.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace SessionLogs
{
	[Register("PortForwardConnectionSettingsViewController")]
	[DesignerType(typeof(PortForwardConnectionSettingsDesigner))]
    public sealed class PortForwardConnectionSettingsViewController : SettingsControllerBase
    {
        /// <summary>
        /// Holds the DataSource "value" subscription made in AwakeFromNib; Dispose disposes it.
        /// </summary>
        readonly KeyValueObserver Observer = new KeyValueObserver();

        #region Constructors

        // Called when created from unmanaged code
        public PortForwardConnectionSettingsViewController (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public PortForwardConnectionSettingsViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Loads the PortForwardConnectionSettingsView view from the main bundle for the given
        /// context.
        /// </summary>
        public PortForwardConnectionSettingsViewController(ControllerContext context) : base(context, "PortForwardConnectionSettingsView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Outlets

        [Outlet]
        ActionButtonBar abActions { get; set; }

        [Outlet]
        NSArrayController acPortForwards { get; set; }

        [Outlet]
        PrivateKeyFieldView pkPrivateKeyView { get; set; }

        [Outlet]
        PortTextField psPort { get; set; }

        [Outlet]
        PasswordTextField pvPassword { get; set; }

        [Outlet]
        LogsTableView tvPortForwards { get; set; }

        #endregion
        
        //strongly typed view accessor
        public new PortForwardConnectionSettingsView SettingsView
        {
            get {
                return (PortForwardConnectionSettingsView) base.SettingsView;
            }
        }

        #region Bindable properties

        /// <summary>
        /// Backing field for the "canAdd" key; ViewModelDidLoad recomputes it after loading, adding
        /// and removing.
        /// </summary>
        bool canAdd = true;

        [Export("canAdd")]
        bool CanAdd
        {
            get
            {
                return canAdd;
            }
            set
            {
                // Will/DidChangeValue bracket the assignment so controls bound to "canAdd" are
                // told of the change; a plain field write would not reach them.
                WillChangeValue("canAdd");
                canAdd = value;
                DidChangeValue("canAdd");
            }
        }

        /// <summary>
        /// AwakeFromNib and Observe overwrite this default, so after loading it is true only when
        /// the credential mode is InRdm.
        /// </summary>
        bool loginEnabled = true;

        [Export("loginEnabled")]
        bool LoginEnabled
        {
            get
            {
                return loginEnabled;
            }
            set
            {
                WillChangeValue("loginEnabled");
                loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }

        /// <summary>
        /// Computed from the global settings each time it is read; it has no setter and sends no
        /// change notification.
        /// </summary>
        [Export("sharedPasswordEnabled")]
        bool SharedPasswordEnabled
        {
            get
            {
                return !ApplicationServices.Instance.Settings.DisableSharedPassword;
            }
        }

        /// <summary>
        /// Starts as an empty array, not null, so the "sortDescriptors" binding always gets an
        /// array.
        /// </summary>
        NSSortDescriptor[] descriptors = new NSSortDescriptor[0];

        [Export("sortDescriptors")]
        NSSortDescriptor[] Descriptors
        {
            get
            {
                return descriptors;
            }
            set
            {
                WillChangeValue("sortDescriptors");
                descriptors = value;
                DidChangeValue("sortDescriptors");
            }
        }

        #endregion

        #region Override methods

        public override void AwakeFromNib()
		{
            base.AwakeFromNib();

            // The private key view's editability follows this controller's "canEdit" key.
            pkPrivateKeyView.Bind(this, "canEdit", "isEditable", LocalizedStrings.GetLocalizedString(863));
            psPort.Bind(new NSString("value"), DataSource.Connection, "port", BindingOptions.ValueBinding);
            // DefaultValue is set after the value binding is made.
            psPort.DefaultValue = 22;

            ((SecureTextField)pvPassword).PasswordPossible = true;
            ((SecureTextField)pvPassword).ClipboardAutofill = true;

            ((SecureTextField)this.pvPassword).Cell.Bind(new NSString("enabled"), DataSource.Connection, "isPasswordEnabled", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), ChangeKeys.ConditionallySetsEnabledKey));
            // AppKit combines "enabled" and "enabled2" with a logical AND, so the password field
            // needs both login and shared-password to be enabled.
            pvPassword.Bind(new NSString("enabled"), this, "loginEnabled", BindingOptions.ValueBinding);
			pvPassword.Bind(new NSString ("enabled2"), this, "sharedPasswordEnabled", BindingOptions.ValueBinding);
			// The negating transformer makes allowSharedPassword the opposite of
			// canEnableInheritPassword.
			pvPassword.Bind(new NSString("allowSharedPassword"), DataSource.Connection, "canEnableInheritPassword", NSDictionary.FromObjectAndKey(ChangeKeys.NegateBooleanTransformerName, ChangeKeys.ValueTransformerNameKey));
			pvPassword.Bind(new NSString("inheritedPassword"), DataSource, "inheritedPassword", BindingOptions.ValueBinding);

            // Bind with KVO
            Observer.AddObserver(DataSource, "value", NSKeyValueObservingOptions.New, Observe);

            // Sets the starting login state; null session data disables login, and Observe keeps
            // it in step later.
            if (DataSource.ConnectionSessionData != null)
            {
                LoginEnabled = DataSource.ConnectionSessionData.CredentialMode == CredentialMode.InRdm;
            }
            else
            {
                LoginEnabled = false;
            }

			// An empty index set clears the selection, so edit and remove start with no selected
			// objects.
			acPortForwards.SelectionIndexes = new NSIndexSet();

			// AddButton returns the created button; add only depends on isEditable, while edit and
			// remove also depend on the selection.
			abActions
                .AddButton(new EventHandler((x, y) => AddPortForward(x, y)), NSImage.ImageNamed(NSImageName.AddTemplate), LocalizedStrings2.butAdd)
                .Bind(new NSString ("enabled"), this, "isEditable", BindingOptions.ValueBinding);

            var editButton = abActions
                .AddButton(new EventHandler((x, y) => EditPortForward(x, y)), NSImage.ImageNamed(NSImageName.ActionTemplate), LocalizedStrings2.butEdit);
            editButton.Bind(new NSString ("enabled"), this, "isEditable", BindingOptions.ValueBinding);
            // The selected-object count, passed through ThreeStateTransformer, drives the second
            // enabled condition.
            editButton.Bind(new NSString ("enabled2"), acPortForwards, "selectedObjects.@count", NSDictionary.FromObjectAndKey(new ThreeStateTransformer(), ChangeKeys.ValueTransformerKey));

            var removeButton = abActions
                .AddButton(new EventHandler((x, y) => RemovePortForward(x, y)), NSImage.ImageNamed(NSImageName.RemoveTemplate), LocalizedStrings2.butRemove);
            removeButton.Bind(new NSString ("enabled"), this, "isEditable", BindingOptions.ValueBinding);
            removeButton.Bind(new NSString ("enabled2"), acPortForwards, "selectedObjects.@count", NSDictionary.FromObjectAndKey(new ThreeStateTransformer(), ChangeKeys.ValueTransformerKey));

            // double-click to edit port forward
            tvPortForwards.DoubleClick += EditPortForward;

			// The delete key calls the same handler as the remove button, including its
			// confirmation, and only when the view is editable and a row is selected.
			tvPortForwards.RegisterDeleteAction((x) => this.RemovePortForward(x, EventArgs.Empty),
                                                () => this.IsEditable && acPortForwards.SelectionIndexes != null && acPortForwards.SelectionIndexes.Count > 0);

            // Computes CanAdd once the array controller holds the loaded entries.
            ViewModelDidLoad();
		}
			
        protected override void Dispose (bool disposing)
        {
            // Removes this controller's "value" registration and disposes the observer before the
            // base class disposes.
            DataSource.RemoveObserver (this, "value", IntPtr.Zero);
            Observer.Dispose();

            base.Dispose (disposing);
        }

		#endregion

		#region Validation

		/// <summary>
		/// Checks the model's Terminal.PortForwards, not the array controller; a null or empty
		/// array fails. It stops at the first failure, so the host is checked only when forwards
		/// exist.
		/// </summary>
		public bool ValidateRequiredFields()
		{
			if( DataSource.ContentObject.Terminal.PortForwards == null || DataSource.ContentObject.Terminal.PortForwards.Length < 1 )
			{
                ApplicationServices.MessageDialogs.MsgBox(MessageResources.AtLeastOnePortForwardIsRequired, false);
				return false;
			}

            if (string.IsNullOrEmpty(DataSource.Connection.Host))
            {
                ApplicationServices.MessageDialogs.MsgBox(MessageResources.TheHostIsRequired, false);
                return false;
            }

			return true;
		}
		
		/// <summary>
		/// Steps run in order: base validation, required fields, clearing the password when
		/// ClearPassword is set, then the private key view. The password is cleared even if the
		/// private key check then fails.
		/// </summary>
		public override bool Validate()
		{
			if( !base.Validate() )
				return false;
			
			if( !ValidateRequiredFields() )
				return false;

            if (DataSource.Connection.ClearPassword)
            {
                DataSource.Connection.Password = string.Empty;
            }

			return pkPrivateKeyView.Validate();
		}

		#endregion

		#region Loaded callback methods

        /// <summary>
        /// A missing new value, or one that is not an ObservedChange, disables login.
        /// </summary>
        void Observe(string name, NSObject on_object, NSDictionary changes)
        {
            var value = changes[ChangeKeys.NewKey] as ObservedChange;

            LoginEnabled = value != null && value.CredentialMode == CredentialMode.InRdm;
        }

        /// <summary>
        /// Returns the first selected object, or null when nothing is selected or it is not a
        /// PortForwardModel.
        /// </summary>
        PortForwardModel TryGetSelectedPortForward()
        {
            if (acPortForwards.SelectedObjects == null || acPortForwards.SelectedObjects.Length < 1)
                return null;

            return acPortForwards.SelectedObjects[0] as PortForwardModel;
        }

		#endregion


        #region Methods

        /// <summary>
        /// CanAdd is true when the view is read-only or the list is empty; one entry in an editable
        /// view gives false.
        /// </summary>
        void ViewModelDidLoad()
        {
            CanAdd = IsReadOnly || acPortForwards.ArrangedObjects().Length < 1;
        }

        void AddPortForward(object it, EventArgs e)
        {
            // Passing a null PortForward opens the dialog for a new entry; nothing is added unless
            // it returns OK.
            var editController = new EditPortForwardViewController((PortForward)null);
            if (DialogPresenter.ShowDialog(editController) != System.Windows.Forms.DialogResult.OK)
                return;

            // The result is read from the controller's portForward field after the dialog has
            // closed.
            acPortForwards.AddObject(editController.portForward);
            ViewModelDidLoad();
        }

        void EditPortForward(object it, EventArgs e)
        {
            var selected = TryGetSelectedPortForward();
            if (selected == null)
                return;

            var editController = new EditPortForwardViewController(selected.PortForward);
            if (DialogPresenter.ShowDialog(editController) != System.Windows.Forms.DialogResult.OK)
                return;

            // Only these five fields are copied onto the selected model, so the array controller
            // keeps the same object; CanAdd needs no update since the count is unchanged.
            selected.Mode = editController.portForward.Mode;
            selected.SourcePort = editController.portForward.SourcePort;
            selected.DestinationHost = editController.portForward.DestinationHost;
            selected.DestinationPort = editController.portForward.DestinationPort;
            selected.Description = editController.portForward.Description;
        }

        void RemovePortForward(object it, EventArgs e)
        {
            if (acPortForwards.SelectedObjects == null || acPortForwards.SelectedObjects.Length < 1)
                return;

            // Only an explicit No cancels; any other dialog result goes on to delete.
            if (ApplicationServices.MessageDialogs.AskYesNo(MessageResources.DoYouReallyWantToDeleteTheSelectedSettings) == System.Windows.Forms.DialogResult.No)
                return;

            // Removes every selected row, not just the first.
            acPortForwards.Remove(acPortForwards.SelectionIndexes);
            ViewModelDidLoad();
        }

        #endregion
    }
}
