/*
 * Controller for the page of version limits and installer paths. It exposes the model's minimum
 * and maximum versions and installer paths, each with a separate Mac value, as key-value coding
 * keys that the nib binds to. Every getter returns an empty string while no model is set, and
 * every setter then does nothing. When a model is set, each setter writes through to the model
 * between change notifications. Two buttons fill the Mac minimum or maximum with the version of
 * the running assembly.
 */
using System;
using AppKit;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceSettingsSerialTabViewController")]
	public partial class DataSourceSettingsSerialTabViewController : BgalvoTecSourceSettingsViewController
	{
		#region Constructors

		public DataSourceSettingsSerialTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DataSourceSettingsSerialTabViewController (NSCoder coder) : base (coder)
		{
		}

		public DataSourceSettingsSerialTabViewController() : base("DataSourceSettingsSerialTabView", NSBundle.MainBundle)
		{
		}

		#endregion
		
		#region Getters/Setters

		[Export ("minimalVersion")]
		public string MinimalVersion
		{
			// This property keeps no copy of its own: each read goes to the current model.
			get => DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMinimalVersion; 
			set
			{
				// With no model the new value is dropped, and no change notification is sent.
				if (DataSourceSettingsModel == null)
				{
					return;
				}
				WillChangeValue(nameof(MinimalVersion));
				DataSourceSettingsModel.RDMMinimalVersion = value;
				DidChangeValue(nameof(MinimalVersion));
			} 
		}

		[Export ("minimalVersionMac")]
		public string MinimalVersionMac
		{
			get => DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMinimalVersionMac; 
			set
			{
				if (DataSourceSettingsModel == null)
				{
					return;
				}
				WillChangeValue("minimalVersionMac");
				DataSourceSettingsModel.RDMMinimalVersionMac = value;
				DidChangeValue("minimalVersionMac");
			} 
		}
		
		[Export ("maximalVersion")]
		public string MaximalVersion
		{
			get => DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMaximalVersion; 
			set
			{
				if (DataSourceSettingsModel == null)
				{
					return;
				}
				WillChangeValue(nameof(MaximalVersion));
				DataSourceSettingsModel.RDMMaximalVersion = value;
				DidChangeValue(nameof(MaximalVersion));
			} 
		}
		
		[Export ("maximalVersionMac")]
		public string MaximalVersionMac
		{
			get => DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMaximalVersionMac; 
			set
			{
				if (DataSourceSettingsModel == null)
				{
					return;
				}
				WillChangeValue("maximalVersionMac");
				DataSourceSettingsModel.RDMMaximalVersionMac = value;
				DidChangeValue("maximalVersionMac");
			} 
		}

		new public DataSourceSettingsSerialTabView View
		{
			// The cast throws InvalidCastException if the nib's root view is of another type.
			get { return (DataSourceSettingsSerialTabView)base.View; }
		}
		
		[Export ("installationPath")]
		public string InstallationPath
		{
			get => DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMInstallerPath; 
			set
			{
				if (DataSourceSettingsModel == null)
				{
					return;
				}
				WillChangeValue(nameof(InstallationPath));
				DataSourceSettingsModel.RDMInstallerPath = value;
				DidChangeValue(nameof(InstallationPath));
			} 
		}
		
		[Export ("installationPathMac")]
		public string InstallationPathMac
		{
			get => DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMInstallerPathMac; 
			set
			{
				if (DataSourceSettingsModel == null)
				{
					return;
				}
				WillChangeValue(nameof(InstallationPathMac));
				DataSourceSettingsModel.RDMInstallerPathMac = value;
				DidChangeValue(nameof(InstallationPathMac));
			} 
		}
		#endregion

		#region Methods

		[Action("butCurrentVersionClick:")]
		private void ButtonCurrentVersionClick(NSObject sender)
		{
			// Goes through the MinimalVersionMac setter, so bound fields are notified, and nothing
			// happens while the model is unset.
			MinimalVersionMac = SystemService.AssemblyVersion;
		}
		
		[Action("butCurrentVersionMaxClick:")]
		private void ButtonCurrentVersionMaxClick(NSObject sender)
		{
			// Same path as the minimum button, but the value goes to MaximalVersionMac.
			MaximalVersionMac = SystemService.AssemblyVersion;
		}
		#endregion
	}
}
