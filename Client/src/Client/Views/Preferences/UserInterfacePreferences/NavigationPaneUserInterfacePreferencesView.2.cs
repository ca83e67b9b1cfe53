/*
 * Edits the option that shows the PamVault tab in the navigation pane. The value read at
 * construction is kept so Save can tell whether the user changed it, and only a change raises
 * NeedRefresh for the enclosing paged view.
 */
using Client.Controller;
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class NavigationPaneUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Widgets

#pragma warning disable CS0649, IDE0044
        [UI] private readonly CheckButton chkShowPamVaultTab;
#pragma warning restore CS0649

        #endregion Widgets

        public NavigationPaneUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NavigationPaneUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(NavigationPaneUserInterfacePreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "navigationPane";
            Title = UIResources.gbNavBar;

            // The baseline is captured from the options before any user edit, so Save compares
            // against the value the page opened with.
            initialShowPamVaultTab = chkShowPamVaultTab.Active = OptionManager.Options.UILayoutOption.ShowTabPamVault;
        }

        private bool initialShowPamVaultTab;

        public bool Save()
        {
            OptionManager.Options.UILayoutOption.ShowTabPamVault = chkShowPamVaultTab.Active;

            // For example, on at load and off at save sets NeedRefresh to true, while toggling
            // back to on before saving leaves it false. Once true, it is never reset.
            if (chkShowPamVaultTab.Active != initialShowPamVaultTab)
            {
                NeedRefresh = true;
            }

            return true;
        }
    }
}
