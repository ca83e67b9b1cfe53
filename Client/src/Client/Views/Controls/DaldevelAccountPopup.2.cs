/*
 * A GTK popover for the cloud account: it lists sign-in, sign-out, account and
 * application-password action buttons, shows account details and mirrors three stored options. The
 * private constructor fills the [UI] fields through the builder and pairs each button with an
 * ActionStateManager state, and RefreshActionButtons updates all of them against the main form.
 * SetControlStates copies OptionManager.Options into the widgets and fills the account label only
 * when the engine's data source backs up to the cloud and CloudManager reports a login. The
 * focus-out and toggle handlers write widget values back to the same options as the user edits
 * them.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using FileLogger = Daldevel.RemoteDesktopManager.Managers.LogManager;

namespace Client.Views.Controls;

public class DaldevelAccountPopup : Gtk.PopoverMenu, IActionButtonDisplay
{
    [UI]
    private readonly Gtk.Label lblDaldevelAccount;
    
    [UI]
    private readonly Gtk.Entry txtDaldevelEmail;

    [UI]
    private readonly Gtk.ModelButton mnuUseApplicationPassword;
    
    [UI]
    private readonly Gtk.CheckButton chkDaldevelKeepMeSignedIn;
    
    [UI]
    private readonly Gtk.CheckButton chkDaldevelAutoSignIn;
    
    /// <summary>
    /// The public constructor creates a builder and hands it to the private constructor, which does
    /// all the wiring.
    /// </summary>
    public DaldevelAccountPopup() : this(BuilderHelper.CreateBuilder())
    {
        
    }

    public List<ActionButton> ActionButtons { get; } = new();
    
    /// <summary>
    /// The popover widget is the builder object named after this class; Autoconnect fills the [UI]
    /// fields and connects the handlers, so it must run before mnuUseApplicationPassword is read
    /// below.
    /// </summary>
    private DaldevelAccountPopup(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(DaldevelAccountPopup)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        
        // Each menu button is paired with the action state that decides its enabled or visible
        // state; five are looked up by id, and the last uses the autoconnected field.
        ActionButtons.Add(new ActionButton((Gtk.Button)builder.GetObject("mnuDaldevelSignIn")) { ActionState = ActionStateManager.DaldevelSignInState });
        ActionButtons.Add(new ActionButton((Gtk.Button)builder.GetObject("mnuDaldevelLogout")) { ActionState = ActionStateManager.DaldevelSignOutState });
        ActionButtons.Add(new ActionButton((Gtk.Button)builder.GetObject("mnuCreateDaldevelAccount")) { ActionState = ActionStateManager.DaldevelCreateAccountState });
        ActionButtons.Add(new ActionButton((Gtk.Button)builder.GetObject("mnuEditDaldevelAccount")) { ActionState = ActionStateManager.DaldevelEditAccountState });
        ActionButtons.Add(new ActionButton((Gtk.Button)builder.GetObject("mnuClearApplicationPassword")) { ActionState = ActionStateManager.ClearApplicationPasswordState });
        ActionButtons.Add(new ActionButton(this.mnuUseApplicationPassword) { ActionState = ActionStateManager.AddApplicationPasswordState });
    }

    public IConnectionSource Source => UIManager.FrmMain;

    /// <summary>
    /// Every button is evaluated against the main form as its connection source, whichever window
    /// opened the popover.
    /// </summary>
    public void RefreshActionButtons(ConnectionControlStates states)
    {
        ActionButtons.ForEach(button => button.SetControlState(Source, states));
    }
    
    public void SetControlStates(ConnectionEngine? engine)
    {
        this.txtDaldevelEmail.Text = OptionManager.Options.RDMOUserName;
        this.chkDaldevelAutoSignIn.Active = OptionManager.Options.RDMOAutomaticSignIn;
        this.chkDaldevelKeepMeSignedIn.Active = OptionManager.Options.KeepDaldevelAccountLoggedIn;
        
        // The stored username becomes the menu label only when both it and the application
        // password are non-blank; otherwise the generic resource label is used.
        if (!string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername) && !string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountApplicationPassword))
        {
            this.mnuUseApplicationPassword.Label = OptionManager.Options.DaldevelAccountUsername;
        }
        else
        {
            this.mnuUseApplicationPassword.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.lblApplicationPasswordCustom;
        }

        // A null engine makes the comparison false, so the label is hidden and cleared as in the
        // not-logged-in case.
        if (engine?.DataSource.BackupConnectionType == BackupConnectionType.DaldevelCloud &&
            CloudManager.IsLogged)
        {
            try
            {
                var userInfo = CloudManager.GetAccountInfo();
                if (userInfo != null)
                {
                    this.lblDaldevelAccount.Visible = true;
                    this.lblDaldevelAccount.Text = $"{userInfo.Email}\n{userInfo.FirstName} {userInfo.LastName}";
                }
                else
                {
                    this.lblDaldevelAccount.Visible = false;
                }
            }
            catch (UserCancelConnectionException)
            {
                this.lblDaldevelAccount.Visible = false;
                return;
            }
        }
        else
        {
            this.lblDaldevelAccount.Visible = false;
            this.lblDaldevelAccount.Text = string.Empty;
        }
    }
    
    private void OnDaldevelEmailFocusOut(object sender, Gtk.FocusOutEventArgs args)
    {
        // A null entry stores an empty string rather than null.
        OptionManager.Options.RDMOUserName = this.txtDaldevelEmail?.Text ?? string.Empty;
    }

    private void OnToggleAutoSignIn(object sender, EventArgs args)
    {
        OptionManager.Options.RDMOAutomaticSignIn = this.chkDaldevelAutoSignIn.Active;
    }
    
    private void OnToggleKeepMeSignedIn(object sender, EventArgs args)
    {
        OptionManager.Options.KeepDaldevelAccountLoggedIn = this.chkDaldevelKeepMeSignedIn.Active;
    }
}
