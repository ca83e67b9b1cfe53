/*
 * Edits the one-time-password settings of a connection in a GTK view loaded from a builder
 * resource. The value can be a key, account and application typed in directly, a reference to
 * another credential picked from a list, or a private-vault search string. The source-mode combo
 * decides which of these row groups is shown. SetControlStates reads that combo and shows or hides
 * each size group's widgets, and RefreshCredentialCombo fills the credential list for the chosen
 * mode. Public properties map the widgets to plain values, while the advanced and recovery-code
 * values live in auto-properties edited through modal windows.
 */
using System;
using System.Linq;
using Daldevel.CredentialDataProvider.Json;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Inventory;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Client.Utils;
using Client.Windows;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows.DataEntries;

namespace Client.Views.Connections
{
  public partial class OTPSettingsView : BaseView
  {
    /// <summary>
    /// Model column that holds the enum value or Connection object; column 0 holds the display
    /// text, as RefreshCredentialCombo appends the name first and the connection second.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;
    
    [Builder.Object]
    private readonly Grid gridGeneral;
    
    [Builder.Object]
    private readonly Entry txtQRCodeAccount;
    [Builder.Object]
    private readonly Entry txtQRCodeApplication;
    [Builder.Object]
    private readonly Entry txtOTPPrivateVaultSearch;
    [Builder.Object]
    private readonly ComboBox cbOTPSourceMode;
    [Builder.Object]
    private readonly ComboBox cbCredential;
    
    [Builder.Object]
    private readonly SizeGroup sgDefault;
    [Builder.Object]
    private readonly SizeGroup sgSource;
    [Builder.Object]
    private readonly SizeGroup sgOTPPrivateVaultSearch;
    [Builder.Object]
    private readonly SizeGroup sgCredentialRepository;

    /// <summary>
    /// These two are wrapped by hand in the constructor around raw builder widgets instead of being
    /// filled by Autoconnect.
    /// </summary>
    private readonly PasswordEntry txtKey;
    private readonly PasswordVisibilityButton butHidePassword;

    private readonly Connection credentialsConnection;

    /// <summary>
    /// Backing fields whose setters also refresh the UI; see AllowSelectCredential and IsPrivate.
    /// </summary>
    private bool allowSelectCredential;
    private bool isPrivate;
    
    public OTPSettingsView(ConnectionEngine engine, Connection credentialsConnection) : this(engine, credentialsConnection, Helpers.BuilderHelper.CreateBuilder())
    {
    }

    private OTPSettingsView(ConnectionEngine engine, Connection credentialsConnection, Builder builder) : base(engine, builder.GetRawOwnedObject("OTPSettingsView"))
    {
      // Autoconnect must run before anything below, because it fills the [Builder.Object] fields
      // that the rest of the constructor reads.
      builder.Autoconnect(this);
      this.credentialsConnection = credentialsConnection;

      Helpers.BuilderHelper.Translate(this);
      butHidePassword = new PasswordVisibilityButton(builder.GetRawOwnedObject("butHidePassword"));

      // TouchConnection hands the edited connection to the password wrapper; what it does with it
      // is up to PasswordEntry.
      txtKey = new PasswordEntry(builder.GetRawOwnedObject("txtKey"), butHidePassword)
      {
        TouchConnection = this.credentialsConnection
      };

      // Administrators and private connections get the reveal button; for anyone else it is
      // removed from the grid outright, not just hidden.
      if (this.Engine.Context.IsAdministrator || this.credentialsConnection.IsPrivate)
      {
        this.butHidePassword.Visible = true;
      }
      else
      {
        this.gridGeneral.Remove(this.butHidePassword);
      }


      // Order matters: the source combo is filled first because both the credential list and the
      // visibility rules read its active value. IsPrivate is still false at this point, so the
      // choices are built for the non-private case until the property is set.
      this.RefreshSourceModeCombo();
      this.RefreshCredentialCombo();
      this.SetControlStates();
    }


  /// <summary>
  /// Setting this re-runs SetControlStates at once, so the source rows appear or vanish without
  /// another call.
  /// </summary>
  public bool AllowSelectCredential
    {
      get => this.allowSelectCredential;
      set
      {
        this.allowSelectCredential = value;
        this.SetControlStates();
      }
    }

    /// <summary>
    /// The setter clears and refills the source-mode combo, so set it before OTPCredentialId or
    /// OTPPrivateVaultSearchString, which select a mode in that combo.
    /// </summary>
    public bool IsPrivate
    {
      get => this.isPrivate;
      set
      {
        this.isPrivate = value;
        this.RefreshSourceModeCombo();
      }
    }

    public string OTPAccount
    {
      get => this.txtQRCodeAccount.Text;
      set => this.txtQRCodeAccount.Text = value;
    }

    public string OTPApplication
    {
      get => this.txtQRCodeApplication.Text;
      set => this.txtQRCodeApplication.Text = value;
    }

