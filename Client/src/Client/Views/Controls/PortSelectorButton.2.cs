/*
 * Box holding a port button whose label reads lblDefault when the chosen port equals the default,
 * and the number otherwise. Every change to Port or DefaultPort rewrites that label. Ports come
 * either from a PortSelectionWindow dialog or from UIManager.GeneratePort.
 */
using System;

using Client.Helpers;
using Client.Windows.Select;

using Gtk;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls
{
    public class PortSelectorButton : Box
    {
        private int defaultPort;

        private int port;

        [Builder.Object]
        private readonly Button butPort;

        [Builder.Object]
        private readonly Label lblName;

        public PortSelectorButton(int defaultPort) : this(defaultPort, BuilderHelper.CreateBuilder())
        {
        }

        private PortSelectorButton(int defaultPort, Builder builder) : base(builder.GetRawOwnedObject(nameof(PortSelectorButton)))
        {
            // Autoconnect must run first: it fills the [Builder.Object] fields, including butPort,
            // which the Port setter below writes through RefreshLabel.
            builder.Autoconnect(this);
            this.Translate();

            // The field is set directly rather than through DefaultPort, so the label is written
            // once, by the Port setter on the next line.
            this.defaultPort = defaultPort;

            Port = defaultPort;
        }

        public int DefaultPort
        {
            get => defaultPort;
            set
            {
                defaultPort = value;
                RefreshLabel();
            }
        }

        public bool IsDefaultPortSelected => Port == DefaultPort;

        public int Port
        {
            get => port;
            set
            {
                port = value;
                RefreshLabel();
            }
        }

        private void OnButPort(object sender, EventArgs args)
        {
            using PortSelectionWindow portSelectionWindow = new PortSelectionWindow(defaultPort, Port);

            ResponseType result = (ResponseType)portSelectionWindow.Run();

            if (result == ResponseType.Cancel)
            {
                return;
            }

            // Apply takes the port picked in the dialog; any response other than Cancel or Apply
            // resets Port to the dialog's DefaultPort.
            Port = result == ResponseType.Apply ? portSelectionWindow.Port : portSelectionWindow.DefaultPort;
        }

        private void OnButPortGenerator(object sender, EventArgs args)
        {
            int port = UIManager.GeneratePort(new[] { Port });
            // A result of -1 keeps the current port.
            Port = port == -1 ? Port : port;
        }

        private void RefreshLabel()
        {
            // Example: with default 3389, Port 3389 shows lblDefault and Port 5000 shows "5000".
            butPort.Label = port == defaultPort ? UIResources.lblDefault : port.ToString();
        }
    }
}
