/*
 * Lets a connection pick a gateway from a combo box whose ListStore holds each gateway's name in
 * column 0 and the DaldevelGateway object in column 1. The LinkedDaldevelGatewayID property maps
 * between the selected row and the ID string stored in Connection.VPN, and LoadInControls and
 * SaveInConnection both go through it. OnCheckHealth asks the data source for the selected
 * gateway's health and reports the result in a message box.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof(DaldevelGatewayVPNTypeDescriptor))]
    public class DaldevelGatewayVPNSettingsView : BaseVPNSettingsView
    {
        private static readonly Guid DEFAULT_GATEWAY_GUID = Guid.Parse("6ccf937c-7a98-4106-b951-815471ec649b");

        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

        [Builder.Object] private readonly ComboBox cbGateways;

        [Builder.Object] private readonly ListStore storeGateways;

        [Builder.Object] private readonly Button butCheckHealth;

        public DaldevelGatewayVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : this(connection, connectionEditMode)
        {
        }

        public DaldevelGatewayVPNSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
        }

        #region IBaseVPNSettingsView

        public override VPNApplication Application { get { return VPNApplication.DaldevelGateway; } }

        /// <summary>
        /// The getter returns null when no row is selected or the selected row holds no gateway
        /// object, and SaveInConnection then stores that null.
        /// </summary>
        private string LinkedDaldevelGatewayID
        {
            get
            {
                if (!cbGateways.GetActiveIter(out TreeIter iter))
                {
                    return null;
                }

                if (storeGateways.GetValue(iter, COMBO_BOX_VALUE) is not DaldevelGateway value)
                {
                    return null;
                }
             
                return value.ID.ToString();
            }
            set
            {
                // An empty ID is ignored and leaves the current selection as it is. Any other
                // value first clears the selection, so an earlier row cannot stay selected.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                cbGateways.Active = -1;
                var found = false;
                if (storeGateways.GetIterFirst(out TreeIter iter))
                {
                    do
                    {
                        if (storeGateways.GetValue(iter, COMBO_BOX_VALUE) is DaldevelGateway gateway && gateway != null)
                        {
                            // The comparison ignores case, and the first matching row wins.
                            if (gateway.ID.ToString().Equals(value, StringComparison.CurrentCultureIgnoreCase))
                            {
                                this.cbGateways.SetActiveIter(iter);
                                found = true;
                                break;
                            }
                        }
                    } while (storeGateways.IterNext(ref iter));
                }

                // When no row matches, the selection stays cleared at -1, so the next save writes
                // null and the stored ID is dropped, as the message warns.
                if (!found)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheVPNSessionThisSettingWillBeLost);
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.VPN.DaldevelGatewayID = this.LinkedDaldevelGatewayID;
            return true;
        }

        public override void LoadInControls(Connection connection)
        {
            LinkedDaldevelGatewayID = connection.VPN.DaldevelGatewayID;
        }
        #endregion IBaseVPNSettingsView

        #region Callbacks

        void OnCheckHealth(object sender, EventArgs args)
        {
            if (!cbGateways.GetActiveIter(out TreeIter iter) || storeGateways.GetValue(iter, COMBO_BOX_VALUE) is not DaldevelGateway gateway)
            {
                return;
            }

            try
            {

                var health = ConnectionManager.DataSource.DaldevelGateway.CheckHealth(gateway.ID);

                // A null health result counts as down. The error then uses the service's message
                // when there is one, or else a not-found text built from the gateway ID.
                if (health?.Up == true)
                {
                    UIManager.ShowMessage(MsgResources.ConnectionSuccessful);                    
                }
                else
                {
                    UIManager.ShowErrorMessage(!string.IsNullOrEmpty(health?.Message) ? health.Message : string.Format(MsgResources.GatewayIdXNotFound, gateway.ID.ToString())); 
                }
            }
            catch (TryGoOfflineException)
            {
                // Only TryGoOfflineException is turned into this message; any other exception from
                // CheckHealth leaves the handler.
                UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredWhileSendingTheRequest);
            }
        }
        #endregion

        void AppendGateway(DaldevelGateway gateway)
        {
            // Rows must keep this column order, name then gateway, so that COMBO_BOX_NAME and
            // COMBO_BOX_VALUE read them back correctly.
            storeGateways.AppendValues(gateway.Name, gateway);
        }
    }
}
