/*
 * Drives the General tab of the Intel AMT editor, which handles host selection and a VNC type
 * whose storage and choice list depend on the connection's display mode. UpdateAvailableVNCType
 * picks the list and the application-supported flag. It runs on awake, after each VNCType write
 * and whenever the display mode changes; AwakeFromNib starts observing the display mode and
 * Release stops. OnBeforeOKClick requires a host when a new connection is being created.
 */
using System;
using AppKit;
using Client;
using Daldevel.Localization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IntelAMTGeneralTabViewController")]
    public class IntelAMTGeneralTabViewController : BaseSettingsViewController
    {
        NSArray _availableVNCTypes;
        bool _vnAapplicationSupported;

        #region Constructors

        public IntelAMTGeneralTabViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IntelAMTGeneralTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public IntelAMTGeneralTabViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "IntelAMTGeneralTabViewController", NSBundle.MainBundle)
        {

        }

        #endregion

        #region Events

        [Action("butBrowseClick:")]
        private void ButBrowseClick(NSObject sender)
        {
            // A null result leaves the current host untouched.
            var host = Kernel.UIService.SelectHost(null);

            if (host != null)
            {
                ConnectionModel.Intel.Host = host;
            }
        }

        #endregion

        #region Properties

        [Export("availableVNCTypes")]
        public NSArray AvailableVNCTypes
        {
            get
            {
                return _availableVNCTypes;
            }
            set
            {
                WillChangeValue("availableVNCTypes");
                _availableVNCTypes = value;
                DidChangeValue("availableVNCTypes");
            }
        }

        [Export("vncApplicationSupported")]
        public bool VNCApplicationSupported
        {
            get
            {
                return _vnAapplicationSupported;
            }
            set
            {
                WillChangeValue("vncApplicationSupported");
                _vnAapplicationSupported = value;
                DidChangeValue("vncApplicationSupported");
            }
        }

        /// <summary>
        /// Which VNC type is read and written depends on the display mode. Both the getter and the
        /// setter treat only External as external, and every other mode as embedded.
        /// </summary>
        [Export("vncType")]
        public Client.Scaffolds.EnumValueModel VNCType
        {
            get
            {
                if (ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.External)
                    return ConnectionModel.Intel.VNCTypeValue;
                return ConnectionModel.Intel.VNCEmbeddedTypeValue;
            }
            set
            {
                WillChangeValue("vncType");
                // The store is chosen again on each write, so a value set while External goes to
                // VNCTypeValue and is not seen once the mode changes.
                if (ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.External)
                    ConnectionModel.Intel.VNCEmbeddedTypeValue = value;
                else
                    ConnectionModel.Intel.VNCTypeValue = value;

                // Refreshing here keeps the supported flag in step with the embedded type just
                // written.
                UpdateAvailableVNCType();

                DidChangeValue("vncType");
            }
        }

        public new IntelAMTGeneralTabView View
        {
            get
            {
                return (IntelAMTGeneralTabView)base.View;
            }
        }

        #endregion

        #region Base Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            UpdateAvailableVNCType();

            // Observing the key path on ConnectionModel catches both a changed mode and a replaced
            // connection object.
            ConnectionModel.AddObserver(this, "connection.displayMode", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
        {
            if (observedObject == ConnectionModel)
            {
                if (keyPath == "connection.displayMode")
                {
                    // After a mode change the vncType getter reads a different store, so bound
                    // controls are told to re-read it even though nothing was written.
                    WillChangeValue("vncType");
                    UpdateAvailableVNCType();
                    DidChangeValue("vncType");
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            { 
                return false;
            }

            // A host is required only when creating; editing an existing connection skips the
            // check.
            if (ConnectionEditMode == ConnectionEditMode.CreateConnection)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Host))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                    return false;
                }
            }
            return true;
        }

        public override bool Release()
        {
            // When the base release fails, the observer stays registered and false is returned.
            if (!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, "connection.displayMode", IntPtr.Zero);

            return true;
        }
        #endregion

        private void UpdateAvailableVNCType()
        {
            // Every mode other than External uses the embedded list.
            if (ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.External)
                AvailableVNCTypes = ConnectionModel.Intel.AvailableVNCEmbeddedType;
            else
                AvailableVNCTypes = ConnectionModel.Intel.AvailableVNCTypes;

            // Unlike the list choice, this flag tests for Embedded exactly, so a mode that is
            // neither External nor Embedded gets the embedded list but a false flag. In Embedded
            // mode the flag is true only when the embedded type value is 0.
            if (ConnectionModel.Connection.DisplayMode == ConnectionDisplayMode.Embedded)
                VNCApplicationSupported = ConnectionModel.Intel.VNCEmbeddedTypeValue.Value == 0;
            else
                VNCApplicationSupported = false;
        }
    }
}
