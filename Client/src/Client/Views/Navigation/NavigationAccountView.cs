/*
 * Shows the signed-in account's name, email, full name and role badges, alongside toggle buttons
 * for the UI theme and the menu style. The constructor builds the view from a Builder, connects
 * the [UI] fields and wraps two labels as colored labels. LoadSettings reads the current data
 * source engine and the shared options into the widgets. The theme and menu handlers write the
 * chosen toggle back to the options. They refresh the main window only when the stored value
 * actually changed. The shared settings handler opens a modal window.
 */
using System;
using Gdk;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using DataSourceManager = Daldevel.RemoteDesktopManager.Managers.DataSourceManager;

namespace Client.Views.Navigation
{
    public class NavigationAccountView : Box
    {
        [UI] private readonly Button butSharedSettings;
        [UI] private readonly Label lblName;
        [UI] private readonly Label lblEmail;
        [UI] private readonly Label lblFullName;
        [UI] private readonly ToggleButton butLightTheme;
        [UI] private readonly ToggleButton butDarkTheme;
        [UI] private readonly ToggleButton butSystemTheme;

        [UI] private readonly ToggleButton butRibbonMenu;
        [UI] private readonly ToggleButton butRegularMenu;
        [UI] private readonly Image imgAdministrator;
        [UI] private readonly Image imgIsSystemDBA;
        [UI] private readonly Grid gridSettings;

        private readonly ColorLabel lblAdministrator;
        private readonly ColorLabel lblIsSystemDBA;

        public NavigationAccountView()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The root widget is the builder object named after this class. Autoconnect fills the [UI]
        /// fields and hooks up the handlers below.
        /// </summary>
        private NavigationAccountView(Builder builder)
            : base(builder.GetRawOwnedObject(nameof(NavigationAccountView)))
        {
            builder.Autoconnect(this);
            this.Translate();
            // These two labels are not [UI] fields. They are wrapped from the raw builder objects
            // so both can share the theme's info foreground color.
            lblAdministrator = new ColorLabel(builder.GetRawOwnedObject("lblAdministrator"));
            lblIsSystemDBA = new ColorLabel(builder.GetRawOwnedObject("lblIsSystemDBA"));
            lblIsSystemDBA.TextColor = lblAdministrator.TextColor = ThemeManager.InfoForeColor;
            // Caps the settings grid at 450 so the toggles do not stretch across a wide window.
            WidgetUtils.SetMaxWidth(gridSettings, 450);
        }

        /// <summary>
        /// Set by LoadSettings and null before it runs. Every Engine access in LoadSettings happens
        /// after this assignment.
        /// </summary>
        private ConnectionEngine Engine { get; set; }

        public void LoadSettings()
        {
            Engine = EngineCurrencyManager.DataSourceEngine;

            // Light and Dark map to their own toggles. Any other theme value, System included,
            // selects the system toggle.
            ToggleButton active;
            switch (OptionManager.Options.CommonUITheme)
            {
                case CommonUITheme.Light:
                    active = butLightTheme;
                    break;
                case CommonUITheme.Dark:
                    active = butDarkTheme;
                    break;
                default:
                    active = butSystemTheme;
                    break;
            }

            active.Active = true;

            // Any style other than RegularMenu selects the ribbon toggle.
            if (OptionManager.Options.Style == WindowUIStyle.RegularMenu)
            {
                active = butRegularMenu;
            }
            else
            {
                active = butRibbonMenu;
            }

            active.Active = true;
            lblName.Text = Engine.Context.User.CurrentLoggedUserName;
            var email = SecurityManager.GetUserEmail(Engine);
            // The email is blanked when it is identical to the user name, so a login like "a@b"
            // with email "a@b" is not shown twice.
            lblEmail.Text = email != lblName.Text ? email : string.Empty;

            // Without a user entity the full name is cleared rather than left from an earlier
            // load.
            if (Engine.Context.User.UserEntity != null)
            {
                lblFullName.Text = Engine.Context.User.UserEntity.UserProfile.FirstName + " " + Engine.Context.User.UserEntity.UserProfile.LastName;
            }
            else
            {
                lblFullName.Text = string.Empty;
            }

            // When no distinct email exists and the logged name differs from the Windows account
            // name, the Windows account name fills the email line instead.
            if (string.IsNullOrEmpty(lblEmail.Text) && lblName.Text != SecurityManager.CurrentWindowsUserName)
            {
                lblEmail.Text = SecurityManager.CurrentWindowsUserName;
            }

            var dataSource = Engine.DataSource;

            imgAdministrator.Visible
                = lblAdministrator.Visible
                    = dataSource.Context.IsAdministrator;

            // The system DBA badge needs an advanced data source that is not SQLite, and also the
            // data source's system-administrator flag.
            var evalIsSytemDBA = dataSource.IsAdvancedDataSource && !DataSourceManager.IsSQLite;

            imgIsSystemDBA.Visible
                = lblIsSystemDBA.Visible
                    = evalIsSytemDBA && dataSource.Security.IsSystemAdministrator;

            butSharedSettings.Visible = SharedSettingsManager.IsSupported(dataSource);
        }

        /// <summary>
        /// When neither menu toggle is active the style stays as it was, so the early return below
        /// skips the refresh.
        /// </summary>
        private void OnMenuTypeChange(object sender, EventArgs args)
        {
            WindowUIStyle lastStyle = OptionManager.Options.Style;

            if (butRegularMenu.Active)
            {
                OptionManager.Options.Style = WindowUIStyle.RegularMenu;
            }
            else if (butRibbonMenu.Active)
            {
                OptionManager.Options.Style = WindowUIStyle.RibbonMenu;
            }

            if (OptionManager.Options.Style == lastStyle)
                return;

            UIManager.FrmMain.RefreshSectionVisibility();
        }

        /// <summary>
        /// Support is checked again here before opening the window, which is disposed once its
        /// modal Run returns.
        /// </summary>
        private void OnsharedSettings(object sender, EventArgs args)
        {
            if (!SharedSettingsManager.IsSupported())
                return;

            using (SharedSettingsWindow window = new SharedSettingsWindow())
            {
                window.Run();
            }
        }

        /// <summary>
        /// The theme starts as System, so it remains System if no toggle reports active.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs args)
        {
            CommonUITheme lastTheme = OptionManager.Options.CommonUITheme;
            var theme = CommonUITheme.System;

            if (butLightTheme.Active)
            {
                theme = CommonUITheme.Light;
            }
            else if (butDarkTheme.Active)
            {
                theme = CommonUITheme.Dark;
            }
            else if (butSystemTheme.Active)
            {
                theme = CommonUITheme.System;
            }

            // The theme is applied even when unchanged. The check below compares against the
            // option as it stands after this call, so translation and dashboard redraw happen only
            // on a real change.
            UIService.SetUITheme(theme);

            if (lastTheme == OptionManager.Options.CommonUITheme)
                return;

            UIManager.FrmMain.Translate();
            UIManager.FrmMain.RefreshDashboard();
        }
    }
}
