using System;
using Client.Interfaces;
using Client.Utils;
using Client.ViewModels;
using Client.Views.Connections.Base;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Business = Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections.GroupSettings
{
    /// <summary>
    /// The code-behind class for the DomainGroupSettingsView Gtk 3.24 widget.
    /// </summary>
    [EditorForTypeDescriptorAttribute(typeof(GroupDomainConnectionTypeDescriptor))]
    public class DomainGroupSettingsView : BaseConnectionSettingsView
    {
        #region Widgets

        /// <summary>
        /// The <see cref="Entry"/> representing the 'txtDomain' widget.
        /// </summary>
        [Builder.Object]
        private readonly Entry txtDomain;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Public constructor for the DomainGroupSettingsView class.
        /// </summary>
        public DomainGroupSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode)
            : base (engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/GroupSettings/DomainGroupSettingsView.cs")
        {
            // Fills the domain entry from the connection so the field shows the stored value when
            // the pane opens.
            LoadSettings(connection);
        }

        #endregion

        #region ISaveConnection

        /// <summary>
        /// Saves any changes to the connection.
        /// </summary>
        /// <param name="connectionToSave">The connection to save.</param>
        /// <returns><c>true</c> if there were no validation errors; otherwise, <c>false</c>.</returns>
        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // Writes the entry text without validation; an empty entry stores an empty domain and
            // the save still succeeds, since this pane has no failing check.
            connectionToSave.GroupDetails.Domain = txtDomain.Text;
            return true;
        }

        #endregion

        /// <summary>
        /// Loads all settings from the given connection.
        /// </summary>
        /// <param name="connection">The connection to read from.</param>
        private void LoadSettings(Business.Connection connection)
        {
            // Mirrors SaveInConnection: both use GroupDetails.Domain, so a load followed by a save
            // round-trips the value.
            txtDomain.Text = connection.GroupDetails.Domain;
        }
    }
}
