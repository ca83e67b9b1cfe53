/*
 * A button's label shows a port number, or DefaultPortString when the port equals DefaultPort.
 * Clicking opens PortSelectionWindow with the default and current port. Apply takes the chosen
 * port, Accept resets to the window's default port, and any other response leaves the port as it
 * was.
 */
using Client.Utils;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Views.Controls
{
    public class PortButton : Gtk.Button
    {
        private int port;

        public PortButton(IntPtr raw) : base(raw)
        {
            this.Clicked += OnClicked;
        }

        public int DefaultPort { get; set; }

        public int Port
        {
            get => this.port;
            set
            {
                // A value of -1 is ignored, leaving the port and the label unchanged.
                if (value == -1)
                    return;

                this.port = value;
                this.Label = this.port == this.DefaultPort ? this.DefaultPortString : this.port.ToString();
            }
        }

        public string DefaultPortString { get; set; } = UIResources.lblDefault;

        private void OnClicked(object sender, EventArgs args)
        {
            using (var dialog = new PortSelectionWindow(this.DefaultPort, this.Port))
            {
                var ret = dialog.Run();

                switch (ret)
                {
                    case (int)ResponseType.Apply:
                        // Sets the field directly, so the -1 check in the Port setter does not
                        // apply on this path.
                        this.port = dialog.Port;
                        this.Label = this.port == this.DefaultPort ? this.DefaultPortString : this.port.ToString();
                        break;
                    case (int)ResponseType.Accept:
                        this.port = dialog.DefaultPort;
                        this.Label = this.DefaultPortString;
                        break;
                }
            }
        }
    }
}
