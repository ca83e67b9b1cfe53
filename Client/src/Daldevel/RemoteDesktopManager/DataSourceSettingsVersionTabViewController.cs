/*
 * Controller for the version management tab. It exposes the installer paths and the minimal and
 * maximal versions, each in a default and a Mac variant, as key-value coded strings over fields of
 * the shared DataSourceSettingsModel. While no model is set, each getter yields an empty string
 * and each setter drops the value without raising change notifications. The two buttons write the
 * running assembly version into the Mac minimum or maximum through those setters, so bound
 * controls refresh.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DataSourceSettingsVersionTabViewController")]
    public class DataSourceSettingsVersionTabViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        public DataSourceSettingsVersionTabViewController (IntPtr handle) : base (handle)
        {
            
        }

        [Export ("initWithCoder:")]
        public DataSourceSettingsVersionTabViewController (NSCoder coder) : base (coder)
        {
            
        }

        /// <summary>
        /// Loads the DataSourceSettingsVersionTabView nib from the main bundle; this is the
        /// constructor the parent settings window uses.
        /// </summary>
        public DataSourceSettingsVersionTabViewController () : base ("DataSourceSettingsVersionTabView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Binding Variables

        /// <summary>
        /// Each property stores nothing itself. It reads and writes the model field with the RDM
        /// prefix and brackets the write with change notifications on its own exported key, so
        /// controls bound to that key update.
        /// </summary>
        [Export("installationPath")]
        public string InstallationPath
        {
            // With no model yet, for example before the parent's binding delivers one, the bound
            // control shows an empty string.
            get { return DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMInstallerPath; }
            set
            {
                // Without a model there is nowhere to store the value; returning before
                // WillChangeValue keeps the notification pair balanced.
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue("installationPath");
                DataSourceSettingsModel.RDMInstallerPath = value;
                DidChangeValue("installationPath");
            }
        }
        [Export("installationPathMac")]
        public string InstallationPathMac
        {
            get { return DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMInstallerPathMac; }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue("installationPathMac");
                DataSourceSettingsModel.RDMInstallerPathMac = value;
                DidChangeValue("installationPathMac");
            }
        }

        [Export("maximalVersion")]
        public string MaximalVersion
        {
            get { return DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMaximalVersion; }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue("maximalVersion");
                DataSourceSettingsModel.RDMMaximalVersion = value;
                DidChangeValue("maximalVersion");
            }
        }

        [Export("maximalVersionMac")]
        public string MaximalVersionMac
        {
            get { return DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMaximalVersionMac; }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue("maximalVersionMac");
                DataSourceSettingsModel.RDMMaximalVersionMac = value;
                DidChangeValue("maximalVersionMac");
            }
        }

        [Export("minimalVersion")]
        public string MinimalVersion
        {
            get { return DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMinimalVersion; }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue("minimalVersion");
                DataSourceSettingsModel.RDMMinimalVersion = value;
                DidChangeValue("minimalVersion");
            }
    
        }

        [Export("minimalVersionMac")]
        public string MinimalVersionMac
        {
            get { return DataSourceSettingsModel == null ? string.Empty : DataSourceSettingsModel.RDMMinimalVersionMac; }
            set
            {
                if (DataSourceSettingsModel == null)
                    return;

                WillChangeValue("minimalVersionMac");
                DataSourceSettingsModel.RDMMinimalVersionMac = value;
                DidChangeValue("minimalVersionMac");
            }

        }
        #endregion
        /// <summary>
        /// Typed access to the nib's root view; the cast throws if that root view is of another
        /// type.
        /// </summary>
        public new DataSourceSettingsVersionTabView View
        {
            get
            {
                return (DataSourceSettingsVersionTabView) base.View;
            }
        }

        #region Selectors
        /// <summary>
        /// Assigning through MinimalVersionMac rather than the model field raises the key-value
        /// notifications, so a field bound to minimalVersionMac shows the new version at once. With
        /// no model, the click changes nothing.
        /// </summary>
        [Action("butCurrentVersionClick:")]
        void ButCurrentVersionClick(NSObject sender)
        {
            MinimalVersionMac = Kernel.SystemService.AssemblyVersion;
        }
        /// <summary>
        /// Works like the minimum button, but for maximalVersionMac.
        /// </summary>
        [Action("butCurrentVersionMaxClick:")]
        void ButCurrentVersionMaxClick(NSObject sender)
        {
            MaximalVersionMac = Kernel.SystemService.AssemblyVersion;
        }
        #endregion

        void DisposeBindings()
        {

        }
    }
}
