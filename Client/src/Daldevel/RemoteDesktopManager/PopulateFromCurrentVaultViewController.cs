/*
 * Dialog controller that asks how to fill an IP list from the connections of the current vault
 * and, on OK, builds that list. Two pop-ups and two checkboxes are wired to exported properties
 * through Cocoa bindings, so user choices arrive through the KVC setters rather than through event
 * handlers. On OK, PopulateFromVault groups the engine's connections by host. When merging, it
 * also folds in CurrentIPListItems. It then resolves hosts that have several connections and
 * converts the chosen connections into ResultSelectedIPListItems, which the caller reads
 * afterwards. SetControlStates ties the enabled state of the delete-if-not-found checkbox to the
 * clear-existing-list checkbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

public class PopulateFromCurrentVaultViewController : BaseViewController
{
    public PopulateFromCurrentVaultMode PopulateFrom;

    private const int POPUP_WIDTH = 300;
    private const int LABEL_WIDTH = 100;

    private NSArray populateMode;
    private NSArray duplicatesMode;

    private bool clearExistingList;
    private bool deleteItemIfHostNotFound;
    private bool deleteItemIfHostNotFoundEnabled;
    
    public PopulateFromCurrentVaultViewController(ConnectionEngine engine) : base(engine)
    {
    }

    public DataEntryIPListItem[] CurrentIPListItems { get; set; }
    
    public DataEntryIPListItem[] ResultSelectedIPListItems { get; set; }

    [Export("clearExistingList")]
    public bool ClearExistingList
    {
        get { return clearExistingList; }
        private set
        {
            // WillChangeValue/DidChangeValue bracket the assignment so bound controls observe the
            // change; SetControlStates then recomputes the dependent enabled flag.
            WillChangeValue("clearExistingList");
            clearExistingList = value;
            DidChangeValue("clearExistingList");

            SetControlStates();
        }
    }
    
    [Export("deleteItemIfHostNotFound")]
    public bool DeleteItemIfHostNotFound  
    {
        get { return deleteItemIfHostNotFound; }
        private set
        {
            WillChangeValue("deleteItemIfHostNotFound");
            deleteItemIfHostNotFound = value;
            DidChangeValue("deleteItemIfHostNotFound");
        }
    }
    
    /// <summary>
    /// Bound to the delete checkbox's "enabled" key and written only by SetControlStates.
    /// </summary>
    [Export("deleteItemIfHostNotFoundEnabled")]
    private bool DeleteItemIfHostNotFoundEnabled 
    {
        get { return deleteItemIfHostNotFoundEnabled; }
        set
        {
            WillChangeValue("deleteItemIfHostNotFoundEnabled");
            deleteItemIfHostNotFoundEnabled = value;
            DidChangeValue("deleteItemIfHostNotFoundEnabled");
        }
    }
    
    /// <summary>
    /// Built once on first read; the pop-up binds "content" to this array and "contentValues" to
    /// each element's "text" key.
    /// </summary>
    [Export("populateMode")]
    private NSArray PopulateMode => populateMode ??= UIHelper.GetEnumValues<PopulateFromCurrentVaultMode>();
    
    [Export("duplicatesMode")]
    private NSArray DuplicatesMode => duplicatesMode ??= UIHelper.GetEnumValues<ResolveDuplicatesMode>();
    
    /// <summary>
    /// Write-only target of the duplicates pop-up's "selectedObject" binding; it writes straight
    /// into the shared option, so the choice outlives this dialog and drives the switch in
    /// PopulateFromVault. A null or undefined value stores the enum's default.
    /// </summary>
    [Export("selectedDuplicatesMode")]
    private Client.Scaffolds.EnumValueModel SelectedDuplicatesMode
    {
        set
        {
            if (value != null && Enum.IsDefined(typeof(ResolveDuplicatesMode), value.Value))
            {
                Managers.OptionManager.OptionExtension.IPListDuplicateCheckMode = (ResolveDuplicatesMode)value.Value;
            }
            else
            {
                Managers.OptionManager.OptionExtension.IPListDuplicateCheckMode = default;
            }
        }
    }
    
    /// <summary>
    /// Same pattern as SelectedDuplicatesMode, but the choice only lands in the public PopulateFrom
    /// field.
    /// </summary>
    [Export("selectedPopulateMode")]
    private Client.Scaffolds.EnumValueModel SelectedPopulateMode
    {
        set
        {
            if (value != null && Enum.IsDefined(typeof(PopulateFromCurrentVaultMode), value.Value))
            {
                PopulateFrom = (PopulateFromCurrentVaultMode)value.Value;
            }
            else
            {
                PopulateFrom = default;
            }
        }
    }

    public override void LoadView()
    {
        base.LoadView();

        HeaderView header = new HeaderView {TranslatesAutoresizingMaskIntoConstraints = false};
        header.Title = Properties.UIResources.lblPopulateFromCurrentVault;
        header.Image = ImageResources.DashboardIPListLarge;
        header.EmbedUnder(View);

        UIGrid.UIGrid grid = new UIGrid.UIGrid(Class.Name);

        UIBox gridBox = grid.CreateBox(false);

        UIPopUpButtonCell populate = new UIPopUpButtonCell(POPUP_WIDTH);
        // Binding key paths go through "self." to reach the exported names above, so renaming an
        // Export attribute breaks these strings silently.
        populate.NativeButton.Bind("content", this, "self.populateMode");
        populate.NativeButton.Bind("contentValues", this, "self.populateMode.text");
        populate.NativeButton.Bind("selectedObject", this, "self.selectedPopulateMode");
        
        gridBox.CreateStandardRow([
            new UILabelCell(Properties.UIResources.lblMode, LABEL_WIDTH, true),  
            populate
        ]);

        UIPopUpButtonCell duplicateCheck = new UIPopUpButtonCell(POPUP_WIDTH);
        duplicateCheck.NativeButton.Bind("content", this, "self.duplicatesMode");
        duplicateCheck.NativeButton.Bind("contentValues", this, "self.duplicatesMode.text");
        duplicateCheck.NativeButton.Bind("selectedObject", this, "self.selectedDuplicatesMode");
        
        gridBox.CreateStandardRow([
            new UILabelCell(Properties.UIResources.lblDuplicateCheck, LABEL_WIDTH, true),
            duplicateCheck
        ]);

        UICheckBoxCell clearExisting = new UICheckBoxCell(Properties.UIResources.lblClearExistingList);
        clearExisting.NativeButton.Bind("value", this, "self.clearExistingList");

        gridBox.CreateCheckboxRow([new UISpaceCell(LABEL_WIDTH), clearExisting]);
        
        UICheckBoxCell deleteItemIfHostNotFound = new UICheckBoxCell(Properties.UIResources.lblDeleteItemIfHostNotFound);
        deleteItemIfHostNotFound.NativeButton.Bind("value", this, "self.deleteItemIfHostNotFound");
        deleteItemIfHostNotFound.NativeButton.Bind("enabled", this, "self.deleteItemIfHostNotFoundEnabled");

        gridBox.CreateCheckboxRow([new UISpaceCell(LABEL_WIDTH), deleteItemIfHostNotFound]);

        grid.EmbedUnder(View, header);

        CGSize fittingSize = grid.GetMinimumSize();
        // Preferred size is the grid's minimum size with a fixed 75 added to the height.
        View.PreferredSize = new CGSize(fittingSize.Width, fittingSize.Height + 75);

        // Runs once after the controls exist so the delete checkbox starts enabled, because
        // clearExistingList is initially false.
        SetControlStates();
    }

    public override bool OnBeforeOKClick()
    {
        // Population only runs when the base validation accepts the click.
        if (!base.OnBeforeOKClick())
        {
            return false;
        }

        // ResultSelectedIPListItems is assigned only when PopulateFromVault reaches its end, not
        // on its early returns.
        PopulateFromVault();

        return true;
    }
    
    private void PopulateFromVault()
    {
        List<Connection> vaultIPList = new();

        // Connections with a null or empty Host are dropped, and the rest are grouped by exact
        // host string. For example, hosts "a", "a", "b" give {a: [c1, c2], b: [c3]}.
        Dictionary<string, List<Connection>> vaultList = Engine.Connections
            .Where(c => !string.IsNullOrEmpty(c.Host))
            .GroupBy(c => c.Host)
            .ToDictionary(d => d.Key, d => d.ToList());

        // With no hosted connections, the user sees a message and the result is left unassigned.
        if (vaultList.Count == 0)
        {
            UIManager.ShowMessage(Properties.MsgResources.NoHostFoundWithThisSearch);
            return;
        }
        
        // Each current item whose host exists in the vault becomes a new Connection at index 0 of
        // that host's group. UsingFirstInList therefore prefers the existing entry, and that host
        // now counts as a duplicate. Current items whose host is absent from the vault are not
        // carried over.
        if (PopulateFrom == PopulateFromCurrentVaultMode.MergeWithCurrentList) 
        {
            foreach (DataEntryIPListItem item in CurrentIPListItems)
            {
                if (vaultList.ContainsKey(item.Host))
                {
                    Connection connection = new Connection();
                    connection.Host = item.Host;
                    connection.Name = item.Name;
                    connection.Description = item.Description;
                    connection.MetaInformation.IP = item.IP;
                    connection.MetaInformation.NetworkDHCPServer = item.DHCPServer;
                    connection.MetaInformation.NetworkDHCPRange = item.DHCPRange;
                    connection.MetaInformation.NetworkFirewallZone = item.FirewallZone;
                    connection.MetaInformation.NetworkGateway = item.Gateway;
                    connection.MetaInformation.NetworkSubnet = item.Subnet;
                    connection.MetaInformation.NetworkVLANID = item.VlanID;
                    connection.MetaInformation.NetworkIPRange = item.IPRange;

                    vaultList[item.Host].Insert(0, connection);
                }
            }
        }

        // Handle duplicates
        if (vaultList.Any(d => d.Value.Count > 1))
        {
            // A mode value without a case below adds nothing, leaving an empty result.
            switch (Managers.OptionManager.OptionExtension.IPListDuplicateCheckMode)
            {
                case ResolveDuplicatesMode.Selection :
                {
                    // The user picks one connection per host in a sheet; cancelling returns
                    // without assigning the result.
                    SelectConnectionWithViewViewController view = new SelectConnectionWithViewViewController(Engine, vaultList);
                    if (DialogHelper.RunSheetForController(view, true) != DialogResult.OK)
                    {
                        return;
                    }

                    foreach ((_, Connection value) in view.ResultFromSelection)
                    {
                        vaultIPList.Add(value);
                    }

                    break;
                }
                case ResolveDuplicatesMode.UsingFirstInList:
                {
                    // Takes the head of every group. After a merge, that head is the copied
                    // current item.
                    vaultIPList.AddRange(vaultList.Values.Select(connectionList => connectionList.First()));
                    break;
                }
                case ResolveDuplicatesMode.HostWithNoDuplicate:
                {
                    // Keeps only hosts with exactly one connection. For example, {a: [c1, c2], b:
                    // [c3]} yields only c3. After a merge, every host that had a current item is
                    // excluded.
                    vaultIPList.AddRange(vaultList.Values.Where(connectionList => connectionList.Count == 1).Select(connectionList => connectionList.First()));
                    break;
                }
            }
        }
        else
        {
            // No group has more than one connection here, so each host contributes its single
            // connection.
            foreach ((_, List<Connection> value) in vaultList)
            {
                if (value.Count > 0)
                {
                    vaultIPList.Add(value.First());
                }
            }
        }

        // Maps each chosen connection back field by field, the reverse of the copy done when
        // merging. The output order follows the dictionary's enumeration order.
        ResultSelectedIPListItems = vaultIPList.Select(connection => new DataEntryIPListItem
        {
            Host = connection.Host,
            Name = connection.Name,
            Description =  connection.Description,
            IP = connection.MetaInformation.IP,
            DHCPRange = connection.MetaInformation.NetworkDHCPRange,
            DHCPServer =  connection.MetaInformation.NetworkDHCPServer,
            FirewallZone = connection.MetaInformation.NetworkFirewallZone,
            Gateway =  connection.MetaInformation.NetworkGateway,
            IPRange =  connection.MetaInformation.NetworkIPRange,
            VlanID = connection.MetaInformation.NetworkVLANID,
            Subnet =  connection.MetaInformation.NetworkSubnet
        }).ToArray();
    }

    private void SetControlStates()
    {
        // Deleting items whose host is not found is only offered while the existing list is kept.
        DeleteItemIfHostNotFoundEnabled = !ClearExistingList;
    }
}
