using Client.Controls;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Modal dialog for connecting to a target through a BRAROVAN gateway.
    /// </summary>
    public class ConnectViaGatewayParametersWindow : BaseModalDialog
    {
        /// <summary>
        /// Column 0 of storeGateways holds the display name and column 1 the DaldevelGateway
        /// object, matching the order of AppendValues below.
        /// </summary>
        const int MODEL_COMBOBOX_NAME = 0;
        const int MODEL_COMBOBOX_VALUE = 1;

#pragma warning disable CS0649,CS0169

        [Builder.Object] private readonly ComboBox cbGateways;
        [Builder.Object] private readonly ListStore storeGateways;
        [Builder.Object] private readonly ComboBox cbProtocol;
        [Builder.Object] private readonly ListStore storeProtocol;
        [Builder.Object] private readonly Button butOk;

#pragma warning restore CS0649,CS0169

        private readonly DaldevelGateway[] loadedGateways;

        public ConnectViaGatewayParametersWindow(
            DaldevelGateway[] gateways) : this(gateways, CreateFromBuilder())
        {
        }

        private ConnectViaGatewayParametersWindow(
            DaldevelGateway[] gateways,
            Builder builder) : base(builder.GetRawOwnedObject(
                "ConnectViaGatewayParametersWindow"))
        {
            builder.Autoconnect(this);
            builder.Translate(this);

            // A null array is treated as no gateways, which leaves the combo empty and OK
            // disabled.
            loadedGateways = gateways ?? Array.Empty<DaldevelGateway>();

            foreach (DaldevelGateway gw in loadedGateways)
            {
                storeGateways.AppendValues(gw.Name, gw);
            }

            // Preselect the first gateway so OK can be used without touching the combo; with no
            // gateways nothing is selected.
            if (storeGateways.GetIterFirst(out TreeIter iter))
            {
                cbGateways.SetActiveIter(iter);
            }

            // Sessions is preselected; the default enum value is passed as the list of values to
            // leave out of the combo.
            WidgetUtils.PopulateLocalized<BRAROVANApplicationProtocol>(
                cbProtocol,
                value => value == BRAROVANApplicationProtocol.Sessions,
                [default(BRAROVANApplicationProtocol)]);
        }

        /// <summary>
        /// Gets the user-selected protocol from the ComboBox.
        /// </summary>
        public BRAROVANApplicationProtocol SelectedProtocol =>
            cbProtocol.GetSelectedValue<BRAROVANApplicationProtocol>();

        /// <summary>
        /// Gets the user-selected DaldevelGateway.
        /// </summary>
        public DaldevelGateway SelectedGateway
        {
            get
            {
                // Returns null when nothing is active, for example when the typed text matches no
                // gateway name.
                if (!cbGateways.GetActiveIter(out TreeIter iter))
                {
                    return null;
                }

                return storeGateways.GetValue(iter, MODEL_COMBOBOX_VALUE) as DaldevelGateway;
            }
        }

        /// <summary>
        /// Configures the UI controls according to the state of the
        /// dialog.
        /// </summary>
        private void SetControlStates()
        {
            // OK stays disabled until a gateway is actually selected, not merely typed.
            butOk.Sensitive = SelectedGateway != null;
        }

        /// <summary>
        /// Attempts to select an entry from the combo box which
        /// matches the gateway name.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnGatewayChange(object sender, EventArgs args)
        {
            // Typed text only counts when it equals a stored name exactly (case-sensitive); the
            // first match is selected and returning true stops the walk.
            storeGateways.Foreach(
                (model, _, iter) =>
                {
                    if (model.GetValue(iter, MODEL_COMBOBOX_NAME) is not string name)
                    {
                        return false;
                    }

                    if (!name.Equals(cbGateways.Entry.Text))
                    {
                        return false;
                    }

                    cbGateways.SetActiveIter(iter);
                    return true;
                });

            SetControlStates();
        }

        /// <summary>
        /// Attempts to select an entry from the combo box matching the gateway
        /// name.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnAutoComplete(object sender, MatchSelectedArgs args)
        {
            cbGateways.SetActiveIter(args.Iter);
        }


        /// <summary>
        /// Closes the modal dialog when the user chooses an action.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="args">Event arguments.</param>
        private void OnOk(object sender, EventArgs args)
        {
            // Guards against activation while no gateway is selected, in case OK was triggered
            // despite being insensitive.
            if (SelectedGateway is null)
            {
                return;
            }

            // Respond is sent before hiding so the caller's Run returns Ok.
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
