/*
 * Settings editor for the VMware VMRC add-on. It parses the add-on's XML properties into a
 * configuration model, binds the password field to that model, and switches the console tab
 * whenever the console type or connection type changes. AwakeFromNib must run first to set up the
 * bindings and observers. On OK it validates the required fields, clears the identifier the chosen
 * console does not use, and writes the model back as XML.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Scaffold;

namespace Daldevel.RemoteDesktopManager
{
	[Register (nameof(VMwareVmrcSettingsViewController))]
	[EditorForAddOn(typeof(global::RemoteDesktopManager.AddOn.VMwareVmrcAddOn))]
	public class VMwareVmrcSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Created lazily by ConfigurationModel and then reused for the life of the controller.
		/// </summary>
		private VmrcConfigurationModel _configurationModel;
		private bool _displayDropDown;

		/// <summary>
		/// These values double as tab indexes for SetSelectedTab, so the tab view's tabs must stay
		/// in this order: Unsupported 0, VMName 1, VMId 2.
		/// </summary>
		public enum ConsoleTab
		{
			Unsupported,
			VMName,
			VMId
		}

		public VMwareVmrcSettingsViewController (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public VMwareVmrcSettingsViewController (NSCoder coder) : base (coder) {}

		public VMwareVmrcSettingsViewController (AddOnConnectionTypeDescriptor descriptor) : base (descriptor, "VMwareVmrcSettingsViewController", NSBundle.MainBundle) {}

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		[Outlet]
		private NSTabView tvConsoleSettings { get; set; }

		[Export ("configurationModel")]
		public VmrcConfigurationModel ConfigurationModel
		{
			get {
				// The model is built only once from the add-on's XML. If the properties are empty
				// or FromXml yields null, a default configuration is used, and later edits to the
				// properties are not re-read.
				if (this._configurationModel == null) {
					var configuration = (VmrcConfiguration) null;

					if (!string.IsNullOrEmpty(this.ConnectionModel.Connection.AddOn.Properties)) {
						configuration = VmrcConfiguration.FromXml (this.ConnectionModel.Connection.AddOn.Properties);
					}

					if (configuration == null) {
						configuration = new VmrcConfiguration ();
					}

					this._configurationModel = new VmrcConfigurationModel (configuration);
				}

				return this._configurationModel;
			}
		}

		public new VMwareVmrcSettingsView View
		{
			get { return (VMwareVmrcSettingsView)base.View; }
		}

		[Export ("displayDropDown")]
		private bool DisplayDropDown
		{
			get { return _displayDropDown; }
			set {
				// This notifies the exported key "displayDropDown";
				// key-value observing compares keys case-sensitively.
				this.WillChangeValue ("displayDropDown");
				this._displayDropDown = value;
                this.DidChangeValue ("displayDropDown");
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			this.pvPassword.ShowOptionButton = true;
			this.pvPassword.ShowToggleButton = true;
			this.pvPassword.TextField.Bind(new NSString("value"), this, "ConfigurationModel.Password", ObjectHelper.NSDictionaryEmpty);

			// Both keys route to the same handler, which recomputes the tab and drop-down state
			// from the current model.
			base.ObservingHandler.StartObserving (this, "ConfigurationModel.VMWareConsole", NSKeyValueObservingOptions.New, HandleVMWareConsoleChanged);
			base.ObservingHandler.StartObserving (this, "ConfigurationModel.ConnectionType", NSKeyValueObservingOptions.New, HandleVMWareConsoleChanged);

			// This call runs once by hand so the initial tab matches the loaded configuration
			// before any change notification fires.
			this.HandleVMWareConsoleChanged (null, null, null);
		}

		public override bool OnBeforeOKClick ()
		{
			// A hostname is required, plus a VM id, a VM name, or the prompt-for-name option. For
			// example, a hostname with only PromptForVMName set passes.
			if(string.IsNullOrEmpty(this.ConfigurationModel.Hostname) || (string.IsNullOrEmpty(this.ConfigurationModel.VMid) && string.IsNullOrEmpty(this.ConfigurationModel.VMName) && !this.ConfigurationModel.PromptForVMName))
			{
				Kernel.UIService.ShowErrorMessage (RemoteDesktopManager.Properties.MsgResources.ServerNameAndVMNameVMIdIsRequired);
				return false;
			}

			// This clears the identifier the chosen console ignores outside embedded mode:
			// PlayerDirect drops the VM id and ExternalCommand drops the VM name.
			if (this.ConfigurationModel.Configuration.VMWareConsole == VMWareConsoleType.PlayerDirect && !this.ConnectionModel.OpenEmbedded) {
				this.ConfigurationModel.VMid = string.Empty;
			} else if (this.ConfigurationModel.Configuration.VMWareConsole == VMWareConsoleType.ExternalCommand) {
				if (!this.ConnectionModel.OpenEmbedded) {
					this.ConfigurationModel.VMName = string.Empty;
				}
			}

			// The model is saved after clearing so the stored XML reflects the trimmed values.
			this.ConnectionModel.Connection.AddOn.Properties = this.ConfigurationModel.ToXml ();

			return base.OnBeforeOKClick ();
		}

		private void HandleVMWareConsoleChanged (string key, NSObject obj, NSDictionary change)
		{
			// Embedded display modes show the VM id tab and hide the console drop-down, whatever
			// the console type.
			if(this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.DetachedEmbedded || this.ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.WindowEmbedded)
			{
				SetSelectedTab(ConsoleTab.VMId);
				this.DisplayDropDown = false;
			}
			else
			{
				this.DisplayDropDown = true;

				switch (this.ConfigurationModel.Configuration.VMWareConsole) {
				case VMWareConsoleType.PlayerDirect:
					this.SetSelectedTab (ConsoleTab.VMName);
					break;
				case VMWareConsoleType.ExternalCommand:
					this.SetSelectedTab (ConsoleTab.VMId);
					break;
				default:
					this.SetSelectedTab (ConsoleTab.Unsupported);
					break;
				}
			}
		}

		private void SetSelectedTab(ConsoleTab tab)
		{
			this.tvConsoleSettings.SelectAt ((int)tab);
		}

		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (tvConsoleSettings != null) {
				tvConsoleSettings.Dispose ();
				tvConsoleSettings = null;
			}
		}
	}
}
