/*
 * Exposes a data source's installer paths and its minimal and maximal versions, each in a general
 * and a Mac variant, as string properties exported for Cocoa key-value coding so the serial tab's
 * controls can bind to them. Every getter reads the inherited DataSourceSettingsModel and yields
 * an empty string while no model is set. Every setter drops the write in that case and otherwise
 * wraps the model update in change notifications. Two button actions fill the Mac minimal or
 * maximal version with the running assembly version through those same setters, so bound fields
 * refresh.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsSerialTabViewController")]
    public partial class DataSourceSettingsSerialTabViewController : BgalvoTecSourceSettingsViewController
    {

        public DataSourceSettingsSerialTabViewController(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <exclude />
        [Export("initWithCoder:")]
        public DataSourceSettingsSerialTabViewController(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <summary>
        /// Loads the view from the DataSourceSettingsSerialTabView nib in the main bundle; the
        /// other two constructors serve native instantiation and unarchiving.
        /// </summary>
        public DataSourceSettingsSerialTabViewController() : base ("DataSourceSettingsSerialTabView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Narrows the inherited View to the concrete view type; the explicit cast throws if the
        /// loaded view is of another class.
        /// </summary>
        public new DataSourceSettingsSerialTabView View
        {
            get
            {
                return (DataSourceSettingsSerialTabView)base.View;
            }
        }

        [Export("installationPath")]
        public string InstallationPath
        {
            get
            {
                // With no model loaded, the bound field shows an empty string rather than null.
                return DataSourceSettingsModel == null ? String.Empty : DataSourceSettingsModel.RDMInstallerPath;
            }
            set
            {
                // Without a model there is nowhere to store the value, so the edit is discarded
                // silently and no change notification is sent.
                if (DataSourceSettingsModel == null)
                {
                    return;
                }
                // WillChangeValue and DidChangeValue wrap the assignment in this order so
                // key-value observers, such as bindings, can read the old value before the write
                // and the new value after it.
                WillChangeValue(nameof(InstallationPath));
                DataSourceSettingsModel.RDMInstallerPath = value;
                DidChangeValue(nameof(InstallationPath));
            }
        }

        [Export("installationPathMac")]
        public string InstallationPathMac
        {
            get
            {
                return DataSourceSettingsModel == null ? String.Empty : DataSourceSettingsModel.RDMInstallerPathMac;
            }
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

        [Export("maximalVersion")]
        public string MaximalVersion
        {
            get
            {
                return DataSourceSettingsModel == null ? String.Empty : DataSourceSettingsModel.RDMMaximalVersion;
            }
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
        [Export("maximalVersionMac")]
        public string MaximalVersionMac
        {
            get
            {
                return DataSourceSettingsModel == null ? String.Empty : DataSourceSettingsModel.RDMMaximalVersionMac;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                {
                    return;
                }
                // These notifications are raised under the exported key string itself.
                WillChangeValue("maximalVersionMac");
                DataSourceSettingsModel.RDMMaximalVersionMac = value;
                DidChangeValue("maximalVersionMac");
            }
        }

        [Export("minimalVersion")]
        public string MinimalVersion
        {
            get
            {
                return DataSourceSettingsModel == null ? String.Empty : DataSourceSettingsModel.RDMMinimalVersion;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                {
                    return;
                }
                WillChangeValue(nameof(MinimalVersion));
                DataSourceSettingsModel.RDMMinimalVersion = value;
                DidChangeValue(nameof(MinimalVersion));
            }
        }
        [Export("minimalVersionMac")]
        public string MinimalVersionMac
        {
            get
            {
                return DataSourceSettingsModel == null ? String.Empty : DataSourceSettingsModel.RDMMinimalVersionMac;
            }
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

        partial void butCurrentVersionClick(NSObject sender)
        {
            // Goes through the MinimalVersionMac setter, so with no model loaded the click has no
            // effect; otherwise the field shows the running assembly version.
            MinimalVersionMac = Kernel.SystemService.AssemblyVersion;
        }

        partial void butCurrentVersionMaxClick(NSObject sender)
        {
            // Works like the minimal button but fills the Mac maximal version instead.
            MaximalVersionMac = Kernel.SystemService.AssemblyVersion;
        }
    }
}
