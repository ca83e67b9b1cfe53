/*
 * Hosts an Avalonia-based VPN editor inside a two-tab AppKit view. The General tab shows the given
 * view model's AvaloniaView, and the Advanced tab shows an AdvancedVPNSettingsViewController. The
 * class attributes pair each VPN descriptor type with the view model type used as TViewModel.
 * LoadView must run first: it loads the view model from ConnectionModel.Connection and creates the
 * tabs that AdvancedView, SettingsView and the save paths rely on. On OK and on save, the view
 * model writes into ConnectionModel.Connection, and then the advanced controller writes its part.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.CynoNor.Desktop.ViewModels.VPN;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    [AvaloniaEditorForTypeDescriptor(typeof(GenericVPNAddOnDescriptor), typeof(GenericVPNEditorViewModel))]
    [AvaloniaEditorForTypeDescriptor(typeof(Business.VPNTypeDescriptors.TailscaleVPNTypeDescriptor), typeof(TailscaleVPNEditorViewModel))]
    [AvaloniaEditorForTypeDescriptor(typeof(WireGuardVPNAddOnDescriptor), typeof(WireGuardVPNEditorViewModel))]
    public sealed class VPNSettingsAvaloniaViewController<TViewModel> : VPNSettingsViewController
        where TViewModel : BaseVPNEditorViewModel
    {
        private AdvancedVPNSettingsViewController advancedVPNSettingsViewController;
        private UITabViewItem advancedTab;
        private AvaloniaView<TViewModel> avaloniaView;
        private UITabViewItem generalTab;

        private readonly TViewModel viewModel;
        
        public VPNSettingsAvaloniaViewController(ConnectionEngine engine, IConnectionTypeDescriptor descriptor, TViewModel viewModel) : base(engine, descriptor)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Both view properties read tabs built in LoadView, so they throw a NullReferenceException
        /// if read before it runs.
        /// </summary>
        public override NSView AdvancedView => advancedTab.NativeTabViewItem.View;

        public override NSView SettingsView => generalTab.NativeTabViewItem.View;

        public override void LoadView()
        {
            base.LoadView();

            viewModel.LoadEngine(Engine);
            viewModel.Enabled = true;
            viewModel.Load(String.Empty, SessionAddOnEditMode.Normal, ConnectionModel.Connection);
            
            avaloniaView = new AvaloniaView<TViewModel>(viewModel, Engine);
            // Autoresizing translation is off, so the four constraints added at the end size this
            // view to the General tab.
            avaloniaView.TranslatesAutoresizingMaskIntoConstraints = false;
            
            advancedVPNSettingsViewController = new AdvancedVPNSettingsViewController(Engine, ConnectionTypeDescriptor);
            // Binding vpnEnabled and connectionModel keeps the advanced controller in step with
            // this controller's values, so both tabs edit the same connection model.
            advancedVPNSettingsViewController.Bind(new NSString("vpnEnabled"), this, "vpnEnabled", ObjectHelper.NSDictionaryEmpty);
            advancedVPNSettingsViewController.Bind(new NSString("connectionModel"), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);

            var tabView = new UITabView(Class.Name);

            generalTab = tabView.AddTab(UIResources.lblGeneral);
            advancedTab = tabView.AddTab(UIResources.lblAdvanced);

            tabView.EmbedUnder(View);

            // The Advanced tab item's view is replaced outright by the advanced controller's view.
            // The General tab keeps its own view and receives the Avalonia view as a subview.
            advancedTab.NativeTabViewItem.View = advancedVPNSettingsViewController.View;
            
            generalTab.NativeTabViewItem.View.AddSubview(avaloniaView);

            generalTab.NativeTabViewItem.View.AddConstraints(new[]
            {
                // layout inside SettingsView
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, generalTab.NativeTabViewItem.View, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, generalTab.NativeTabViewItem.View, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, generalTab.NativeTabViewItem.View, NSLayoutAttribute.Bottom, 1f, 0f),
                NSLayoutConstraint.Create(avaloniaView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, generalTab.NativeTabViewItem.View, NSLayoutAttribute.Left, 1f, 0f),
            });
        }

        public override bool Release()
        {
            // If the base refuses release, the children stay alive and false is returned. The
            // null-conditional calls cover a release that happens before LoadView ran.
            if (!base.Release())
                return false;
            
            avaloniaView?.Release();
            advancedVPNSettingsViewController?.Release();
            
            return true;
        }

        public override bool OnBeforeOKClick()
        {
            // A null view model, or one whose CanSave is false, blocks OK without touching the
            // connection.
            if (viewModel == null)
                return false;

            if (!viewModel.CanSave())
                return false;

            // The view model writes first and the advanced controller second, so any field both of
            // them write ends up with the advanced value.
            viewModel.Save(ConnectionModel.Connection);
            advancedVPNSettingsViewController.SaveConnectionFromControls(ConnectionModel.Connection);

            return true;
        }

        public override void LoadConnectionInControls(Connection connection)
        {
            base.LoadConnectionInControls(connection);
            viewModel.Load(String.Empty, SessionAddOnEditMode.Normal, connection);
        }

        public override void SaveConnectionFromControls(Connection connection)
        {
            viewModel.Save(ConnectionModel.Connection);
            advancedVPNSettingsViewController.SaveConnectionFromControls(ConnectionModel.Connection);
        }

        public override void SetToDefault()
        {                           
            // Defaults come from a fresh VPNConnection that replaces the whole VPN section, which
            // the view model then reloads.
            ConnectionModel.Connection.VPN = new VPNConnection();
            viewModel.Load(String.Empty, SessionAddOnEditMode.Normal, ConnectionModel.Connection);
        }
    }
}
