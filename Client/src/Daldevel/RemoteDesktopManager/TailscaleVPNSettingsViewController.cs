/*
 * Builds a two-tab VPN settings pane whose General tab holds an Avalonia view of a view model and
 * whose Advanced tab holds the shared advanced VPN settings controller. LoadView creates the view
 * model and the advanced controller. It binds the advanced controller to this controller's
 * vpnEnabled and connectionModel keys and embeds both views in a tab view. Saving writes the
 * connection through the view model first and the advanced controller second. Release tears down
 * both parts once the base release succeeds. The Tailscale subclass only adds a reset that clears
 * two VPN fields and reloads the editor.
 */
using System;
using AppKit;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using Services;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteConnections;
using UniformTypeIdentifiers;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// The new() constraint lets LoadView build the view model itself, so each subclass only chooses
/// the view model type.
/// </summary>
public abstract class BaseAvaloniaVPNSettingsViewController<TViewModel> : VPNSettingsViewController where TViewModel : class, IVPNSettingsViewModel, new()
{
    AdvancedVPNSettingsViewController advancedVPNSettingsViewController;
    UITabViewItem advancedTab;
    AvaloniaView <TViewModel> avaloniaView;
    UITabViewItem generalTab;
    
    protected BaseAvaloniaVPNSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    /// <summary>
    /// Set in LoadView and null before it, so SaveConnectionFromControls and the subclass's
    /// SetToDefault need the view to be loaded first.
    /// </summary>
    protected TViewModel ViewModel { get; private set; }
    
    /// <summary>
    /// Both views come from tabs created in LoadView, so reading either one before then
    /// dereferences a null tab and throws.
    /// </summary>
    public override NSView AdvancedView => this.advancedTab.NativeTabViewItem.View;
    public override NSView SettingsView => this.generalTab.NativeTabViewItem.View;
    
    
    public override void LoadView()
    {
        base.LoadView();

        this.ViewModel = new TViewModel();
        this.ViewModel.Enabled = true;
        this.ViewModel.LoadConnectionInControls(Engine, this.ConnectionModel.Connection, String.Empty, SessionAddOnEditMode.Full);

        avaloniaView = new AvaloniaView <TViewModel>(this.ViewModel, this.Engine);
        avaloniaView.TranslatesAutoresizingMaskIntoConstraints = false;

        this.advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(this.Engine, this.ConnectionTypeDescriptor);
        // These bindings keep the advanced controller's vpnEnabled and connectionModel in step
        // with the same keys on this controller.
        this.advancedVPNSettingsViewController.Bind(new NSString("vpnEnabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
        this.advancedVPNSettingsViewController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
        
        UITabView tabView = new UITabView(this.Class.Name, false);
        this.generalTab = tabView.AddTab(UIResources.lblGeneral);
        this.advancedTab = tabView.AddTab(UIResources.lblAdvanced);
        tabView.EmbedUnder(this.View, null, null);
        
        // Reading the advanced controller's View makes AppKit load it, and that view replaces the
        // tab's empty content.
        this.advancedTab.NativeTabViewItem.View = this.advancedVPNSettingsViewController.View;
        
        // Set the generic view
        this.generalTab.NativeTabViewItem.View.AddSubview(avaloniaView);
        
        // Apply the view constraints
        this.generalTab.NativeTabViewItem.View.AddConstraints(new []
        {
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.generalTab.NativeTabViewItem.View, NSLayoutAttribute.Top, 1.0f, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.generalTab.NativeTabViewItem.View, NSLayoutAttribute.Right, 1.0f, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.generalTab.NativeTabViewItem.View, NSLayoutAttribute.Bottom, 1.0f, 0),
            NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.generalTab.NativeTabViewItem.View, NSLayoutAttribute.Left, 1.0f, 0)
        });
    }

    public override bool Release()
    {
        // If the base release fails, false is returned and the embedded view and advanced
        // controller are not released.
        if (!base.Release())
        {
            return false;
        }
        
        this.avaloniaView?.Release();
        this.advancedVPNSettingsViewController?.Release();
        
        return true;
    }

    public override void SaveConnectionFromControls(Connection connection)
    {
        // The view model writes first and the advanced controller second, so the advanced values
        // win on any field both of them set.
        this.ViewModel.SaveConnectionFromControls(connection);
        this.advancedVPNSettingsViewController.SaveConnectionFromControls(connection);
    }
}

[EditorForTypeDescriptor(typeof(TailscaleVPNTypeDescriptor))]
public class TailscaleVPNSettingsViewController : BaseAvaloniaVPNSettingsViewController<TailscaleVPNEditorViewModel>
{
    public TailscaleVPNSettingsViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
    {
    }

    public override void SetToDefault()
    {
        this.ConnectionModel.Connection.VPN.TailscaleAdditionalParameter = String.Empty;
        this.ConnectionModel.Connection.VPN.UseUnifiedVPN = false;
        // Reloading pushes the cleared values back into the controls, which would otherwise keep
        // showing the old ones.
        this.ViewModel.LoadConnectionInControls(Engine, ConnectionModel.Connection, String.Empty, SessionAddOnEditMode.Full);
    }
}
