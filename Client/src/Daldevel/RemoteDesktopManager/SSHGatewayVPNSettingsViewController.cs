/*
 * Edits the ordered list of SSH gateways in a connection's VPN settings. When the nib loads,
 * buttons are added to an action bar, and all but Add have their enabled state bound to the array
 * controller's selection. The controller is then filled with SSHGatewayData wrappers built from
 * the connection model. Add and edit show a modal configuration dialog, and the move buttons
 * reorder the wrappers. On OK or save, the wrappers are unwrapped, in their arranged order, into
 * the SSHGateway array of the connection.
 */
namespace Daldevel.RemoteDesktopManager;

using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Messages;
using Foundation;
using ObjCRuntime;

using Business;
using Business.VPNTypeDescriptors;
using Managers;
using Properties;
using Connection = Business.Connection;

[EditorForTypeDescriptor(typeof(SSHGatewayVPNTypeDescriptor))]
[Register("SSHGatewayVPNSettingsViewController")]
public class SSHGatewayVPNSettingsViewController : VPNSettingsViewController
{
    #region Members
    
    [Outlet]
    ActionBar abCustomSSHGateway { get; set; }
    /// <summary>
    /// Holds SSHGatewayData objects; their arranged order is the order the gateways are saved in.
    /// </summary>
    [Outlet]
    NSArrayController acSSHGateway { get; set; }

    #endregion
    #region Actions

    [Action("TableViewDoubleClick:")]
    void TableViewDoubleClick(NSObject sender)
    {
        // Reuses the edit handler, which ignores its arguments and returns when nothing is
        // selected.
        EditSSHGateway_click(null, null);
    }
    
    #endregion

    #region Constructor
    public SSHGatewayVPNSettingsViewController(NativeHandle p) : base(p)
    {
    }

    [Export("initWithCoder:")]
    public SSHGatewayVPNSettingsViewController(NSCoder coder) : base(coder)
    {
    }

