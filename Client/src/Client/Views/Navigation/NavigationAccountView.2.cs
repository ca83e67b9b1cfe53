/*
 * Shows the signed-in account and the client's look-and-feel options in a panel built from a Gtk
 * builder definition. LoadSettings reads the current options and the active data source engine,
 * sets the theme and menu toggle buttons, and fills the name, email, full name and role widgets.
 * The toggle handlers write the chosen theme or menu style back into the shared options. They
 * refresh the main form only when the stored value really changed, so reloading the value that is
 * already stored leaves the main form alone.
 */
using System;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;

namespace Client.Views.Navigation
{
    public class NavigationAccountView : Box
    {
        #region Widgets
        
        // Account
        [UI] private readonly Button butSharedSettings;
        [UI] private readonly Label lblName;
        [UI] private readonly Label lblEmail;
        [UI] private readonly Label lblFullName;

        // Theme
        [UI] private readonly ToggleButton butLightTheme;
        [UI] private readonly ToggleButton butDarkTheme;
        [UI] private readonly ToggleButton butSystemTheme;

        // Menus
        [UI] private readonly ToggleButton butRibbonMenu;
        [UI] private readonly ToggleButton butRegularMenu;
        
        // Roles
        [UI] private readonly Image imgAdministrator;
        [UI] private readonly Image imgIsSystemDBA;
        [UI] private readonly Grid gridSettings;

        /// <summary>
        /// Built by hand from builder objects rather than autoconnected, so they are assigned in
        /// the constructor after Autoconnect.
        /// </summary>
        private readonly ColorLabel lblAdministrator;
        private readonly ColorLabel lblIsSystemDBA;
        
        #endregion
        
        #region Constructors
        /// <summary>
        /// Each instance gets a fresh builder, so every view owns its own widget tree.
        /// </summary>
        public NavigationAccountView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NavigationAccountView(Builder builder) 
            : base(builder.GetRawOwnedObject("NavigationAccountView"))
        {
            // Autoconnect fills the [UI] fields, so it has to run before the lines below that read
            // those fields.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            lblAdministrator = new ColorLabel(builder.GetRawOwnedObject("lblAdministrator"));
            lblIsSystemDBA = new ColorLabel(builder.GetRawOwnedObject("lblIsSystemDBA"));

            // Both role labels share the theme's info color, so they read as secondary text next
            // to their icons.
            lblIsSystemDBA.TextColor = lblAdministrator.TextColor =
                ThemeManager.InfoForeColor;
            
            // Caps the settings grid at 450 so it does not stretch across a wide window.
            gridSettings.SetMaxWidth(450);
        }
        #endregion
        
        #region Public methods
        public void LoadSettings()
        {
            // Engine must be set first because every account line below reads through it.
            Engine = EngineCurrencyManager.DataSourceEngine;

            // Any value other than Light or Dark, System included, activates the system theme
            // button.
            switch (OptionManager.Options.LinuxTheme)
            {
                case LinuxUITheme.Light:
                    butLightTheme.Active = true;
                    break;
                case LinuxUITheme.Dark:
                    butDarkTheme.Active = true;
                    break;
                default:
                    butSystemTheme.Active = true;
                    break;
            }

            ToggleButton type;
            // Any style other than Regular shows as the ribbon menu.
            if (OptionManager.Options.Style == WindowUIStyle.Regular)
            {
                type = butRegularMenu;
            }
            else
            {
                type = butRibbonMenu;
            }

            type.Active = true;

            lblName.Text = Engine.Context.User.CurrentLoggedUserName;
            var mail = SecurityManager.GetUserEmail(Engine);
            // The email is blanked when it only repeats the login name, e.g. name "jdoe" and mail
            // "jdoe" leave the email label empty.
            lblEmail.Text = mail == lblName.Text ? string.Empty : mail;

            // Full name is first and last name joined by one space, and it is cleared when the
            // user has no entity.
            if (this.Engine.Context.User.UserEntity != null)
                lblFullName.Text = this.Engine.Context.User.UserEntity.UserProfile.FirstName + " " + this.Engine.Context.User.UserEntity.UserProfile.LastName;
            else
                lblFullName.Text = string.Empty;

            // With no email to show, the OS user name fills that line, but only when it differs
            // from the login name already shown.
            if (string.IsNullOrEmpty(lblEmail.Text) && lblName.Text != SecurityManager.CurrentWindowsUserName)
                lblEmail.Text = SecurityManager.CurrentWindowsUserName;

            var ds = Engine.DataSource;

            // The icon and label are shown or hidden together.
            imgAdministrator.Visible = lblAdministrator.Visible = ds.Context.IsAdministrator;

            // The system DBA role is only shown for advanced data sources that are not SQLite,
            // whatever the security layer reports.
            bool canBeSystemAdmin =
                ds.IsAdvancedDataSource
                && !DataSourceManager.IsSQLite;

            imgIsSystemDBA.Visible = lblIsSystemDBA.Visible = canBeSystemAdmin && ds.Security.IsSystemAdministrator;

            // The button appears only when shared settings are supported for this data source.
            butSharedSettings.Visible = SharedSettingsManager.IsSupported(ds);
        }
        #endregion
        
        #region Private methods
        /// <summary>
        /// Set by LoadSettings; it stays null until the first call.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Managers.ConnectionEngine Engine { get; set; }

        #endregion
        
        #region Event handlers

        /// <summary>
        /// If neither menu button is active, Style keeps its old value and the method returns
        /// before any refresh.
        /// </summary>
        private void OnMenuTypeChange(object sender, EventArgs args)
        {
            WindowUIStyle beforeChange = OptionManager.Options.Style;
            
            if (butRegularMenu.Active)
            {
                OptionManager.Options.Style = WindowUIStyle.Regular;
            }
            else if (butRibbonMenu.Active)
            {
                OptionManager.Options.Style = WindowUIStyle.Ribbon;
            }
            
            if (OptionManager.Options.Style == beforeChange)
            {
                return;
            }

            // Section visibility on the main form depends on the menu style, so it is recomputed
            // only after a real change.
            UIManager.FrmMain.RefreshSectionVisibility();
        }

        private void OnsharedSettings(object sender, EventArgs args)
        {
            // Support is checked again at click time, using the overload that takes no data
            // source.
            if (!SharedSettingsManager.IsSupported())
            {
                return;
            }

            // The window is disposed once Run returns.
            using (var window = new SharedSettingsWindow())
             {
                 window.Run();
             }
        }

        /// <summary>
        /// Reads whichever theme button is active, and if none is, the stored theme stays as it
        /// was.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs args)
        {
            LinuxUITheme beforeChange = OptionManager.Options.LinuxTheme;
            if (butLightTheme.Active)
            {
                OptionManager.Options.LinuxTheme = LinuxUITheme.Light;
            }
            else if (butDarkTheme.Active)
            {
                OptionManager.Options.LinuxTheme = LinuxUITheme.Dark; 
            }
            else if (butSystemTheme.Active)
            {
                OptionManager.Options.LinuxTheme = LinuxUITheme.System; 
            }
            
            if (OptionManager.Options.LinuxTheme == beforeChange)
            {
                return;
            }
            
            // After a real theme change the main form is translated again and its dashboard
            // redrawn.
            UIManager.FrmMain.Translate();
            ((IMainForm)UIManager.FrmMain).RefreshDashboard();
        }
        #endregion
    }
    
}
