/*
 * Edits the NoMachine settings of a connection. ConfigurationModel is built lazily from the XML
 * stored in the connection's add-on Properties, so ConnectionModel must be set before the first
 * read. AwakeFromNib enables the dialog's OK button only while a profile is set and clears the
 * profile whenever the starting method changes. The browse action fills the profile from a chosen
 * .nxs file. OnBeforeOKClick writes the model back to Properties as XML.
 */
using System;
using System.IO;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Encapsulation;
using Foundation;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Client;


namespace Daldevel.RemoteDesktopManager
{
	[EditorForAddOn(typeof(NoMachineAddOn))]
	[Register("NoMachineSettingsViewController")]
	public class NoMachineSettingsViewController : BaseSettingsViewController
	{
		#region Members

		/// <summary>
		/// Stays null until ConfigurationModel is first read, then holds that one instance for the
		/// controller's lifetime.
		/// </summary>
		private NoMachineConfigurationModel _configurationModel;

		#endregion Members

		#region Constructors

		public NoMachineSettingsViewController(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public NoMachineSettingsViewController(NSCoder coder) : base(coder)
		{

		}

		public NoMachineSettingsViewController(AddOnConnectionTypeDescriptor descriptor) : base(descriptor, "NoMachineSettingsViewController", NSBundle.MainBundle)
		{
			//This constructor must be used so the scaling is automatically done.
		}


		#endregion Constructors		
		
		#region Properties

		[Export("configurationModel")]
		public NoMachineConfigurationModel ConfigurationModel
		{
			get
			{
				// With empty Properties the default configuration is kept; otherwise it is
				// replaced by one parsed from the stored XML.
				if (_configurationModel == null)
				{
					_configurationModel = new NoMachineConfigurationModel(new NoMachineConfiguration());

					if (!string.IsNullOrEmpty(ConnectionModel.Connection.AddOn.Properties))
					{
						_configurationModel = new NoMachineConfigurationModel(NoMachineConfiguration.FromXml(ConnectionModel.Connection.AddOn.Properties));
					}				
				}

				return _configurationModel;
			}
		}		
		
		public new NoMachineSettingsView View
		{
			get { return (NoMachineSettingsView)base.View; }
		}

		#endregion Properties
		
		#region Overrides

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			if (DialogHost != null)
			{
				// The binding goes through the exported "configurationModel" key, so OK stays
				// disabled while the profile is null or empty.
				DialogHost.OKButton.Bind(new NSString("enabled"), this, "self.configurationModel.profile", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
			}

			// Any new starting method value triggers ObserveValueStartingMethod.
			ObservingHandler.StartObserving(this, "self.configurationModel.configuration.startingMethod", NSKeyValueObservingOptions.New, ObserveValueStartingMethod);
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Properties is only overwritten after base validation passes; a false result leaves
			// the stored XML untouched.
			ConnectionModel.Connection.AddOn.Properties = ConfigurationModel.ToXml();

			return true;
		}

		private void ObserveValueStartingMethod(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// A profile chosen under one starting method means something else under the other, so
			// both the name and any loaded bytes are dropped.
			ConfigurationModel.Profile = string.Empty;
			ConfigurationModel.Configuration.ProfileData = null;
		}

		#endregion Overrides
		
		#region Actions

        [Action("butBrowseClick:")]
		private void ButBrowseClicked(NSObject sender)
		{
            NSError error;
            // Looks up the user's Documents/NX folder; if that fails, folder stays empty and the
            // panel opens without a start folder.
            var url = NSFileManager.DefaultManager.GetUrl(NSSearchPathDirectory.DocumentDirectory, NSSearchPathDomain.User, new NSUrl("NX"), false, out error);
            var folder = string.Empty;

            if (error == null)
            {
                folder = Path.Combine(url.Path, "Player");
            }

			DialogHelper.ShowOpenPanel(new[] { "nxs" }, false, false, false, true, folder, (files) =>
			{
                if (files == null || files.Length < 1)
                {
                    //The user must have canceled the dialog
                    return;
                }

                var file = files[0];

                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return;
                }

                // File keeps the full path, while Profile keeps only the name and the file's
                // bytes. For example, ".../Player/work.nxs" gives "work". Other starting methods
                // leave the model unchanged.
                switch (ConfigurationModel.Configuration.StartingMethod)
                {
                    case NoMachineConfiguration.StartingMethodType.File:
                        ConfigurationModel.Profile = file;
                        break;
                    case NoMachineConfiguration.StartingMethodType.Profile:
                        ConfigurationModel.Profile = Path.GetFileNameWithoutExtension(file);
                        ConfigurationModel.Configuration.ProfileData = File.ReadAllBytes(file);
                        break;
                }
            }, false, true);
		}

		#endregion Action
	}
}
