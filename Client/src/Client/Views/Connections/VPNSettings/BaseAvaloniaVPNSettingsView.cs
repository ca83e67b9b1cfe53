/*
 * Base class for VPN settings editors that host an Avalonia form in a GTK container. The
 * constructor builds a fresh view model, embeds and shows it, then loads the connection and its
 * VPN add-on properties into it. Subclasses must name their VPN application and implement
 * LoadInControls. The other IBaseVPNSettingsView members default to no-ops, to returning true, or
 * to the base save.
 */
using System;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Client.Views.Controls;
using Client.Utils;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.VPNSettings
{
    public abstract class BaseAvaloniaVPNSettingsView<TViewModel> : BaseConnectionSettingsView, IBaseVPNSettingsView where TViewModel : class, IVPNSettingsViewModel, new()
    {
        [UI] private readonly AvaloniaWidget<TViewModel> avaloniaWidget = null;
        /// <summary>
        /// Identifies which VPN application this editor configures, and each concrete subclass
        /// supplies it.
        /// </summary>
        public abstract VPNApplication Application { get; }

        public Guid CurrentConnectionID { get; set; }
        public bool IsEmbeddedMode { get; set; }
        public bool IsPrivate { get; set; }
        
        public TViewModel ViewModel => avaloniaWidget.ViewModel;
        
        public bool UseCredentialRepository { get; set; }

        /// <summary>
        /// By default saving is always allowed, and subclasses may override this to refuse a save.
        /// </summary>
        public virtual bool CanSaveConnectionFromControls()
        {
            return true;
        }

        public virtual void SetControlStates()
        {
        }

        public virtual void RefreshVPNList()
        {
        }

        public abstract void LoadInControls(Connection connection);

        public virtual bool Save()
        {
            return base.Save();
        }

        protected BaseAvaloniaVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            Hexpand = true;
            HexpandSet = true;
            Vexpand = true;
            VexpandSet = true;
            Expand = true;            
            Valign = Align.Start;

            avaloniaWidget = new AvaloniaWidget<TViewModel>(engine, new TViewModel());
            avaloniaWidget.Hexpand = true;
            avaloniaWidget.HexpandSet = true;
            avaloniaWidget.Vexpand = true;
            avaloniaWidget.VexpandSet = true;
            avaloniaWidget.Expand = true;            
            avaloniaWidget.Valign = Align.Start;
            Add(avaloniaWidget);

            ShowAll();
            // connection.VPN and its AddOn must be non-null here. The add-on's Properties value is
            // passed so the view model receives the VPN-specific settings as well as the
            // connection.
            ViewModel.LoadConnectionInControls(engine, connection, connection.VPN.AddOn.Properties);
        }
        
        /// <summary>
        /// Sensitivity goes through the view model's Enabled flag rather than the GTK Sensitive
        /// property of this container.
        /// </summary>
        public void SetSensitive(bool isSensitive)
        {
            ViewModel.Enabled = isSensitive;
        }
    }    
}
