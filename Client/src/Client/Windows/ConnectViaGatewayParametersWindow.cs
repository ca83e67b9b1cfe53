/*
 * Lets the user pick a gateway and a protocol in a modal dialog, and exposes both choices as
 * properties for the caller to read after it closes. The constructor fills the gateway store from
 * the given array and preselects the first row. Typing in the combo entry or accepting a
 * completion moves the active row. Each gateway change then refreshes whether OK is enabled, and
 * OnOk responds only while a gateway is selected.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows
{
    public class ConnectViaGatewayParametersWindow : BaseModalDialog
    {
        /// <summary>
        /// Column 0 holds the gateway name shown and searched as text; column 1 holds the
        /// DaldevelGateway object. AppendValues below must keep this order.
        /// </summary>
        private const int MODEL_COMBOBOX_NAME = 0;
        private const int MODEL_COMBOBOX_VALUE = 1;

        [Builder.Object] private readonly ComboBox cbGateways;
        [Builder.Object] private readonly ListStore storeGateways;

        [Builder.Object] private readonly ComboBox cbProtocol;
        [Builder.Object] private readonly ListStore storeProtocol;

        [Builder.Object] private readonly Button butOk;

        private readonly DaldevelGateway[] loadedGateways;

        public ConnectViaGatewayParametersWindow(DaldevelGateway[] gateways) : this(gateways, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectViaGatewayParametersWindow(DaldevelGateway[] gateways, Builder builder) : base(builder.GetRawOwnedObject("ConnectViaGatewayParametersWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // A null array is treated as empty, so the store stays empty, nothing is preselected
            // and OK stays disabled.
            loadedGateways = gateways ?? Array.Empty<DaldevelGateway>();

            foreach (var gateway in loadedGateways)
            {
                storeGateways.AppendValues(gateway.Name, gateway);
            }

            if (storeGateways.GetIterFirst(out var iter))
            {
                cbGateways.SetActiveIter(iter);
            }
            
            WidgetUtils.PopulateLocalized(cbProtocol, value => value == BRAROVANApplicationProtocol.RDP, new[] { default(BRAROVANApplicationProtocol) });
        }

        /// <summary>
        /// Null when the combo has no active row or when the row's value column does not hold a
        /// DaldevelGateway.
        /// </summary>
        public DaldevelGateway SelectedGateway => cbGateways.GetActiveIter(out var iter) ? storeGateways.GetValue(iter, MODEL_COMBOBOX_VALUE) as DaldevelGateway: null;
        
        public BRAROVANApplicationProtocol SelectedProtocol => WidgetUtils.GetSelectedValue<BRAROVANApplicationProtocol>(cbProtocol);

        private void SetControlStates()
        {
            butOk.Sensitive = SelectedGateway is not null;
        }

        private void OnGatewayChange(object sender, EventArgs args)
        {
            // When we select a connection in the ComboBox, Gtk triggers a signal to change its 
            // text. But the selected value is not updated. The following line fixes this.
            storeGateways.Foreach((model, _, iter) =>
            {
                // The entry text is matched exactly and case-sensitively against each row's name.
                // The first equal row becomes active and returning true stops the walk, so with
                // duplicate names the earlier gateway wins.
                if (!(model.GetValue(iter, MODEL_COMBOBOX_NAME) is string text))
                    return false;

                if (!text.Equals(cbGateways.Entry.Text))
                    return false;

                cbGateways.SetActiveIter(iter);
                return true;
            });

            SetControlStates();
        }

        private void OnAutoComplete(object sender, MatchSelectedArgs args)
        {
            // The match iterator from the completion is used directly as an iterator of the
            // gateway combo.
            cbGateways.SetActiveIter(args.Iter);
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (SelectedGateway is null)
                return;

            Respond(ResponseType.Ok);
            Hide();
        }

        private void AppendProtocol(string protocol)
        {
            storeProtocol.AppendValues(protocol);
        }

    }
}
