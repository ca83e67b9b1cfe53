/*
 * Shows and saves the dashboard options: auto-focus, the group display mode and a maximum item
 * count. The constructor copies the current options into the widgets, and the predicate picks the
 * combo entry that matches the stored mode. Save writes all three back and always returns true.
 * The maximum count box matters only for the Simple mode, and the change handler hides it for any
 * other mode.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using GLib;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class DashboardUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Widgets

#pragma warning disable CS0649, IDE0044
        [UI] private readonly CheckButton chkAutoFocusDashboard;
        [UI] private readonly ComboBox cbDisplayMode;

        [UI] private readonly Box boxMax;
        [UI] private readonly SpinButton sbMax;
#pragma warning restore CS0649

        #endregion Widgets

        public DashboardUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DashboardUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(DashboardUserInterfacePreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "dashboard";
            Title = UIResources.lblDashboard;

            chkAutoFocusDashboard.Active = OptionManager.Options.AutoFocusDashboard;

            WidgetUtils.PopulateLocalized<GroupDashboardDisplayMode>(cbDisplayMode, mode => mode == OptionManager.Options.GroupDashboardDisplayMode);
            sbMax.Value = OptionManager.Options.GroupDashboardDisplayMax;
        }

        public bool Save()
        {
            OptionManager.Options.AutoFocusDashboard = chkAutoFocusDashboard.Active;
            // ValueAsInt turns the spin button's value into a whole number, so the stored maximum
            // is an integer.
            OptionManager.Options.GroupDashboardDisplayMode = WidgetUtils.GetSelectedValue<GroupDashboardDisplayMode>(cbDisplayMode);
            OptionManager.Options.GroupDashboardDisplayMax = sbMax.ValueAsInt;
            return true;
        }

        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            // For example, switching to Simple shows the box, and switching to any other mode
            // hides it again.
            boxMax.Visible = WidgetUtils.GetSelectedValue<GroupDashboardDisplayMode>(cbDisplayMode) == GroupDashboardDisplayMode.Simple;
        }
    }
}
