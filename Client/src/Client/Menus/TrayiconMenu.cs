using System;
using System.Collections.Generic;

using Client.Helpers;
using Client.Models.MenuItemModel;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;

using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Exception = System.Exception;
using Key = Gdk.Key;
using Window = Gtk.Window;

using IOUtils = Daldevel.RemoteDesktopManager.Utils.IOUtils;

namespace Client.Menus
{
    /// <summary>
    /// Tray icon menu built from the shared builder definition; every item's visibility and
    /// sensitivity come from its predicates on each Refresh.
    /// </summary>
    public class TrayiconMenu : Menu
    {
        public TrayiconMenu() : this(BuilderHelper.CreateBuilder())
        {
        }

        readonly List<TrayiconButton> menuItems = new ();

        private readonly TrayiconButton mnuOpen;
        private TrayiconMenu(Builder builder) : base(builder.GetRawOwnedObject("TrayiconMenu"))
        {
            // Autoconnect must run before item lookup so that the OnOpen, OnMinimize, OnMaximize
            // and OnQuit handlers are bound to the builder signals.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Each item is taken with a reference of its own, so it outlives the builder.
            menuItems.Add(mnuOpen = new TrayiconButton(builder.GetRawOwnedObject("mnuOpen")));
            menuItems.Add(new TrayiconButton(builder.GetRawOwnedObject("mnuMaximize")));
            menuItems.Add(new TrayiconButton(builder.GetRawOwnedObject("mnuMinimize")));
            menuItems.Add(new TrayiconButton(builder.GetRawOwnedObject("mnuQuit")));

            // Applies the predicates once so the menu never shows the defaults set in the
            // TrayiconButton constructor.
            Refresh();
        }

        public MenuItem MnuOpen => mnuOpen;

        /// <summary>
        /// Re-evaluates every item's predicates; call it before showing the menu when the state
        /// they read may have changed.
        /// </summary>
        public void Refresh()
        {
            menuItems.ForEach(item => item.RefreshState());
        }

        public void OnOpen(object sender, EventArgs args)
        {
            UIManager.RestoreApplication(UIManager.FrmMain, false);
        }

        public void OnMinimize(object sender, EventArgs args)
        {
            // Iconify is reached only when the main form is a Gtk window; otherwise minimizing
            // does nothing.
            if (UIManager.FrmMain is Window window)
                window.Iconify();
        }

        public void OnMaximize(object sender, EventArgs args)
        {
            UIManager.MaximizeApplication();
        }

        public void OnQuit(object sender, EventArgs args)
        {
            // The main form is restored before quitting, so the quit path starts from a visible
            // window.
            UIManager.RestoreApplication(UIManager.FrmMain, false);
            ActionManager.QuitApplication(true);
        }

        /// <summary>
        /// Wraps a builder item and recomputes its state from the two delegates, which default to
        /// always true.
        /// </summary>
        class TrayiconButton : MenuItem
        {
            public Func<bool> Visible { get; set; } = () => true;
            public Func<bool> Sensitive { get; set; } = () => true;

            public TrayiconButton(System.IntPtr raw) : base(raw)
            {
                base.Visible = true;
                base.Sensitive = true;
            }

            public void RefreshState()
            {
                base.Visible = Visible();
                base.Sensitive = Sensitive();
            }
        }
    }
}
