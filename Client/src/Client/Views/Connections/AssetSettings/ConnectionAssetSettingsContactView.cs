/*
 * Shows the contact section of a connection's asset settings by hosting a ContactSettingsView and
 * relaying option toggles to it. The view registers itself with OptionChangeManager as a
 * dispatcher when built and unregisters when its widget is destroyed. Incoming toggles set three
 * flags, and SaveInConnection passes those flags to the contact view, which decides which parts of
 * the contact data it writes.
 */
using Client.Interfaces;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ContactSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.AssetSettings
{
    public class ConnectionAssetSettingsContactView : BaseConnectionSettingsView, IOptionChangeAware, IOptionChangeDispatcher
    {
        [Gtk.Builder.Object]
        private readonly Gtk.Box boxInfoContact;
        private ContactSettingsView infoContactView;
        /// <summary>
        /// The three save flags start true, so every contact section is saved until a toggle option
        /// turns one off.
        /// </summary>
        private bool shouldSaveAddressInfo = true;
        private bool shouldSaveCommunicationInfo = true;
        private bool shouldSaveBaseInfo = true;

        public ConnectionAssetSettingsContactView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            OptionChangeManager.SignalDispatcherReady(this);
            // Unregistering on Destroyed removes this view from OptionChangeManager once the
            // widget is gone.
            this.Destroyed += (sender, args) =>
            {
                OptionChangeManager.UnregisterDispatcher(this);
            };

            boxInfoContact.Add(infoContactView = new ContactSettingsView(Engine, Connection, ConnectionEditMode, true));
        }

        public bool IsReady { get; set; }

        public void DispatchSignal(object sender, string optionName, object option)
        {
            // Skipping the sender stops a change from echoing back into the contact view that
            // raised it; when the view is not IOptionChangeAware, the call does nothing.
            if (infoContactView != sender)
            {
                (infoContactView as IOptionChangeAware)?.OptionChanged(optionName, option);
            }
        }

        public void OptionChanged(string optionName, object option)
        {   
            switch (optionName)
            {
                case "ToggleBaseContactInfo":
                    // An option that is not a bool, or an unknown option name, leaves the flags
                    // unchanged.
                    if(option is bool bc1)
                        shouldSaveBaseInfo = bc1;
                    break;
                
                case "ToggleCommunicationInfo":
                    if(option is bool cr1)
                        shouldSaveCommunicationInfo = cr1;
                    break;
                
                case "ToggleAddressInfo":
                    if (option is bool ai)
                        shouldSaveAddressInfo = ai;
                    break;
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Unlike the hardware and location views, this one reports failure, not success, when
            // it lacks a connection or view rights.
            if (Connection == null || !Engine.Context.CanViewInformations)
                return false;
            
            return infoContactView.SaveInConnection(connectionToSave, shouldSaveBaseInfo, shouldSaveAddressInfo, shouldSaveCommunicationInfo);
        }

        public void SetViewMode()
        {
            infoContactView.SetViewOnly();
        }
    }
}
