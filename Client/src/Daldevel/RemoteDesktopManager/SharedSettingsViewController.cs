/*
 * Edits four per-user preferences stored through SharedSettingsManager: three tree-view flags that
 * hide archived, disabled or expired entries, and the PAM automatic check-in mode. LoadView reads
 * the current values for the data source's user into backing fields and then builds checkboxes and
 * a pop-up button. These controls are bound by key-value binding to exported properties whose
 * names match the backing fields, so the will/did change notifications reach them. OnBeforeOKClick
 * writes all four values back in a single SaveSettings call, but only after the base class accepts
 * the click. The same setting keys are used for reading and saving.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

public class SharedSettingsViewController(ConnectionEngine engine) : BaseViewController(engine)
{
    /// <summary>
    /// Width of the PAM pop-up button. LABEL_WIDTH is only used doubled, giving the PAM label 400
    /// points.
    /// </summary>
    private const int CONTROLL_WIDTH = 320;
    private const int LABEL_WIDTH = 200;
    
    /// <summary>
    /// A field initializer, so the user is taken from the data source when the controller is
    /// constructed, not when the view loads.
    /// </summary>
    private readonly UserEntity user = ConnectionManager.DataSource.Context.User.UserEntity;
    private NSArray availablePamAutomaticCheckin;
    private bool hideArchivedEntries;
    private bool hideDisabledEntries;
    private bool hideExpiredEntries;
    private PamAutomaticCheckIn selectedPamAutomaticCheckIn;

    [Export("availablePamAutomaticCheckin")]
    private NSArray AvailablePamAutomaticCheckin => availablePamAutomaticCheckin ??= Client.UIHelper.GetEnumValues<PamAutomaticCheckIn>();
    [Export("hideArchivedEntries")]
    private bool HideArchivedEntries
    {
        get => hideArchivedEntries;
        set
        {
            WillChangeValue(nameof(hideArchivedEntries));
            hideArchivedEntries = value;
            DidChangeValue(nameof(hideArchivedEntries));
        }
    }
    [Export("hideDisabledEntries")]
    private bool HideDisabledEntries
    {
        get => hideDisabledEntries;
        set
        {
            WillChangeValue(nameof(hideDisabledEntries));
            hideDisabledEntries = value;
            DidChangeValue(nameof(hideDisabledEntries));
        }
    }
    [Export("hideExpiredEntries")]
    private bool HideExpiredEntries
    {
        get => hideExpiredEntries;
        set
        {
            WillChangeValue(nameof(hideExpiredEntries));
            hideExpiredEntries = value;
            DidChangeValue(nameof(hideExpiredEntries));
        }
    }
    [Export("selectedPamAutomaticCheckIn")]
    private Client.Scaffolds.EnumValueModel SelectedPamAutomaticCheckIn
    {
        // The pop-up's selected object is pushed in here. The initial value is set on the field
        // directly in LoadView, and the getter maps it back to the matching entry.
        get => Array.Find(NSArray.FromArray<Client.Scaffolds.EnumValueModel>(AvailablePamAutomaticCheckin), IsSelectedPamAutomaticCheckIn);
        set {
            WillChangeValue(nameof(selectedPamAutomaticCheckIn));
            // A null selection, or a number that is not a defined member, falls back to the member
            // whose value is 0. For example, an incoming Value of 7 with no member 7 stores
            // (PamAutomaticCheckIn)0.
            if (value is null || !Enum.IsDefined(typeof(PamAutomaticCheckIn), value.Value))
                selectedPamAutomaticCheckIn = (PamAutomaticCheckIn)0;
            else
                selectedPamAutomaticCheckIn = (PamAutomaticCheckIn)value.Value;
            DidChangeValue(nameof(selectedPamAutomaticCheckIn));
        }
    }
    public override void LoadView()
    {
        base.LoadView();
        // The three flags go through their setters so change notifications are raised. The enum on
        // the next line is assigned to its field directly.
        HideArchivedEntries = SharedSettingsManager.GetValue<bool>("TreeViewHideArchivedEntries", user);
        HideDisabledEntries = SharedSettingsManager.GetValue<bool>("TreeViewHideDisabledEntries", user);
        HideExpiredEntries = SharedSettingsManager.GetValue<bool>("TreeViewHideExpiredEntries", user);
        selectedPamAutomaticCheckIn = SharedSettingsManager.GetValue<PamAutomaticCheckIn>("PamAutoCheckIn", user);
        // The values are loaded before the controls are built and bound, so each control shows the
        // stored setting as soon as it is bound.
        BuildSettingsView();
    }
    
    public override bool OnBeforeOKClick()
    {
        // If the base check rejects the click, nothing is saved and false is returned.
        if (!base.OnBeforeOKClick())
            return false;

        // The backing fields are saved, not the controls, so the values are whatever the bindings
        // last pushed in. The keys must match those read in LoadView.
        SharedSettingsManager.SaveSettings([
            SharedSettingsManager.CreateSetting("TreeViewHideArchivedEntries", hideArchivedEntries),
            SharedSettingsManager.CreateSetting("TreeViewHideDisabledEntries", hideDisabledEntries),
            SharedSettingsManager.CreateSetting("TreeViewHideExpiredEntries", hideExpiredEntries),
            SharedSettingsManager.CreateSetting("PamAutoCheckIn", selectedPamAutomaticCheckIn),
        ], Engine);
        return true;
    }

    private void BuildSettingsView()
    {
        Client.HeaderView headerView = new()
        {
            TranslatesAutoresizingMaskIntoConstraints = false,
            Image =  ImageResources.DashboardOptionsLarge,
            Title = UIResources.gbUserPreferences,
        };
        // The header is embedded first because the grid is later embedded under it.
        headerView.EmbedUnder(View);
        
        UIGrid.UIGrid standardGrid = new (Class.Name);

        UIBox treeSection = standardGrid.CreateBox(UIResources.lblTreeView);
        UIBox pamSection = standardGrid.CreateBox(StaticResources.PAM);
        

        UICheckBoxCell chkHideArchivedEntries = new (UIResources.lblTreeViewHideArchivedEntries);
        // The key path "self.hideArchivedEntries" resolves to the exported property of the same
        // name, so checking the box calls the setter.
        chkHideArchivedEntries.NativeButton.Bind("value", this, "self.hideArchivedEntries");
        treeSection.CreateCheckboxRow(chkHideArchivedEntries);

        UICheckBoxCell chkHideDisabledEntries = new (UIResources.lblTreeViewHideDisabledEntries);
        chkHideDisabledEntries.NativeButton.Bind("value", this, "self.hideDisabledEntries");
        treeSection.CreateCheckboxRow(chkHideDisabledEntries);
        
        UICheckBoxCell chkHideExpiredEntries = new (UIResources.lblTreeViewHideExpiredEntries);
        chkHideExpiredEntries.NativeButton.Bind("value", this, "self.hideExpiredEntries");
        treeSection.CreateCheckboxRow(chkHideExpiredEntries);

        UIPopUpButtonCell automaticCheckin = new(CONTROLL_WIDTH);
        // The content binding supplies the enum models, contentValues takes each model's text as
        // its title, and selectedObject pushes the chosen model into SelectedPamAutomaticCheckIn.
        automaticCheckin.NativeButton.Bind("content", this, "self.availablePamAutomaticCheckin");
        automaticCheckin.NativeButton.Bind("contentValues", this, "self.availablePamAutomaticCheckin.text");
        automaticCheckin.NativeButton.Bind("selectedObject", this, "self.selectedPamAutomaticCheckIn");
        pamSection.CreateStandardRow(
            new UILabelCell(UIResources.lblAutomaticallyCheckInPAMAccountWhenClosingEntry, LABEL_WIDTH * 2, true),
            automaticCheckin);
        
        standardGrid.EmbedUnder(View, headerView);

        var size = standardGrid.GetMinimumSize();
        // The 75 added to the height makes room for the header above the grid.
        View.PreferredSize = new(size.Width, size.Height + 75);
    }

    /// <summary>
    /// Matches on the numeric value. If the stored mode has value 2, the model whose Value is 2 is
    /// returned. If no model matches, Array.Find returns null.
    /// </summary>
    bool IsSelectedPamAutomaticCheckIn(Client.Scaffolds.EnumValueModel val) => val.Value == (long)selectedPamAutomaticCheckIn;
}
