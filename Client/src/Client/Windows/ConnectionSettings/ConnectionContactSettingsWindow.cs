/*
 * Specializes the shared connection settings window for contact entries. The base window receives
 * Normal override mode and false for the three default-account flags. The general page is a
 * contact view built with the entry's group, and the type list comes from the contact type
 * manager. A type change is handled by the base window first and then relayed through the option
 * change manager.
 */
using Client.Utils;
using Client.Views.Connections;
using interfaces = Client.Interfaces;
using Client.Views.Connections.ContactSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Client.Windows.ConnectionSettings
{
    public sealed class ConnectionContactSettingsWindow : BaseConnectionSettingsWindow
    {
        public ConnectionContactSettingsWindow(ConnectionEngine engine, Connection connection, IConnectionTypeDescriptor typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode, Daldevel.RemoteDesktopManager.ConnectionEditMethod connectionEditMethod, bool isNew, bool showGeneral = true, bool canChangeType = false)
            : base(engine, connection, typeDescriptor, Daldevel.RemoteDesktopManager.ConnectionOverrideMode.Normal, connectionEditMode, connectionEditMethod, isNew, showGeneral, canChangeType, false, false, false)
        {

        }

        protected override BaseGeneralSettingsView GetGeneralSettings()
        {
            return new ContactGeneralSettingsView(Engine, Connection, this.ConnectionEditMode,
                Connection.Group);
        }

        protected override IConnectionTypeDescriptor[] GetDescriptors()
        {
            return ContactTypeManager.Descriptors;
        }

        protected override void TypeSelectionFormOnSelectedChanged(object sender, EventArgs args)
        {
            base.TypeSelectionFormOnSelectedChanged(sender, args);
            // The sender is cast to ContactTypeDescriptor, so a selection event raised by any
            // other sender type throws InvalidCastException here, after the base handler has
            // already run.
            OptionChangeManager.SignalChanges(sender, "SelectedTypeChanged", (ContactTypeDescriptor)sender);
        }
    }
}
