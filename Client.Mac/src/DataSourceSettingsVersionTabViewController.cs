/*
 * Exposes the version-management page's settings as exported properties for Cocoa bindings: the
 * installer path, the minimal version and the maximal version, each with a separate Mac field.
 * Every property reads from and writes to the DataSourceSettingsModel property, which the parent
 * settings controller binds to its own model. Two button actions copy
 * Kernel.SystemService.AssemblyVersion into the Mac minimum and the Mac maximum. They go through
 * the property setters, so bound controls get the same change notifications as for a typed edit.
 * Every property tolerates a missing model: getters return an empty string and setters drop the
 * value.
 */
using System;
using AppKit;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsVersionTabViewController")]
    public class DataSourceSettingsVersionTabViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        /// <summary>
        /// Used when the runtime wraps an existing native instance; no page state is set here.
        /// </summary>
        public DataSourceSettingsVersionTabViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Called when the controller is unarchived from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public DataSourceSettingsVersionTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the page layout from the DataSourceSettingsVersionTabView nib in the main bundle;
        /// the parent settings dialog uses this constructor.
        /// </summary>
        public DataSourceSettingsVersionTabViewController() : base("DataSourceSettingsVersionTabView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region methods

        [Action("butCurrentVersionClick:")]
        private void OnCurrentVersionClick(NSObject sender)
        {
            // Writes through the MinimalVersionMac setter rather than the model so observers are
            // notified; with no model attached the click has no effect.
            MinimalVersionMac = Kernel.SystemService.AssemblyVersion;
        }

        [Action("butCurrentVersionMaxClick:")]
        private void OnCurrentVersionMaxClick(NSObject sender)
        {
            // Same as the minimum button, but fills the Mac maximum version.
            MaximalVersionMac = Kernel.SystemService.AssemblyVersion;
        }

        #endregion

        #region properties

        /// <summary>
        /// Hides the base View with a typed one; the cast throws InvalidCastException if the loaded
        /// view is of another class.
        /// </summary>
        public new DataSourceSettingsVersionTabView View
        {
            get { return (DataSourceSettingsVersionTabView)base.View; }
        }

        [Export("installationPath")]
        public string InstallationPath
        {
            // Returns an empty string when no model is attached; otherwise returns the model value
            // as stored.
            get
            {
                if (DataSourceSettingsModel == null)
                    return string.Empty;

                return DataSourceSettingsModel.RDMInstallerPath;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                // The will/did change pair brackets the model write so observers see both sides of
                // the change; the early return above sends neither.
                WillChangeValue(nameof(InstallationPath));
                DataSourceSettingsModel.RDMInstallerPath = value;
                DidChangeValue(nameof(InstallationPath));
            }
        }

        /// <summary>
        /// Stored in its own model field, so it is edited independently of InstallationPath.
        /// </summary>
        [Export("installationPathMac")]
        public string InstallationPathMac
        {
            get
            {
                if (DataSourceSettingsModel == null)
                    return string.Empty;

                return DataSourceSettingsModel.RDMInstallerPathMac;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue(nameof(InstallationPathMac));
                DataSourceSettingsModel.RDMInstallerPathMac = value;
                DidChangeValue(nameof(InstallationPathMac));
            }
        }

        /// <summary>
        /// Nothing here or in the setters checks that the maximum is above MinimalVersion; either
        /// value is stored as typed.
        /// </summary>
        [Export("maximalVersion")]
        public string MaximalVersion
        {
            get
            {
                if (DataSourceSettingsModel == null)
                    return string.Empty;

                return DataSourceSettingsModel.RDMMaximalVersion;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue(nameof(MaximalVersion));
                DataSourceSettingsModel.RDMMaximalVersion = value;
                DidChangeValue(nameof(MaximalVersion));
            }
        }

        /// <summary>
        /// Mac counterpart of MaximalVersion; like the other pair, it is not compared with its
        /// minimum.
        /// </summary>
        [Export("maximalVersionMac")]
        public string MaximalVersionMac
        {
            get
            {
                if (DataSourceSettingsModel == null)
                    return string.Empty;

                return DataSourceSettingsModel.RDMMaximalVersionMac;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue(nameof(MaximalVersionMac));
                DataSourceSettingsModel.RDMMaximalVersionMac = value;
                DidChangeValue(nameof(MaximalVersionMac));
            }
        }

        [Export("minimalVersion")]
        public string MinimalVersion
        {
            get
            {
                if (DataSourceSettingsModel == null)
                    return string.Empty;

                return DataSourceSettingsModel.RDMMinimalVersion;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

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
                if (DataSourceSettingsModel == null)
                    return string.Empty;

                return DataSourceSettingsModel.RDMMinimalVersionMac;
            }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue(nameof(MinimalVersionMac));
                DataSourceSettingsModel.RDMMinimalVersionMac = value;
                DidChangeValue(nameof(MinimalVersionMac));
            }
        }

        #endregion
    }
}