    /// <summary>
    /// Uses the current UI engine and loads the SSHGatewayVPNSettingsView nib.
    /// </summary>
    public SSHGatewayVPNSettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor, "SSHGatewayVPNSettingsView", NSBundle.MainBundle)
    {
    }
    
    #endregion
    #region Properties

    public new SSHGatewayVPNSettingsView View => (SSHGatewayVPNSettingsView)base.View;

    #endregion
    #region Overrides

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();
        
        #region ActionBar setup
        
        // Add gets no binding, so it stays enabled with no selection; the other buttons are bound
        // below.
        abCustomSSHGateway.AddActionButton((s, a) => AddSSHGateway_click(s, a), NSImage.ImageNamed("NSAddTemplate"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblAdd);
        var deleteButton = abCustomSSHGateway.AddActionButton((s, a) => DeleteSSHGateway_click(s, a), NSImage.ImageNamed("NSRemoveTemplate"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblDelete);
        // The transformer turns the controller's selectionIndexes into the button's enabled value,
        // so this button follows the selection.
        deleteButton.Bind("enabled", acSSHGateway, "selectionIndexes", new BindingOptions {ValueTransformer = new HasSelectionTransformer()});
        var editButton = abCustomSSHGateway.AddActionButton((s, a) => EditSSHGateway_click(s, a), NSImage.ImageNamed("NSActionTemplate"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblEdit);
        editButton.Bind("enabled", acSSHGateway, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
        var upButton = abCustomSSHGateway.AddActionButton((s,a) => MoveUp_click(s, a), NSImage.ImageNamed("NSTouchBarGoUpTemplate"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblMoveUp);
        upButton.Bind("enabled", acSSHGateway, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
        var downButton = abCustomSSHGateway.AddActionButton((s,a) => MoveDown_click(s, a), NSImage.ImageNamed("NSTouchBarGoDownTemplate"), Daldevel.RemoteDesktopManager.Properties.UIResources.lblMoveDown);
        downButton.Bind("enabled", acSSHGateway, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });
        
        #endregion
        
        //Init array controller and load the datasource
        acSSHGateway.Content = new NSMutableArray();
        // Replaces the empty content set just above with wrappers for the connection's current
        // gateways.
        LoadSSHGateway();
    }

    public override bool OnBeforeOKClick()
    {
        // The base checks run first, and when they fail the gateways are left untouched.
        if (!base.OnBeforeOKClick())
            return false;
        
        //Gateways
        var sshGateways = new SortableBindingList<SSHGateway>();
        // ArrangedObjects follows the displayed order, so moves made with the up and down buttons
        // carry into the saved array.
        foreach (var item in acSSHGateway.ArrangedObjects())
        {
            SSHGatewayData sshGatewayData = item as SSHGatewayData;
            sshGateways.Add(sshGatewayData.sshGateway);
        }

        // Writes to the model's connection; SaveConnectionFromControls below writes to whichever
        // connection it is given.
        ConnectionModel.Connection.VPN.SSHGateways = sshGateways.ToArray();
        return true;
    }

    public override void SaveConnectionFromControls(Connection connection)
    {
        //Gateways
        var sshGateways = new SortableBindingList<SSHGateway>();
        foreach (var item in acSSHGateway.ArrangedObjects())
        {
            SSHGatewayData sshGatewayData = item as SSHGatewayData;
            sshGateways.Add(sshGatewayData.sshGateway);
        }

        connection.VPN.SSHGateways = sshGateways.ToArray();
    }

    public override void SetToDefault()
    {
    }
    
    #endregion

    #region Events
    
    void AddSSHGateway_click(object sender, EventArgs args)
    {
        // Built without a gateway, so the dialog describes a new one.
        var gatewayConfigurationViewController = new SSHGatewayConfigurationViewController(ConnectionModel.Connection);
        try
        {
            // Any result other than Cancel is taken as acceptance.
            if (gatewayConfigurationViewController.ShowDialog(null) != DialogResult.Cancel)
            {
                var model = new SSHGatewayData(gatewayConfigurationViewController.Gateway);
                acSSHGateway.AddObject(model);
            }
        }
        finally
        {
            // Released in finally so the dialog controller is freed even when showing the dialog
            // or adding the result throws.
            gatewayConfigurationViewController.Release();
        }
    }

    void DeleteSSHGateway_click(object sender, EventArgs args)
    {
        if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem) == DialogResult.Yes)
        {
            // Only the first selected object is removed, even if several are selected.
            acSSHGateway.RemoveObject(acSSHGateway.SelectedObjects[0]);
        }
    }

    void EditSSHGateway_click(object sender, EventArgs args)
    {
        if (acSSHGateway.SelectedObjects.Length == 0)
            return;

        var sshGatewayValue = acSSHGateway.SelectedObjects[0] as SSHGatewayData;
        var gatewayConfigurationViewController = new SSHGatewayConfigurationViewController(ConnectionModel.Connection, sshGatewayValue.sshGateway);
        try
        {
            if (gatewayConfigurationViewController.ShowDialog(null) != DialogResult.Cancel)
            {
                // Updates the existing wrapper in place. Host and Port raise change notifications
                // that refresh the table row, while sshGateway holds the value that is saved.
                sshGatewayValue.sshGateway = gatewayConfigurationViewController.Gateway.SSHGateway;
                sshGatewayValue.Host = gatewayConfigurationViewController.Gateway.Host;
                sshGatewayValue.Port = gatewayConfigurationViewController.Gateway.PortLabel;
            }
        }
        finally
        {
            gatewayConfigurationViewController.Release();
        }
    }

    private void LoadSSHGateway()
    {
        var gateways = ConnectionModel.Connection.VPN.SSHGateways;
        NSMutableArray gatewayData = new NSMutableArray();

        foreach (var gateway in gateways)
        {
            // SSHGatewayModel supplies the Host and PortLabel text shown in the table for each
            // gateway.
            gatewayData.Add(new SSHGatewayData(new SSHGatewayModel(gateway)));
        }
        
        acSSHGateway.Content = gatewayData;
    }
    
    void MoveDown_click(object sender, EventArgs args)
    {
        // The selection index is read before removal, so it is the item's old position.
        var sshGatewayItem = acSSHGateway.SelectedObjects[0] as SSHGatewayData;
        
        //Check if we can move
        var index = acSSHGateway.SelectionIndex;
        // Example with three items: index 2 is already last (2 >= 3 - 1) and returns, while index
        // 1 is removed and reinserted at 2.
        if (index >= acSSHGateway.GetCount() - 1)
        {
            //Can't move down anymore
            return;
        }

        //Remove the object from the old pos and insert it to 1 below
        acSSHGateway.RemoveObject(sshGatewayItem);
        acSSHGateway.Insert(sshGatewayItem, (nint)index + 1); //Insert inserts at this pos.
        
    }
    
    void MoveUp_click(object sender, EventArgs args)
    {
        // As in MoveDown, the index is taken before the item is removed.
        var sshGatewayItem = acSSHGateway.SelectedObjects[0] as SSHGatewayData;
        
        //Check if we can move
        var index = acSSHGateway.SelectionIndex;
        // Example: index 2 is removed and reinserted at 1, but index 0 stays where it is.
        if(index==0){
            //Can't move up anymore
            return;
        }
        
        //Remove the object from the old pos and insert it to 1 above
        acSSHGateway.RemoveObject(sshGatewayItem);
        acSSHGateway.Insert(sshGatewayItem, (nint)index - 1); //Insert inserts at this pos.
        
    }
    #endregion

    /// <summary>
    /// Disposes each outlet and clears its reference.
    /// </summary>
    void ReleaseDesignerOutlets()
    {
        if (abCustomSSHGateway != null)
        {
            abCustomSSHGateway.Dispose();
            abCustomSSHGateway = null;
        }

        if (acSSHGateway != null)
        {
            acSSHGateway.Dispose();
            acSSHGateway = null;
        }
    }

    /// <summary>
    /// An NSObject wrapper that lets the array controller and table bindings reach a gateway. Only
    /// host and port are exported for key-value coding, and sshGateway is the payload that gets
    /// saved.
    /// </summary>
    private class SSHGatewayData : NSObject
    {
        private string host;
        private string port;

        public SSHGateway sshGateway { get; set; }

        /// <summary>
        /// Copies the display strings once, so later edits must set Host and Port explicitly, as
        /// the edit handler does.
        /// </summary>
        public SSHGatewayData(SSHGatewayModel sshGateway)
        {
            this.sshGateway = sshGateway.SSHGateway;
            this.host = sshGateway.Host;
            this.port = sshGateway.PortLabel;
        }

        [Export("host")]
        public string Host
        {
            get => host;
            set
            {
                // The change notifications around the assignment let the bound table cell
                // redisplay the new host.
                WillChangeValue("host");
                host = value;
                DidChangeValue("host");
            }
        }

        [Export("port")]
        public string Port
        {
            get => port;
            set
            {
                // The port is kept as the label string from the model, not as a number.
                WillChangeValue("port");
                port = value;
                DidChangeValue("port");
            }
        }
    }
}
