namespace Daldevel.RemoteDesktopManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using System.Windows.Forms;
	using Client;
	using PasswordView = Client.Controls.PasswordView;
	using RDMPasswordView = Client.Controls.RDMPasswordView;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.RemoteDesktopManager.Business.Settings;
	using Daldevel.Protocols;
	using Daldevel.RemoteDesktopManager.Commands;
	using Client.Scaffolds;
	using Client.Controls;
	using AppKit;
	using Foundation;
	using CoreGraphics;

	[Client.EditorForTypeDescriptorAttribute(typeof(NativePortForwardConnectionTypeDescriptor))]
	[Register("PortForwardConnectionSettingsViewController")]
	public class PortForwardConnectionSettingsViewController : BaseSettingsViewController
	{
	    public PortForwardConnectionSettingsViewController (nint handle) : base (handle)
	    {
	    }

	    [Foundation.ExportAttribute ("initWithCoder:")]
	    public PortForwardConnectionSettingsViewController (Foundation.NSCoder coder) : base (coder)
	    {
	    }

		public PortForwardConnectionSettingsViewController (IConnectionTypeDescriptor descriptor)
			: base(descriptor, "PortForwardConnectionSettingsViewController", NSBundle.MainBundle)
		{
		}

		new public PortForwardConnectionSettingsView View
		{
			get { return (PortForwardConnectionSettingsView)base.View; }
		}

		#region Outlet
		[Outlet]
		private Client.Controls.ActionBar abActions { get; set; }
		[Outlet]
		private NSArrayController acPortForwards { get; set; }
		[Outlet]
		private Client.Controls.PrivateKeyView pkPrivateKeyView { get; set; }
		[Outlet]
		private Client.Controls.PortSelectorView psPort { get; set; }
		[Outlet]
		private RDMPasswordView pvPassword { get; set; }
		[Outlet]
		private RDMPasswordView pvSmartcardPin { get; set; }
		[Outlet]
		private Client.Controls.RDMTableView tvPortForwards { get; set; }
		#endregion

		#region Actions
		[Action("BrowseAlgorithmSupport:")]
		void BrowseAlgorithmSupport(Foundation.NSObject sender)
		{
			DialogResult result = DialogHelper.RunSheetForController(new SelectTerminalAlgorithmSupportSettingsViewController(ConnectionModel.Connection));
		}
		#endregion

		void ReleaseDesignerOutlets ()
		{
			if (this.abActions != null) {
				this.abActions.Dispose ();
				this.abActions = null;
			}
			if (this.acPortForwards != null) {
				this.acPortForwards.Dispose ();
				this.acPortForwards = null;
			}
			if (this.pkPrivateKeyView != null) {
				this.pkPrivateKeyView.Dispose ();
				this.pkPrivateKeyView = null;
			}
			if (this.psPort != null) {
				this.psPort.Dispose ();
				this.psPort = null;
			}
			if (this.pvPassword != null) {
				this.pvPassword.Dispose ();
				this.pvPassword = null;
			}
			if (this.tvPortForwards != null) {
				this.tvPortForwards.Dispose ();
				this.tvPortForwards = null;
			}
			if (this.pvSmartcardPin != null) {
				this.pvSmartcardPin.Dispose ();
				this.pvSmartcardPin = null;
			}
		}

		#region Private members
		private bool browseAlgorithmSupportEnable = false;
		[Export("browseAlgorithmSupportEnable")]
		bool BrowseAlgorithmSupportEnable
		{
			get => browseAlgorithmSupportEnable;
			set { WillChangeValue("browseAlgorithmSupportEnable"); browseAlgorithmSupportEnable = value; DidChangeValue("browseAlgorithmSupportEnable"); }
		}

		private bool loginEnabled = true;
		[Export("loginEnabled")]
		bool LoginEnabled
		{
			get => loginEnabled;
			set { WillChangeValue("loginEnabled"); loginEnabled = value; DidChangeValue("loginEnabled"); }
		}

		[Export("SmartcardPin")]
		string SmartcardPin
		{
			get => ConnectionModel.Connection.Terminal.SmartcardPin;
			set => ConnectionModel.Connection.Terminal.SmartcardPin = value;
		}

		[Export("sharedPasswordEnabled")]
		bool SharedPasswordEnabled
		{
			get => !Kernel.ConnectionService.DataSourceSettings.DisableSharedPassword;
		}

		private NSSortDescriptor[] sortDescriptors = new NSSortDescriptor[] {};
		[Export("sortDescriptors")]
		NSSortDescriptor[] SortDescriptors
		{
			get => sortDescriptors;
			set { WillChangeValue("sortDescriptors"); sortDescriptors = value; DidChangeValue("sortDescriptors"); }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			pkPrivateKeyView.Initialize(this, "PrivateKeyFiles", "PrivateKeyPassword", "PrivateKeyPublicKeyThumbprint");

			psPort.Bind("value", ConnectionModel.Terminal, "port", ObjectHelper.NSDictionaryEmpty);
			psPort.DefaultPortLabel = 22;

			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			pvPassword.TextField.Bind(NSObject.StringValueBinding, ConnectionModel.Terminal, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			pvPassword.Bind(AppkitConstants.EnableBindingName, this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(AppkitConstants.HiddenBindingName, this, "sharedPasswordEnabled", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(NSObject.EnabledBinding, ConnectionModel.Terminal, "alwaysAskForPassword", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.Bind(NSObject.HiddenBinding, ConnectionModel.Terminal, "alwaysAskForPassword", ObjectHelper.NSDictionaryEmpty);

			pvSmartcardPin.ShowOptionButton = true;
			pvSmartcardPin.ShowToggleButton = true;
			pvSmartcardPin.TextField.Bind(NSObject.StringValueBinding, this, "SmartcardPin", null);
			pvSmartcardPin.Bind(AppkitConstants.EnableBindingName, this, "loginEnabled", null);
			pvSmartcardPin.Bind(NSObject.HiddenBinding, ConnectionModel.Terminal, "alwaysAskForPassword", null);
			ObservingHandler.StartObserving(ConnectionModel, "credentialSourceModeValue", NSKeyValueObservingOptions.New, HandleCredentialSourceModeChanged);
			LoginEnabled = ConnectionModel.CredentialSourceModeValue?.Value == (int)CredentialSourceMode.Connection;

			acPortForwards.SelectionIndexes = new NSIndexSet();
			abActions.AddActionButton(HandleAddPortForward, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd).Bind(NSObject.EnabledBinding, this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			NSObject editPortForwardActionButton = abActions.AddActionButton(HandleEditPortForward, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit);
			editPortForwardActionButton.Bind(NSObject.EnabledBinding, this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			editPortForwardActionButton.Bind(NSObject.EnabledBinding, acPortForwards, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			NSObject removeActionButton = abActions.AddActionButton(HandleRemovePortForward, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
			removeActionButton.Bind(NSObject.EnabledBinding, this, "loginEnabled", ObjectHelper.NSDictionaryEmpty);
			removeActionButton.Bind(NSObject.EnabledBinding, acPortForwards, "selectionIndexes", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

			tvPortForwards.DoubleClick += HandleEditPortForward;
			tvPortForwards.SetDeleteAction(
				(sender) => 
				{
					HandleRemovePortForward(sender, EventArgs.Empty);
				},
				() =>
				{
					return IsEditable && ((acPortForwards.SelectionIndexes != null) && (acPortForwards.SelectionIndexes.Count > 0));
				});

			ObservingHandler.StartObserving(
				ConnectionModel.Terminal,
				"AlgoSupport",
				NSKeyValueObservingOptions.Initial,
				() => 
				{
					BrowseAlgorithmSupportEnable = ConnectionModel.Connection.Terminal.AlgorithmSupportMode == TerminalAlgorithmSupportMode.Select;
				});
		}

		public bool CanSaveFromControls()
		{
			if (ConnectionModel.Connection.Terminal.PortForwards == null || ConnectionModel.Connection.Terminal.PortForwards.Length < 1)
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.AtLeastOnePortForwardIsRequired, false);
				return false;
			}
			else if (string.IsNullOrEmpty(ConnectionModel.Terminal.Host))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
				return false;
			}

			return true;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!CanSaveFromControls())
			{
				return false;
			}

			if (ConnectionModel.Terminal.AlwaysAskForPassword == true)
			{
				ConnectionModel.Terminal.Password = string.Empty;
			}

			if (!pkPrivateKeyView.OnBeforeOKClick())
			{
				return false;
			}

			return true;
		}

		private void HandleCredentialSourceModeChanged(string keyPath, NSObject target, NSDictionary change)
		{
			EnumValueModel credentialSourceMode = change[AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
			LoginEnabled = credentialSourceMode?.Value == (int)CredentialSourceMode.Connection;
		}

		#endregion

		#region Table Handling

		private PortForwardModel GetSelectedPortForward()
		{
			if (acPortForwards.SelectedObjects != null && acPortForwards.SelectedObjects.Length > 0)
			{
				return acPortForwards.SelectedObjects[0] as PortForwardModel;
			}

			return null;
		}

		private void HandleAddPortForward(object sender, EventArgs e)
		{
			EditPortForwardViewController model = new EditPortForwardViewController((PortForward)null);
			if (DialogHelper.RunSheetForController(model) != DialogResult.OK)
			{
				return;
			}

			acPortForwards.AddObject(model.PortForwardModel);
		}

		private void HandleEditPortForward(object sender, EventArgs e)
		{
			PortForwardModel selectedModel = GetSelectedPortForward();
			if (selectedModel == null)
			{
				return;
			}

			EditPortForwardViewController model = new EditPortForwardViewController(selectedModel.PortForward);
			if (DialogHelper.RunSheetForController(model) != DialogResult.OK)
			{
				return;
			}

			selectedModel.Source = model.PortForwardModel.Source;
			selectedModel.SourcePort = model.PortForwardModel.SourcePort;
			selectedModel.Destination = model.PortForwardModel.Destination;
			selectedModel.DestinationPort = model.PortForwardModel.DestinationPort;
			selectedModel.Mode = model.PortForwardModel.Mode;
		}

		private void HandleRemovePortForward(object sender, EventArgs e)
		{
			if (acPortForwards.SelectedObjects == null || acPortForwards.SelectedObjects.Length < 1)
			{
				return;
			}

			if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedSettings) == DialogResult.No)
			{
				return;
			}

			nuint portForwardCount = acPortForwards.GetCount();

			acPortForwards.Remove(NSIndexSet.FromArray(acPortForwards.SelectionIndexes.Where(p => p < portForwardCount).ToArray()));
		}

		#endregion
	}
}