    public OTPCodeSize OTPCodeSize { get; set; }

    public string OTPCredentialId
    {
      get
      {
        var credentialSourceMode = this.CurrentOTPCredentialSourceMode;
        var individualCrendential = this.CurrentCrendential;

        // An id comes back only in the two list-based modes with a row selected; in mode None, for
        // example, a leftover selection still yields an empty string.
        if ((credentialSourceMode != OTPCredentialSourceMode.CredentialRepository && credentialSourceMode != OTPCredentialSourceMode.PrivateVaultDaldevel) || individualCrendential == null)
        {
          return string.Empty;
        }

        return individualCrendential.ID.ToString();
      }
      set
      {
        // Clearing the selection first means an empty or unknown id leaves no credential selected
        // instead of keeping the previous one.
        this.cbCredential.Active = -1;
        if (string.IsNullOrEmpty(value))
        {
          return;
        }

        var connection = Engine.FindConnection(value);
        if (connection == null)
        {
          return;
        }

        // The mode follows where the found connection lives: a private one selects the
        // private-vault list, any other the repository list. The combo is not refilled here, so
        // CurrentCrendential only selects the connection if the list already holds it.
        this.CurrentOTPCredentialSourceMode = connection.IsPrivate ? OTPCredentialSourceMode.PrivateVaultDaldevel: OTPCredentialSourceMode.CredentialRepository;
        this.CurrentCrendential = connection;
      }
    }

    public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

    public string OTPKey
    {
      get => this.txtKey.Password;
      set => this.txtKey.Password = value;
    }

    public string OTPPrivateVaultSearchString
    {
      get
      {
        // The search text is reported only in the private-vault search mode; in every other mode
        // the getter returns an empty string whatever the entry shows.
        if (this.CurrentOTPCredentialSourceMode != OTPCredentialSourceMode.PrivateVaultKeepass)
        {
          return string.Empty;
        }
        return this.txtOTPPrivateVaultSearch.Text;
      }
      set
      {
        // A non-blank value switches the mode to the vault search; a blank one leaves the mode
        // unchanged but still overwrites the entry text.
        if (!string.IsNullOrWhiteSpace(value))
        {
          this.CurrentOTPCredentialSourceMode = OTPCredentialSourceMode.PrivateVaultKeepass;
        }
        this.txtOTPPrivateVaultSearch.Text = value;
      }
    }

    public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

    public int OTPTimeStep { get; set; }

    private OTPCredentialSourceMode CurrentOTPCredentialSourceMode
    {
      get
      {
        // With no active row the getter returns default(OTPCredentialSourceMode), the enum's zero
        // value.
        if (!this.cbOTPSourceMode.GetActiveIter(out var iter))
        {
          return default;
        }

        return (OTPCredentialSourceMode)this.cbOTPSourceMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
      }
      set
      {
        // In Foreach, returning true stops the walk and false moves to the next row. A row whose
        // value is not the enum stops the search, and the first row equal to value becomes active;
        // if nothing matches, the active row stays as it was.
        this.cbOTPSourceMode.Model.Foreach((model, path, iter) =>
        {
          OTPCredentialSourceMode? mode;
          var v = model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
          if (v is OTPCredentialSourceMode csfMode)
          {
            mode = csfMode;
          }
          else
          {
            return true;
          }

          if (mode != value)
          {
            return false;
          }

          this.cbOTPSourceMode.SetActiveIter(iter);
          return true;
        });
      }
    }

    private Connection CurrentCrendential
    {
      get => this.cbCredential.GetActiveIter(out var iter) ? this.cbCredential.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;
      set
      {
        // Same walk as the mode setter: rows holding no Connection stop it, and the first row
        // whose connection compares equal with != becomes active.
        this.cbCredential.Model.Foreach((model, path, iter) =>
        {
          var c = model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
          if (c == null)
            return true;

          if (c != value)
            return false;

          this.cbCredential.SetActiveIter(iter);
          return true;
        });
      }
    }

    /// <summary>
    /// The source rows show only while a credential may be selected; the key, account and
    /// application rows for a key given here (None); the credential list for the two modes that
    /// pick an entry; the search text for a private vault search.
    /// </summary>
    private void SetControlStates()
    {
      // The mode is read once so all four groups are judged against the same value.
      var credentialSourceMode = this.CurrentOTPCredentialSourceMode;

      foreach (var widget in this.sgSource.Widgets)
        widget.Visible = this.AllowSelectCredential;
      foreach (var widget in this.sgDefault.Widgets)
        widget.Visible = credentialSourceMode == OTPCredentialSourceMode.None;
      foreach (var widget in this.sgCredentialRepository.Widgets)
        widget.Visible = credentialSourceMode == OTPCredentialSourceMode.CredentialRepository || credentialSourceMode == OTPCredentialSourceMode.PrivateVaultDaldevel;
      foreach (var widget in this.sgOTPPrivateVaultSearch.Widgets)
        widget.Visible = credentialSourceMode == OTPCredentialSourceMode.PrivateVaultSearch;
    }

