/*
 * Hosts a contact settings sub-view inside an asset settings page and relays option changes to it.
 * It registers itself as a dispatcher with OptionChangeManager while it exists and forwards
 * signals from other senders to the embedded ContactSettingsView. OptionChanged records three
 * toggles, and those toggles decide which parts of the contact SaveInConnection writes. The
 * embedded view does the actual saving.
 */
using System;
using Client.Interfaces;
using Client.Views.Connections.ContactSettings;
using Client.Views.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data.Bll;
using Daldevel.RemoteDesktopManager.Data.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Action = System.Action;

namespace Client.Views.Connections.AssetSettings
{
    public class ConnectionAssetSettingsContactView : BaseConnectionSettingsView, IOptionChangeAware, IOptionChangeDispatcher
    {
        #region Fields

        [Builder.Object] readonly Box boxInfoContact;
        ContactSettingsView infoContactView;
        private bool shouldSaveAddressInfo = true;
        private bool shouldSaveCommunicationInfo = true;
        private bool shouldSaveBaseInfo = true;

        #endregion

        #region Constructors

        /// <summary>
        /// The page on the asset settings view's engine.
        /// </summary>
        public ConnectionAssetSettingsContactView(ConnectionEngine engine, Connection connection) : this(connection)
        {
            // The chained constructor runs first and builds the sub-view, so the engine is applied
            // only afterwards. A null engine is not loaded at all.
            if (engine != null)
            {
                this.LoadEngine(engine);
            }
        }

        public ConnectionAssetSettingsContactView(Connection connection) : base(connection, ConnectionEditMode.None)
        {
            OptionChangeManager.RegisterDispatcher(this);
            // Unregistering on Destroyed keeps the manager from dispatching to a widget that no
            // longer exists.
            Destroyed += (sender, args) =>
                {
                    OptionChangeManager.UnregisterDispatcher(this);
                };

            // The sub-view gets this view's connection reference and edit mode, so both pages work
            // on the same connection.
            boxInfoContact.Add(this.infoContactView = new ContactSettingsView(Connection, ConnectionEditMode, true)) ;
        }

        #endregion

        #region Properties

        public bool IsReady { get; set; }

        #endregion

        public void DispatchSignal(object sender, string optionName, object option)
        {
            // A signal that came from the embedded view is not echoed back to it. Other signals
            // reach it only if it implements IOptionChangeAware.
            if(this.infoContactView != sender)
                (infoContactView as IOptionChangeAware)?.OptionChanged(optionName, option);
        }

        public void OptionChanged(string optionName, object option)
        {
            // Each toggle is matched by its option name and must carry a bool. Any other name or
            // value type is ignored and leaves the flag unchanged. All three flags start true, so
            // every part is saved until a toggle clears it.
            if (optionName == "ToggleBaseContactInfo" && option is bool shouldSaveBaseInfo)
            {
                this.shouldSaveBaseInfo = shouldSaveBaseInfo;
            }
            else if (optionName == "ToggleCommunicationInfo" && option is bool  shouldSaveCommunicationInfo)
            {
                this.shouldSaveCommunicationInfo = shouldSaveCommunicationInfo;
            }
            else if (optionName == "ToggleAddressInfo" && option is bool shouldSaveAddressInfo)
            {
                this.shouldSaveAddressInfo = shouldSaveAddressInfo;
            }
        }


        #region Base Class Overrides

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Without a connection or view rights this returns false and writes nothing. Otherwise
            // the three flags choose which contact parts the sub-view writes.
            if (Connection == null || !Engine.Context.CanViewInformations)
            {
                return false;
            }

            return this.infoContactView.SaveInConnection(connectionToSave, this.shouldSaveBaseInfo, this.shouldSaveAddressInfo, this.shouldSaveCommunicationInfo);
        }

        #endregion

        public void SetViewMode()
        {
            this.infoContactView.SetViewOnly();
        }
    }
}
