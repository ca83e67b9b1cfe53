/*
 * Shows a port number as its label, or DefaultPortString when the port equals DefaultPort.
 * Clicking opens a port selection dialog and applies its result.
 */
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Controls
{
    public class PortButton : Button
    {
        #region Constructors

        public PortButton(IntPtr raw) : base(raw)
        {
            Clicked += OnClicked;
        }

        #endregion

        #region Properties

        public int DefaultPort { get; set; }

        public string DefaultPortString { get; set; } = UIResources.lblDefault;

        public int Port
        {
            get
            {
                return this.port;
            }

            set
            {
                // -1 is ignored, leaving the port and label unchanged.
                if (value == -1)
                {
                    return;
                }

                this.port = value;
                // With DefaultPort 22, setting 22 shows the default text and setting 2222 shows
                // "2222".
                Label = this.port == DefaultPort ? DefaultPortString : this.port.ToString();
            }
        }

        #endregion

        #region Event handler

        private void OnClicked(object sender, EventArgs args)
        {
            using (var win = new Windows.Select.PortSelectionWindow(this.DefaultPort, this.Port))
            {
                // Any result code other than the ones tested below leaves the port and label as
                // they were.
                var result = win.Run();

                // OK
                if (result == -10)
                {
                    this.port = win.Port;
                    Label = this.port == DefaultPort ? DefaultPortString : this.port.ToString();
                }
                // Default / Cancel
                else if (result == -3 || result == -11)
                {
                    // Takes the dialog's DefaultPort and shows the default text without comparing
                    // the port to this button's DefaultPort.
                    this.port = win.DefaultPort;
                    Label = DefaultPortString;
                }
            }
        }

        #endregion

        private int port = 0;
    }
}
