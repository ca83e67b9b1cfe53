/*
 * Batch-edit page for asset information that places seven asset sub-views as notebook tabs. Each
 * tab is enabled by one or more override check boxes. The view registers itself with
 * OptionChangeManager as a dispatcher and unregisters when destroyed. OnOverrideToggle sends named
 * contact and purchase section flags through that manager. DispatchSignal forwards a named option
 * to every tab implementing IOptionChangeAware other than the sender. SaveInConnection asks each
 * tab implementing IConnectionSettingPage to save, in tab order, and stops at the first failure.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Connections;
using Client.Views.Connections.AssetSettings;
using Gtk;

namespace Client.Views.BatchEditViews
{
    public class BatchEditConnectionAssetSettingsView : BaseConnectionSettingsView, IOptionChangeDispatcher
    {
        [Builder.Object] private readonly CheckButton chkOverrideGeneral;
        [Builder.Object] private readonly CheckButton chkOverrideNetwork;
        [Builder.Object] private readonly CheckButton chkOverrideContactAddress;
        [Builder.Object] private readonly CheckButton chkOverrideContactBase;
        [Builder.Object] private readonly CheckButton chkOverrideContactCommunication;
        [Builder.Object] private readonly CheckButton chkOverrideHardware;
        [Builder.Object] private readonly CheckButton chkOverrideNotes;
        [Builder.Object] private readonly CheckButton chkOverridePurchase;
        [Builder.Object] private readonly CheckButton chkOverrideSoftware;
        [Builder.Object] private readonly CheckButton chkOverrideWarranty;
        [Builder.Object] private readonly Notebook notebook;

        [Builder.Object] private readonly SizeGroup sgContact;

        /// <summary>
        /// References are kept so OnOverrideToggle can set each tab's Sensitive state directly
        /// without searching the notebook.
        /// </summary>
        private ConnectionAssetSettingsSummaryView connectionAssetSettingsSummaryView;
        private ConnectionAssetSettingsNetworkView connectionAssetSettingsNetworkView;
        private ConnectionAssetSettingsSoftwareView connectionAssetSettingsSoftwareView;
        private ConnectionAssetSettingsHardwareView connectionAssetSettingsHardwareView;
        private ConnectionAssetSettingsContactView connectionAssetSettingsContactView;
        private ConnectionAssetSettingsPurchaseView connectionAssetSettingsPurchaseView;
        private ConnectionAssetSettingsNotesView connectionAssetSettingsNotesView;

        public bool IsReady { get; set; }

        public BatchEditConnectionAssetSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection, Daldevel.RemoteDesktopManager.ConnectionEditMode.Batch)
        {
            // Registration happens before the initial OnOverrideToggle call, which signals changes
            // with this view as sender.
            OptionChangeManager.RegisterDispatcher(this);
            // The tab order is fixed as summary, network, software, hardware, contact, purchase
            // and notes. The summary tab is governed by chkOverrideGeneral.
            notebook.AppendPage(connectionAssetSettingsSummaryView = new ConnectionAssetSettingsSummaryView(engine, Connection), new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblSummary));
            notebook.AppendPage(connectionAssetSettingsNetworkView = new ConnectionAssetSettingsNetworkView(engine, Connection), new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblNetwork));
            notebook.AppendPage(connectionAssetSettingsSoftwareView = new ConnectionAssetSettingsSoftwareView(engine, Connection), new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblSoftware));
            notebook.AppendPage(connectionAssetSettingsHardwareView = new ConnectionAssetSettingsHardwareView(engine, Connection), new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblHardware));
            notebook.AppendPage(connectionAssetSettingsContactView = new ConnectionAssetSettingsContactView(engine, Connection), new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblContact));
            notebook.AppendPage(connectionAssetSettingsPurchaseView = new ConnectionAssetSettingsPurchaseView(engine, Connection), new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblPurchase));
            notebook.AppendPage(connectionAssetSettingsNotesView = new ConnectionAssetSettingsNotesView(engine, Connection), new Label(Daldevel.RemoteDesktopManager.Properties.UIResources.lblNotes));

            // Each page starts as its override box says; the boxes' toggles and Destroyed call the handlers below.
            OnOverrideToggle(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only notebook tabs that implement IOptionChangeAware receive the option; the sender is
        /// excluded, so it never gets its own change back.
        /// </summary>
        public void DispatchSignal(Object sender, string optionName, Object option)
        {
            foreach (Widget child in notebook.Children)
            {
                if (child != sender && child is IOptionChangeAware)
                {
                    ((IOptionChangeAware)child).OptionChanged(optionName, option);
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Tabs are asked to save whatever their Sensitive state is, so this loop does not
            // filter by override box. A false from any page returns false at once, and later tabs
            // are not saved.
            foreach (Widget child in notebook)
            {
                IConnectionSettingPage page = child as IConnectionSettingPage;
                if (page != null)
                {
                    var returnValue = page.SaveInConnection(connectionToSave);

                    if (returnValue == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void OnOverrideToggle(object sender, EventArgs args)
        {
            connectionAssetSettingsSummaryView.Sensitive = chkOverrideGeneral.Active;
            connectionAssetSettingsNetworkView.Sensitive = chkOverrideNetwork.Active;
            connectionAssetSettingsSoftwareView.Sensitive = chkOverrideSoftware.Active;
            connectionAssetSettingsHardwareView.Sensitive = chkOverrideHardware.Active;

            // The contact tab is enabled if any of its three boxes is checked. For example,
            // checking only the address box enables the tab and signals true for address and false
            // for base and communication.
            bool isContact = chkOverrideContactBase.Active || chkOverrideContactAddress.Active || chkOverrideContactCommunication.Active;
            connectionAssetSettingsContactView.Sensitive = isContact;
            OptionChangeManager.SignalChanges(this, "ToggleBaseContactInfo", chkOverrideContactBase.Active);
            OptionChangeManager.SignalChanges(this, "ToggleAddressInfo", chkOverrideContactAddress.Active);
            OptionChangeManager.SignalChanges(this, "ToggleCommunicationInfo", chkOverrideContactCommunication.Active);

            // The purchase tab combines two boxes the same way. For example, warranty checked
            // alone enables the tab, signalling TogglePurchaseInfo false and ToggleWarrantyInfo
            // true.
            bool isPurchase = chkOverridePurchase.Active || chkOverrideWarranty.Active;
            connectionAssetSettingsPurchaseView.Sensitive = isPurchase;
            OptionChangeManager.SignalChanges(this, "TogglePurchaseInfo", chkOverridePurchase.Active);
            OptionChangeManager.SignalChanges(this, "ToggleWarrantyInfo", chkOverrideWarranty.Active);

            connectionAssetSettingsNotesView.Sensitive = chkOverrideNotes.Active;
        }

        /// <summary>
        /// Undoes the constructor's RegisterDispatcher so the manager no longer holds this view
        /// once it is destroyed.
        /// </summary>
        private void OnDestroyed(object sender, EventArgs args)
        {
            OptionChangeManager.UnregisterDispatcher(this);
        }
    }
}
