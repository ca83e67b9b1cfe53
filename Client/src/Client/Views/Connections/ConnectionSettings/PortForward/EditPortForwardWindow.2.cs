/*
 * Edits one port forward in a modal dialog. The constructors copy an existing entry, or nothing
 * for a new one, into the widgets, and reading PortForward writes the widget values back into that
 * entry and returns it. OnOk checks the source, the destination and uniqueness against
 * PortForwardList before it responds Ok, so callers should read PortForward only after Run returns
 * Ok. SetControlStates ties the destination widgets to the selected mode: Dynamic disables them,
 * and the getter then stores an empty destination and port 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Commands;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    using PortForward = Daldevel.RemoteDesktopManager.Business.PortForward;

    public partial class EditPortForwardWindow : Windows.BaseModalDialog
    {
        [UI] private readonly ComboBox cbMode = null;
        [UI] private readonly Entry txtDescription = null;
        [UI] private readonly Entry txtDestination = null;
        [UI] private readonly Entry txtSource = null;
        [UI] private readonly ListStore storeMode = null;
        [UI] private readonly ListStore storeSource = null;
        [UI] private readonly SpinButton sbDestinationPort = null;
        [UI] private readonly SpinButton sbSourcePort = null;
        /// <summary>
        /// When true, IsDuplicate leaves out the list entry with the same ID as the edited one, so
        /// saving an unchanged entry does not match itself.
        /// </summary>
        private readonly bool editMode;

        /// <summary>
        /// Null when creating, in which case the PortForward getter creates it on first read. When
        /// editing, it is the caller's object, and the getter updates it in place.
        /// </summary>
        private PortForward portForward;

        public EditPortForwardWindow(bool isEdit, PortForward[] portForwardList, PortForward portForward)
            : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/PortForward/EditPortForwardWindow.cs")
        {
            this.editMode = isEdit;
            
            PortForwardList = portForwardList;
            this.portForward = portForward;
            
            LoadPortForward();
            SetControlStates();
        }

        public EditPortForwardWindow(bool isEdit, PortForward[] portForwardList)
            : base("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/PortForward/EditPortForwardWindow.cs")
        {
            this.editMode = isEdit;
            PortForwardList = portForwardList;
            
            LoadPortForward();
            SetControlStates();
        }

        public PortForward[] PortForwardList { get; set; }

        public PortForward PortForward
        {
            get
            {
                    // Each read writes the current widget values into this same object, so
                    // repeated reads return one instance that reflects the latest UI state. A new
                    // entry gets its GUID ID only on the first read.
                    portForward ??= new PortForward();
                  
                    if (string.IsNullOrEmpty(portForward.ID))
                        portForward.ID = Guid.NewGuid().ToString();
                  
                    portForward.Mode = cbMode.GetSelectedValue<PortForwardMode>(-1);
                    portForward.Source = txtSource.Text;
                    portForward.SourcePort = sbSourcePort.ValueAsInt;

                    // A Dynamic forward has no destination, so it is stored as empty with port 0,
                    // whatever the disabled widgets still hold.
                    if (portForward.Mode != PortForwardMode.Dynamic)
                    {
                        portForward.DestinationPort = sbDestinationPort.ValueAsInt;
                        portForward.Destination = txtDestination.Text;
                    }
                    else
                    {
                        portForward.DestinationPort = 0;
                        portForward.Destination = string.Empty;
                    }

                    // A description made only of whitespace is stored as an empty string.
                    portForward.Description =
                        string.IsNullOrWhiteSpace(txtDescription.Text) ? string.Empty : txtDescription.Text;
                
                return portForward;
            }
        }

        private bool IsDuplicate()
        {
            var portForward = PortForward;
            var list = new List<PortForward>(); 
            list.AddRange(PortForwardList);

            // Only the first entry with the same ID is removed. If none matches, FirstOrDefault
            // gives null and Remove changes nothing.
            if (editMode)
                list.Remove(list.FirstOrDefault(pf => pf.ID == portForward.ID));
            
            foreach (var item in list)
            {
                if(portForward.Mode == item.Mode &&
                   portForward.Source == item.Source &&
                   portForward.SourcePort == item.SourcePort &&
                   portForward.Destination == item.Destination &&
                   portForward.DestinationPort == item.DestinationPort)
                    return true;
                
            }

            return false;
        }
        
        private void LoadPortForward()
        {
            if (this.portForward != null)
            {
                // An empty source falls back to the loopback address. For a new entry the text
                // fields keep the values set in the builder file.
                txtSource.Text = !string.IsNullOrEmpty(this.portForward.Source) ? this.portForward.Source : "127.0.0.1";
                sbSourcePort.Value = this.portForward.SourcePort;
                sbDestinationPort.Value = this.portForward.DestinationPort;
                txtDestination.Text = this.portForward.Destination;
                txtDescription.Text = this.portForward.Description;
            }

            // The mode combo is filled after the fields, and SetControlStates runs after it so
            // that widget sensitivity follows the mode that was selected.
            cbMode.PopulateLocalized<PortForwardMode>(IsSelectedMode);
            
            SetControlStates();
        }

        // The mode of the edited port forward is selected (the first mode for a new one).
        private bool IsSelectedMode(PortForwardMode mode) => this.portForward != null && mode == this.portForward.Mode;

        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtSource.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheSourceCannotBeEmpty);
                return;
            }

            // The destination is required only while its entry is sensitive, that is, when the
            // mode is not Dynamic.
            if (string.IsNullOrEmpty(txtDestination.Text) && txtDestination.Sensitive)
            {
                UIManager.ShowErrorMessage(MsgResources.TheDestinationCannotBeEmpty);
                return;
            }

            // IsDuplicate reads PortForward, so the entry already holds the widget values when
            // this check runs.
            if(IsDuplicate())
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveThisPortForwardIsAlreadyInUse);
                return;
            }
            
            // Respond makes Run return Ok to the caller, and Hide then closes the dialog.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void SetControlStates()
        {
            // Reads the selected mode to decide whether the destination widgets can be edited.
            var mode = cbMode.GetSelectedValue<PortForwardMode>(-1);

            txtDestination.Sensitive = mode != PortForwardMode.Dynamic;
            sbDestinationPort.Sensitive = mode != PortForwardMode.Dynamic;
        }

        /// <summary>
        /// Signal-handler form that re-applies the control states.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

    }
}