    private void RefreshCredentialCombo()
    {
      var credentialSourceMode = CurrentOTPCredentialSourceMode;

      Connection[] connections = null;
      // Repository mode lists entries from the current UI engine, private-vault mode lists them
      // from the private engine, and both keep only entries that OtpHelper.UsesOTP accepts. In any
      // other mode connections stays null and the list keeps whatever it held before.
      if (credentialSourceMode == OTPCredentialSourceMode.CredentialRepository)
      {
        connections = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries
          .Where(x => OtpHelper.UsesOTP(this.Engine, x, true)).ToArray();
      }
      
      if (credentialSourceMode == OTPCredentialSourceMode.PrivateVaultDaldevel)
      {
        connections = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries
          .Where(x => OtpHelper.UsesOTP(this.Engine, x, true)).ToArray();
      }

      if (connections == null) 
        return;
      
      var store = this.cbCredential.Model as ListStore;
      
      if(store == null) 
        return;
      
      // Each row holds the full name in column 0 and the Connection object in
      // COMBOBOX_COLUMN_VALUE, which CurrentCrendential reads back.
      store.Clear();

      foreach (var connection in connections)
      {
        store.AppendValues(connection.GetNameFull(this.Engine), connection);
      }
    }

    private void RefreshSourceModeCombo()
    {
      var source = new System.Collections.Generic.List<OTPCredentialSourceMode>();
      // Three cases set the offered modes: when PrivateConnectionManager.IsSupported is false,
      // both private-vault modes are added; for a private entry, the vault search and, depending
      // on the data-source setting, the repository mode; otherwise only the private-vault
      // credential mode.
      if (!PrivateConnectionManager.IsSupported(this.Engine))
      {
        source.Add(OTPCredentialSourceMode.PrivateVaultKeepass);
        source.Add(OTPCredentialSourceMode.PrivateVaultDaldevel);
      }
      else if (this.IsPrivate)
      {
        source.Add(OTPCredentialSourceMode.PrivateVaultKeepass);
      
        if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
        {
          source.Add(OTPCredentialSourceMode.CredentialRepository);
        }
      }
      else
      {
        source.Add(OTPCredentialSourceMode.PrivateVaultDaldevel);
      }
      
      var store = this.cbOTPSourceMode.Model as ListStore;
      store?.Clear();

      // The selector marks None as the value to make active after filling.
      this.cbOTPSourceMode.PopulateLocalized(value => value == OTPCredentialSourceMode.None, source.ToArray());
    }

    private void OnOTPCredentialChanged(object sender, EventArgs args)
    {
      // Visibility is updated first, then the list is reloaded for the newly chosen mode.
      this.SetControlStates();
      this.RefreshCredentialCombo();
    }

    private void OnRecoveryCodes(object sender, EventArgs args)
    {

      // The codes are replaced only when the window returns Ok; on any other response the previous
      // array is kept, and the window is disposed either way.
      var win = new RecoveryCodesWindow(this.OTPRecoveryCodes, this.credentialsConnection);

      if ((ResponseType)win.Run() == ResponseType.Ok)
      {
        this.OTPRecoveryCodes = win.OTPRecoveryCodes;
      }

      win.Dispose();
    }

    private void OnAdvanced(object sender, EventArgs args)
    {
      // The three advanced values are copied into the window and copied back only on Ok, so
      // cancelling leaves them unchanged.
      var win = new AdvancedOTPSettingsWindow();
      win.OTPTimeStep = this.OTPTimeStep;
      win.OTPCodeSize = this.OTPCodeSize;
      win.OTPHashAlgorithm = this.OTPHashAlgorithm;

      if ((ResponseType)win.Run() == ResponseType.Ok)
      {
        this.OTPTimeStep = win.OTPTimeStep;
        this.OTPCodeSize = win.OTPCodeSize;
       this.OTPHashAlgorithm = win.OTPHashAlgorithm;
      }
      win.Dispose();
    }

    private void OnBrowseOTP(object sender, EventArgs args)
    {
      // The browser offers every credential entry of this engine that uses OTP. The chosen one
      // goes through CurrentCrendential, which neither changes the source mode nor adds it to the
      // list, so it is selected only if the combo already holds it.
      var connections = this.Engine.FindConnections(ConnectionContent.Credentials).Where(c => OtpHelper.UsesOTP(this.Engine, c, true)).ToArray();
      var selectedConnection = ActionManager.BrowseCredentials(this.Engine, connections, false);

      if (selectedConnection != null)
      {
        this.CurrentCrendential = selectedConnection;
      }
    }
  }
}
