/*
 * Edits only the domain of a domain group: the constructor copies GroupDetails.Domain into the
 * text entry, and SaveInConnection writes the entry text back unchanged and always reports
 * success.
 */
#region Using Directives

using System;

using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Resources;
using Gtk;
using Client.Utils;

#endregion

namespace Client.Views.Connections.GroupSettings
{
    [EditorForTypeDescriptor(typeof(GroupDomainConnectionTypeDescriptor))]
    public class DomainGroupSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly Entry txtDomain;
        #endregion

        public DomainGroupSettingsView(Connection connection, ConnectionEditMode connectionEditMode) 
            : base(connection, connectionEditMode)
        {
            LoadSettings(connection);
        }

        #region Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The text is stored as typed, so an empty entry saves an empty domain.
            connectionToSave.GroupDetails.Domain = txtDomain.Text;
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            txtDomain.Text = connection.GroupDetails.Domain;
        }
        #endregion
    }
}
