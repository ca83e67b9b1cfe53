/*
 * Edits the NoMachine add-on settings of a connection. ConfigurationModel lazily builds a model
 * from the connection's add-on XML properties, or from a new configuration when those are empty,
 * and Cocoa bindings reach it through the exported "configurationModel" key. AwakeFromNib binds
 * the OK button's enabled state to the model's Profile through a value transformer, and clears the
 * profile whenever the starting method changes. The browse action opens a panel for .nxs files,
 * and the chosen file fills the profile according to the starting method. On OK the model is
 * serialized back into the connection's add-on properties.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
     [EditorForAddOn(typeof(NoMachineAddOn))]
    [Register("NoMachineSettingsViewController")]
    public class NoMachineSettingsViewController : BaseSettingsViewController
    {
        private NoMachineConfigurationModel _configurationModel;

        public NoMachineSettingsViewController(IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public NoMachineSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public NoMachineSettingsViewController(AddOnConnectionTypeDescriptor descriptor) : base(descriptor, "NoMachineSettingsViewController", NSBundle.MainBundle)
        {

        }

		public override void AwakeFromNib()
		{
            base.AwakeFromNib();

            // The OK-button binding is set only when a dialog host exists, since that host
            // supplies the button.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Bind(new NSString("enabled"), this, "configurationModel.Profile",
                    NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            // Changing the starting method clears both the profile and any loaded file bytes, so a
            // file picked under one method is not kept under another.
            ObservingHandler.StartObserving(this, "configurationModel.Configuration.StartingMethod", NSKeyValueObservingOptions.New, (path, ofObject, change) =>
            {
                ConfigurationModel.Profile = string.Empty;
                ConfigurationModel.Configuration.ProfileData = null;
            });
		}

		public override bool OnBeforeOKClick()
		{
			// When the base check fails, the connection's add-on properties are left untouched.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

            ConnectionModel.Connection.AddOn.Properties = ConfigurationModel.ToXml();
			
			return true;
		}

		[Export("configurationModel")]
		public NoMachineConfigurationModel ConfigurationModel
		{
			get
			{
				// Built once and then cached, so later changes to the connection's properties are
				// not reread; empty properties give a default configuration.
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

		public NoMachineSettingsView View
		{
			get
			{
				return (NoMachineSettingsView)base.View;
			}
		}

        [Action("butBrowseClick:")]
        private void ButBrowseClick(NSObject sender)
        {
            NSError error;
            NSUrl url = NSFileManager.DefaultManager.GetUrl(NSSearchPathDirectory.DocumentDirectory, NSSearchPathDomain.User, new NSUrl("RemoteDesktopManager"), false, out error);
            string selectedPath = string.Empty;
            // If the documents folder lookup reports an error, the panel opens with an empty
            // starting path.
            if (error == null)
            {
                selectedPath = System.IO.Path.Combine(url.Path, "MacroRepository");
            }

            DialogHelper.ShowOpenPanel(new[] { ".nxs" }, false, false, false, true, selectedPath, m_openFilesOrFolders, false, true);
        }

        private void m_openFilesOrFolders(string[] folderPath)
        {
            // Callback from the open panel: only the first selected path is used, and an empty or
            // nonexistent path changes nothing.
            if (folderPath == null || folderPath.Length < 1)
                return;

            string path = folderPath[0];

            if (string.IsNullOrEmpty(path))
                return;

            if (!File.Exists(path))
                return;

            switch (ConfigurationModel.Configuration.StartingMethod)
            {
                case NoMachineConfiguration.StartingMethodType.Profile:
                    ConfigurationModel.Profile = path;
                    break;

                case NoMachineConfiguration.StartingMethodType.Session:
                    // Session mode stores the file name without its extension, so "/x/office.nxs"
                    // becomes "office", and keeps the file's bytes in ProfileData, while Profile
                    // mode stores the full path.
                    ConfigurationModel.Profile = System.IO.Path.GetFileNameWithoutExtension(path);
                    ConfigurationModel.Configuration.ProfileData = File.ReadAllBytes(path);
                    break;
            }
        }
    }
}
