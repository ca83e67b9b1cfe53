/*
 * A Builder-loaded box holds a port button whose label shows the current port, or the localized
 * default text when the port equals DefaultPort. Setting Port or DefaultPort always refreshes the
 * label. OnButPort picks a port through PortSelectionWindow, and OnButPortGenerator asks
 * UIManager.GeneratePort for a new one.
 */
using Client.Windows.Select;
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Controls
{
    public partial class PortSelectorButton : Box
    {
        [Builder.Object]
        private readonly Button butPort;
        [Builder.Object]
        private readonly Label lblName;

        int port;
        public PortSelectorButton(int defaultPort) : this(defaultPort, BuilderHelper.CreateBuilder())
        {
        }

        PortSelectorButton(int defaultPort, Builder builder) : base(builder.GetRawOwnedObject("PortSelectorButton"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The field is set before Port so the label refresh compares against the new default.
            this.defaultPort = defaultPort;
            this.Port = defaultPort;
        }

        private int defaultPort;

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
            get => this.port;
            set {
                this.port = value;
                this.RefreshLabel();
            }
        }

        private void OnButPort(object sender, EventArgs args)
        {
            using var portSelectionWindow = new PortSelectionWindow(this.defaultPort, this.Port);
            var response = (ResponseType)portSelectionWindow.Run();
            
            // Cancel keeps the port. Apply takes the chosen port, and every other response,
            // including Accept, resets the port to the window's DefaultPort.
            if (response == ResponseType.Cancel)
                return;
            
            this.Port = response == ResponseType.Apply ? portSelectionWindow.Port : portSelectionWindow.DefaultPort;
        }

        private void OnButPortGenerator(object sender, EventArgs args)
        {
            // The current port is passed in the array to GeneratePort; a result of -1 keeps the
            // current port.
            var port = UIManager.GeneratePort(null, new int[] { this.Port });
            this.Port = port == -1 ? this.Port : port;
        }

        void RefreshLabel()
        {
            this.butPort.Label = this.port == defaultPort ? UIResources.lblDefault : this.port.ToString();
        }
    }
}
