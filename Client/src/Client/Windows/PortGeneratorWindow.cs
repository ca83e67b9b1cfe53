/*
 * Lets the user generate a batch of random port numbers and pick one, either by accepting the
 * dialog or by copying it to the clipboard. OnGenerate fills the flow box with one label per port
 * and selects the first one. The selection handler enables the select and copy buttons, and
 * SelectedPort reads the number back from the selected label. Ports given to the constructor are
 * passed along as an extra exclusion list each time ports are generated.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class PortGeneratorWindow : BaseModalDialog
    {
        [Builder.ObjectAttribute] readonly Button btnClipboard;
        [Builder.ObjectAttribute] readonly Button btnSelect;
        [Builder.ObjectAttribute] readonly Image imgKnownPorts;
        [Builder.ObjectAttribute] readonly Image imgRegisteredPorts;
        [Builder.ObjectAttribute] readonly CheckButton chkBoundaries;
        [Builder.ObjectAttribute] readonly CheckButton chkIncludeWellKnownPorts;
        [Builder.ObjectAttribute] readonly CheckButton chkIncludeRegisteredPorts;
        [Builder.ObjectAttribute] readonly CheckButton chkIncludePortsUsedByOthersSessions;
        [Builder.ObjectAttribute] readonly FlowBox fbPorts;
        [Builder.ObjectAttribute] readonly Image imgPortGenerator;
        [Builder.ObjectAttribute] readonly SpinButton sbMin;
        [Builder.ObjectAttribute] readonly SpinButton sbMax;
        [Builder.ObjectAttribute] readonly SizeGroup sizeGroupBoundaries;
        
        /// <summary>
        /// Ports to keep out of the generated list. This is null when the caller passes none, and
        /// it is handed to PortManager unchanged.
        /// </summary>
        readonly int[] excludedPorts;

        /// <summary>
        /// The private constructor runs first and binds the widgets; this body then stores the
        /// exclusions.
        /// </summary>
        public PortGeneratorWindow(int[] excludedPorts = null) : this(BuilderHelper.CreateBuilder())
        {
            this.excludedPorts = excludedPorts;
        }
        
        /// <summary>
        /// Wraps the builder object named after this class, binds the [Builder.Object] fields and
        /// the handlers with Autoconnect, then translates the window's text.
        /// </summary>
        private PortGeneratorWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(PortGeneratorWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
        }

        /// <summary>
        /// Returns the number shown in the first selected child, or -1 when nothing is selected or
        /// that child is not a label. As a side effect it enables the select and copy buttons only
        /// when the label parses; if parsing fails, the buttons are disabled and 0 is returned.
        /// </summary>
        public int SelectedPort
        {
            get
            {
                if (fbPorts.SelectedChildren.Length > 0 && fbPorts.SelectedChildren[0].Child is Label label)
                {
                    btnSelect.Sensitive = btnClipboard.Sensitive = int.TryParse(label.Text, out int selectedPort);
                    return selectedPort;
                }

                return -1;
            }
        }

        /// <summary>
        /// Enables or disables every widget in the boundaries size group together with the
        /// checkbox, so the grouped widgets can be edited only while limits apply.
        /// </summary>
        void OnBoundariesToggle(object sender, EventArgs args)
        {
            foreach (Widget sizeGroupWidget in sizeGroupBoundaries.Widgets)
            {
                sizeGroupWidget.Sensitive = chkBoundaries.Active;
            }
        }

        void OnButtonPressed(object sender, ButtonPressEventArgs args)
        {
            // A double click on the port list accepts the dialog, the same as the select button.
            if (args.Event.Type == Gdk.EventType.TwoButtonPress)
            {
                OnSelect(this, EventArgs.Empty);
            }
        }

        void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
        }

        void OnCopyToClipboard(object sender, EventArgs args)
        {
            // Copies the selected number as text; with no selection this copies "-1".
            ClipboardManager.SetText(SelectedPort.ToString());
        }

        void OnGenerate(object sender, EventArgs args)
        {
            // Clears the previous batch so each press shows only the new ports.
            foreach (Widget widget in fbPorts.Children)
            {
                fbPorts.Remove(widget);
            }

            // Without custom boundaries the full range 0 to 65535 is used; with them, for example
            // min 5000 and max 6000, only that range is passed on.
            int minPort = 0;
            int maxPort = 65535;

            if (chkBoundaries.Active)
            {
                minPort = sbMin.ValueAsInt;
                maxPort = sbMax.ValueAsInt;
            }

            // Each include checkbox is inverted into an exclude flag, so an unchecked well-known
            // box means well-known ports are left out.
            int[] randomPorts = PortManager.RandomPorts(minPort, maxPort, !chkIncludeWellKnownPorts.Active, !chkIncludeRegisteredPorts.Active, !chkIncludePortsUsedByOthersSessions.Active, excludedPorts);

            // On an empty result the user is told, and the list stays cleared.
            if (randomPorts.IsEmpty())
            {
                UIManager.ShowMessage(MsgResources.NoPortFound);
                return;
            }

            foreach (int port in randomPorts)
            {
                FlowBoxChild flowBoxChild = new FlowBoxChild();
                flowBoxChild.Add(new Label(port.ToString()));
                flowBoxChild.ShowAll();
                fbPorts.Add(flowBoxChild);
            }
            
            // Selecting the first port gives a ready choice for select, copy or double click.
            if (fbPorts.Children.Length > 0)
                fbPorts.SelectChild(fbPorts.Children[0] as FlowBoxChild);
        }

        void OnHelpRegisteredPorts(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser("http://en.wikipedia.org/wiki/List_of_TCP_and_UDP_port_numbers#Registered_ports");
        }

        void OnHelpKnownPorts(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser("http://en.wikipedia.org/wiki/List_of_TCP_and_UDP_port_numbers#Well-known_ports");
        }


        void OnSelect(object sender, EventArgs args)
        {
            Respond(ResponseType.Accept);
        }

        void OnSelectedChildrenChanged(object sender, EventArgs args)
        {
            // The buttons follow the selection, but SelectedPort may disable them again later if
            // the selected label does not parse.
            btnSelect.Sensitive = btnClipboard.Sensitive = fbPorts.SelectedChildren.Length > 0;
        }
    }
}
