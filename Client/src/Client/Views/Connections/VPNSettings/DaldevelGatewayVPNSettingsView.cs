/*
 * Links a connection to one gateway picked from a combo whose rows hold gateway objects in column
 * 1, and stores only that gateway's ID as a string. LoadInControls selects the row that matches
 * the stored ID, and SaveInConnection writes back the ID of the active row, or null. The health
 * button asks the data source about the chosen gateway.
 */
using System;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Connections.VPNSettings
{
    /// <summary>
    /// Ties this panel to DaldevelGatewayVPNTypeDescriptor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DaldevelGatewayVPNTypeDescriptor))]
    public class DaldevelGatewayVPNSettingsView : BaseVPNSettingsView
    {
        private static readonly Guid DEFAULT_GATEWAY_GUID = Guid.Parse("6ccf937c-7a98-4106-b951-815471ec649b");

        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

#pragma warning disable 169, 649
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbGateways;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeGateways;
        [Gtk.Builder.Object] private readonly Gtk.Button butCheckHealth;
#pragma warning restore 169, 649

        public DaldevelGatewayVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
        }

        public override VPNApplication Application => VPNApplication.DaldevelGateway;

        /// <summary>
        /// Get returns null when no row is active or the active row holds no gateway, so saving
        /// with nothing selected stores null. Set ignores a null or empty ID and leaves the
        /// selection as it was; otherwise it clears the selection, compares each row's ID as a
        /// string ignoring case, and selects the first match.
        /// </summary>
        private string LinkedDaldevelGatewayID
        {
            get
            {
                if (!cbGateways.GetActiveIter(out var iter) || !(storeGateways.GetValue(iter, COMBO_BOX_VALUE) is DaldevelGateway gateway))
                {
                    return null;
                }

                return gateway.ID.ToString();
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    return;
                }

                cbGateways.Active = -1;

                var found = false;

                if (storeGateways.GetIterFirst(out var iter))
                {
                    do
                    {
                        if (storeGateways.GetValue(iter, COMBO_BOX_VALUE) is DaldevelGateway gateway && gateway.ID.ToString().Equals(value, StringComparison.CurrentCultureIgnoreCase))
                        {
                            cbGateways.SetActiveIter(iter);
                            found = true;
                            break;
                        }
                    } while (storeGateways.IterNext(ref iter));
                }

                // With no match the combo stays cleared, so the next save writes null; the message
                // warns that the setting will be lost.
                if (!found)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheVPNSessionThisSettingWillBeLost);
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.VPN.DaldevelGatewayID = LinkedDaldevelGatewayID;
            return true;
        }

        public override void LoadInControls(Connection connection)
        {
            LinkedDaldevelGatewayID = connection.VPN.DaldevelGatewayID;
        }

        #region Event

        private void OnCheckHealth(object sender, EventArgs args)
        {
            // Does nothing when no gateway is selected.
            if (!cbGateways.GetActiveIter(out var iter) || !(storeGateways.GetValue(iter, COMBO_BOX_VALUE) is DaldevelGateway gateway))
            {
                return;
            }

            try
            {
                var health = ConnectionManager.DataSource.DaldevelGateway.CheckHealth(gateway.ID, true);

                // Only Up == true counts as success; a null result or a down gateway shows the
                // returned message, or the not-found text with the ID when there is no message.
                if (health?.Up == true)
                {
                    UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
                }
                else
                {
                    UIManager.ShowErrorMessage(!String.IsNullOrEmpty(health?.Message) ? health.Message : String.Format(MsgResources.GatewayIdXNotFound, gateway.ID.ToString()));
                }
            }
            catch (TryGoOfflineException)
            {
                // Only TryGoOfflineException is caught here and shown as a generic send error; any
                // other exception leaves this handler.
                UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredWhileSendingTheRequest);
            }
        }

        #endregion
    }
}
