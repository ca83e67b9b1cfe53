/*
 * Hosts the PuTTY connection settings as three tabs and checks them before the dialog's OK is
 * accepted. LoadTabs builds the General, Post-login commands and Advanced tab controllers from the
 * same descriptor. OnBeforeOKClick takes one of two paths: it clears the PuTTY session fields when
 * the connection is of another type, or it checks the host before deferring to the base
 * validation.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class PuttyConnectionTabsSettingsViewController : BaseSettingsTabHostController
    {
        public PuttyConnectionTabsSettingsViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public PuttyConnectionTabsSettingsViewController (NSCoder coder) : base (coder)
        {
        }

        public PuttyConnectionTabsSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
        {
            
        }

        /// <summary>
        /// Read on every call, so it reflects the type currently set on the model rather than the
        /// type at construction.
        /// </summary>
        ConnectionType ConnectionType => ConnectionModel.Connection.ConnectionType;

        public override bool OnBeforeOKClick()
        {
            // For non-PuTTY types the stored PuTTY host, port and session fields are blanked so
            // their values are not saved, and the base checks are skipped entirely.
            if (ConnectionType != ConnectionType.Putty)
            {
                ConnectionModel.Connection.Putty.SessionHost = string.Empty;
                ConnectionModel.Connection.Putty.SessionPort = 0;
                ConnectionModel.Connection.Putty.SessionName = string.Empty;
                ConnectionModel.Connection.Putty.Host = string.Empty;
                return true;
            }
            else
            {
                // The host is required only for new connections that use direct settings; a new
                // connection with an empty host that uses a session passes this check.
                if (ConnectionEditMode == ConnectionEditMode.New)
                {
                    if (string.IsNullOrEmpty(ConnectionModel.Putty.Host))
                    {
                        if (ConnectionModel.Putty.UseTheseSettings)
                        {
                            var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                            return false;
                        }
                    }
                }

                return base.OnBeforeOKClick();
            }
        }

        protected override void LoadTabs()
        {
            // The tabs are added in this order: General, Post-login commands, Advanced.
            this.AddTab(UIResources.gbGeneral, new PuttyGeneralTabViewController(ConnectionTypeDescriptor));
            this.AddTab(UIResources.gbPostLoginCommands, new PuttyCommandsTabViewController(ConnectionTypeDescriptor));
            this.AddTab(UIResources.gbAdvanced, new PuttyAdvancedTabViewController(ConnectionTypeDescriptor));
        }
    }
}
