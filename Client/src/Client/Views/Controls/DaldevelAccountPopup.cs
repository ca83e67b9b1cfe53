/*
 * Popover for the Daldevel cloud account: it copies the sign-in options into its widgets and
 * writes each edit straight back to OptionManager.Options. The private constructor loads the
 * popover from a builder, autoconnects the [UI] fields and signal handlers, translates the texts
 * and registers six menu buttons as ActionButtons, each tied to an ActionStateManager state.
 * SetControlStates is the refresh step and takes the current engine. It fills the entry, the check
 * boxes and the account label. The toggle and focus-out handlers then store changes at once, with
 * no separate save step.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;
using Object = GLib.Object;

namespace Client.Views.Controls
{
    public class DaldevelAccountPopup : PopoverMenu, IActionButtonDisplay
    {
        /// <summary>
        /// Each popover gets a fresh builder, so each instance owns its own widget tree.
        /// </summary>
        public DaldevelAccountPopup() : this(BuilderHelper.CreateBuilder()) { }

        #pragma warning disable 649
        [UI]
        private readonly Label lblDaldevelAccount;
        [UI]
        private readonly Entry txtDaldevelEmail;
        [UI]
        private readonly ModelButton mnuUseApplicationPassword;
        [UI]
        private readonly CheckButton chkDaldevelKeepMeSignedIn;
        [UI]
        private readonly CheckButton chkDaldevelAutoSignIn;
        #pragma warning restore 649

        public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

        private DaldevelAccountPopup(Builder builder) : base(builder.GetRawOwnedObject("DaldevelAccountPopup"))
        {
            // Autoconnect fills the [UI] fields and hooks up the handlers below, so it must run
            // before any field is used.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Each button's sensitivity is driven by the ActionStateManager state it is paired
            // with. The lookups cast straight to Button, so a renamed builder object fails here.
            ActionButtons.Add(new ActionButton((Button)builder.GetObject("mnuDaldevelSignIn")){ActionState = ActionStateManager.DaldevelSignInState});
            ActionButtons.Add(new ActionButton((Button)builder.GetObject("mnuDaldevelLogout")){ActionState = ActionStateManager.DaldevelSignOutState});
            ActionButtons.Add(new ActionButton((Button)builder.GetObject("mnuCreateDaldevelAccount")){ActionState = ActionStateManager.DaldevelCreateAccountState});
            ActionButtons.Add(new ActionButton((Button)builder.GetObject("mnuEditDaldevelAccount")){ActionState = ActionStateManager.DaldevelEditAccountState});
            ActionButtons.Add(new ActionButton((Button)builder.GetObject("mnuClearApplicationPassword")){ActionState = ActionStateManager.ClearApplicationPasswordState});
            ActionButtons.Add(new ActionButton(mnuUseApplicationPassword){ActionState = ActionStateManager.AddApplicationPasswordState});
        }

        /// <summary>
        /// The main form acts as the connection source for these action buttons.
        /// </summary>
        public IConnectionSource Source => UIManager.FrmMain;

        /// <summary>
        /// Fills the controls from the stored options and shows account details only when the
        /// engine's data source uses the Daldevel server and a session is open.
        /// </summary>
        public void SetControlStates(ConnectionEngine engine)
        {
            txtDaldevelEmail.Text = OptionManager.Options.RDMOUserName;
            chkDaldevelAutoSignIn.Active = OptionManager.Options.RDMOAutomaticSignIn;
            chkDaldevelKeepMeSignedIn.Active = OptionManager.Options.KeepDaldevelAccountLoggedIn;

            // The entry shows the stored username only when both the username and the application
            // password are set. Otherwise it shows the generic resource label.
            if (!string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername) &&
                !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountApplicationPassword))
            {
                mnuUseApplicationPassword.Label = OptionManager.Options.DaldevelAccountUsername;
            }
            else
            {
                mnuUseApplicationPassword.Label = UIResources.mnuApplicationPassword;
            }

            // Account details appear only when the current data source backs onto the Daldevel
            // server and a session is logged in. A null engine takes the else branch.
            if (engine?.DataSource.BackupConnectionType == BackupConnectionType.DaldevelServer && CloudManager.IsLogged)
            {
                // GetAccountInfo can end in a user-cancelled connection. Both that case and a null
                // result hide the label and do not raise an error.
                try
                {
                    var info = CloudManager.GetAccountInfo();
                    if (info != null)
                    {
                        lblDaldevelAccount.Visible = true;
                        lblDaldevelAccount.Text = $"{info.Email}\n{info.FirstName} {info.LastName}";
                    }
                    else
                    {
                        lblDaldevelAccount.Visible = false;
                    }
                }
                catch (UserCancelConnectionException)
                {
                    lblDaldevelAccount.Visible = false;
                }
            }
            else
            {
                lblDaldevelAccount.Visible = false;
                // Clearing the text as well stops old account details from showing the next time
                // the label becomes visible.
                lblDaldevelAccount.Text = string.Empty;
            }
        }

        /// <summary>
        /// The email is saved when the entry loses focus, not on each keystroke. A null field or
        /// null text is stored as an empty string.
        /// </summary>
        private void OnDaldevelEmailFocusOut(object sender, FocusOutEventArgs args)
        {
            OptionManager.Options.RDMOUserName = txtDaldevelEmail?.Text ?? string.Empty;
        }

        private void OnToggleAutoSignIn(object sender, System.EventArgs args)
        {
            OptionManager.Options.RDMOAutomaticSignIn = chkDaldevelAutoSignIn.Active;
        }

        private void OnToggleKeepMeSignedIn(object sender, System.EventArgs args)
        {
            OptionManager.Options.KeepDaldevelAccountLoggedIn = chkDaldevelKeepMeSignedIn.Active;
        }
    }
}
