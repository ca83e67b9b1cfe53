/*
 * Button that, when clicked, asks UIService for a generated port, writes it into a linked
 * PortButton if there is one, and then raises PortSelected with the same value. The constructors
 * resolve the native widgets from a GTK Builder. They give the button a flat relief, an icon and a
 * tooltip, and translate it.
 */
using System;

using Client.Helpers;

using Gdk;

using Gtk;

using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Controls
{
    public class PortGeneratorButton : Button
    {
        public delegate void PortChangedHandler(object sender, int port);

        public event PortChangedHandler PortSelected;

        /// <summary>
        /// The second object is looked up under the name that ConnectionManager.ReplaceLast returns
        /// for this name with "Generator" and an empty string, and it becomes the linked port
        /// button.
        /// </summary>
        public PortGeneratorButton(Builder builder, string buttonGeneratorName)
            : this(builder.GetRawOwnedObject(buttonGeneratorName), builder.GetRawOwnedObject(ConnectionManager.ReplaceLast(buttonGeneratorName, "Generator", string.Empty)))
        {
        }

        public PortGeneratorButton(IntPtr raw, IntPtr rawButPort) : this(raw, new Button(rawButPort))
        {
        }

        public PortGeneratorButton(IntPtr raw, Button butPort = null) : base(raw)
        {
            Relief = ReliefStyle.None;
            Clicked += OnClicked;

            if (butPort != null)
            {
                // The PortButton wraps the same native handle as butPort, so both objects drive
                // one widget.
                PortButton = new PortButton(butPort.OwnedHandle);
            }

            // An existing Image child is kept and only renamed when it still has the name
            // "GtkImage"; any other child is removed and replaced by the small port-generator
            // icon.
            if (Child is Image image)
            {
                if (image.Name == "GtkImage")
                {
                    image.Name = "RibbonPortGeneratorSmall";
                }
            }
            else
            {
                Remove(Child);
                Add(new Image(ImageResources.RibbonPortGeneratorSmall) { Visible = true });
            }

            TooltipText = UIResources.mnuPortGenerator;

            this.Translate();
        }

        public PortButton PortButton { get; set; }

        private void OnClicked(object sender, EventArgs args)
        {
            var port = UIService.GeneratePort();

            // The linked PortButton is updated before PortSelected fires, so handlers already see
            // the new port on it.
            if (PortButton != null)
            {
                PortButton.Port = port;
            }

            PortSelected?.Invoke(this, port);
        }
    }
}
