/*
 * Tab host for PuTTY connection settings: LoadTabs adds the general, post-login commands and
 * advanced tabs, each built from the same connection type descriptor. Before OK is accepted,
 * OnBeforeOKClick clears the stored session fields when the connection is no longer of the Putty
 * type. For new Putty entries it requires a host when the entry uses its own settings without the
 * host repository. Otherwise it defers to the base class validation.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class PuttyConnectionTabsSettingsViewController : BaseSettingsTabHostController
    {
        #region Constructors

        public PuttyConnectionTabsSettingsViewController(IntPtr handle) : base(handle)
		{
		}

        [Export("initWithCoder:")]
        public PuttyConnectionTabsSettingsViewController(NSCoder coder) : base(coder)
		{
		}

        public PuttyConnectionTabsSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor)
        {
		}
		
		#endregion

        #region Properties

        /// <summary>
        /// Read fresh on each access, so it reflects a type change made elsewhere in the dialog.
        /// </summary>
        private ConnectionType ConnectionModelValue => this.ConnectionModel.Connection.ConnectionType;

        #endregion

        #region Public Methods

        public override bool OnBeforeOKClick()
        {
            // Any type but Putty drops the stored session fields and skips base
            // validation.
            if (ConnectionModelValue != ConnectionType.Putty)
            {
                ConnectionModel.Connection.Putty.SessionHost = String.Empty;
                ConnectionModel.Connection.Putty.SessionPort = 0;
                ConnectionModel.Connection.Putty.SessionName = String.Empty;
                ConnectionModel.Connection.Putty.Host = String.Empty;
                return true;
            }

            // Only new entries are checked for a host here; existing entries go straight to base
            // validation.
            if (this.ConnectionEditMode == ConnectionEditMode.New)
            {
                // The error fires only when all three conditions hold: no host, UseTheseSettings
                // on and the host repository off. For example, an empty host with a saved session
                // selected passes on to base validation.
                if (String.IsNullOrEmpty(ConnectionModel.Putty.Host))
                {
                    if (ConnectionModel.Putty.UseTheseSettings)
                    {
                        if (!ConnectionModel.UseHostRepository)
                        {
                            Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
                            return false;
                        }
                    }
                }
            }
            
            return base.OnBeforeOKClick();
        }
        #endregion
        #region Override Methods

        /// <summary>
        /// Each tab gets its own controller built from the shared descriptor; they are added in
        /// this order.
        /// </summary>
        protected override void LoadTabs()
        {
            AddTab(UIResources.gbGeneral, new PuttyGeneralTabViewController(ConnectionTypeDescriptor));
            AddTab(UIResources.gbPostLoginCommands, new PuttyCommandsTabViewController(ConnectionTypeDescriptor));
            AddTab(UIResources.gbAdvanced, new PuttyAdvancedTabViewController(ConnectionTypeDescriptor));
        }
        #endregion
    }
}
