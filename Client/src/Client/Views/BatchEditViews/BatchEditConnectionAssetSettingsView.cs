/*
 * Batch-edit page that groups the asset settings sub-views (summary, network, software, hardware,
 * contact, purchase, notes) in a notebook, each section guarded by an override check box.
 * OnOverrideToggle enables each sub-view from its check boxes and broadcasts the finer contact and
 * purchase/warranty flags through OptionChangeManager. DispatchSignal forwards option changes to
 * the other notebook pages. SaveInConnection asks each page in turn to write into the connection,
 * and OnDestroyed removes this view from OptionChangeManager.
 */
using System;
using Client.Interfaces;
using Client.Views.Connections.AssetSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.BatchEditViews
{
    public class BatchEditConnectionAssetSettingsView : Client.Views.Connections.BaseConnectionSettingsView, IOptionChangeDispatcher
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

        private ConnectionAssetSettingsSummaryView        connectionAssetSettingsSummaryView;
        private ConnectionAssetSettingsNetworkView        connectionAssetSettingsNetworkView;
        private ConnectionAssetSettingsSoftwareView       connectionAssetSettingsSoftwareView;
        private ConnectionAssetSettingsHardwareView       connectionAssetSettingsHardwareView;
        private ConnectionAssetSettingsContactView        connectionAssetSettingsContactView;
        private ConnectionAssetSettingsPurchaseView       connectionAssetSettingsPurchaseView;
        private ConnectionAssetSettingsNotesView          connectionAssetSettingsNotesView;
        
        public bool IsReady         { get; set; }
        
        
        /// <summary>
        /// Relays an option change to each notebook page that implements IOptionChangeAware,
        /// skipping the sender so a page is not told about its own change.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (Widget child in this.notebook.Children)
            {
                if (child != sender)
                {
                    if (child is IOptionChangeAware aware)
                    {
                        aware.OptionChanged(optionName, option);
                    }
                }
            }
        }

        /// <summary>
        /// Pages are saved in notebook order, and the first page that returns false stops the loop.
        /// Writes made by earlier pages stay in connectionToSave, and later pages are not saved. An
        /// empty notebook returns true.
        /// </summary>
        public override Boolean SaveInConnection(Connection connectionToSave)
        {
            foreach (Widget pageWidget in this.notebook)
            {
                if (pageWidget is IConnectionSettingPage page)
                {
                    if (!page.SaveInConnection(connectionToSave))
                    {
                        return false;
                    }
                }
            }
            
            return true;
        }
        
        private void OnOverrideToggle(object sender, EventArgs args)
        {
            this.connectionAssetSettingsSummaryView.Sensitive  = this.chkOverrideGeneral.Active;
            this.connectionAssetSettingsNetworkView.Sensitive  = this.chkOverrideNetwork.Active;
            this.connectionAssetSettingsSoftwareView.Sensitive = this.chkOverrideSoftware.Active;
            this.connectionAssetSettingsHardwareView.Sensitive = this.chkOverrideHardware.Active;
            
            // One contact page covers three sections, so it is enabled when any one of them is
            // overridden; the state of each section is then sent as a separate named signal.
            this.connectionAssetSettingsContactView.Sensitive  = this.chkOverrideContactBase.Active || this.chkOverrideContactAddress.Active || this.chkOverrideContactCommunication.Active;
            OptionChangeManager.SignalChanges(this, "ToggleBaseContactInfo",        this.chkOverrideContactBase.Active);
            OptionChangeManager.SignalChanges(this, "ToggleAddressInfo",            this.chkOverrideContactAddress.Active);
            OptionChangeManager.SignalChanges(this, "ToggleCommunicationInfo",      this.chkOverrideContactCommunication.Active);
            
            // Purchase and warranty share one page in the same way: the page is enabled if either
            // box is ticked, and each flag is signalled separately.
            this.connectionAssetSettingsPurchaseView.Sensitive = this.chkOverridePurchase.Active || this.chkOverrideWarranty.Active;
            OptionChangeManager.SignalChanges(this, "TogglePurchaseInfo", this.chkOverridePurchase.Active);
            OptionChangeManager.SignalChanges(this, "ToggleWarrantyInfo", this.chkOverrideWarranty.Active);
            
            this.connectionAssetSettingsNotesView.Sensitive    = this.chkOverrideNotes.Active;
        }
    
        /// <summary>
        /// Removes this view from OptionChangeManager's dispatchers when the widget is destroyed.
        /// </summary>
        private void OnDestroyed(object sender, EventArgs args)
        {
            OptionChangeManager.UnregisterDispatcher(this);
        }
    }
}
