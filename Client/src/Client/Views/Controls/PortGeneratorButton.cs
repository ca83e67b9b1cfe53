/*
 * A flat button fills in a generated port. The Builder constructor also looks up a companion
 * object whose name is buttonGeneratorName passed through ConnectionManager.ReplaceLast with
 * "Generator" and an empty string, and wraps it in a PortButton. On click, UIService.GeneratePort
 * returns a port for the parent engine. The value goes to the linked PortButton, whose setter
 * ignores -1, and is then raised unchanged through PortSelected.
 */
using Client.Helpers;
using Client.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;

namespace Client.Views.Controls
{
    public class PortGeneratorButton : Gtk.Button
    {
        public delegate void PortChangedHandler(object sender, int port);
        public PortGeneratorButton(Builder builder, string buttonGeneratorName) : this(builder.GetRawOwnedObject(buttonGeneratorName), builder.GetRawOwnedObject(ConnectionManager.ReplaceLast(buttonGeneratorName, "Generator", string.Empty)))
        {

        }
        /// <summary>
        /// Constructor
        /// </summary>
        public PortGeneratorButton(IntPtr raw, IntPtr rawButPort): this(raw, new Button(rawButPort))
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PortGeneratorButton(IntPtr raw, Button butPort = null) : base(raw)
        {
            this.Relief = ReliefStyle.None;

            this.Clicked += OnClicked;

            // Without a port button, clicks only raise PortSelected.
            if (butPort != null)
                this.PortButton = new PortButton(butPort.OwnedHandle);

            // A child that is not an image is replaced by the port generator icon. An image that
            // still has the default name GtkImage is renamed instead.
            Gtk.Image image = this.Child as Gtk.Image;

            if (image == null)
            {
                this.Remove(this.Child);
                this.Add(new Gtk.Image(ImageResources.GetSvgSmallImage(SvgNames.PortGenerator, ImagePaletteType.System)) { Visible = true });
            }
            else if (image.Name == "GtkImage")
                image.Name = "RibbonPortGeneratorSmall";

            this.TooltipText = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuPortGenerator;

            WidgetUtils.Translate(this);
        }

        public event PortChangedHandler PortSelected;


        public PortButton PortButton { get; set; }

        /// <summary>
        /// Event: OnClicked
        /// </summary>
        void OnClicked(object sender, EventArgs args)
        {
            var port = UIService.GeneratePort(WidgetUtils.GetParentTouchEngine(this));

            if (this.PortButton != null)
                this.PortButton.Port = port;

            // Raised even when the linked PortButton ignored the value.
            this.PortSelected?.Invoke(this, port);
        }
    }
}
