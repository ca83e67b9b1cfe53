/*
 * Shows the source and destination of one port forward in a GTK box built from the builder layout.
 * The private constructor connects the widget fields, translates the texts, sets the mode label
 * and fills the entries from its arguments. When the destination is empty, both destination
 * widgets pairs are hidden.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Embedded
{
    public class EmbeddedPortForwardSettingsView : Box
    {
        #region Variables

        [Builder.Object]
        private readonly Entry txtSource = null;
        [Builder.Object]
        private readonly Entry txtDestination = null;
        [Builder.Object]
        private readonly Entry txtSourcePort = null;
        [Builder.Object]
        private readonly Entry txtDestinationPort = null;
        [Builder.Object]
        private readonly Label lblRemoteOrLocal = null;
        [Builder.Object]
        private readonly Label lblSource = null;
        [Builder.Object]
        private readonly Label lblDestination = null;
        [Builder.Object]
        private readonly Label lblSourcePort = null;
        [Builder.Object]
        private readonly Label lblDestinationPort = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a fresh builder for the private constructor.
        /// </summary>
        public EmbeddedPortForwardSettingsView(PortForwardMode? mode, string source, int sourcePort, string destination, int destinationPort) : this(mode, source, sourcePort, destination, destinationPort, BuilderHelper.CreateBuilder()) { }

        private EmbeddedPortForwardSettingsView(PortForwardMode? mode, string source, int sourcePort, string destination, int destinationPort, Builder builder) : base(builder.GetRawOwnedObject("EmbeddedPortForwardSettingsView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            // Local is the default label, kept when the mode has none of the three handled values.
            lblRemoteOrLocal.Text = UIResources.lblLocalPortForward;

            if (mode.HasValue)
            {
                switch (mode.Value)
                {
                    case PortForwardMode.Local:
                        lblRemoteOrLocal.Text = UIResources.lblLocalPortForward;
                        break;
                    case PortForwardMode.Remote:
                        lblRemoteOrLocal.Text = UIResources.lblRemotePortForward;
                        break;
                    case PortForwardMode.Dynamic:
                        lblRemoteOrLocal.Text = UIResources.lblDynamicPortForward;
                        break;
                }
            }
            else
            {
                // A null mode hides the mode label entirely.
                lblRemoteOrLocal.Visible = false;
            }

            // A null or empty source is shown as "localhost".
            txtSource.Text = !string.IsNullOrEmpty(source) ? source : "localhost";
            // Ports are shown as plain integer text; 0 appears as "0".
            txtSourcePort.Text = sourcePort.ToString();
            txtDestination.Text = destination;
            txtDestinationPort.Text = destinationPort.ToString();

            // Visibility of the destination label, entry, port label and port entry depends only
            // on whether the destination text is empty.
            bool isVisible = !String.IsNullOrEmpty(txtDestination.Text);

            lblDestination.Visible = isVisible;
            txtDestination.Visible = isVisible;
            lblDestinationPort.Visible = isVisible;
            txtDestinationPort.Visible = isVisible;
        }
        #endregion
    }
}
