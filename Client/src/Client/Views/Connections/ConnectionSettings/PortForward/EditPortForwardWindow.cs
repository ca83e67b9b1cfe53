/*
 * Modal dialog that edits one port forward. The constructors copy an existing entry (if any) into
 * the widgets, fill the mode combo and set which destination controls are enabled. When OK is
 * clicked, OnOk checks the text fields and then calls IsDuplicate, which reads the PortForward
 * property. That getter writes the current widget values back into the entry object, creating the
 * object and a GUID ID if needed. Only when every check passes does the dialog respond Ok and
 * hide, and the caller then reads PortForward again to get the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.PortForward
{
    public partial class EditPortForwardWindow : BaseModalDialog
    {
        /// <summary>
        /// When true, IsDuplicate drops the list entry whose ID matches the edited entry, so an
        /// entry is not reported as a duplicate of itself.
        /// </summary>
        private readonly bool editMode;

        [Builder.Object] private readonly ComboBox cbMode;
        [Builder.Object] private readonly Entry txtDescription;
        [Builder.Object] private readonly Entry txtDestination;
        [Builder.Object] private readonly Entry txtSource;
        [Builder.Object] private readonly ListStore storeMode;
        [Builder.Object] private readonly ListStore storeSource;
        [Builder.Object] private readonly SpinButton sbDestinationPort;
        [Builder.Object] private readonly SpinButton sbSourcePort;


        /// <summary>
        /// Entry being edited; null when the dialog was opened without one, in which case the
        /// PortForward getter creates it on first read.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.PortForward portForward;

        public EditPortForwardWindow(bool isEdit, Daldevel.RemoteDesktopManager.Business.PortForward[] portForwardList, 
            Daldevel.RemoteDesktopManager.Business.PortForward portForward)
        {
            this.editMode = isEdit;
            PortForwardList = portForwardList;
            this.portForward = portForward;
            this.LoadPortForward();
            
            SetControlStates();
        }

        public EditPortForwardWindow(bool isEdit, Daldevel.RemoteDesktopManager.Business.PortForward[] portForwardList)
        {
            this.editMode = isEdit;
            PortForwardList = portForwardList;
            // portForward is still null here, so only the mode combo is filled and the entry
            // widgets keep whatever values they already hold.
            LoadPortForward();
            
            SetControlStates();
        }

        /// <summary>
        /// Entries that IsDuplicate compares against; it copies them into a new list, so this array
        /// itself is not changed.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.PortForward[] PortForwardList { get; set; }

        /// <summary>
        /// Each read copies the current widget values into the same entry object and returns it, so
        /// an object passed in by the caller is updated in place.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.PortForward PortForward
        {
            get
            {
                if (this.portForward == null)
                {
                    this.portForward = new Daldevel.RemoteDesktopManager.Business.PortForward();
                }
                // A missing ID gets a new GUID string, which later reads keep because the ID is
                // then non-empty.
                if (string.IsNullOrEmpty(this.portForward.ID))
                {
                    this.portForward.ID = Guid.NewGuid().ToString();
                }

                this.portForward.Mode = this.cbMode.GetSelectedValue<PortForwardMode>();
                this.portForward.Source = this.txtSource.Text;
                this.portForward.SourcePort = this.sbSourcePort.ValueAsInt;
                // Dynamic forwarding has no fixed destination, so the entry stores port 0 and an
                // empty host, whatever the disabled fields still contain.
                if (this.portForward.Mode != PortForwardMode.DynamicForwarding)
                {
                    this.portForward.DestinationPort = this.sbDestinationPort.ValueAsInt;
                    this.portForward.Destination = this.txtDestination.Text;
                }
                else
                {
                    this.portForward.DestinationPort = 0;
                    this.portForward.Destination = string.Empty;
                }
                // Descriptions that are empty or only whitespace are stored as an empty string.
                this.portForward.Description = (string.IsNullOrWhiteSpace(this.txtDescription.Text) ? string.Empty : this.txtDescription.Text);
                return this.portForward;
            }
        }

        private bool IsDuplicate()
        {
            // Reading the property first syncs the entry with the widgets before the comparison.
            Daldevel.RemoteDesktopManager.Business.PortForward portForward = this.PortForward;
            List<Daldevel.RemoteDesktopManager.Business.PortForward> list = new List<Daldevel.RemoteDesktopManager.Business.PortForward>();
            list.AddRange(this.PortForwardList);
            if (this.editMode)
            {
                // If no entry shares the ID, FirstOrDefault yields null and nothing is removed.
                list.Remove(list.FirstOrDefault((Daldevel.RemoteDesktopManager.Business.PortForward pf) => pf.ID == this.portForward.ID));
            }
            foreach (Daldevel.RemoteDesktopManager.Business.PortForward portForward2 in list)
            {
                if (portForward.Mode == portForward2.Mode && portForward.Source == portForward2.Source && portForward.SourcePort == portForward2.SourcePort && portForward.Destination == portForward2.Destination && portForward.DestinationPort == portForward2.DestinationPort)
                {
                    return true;
                }
            }
            return false;
        }

        private void LoadPortForward()
        {
            if (this.portForward != null)
            {
                // An empty source is shown as the loopback address 127.0.0.1.
                this.txtSource.Text = (!string.IsNullOrEmpty(this.portForward.Source) ? this.portForward.Source : "127.0.0.1");
                this.sbSourcePort.Value = (double) this.portForward.SourcePort;
                this.sbDestinationPort.Value = (double) this.portForward.DestinationPort;
                this.txtDestination.Text = this.portForward.Destination;
                this.txtDescription.Text = this.portForward.Description;
            }
            // The mode combo is filled after the fields, and SetControlStates then runs with the
            // mode the combo selected.
            this.cbMode.PopulateLocalized<PortForwardMode>(IsSelectedMode);
            SetControlStates();
        }
        
        private void OnOk(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtSource.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheSourceCannotBeEmpty);
                return;
            }
            // The destination is required only while its entry is enabled, that is, for any mode
            // other than dynamic forwarding.
            if (string.IsNullOrEmpty(this.txtDestination.Text) && this.txtDestination.Sensitive)
            {
                UIManager.ShowErrorMessage(MsgResources.TheDestinationCannotBeEmpty);
                return;
            }
            if (this.IsDuplicate())
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveThisPortForwardIsAlreadyInUse);
                return;
            }

            // Respond ends the caller's Run with Ok; when any check fails the dialog stays open
            // instead.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void SetControlStates()
        {
            PortForwardMode mode = cbMode.GetSelectedValue<PortForwardMode>();
            // Both destination controls are disabled for dynamic forwarding and enabled for every
            // other mode.
            this.txtDestination.Sensitive = (mode != PortForwardMode.DynamicForwarding);
            this.sbDestinationPort.Sensitive = (mode != PortForwardMode.DynamicForwarding);
        }
        
        /// <summary>
        /// Event-handler overload that forwards to SetControlStates.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
