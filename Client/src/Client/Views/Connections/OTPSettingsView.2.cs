/*
 * Edits one-time-password settings: where the OTP credential comes from (the source-mode combo),
 * which credential entry to use, and the key, account, application, recovery codes and advanced
 * time-step, code-size and hash values. The constructor wires the builder widgets, wraps the key
 * entry with its visibility button, and then fills the mode combo before the credential combo,
 * because the credential list is chosen by the active mode. OTPCredentialId and
 * OTPPrivateVaultSearchString return empty unless their matching mode is active, and setting
 * either one can switch the active mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.DataEntries;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Builder = Gtk.Builder;
using UI = Gtk.Builder.ObjectAttribute;
using VBox = Gtk.Box;

namespace Client.Views.Connections;

using RdmBusiness = Daldevel.RemoteDesktopManager.Business;

public partial class OTPSettingsView : VBox
{
    /// <summary>
    /// Both combo models keep the value behind each row in this column: the mode enum, or the
    /// Connection object. The credential rows keep their display name in column 0.
    /// </summary>
    private const int COMBOBOX_COLUMN_VALUE = 1;

    [UI] readonly Grid gridGeneral = null;
    [UI] readonly Entry txtQRCodeAccount = null;
    [UI] readonly Entry txtQRCodeApplication = null;
    [UI] readonly Entry txtOTPPrivateVaultSearch = null;
    [UI] readonly ComboBox cbOTPSourceMode = null;
    [UI] readonly ComboBox cbCredential = null;
    [UI] readonly SizeGroup sgDefault = null;
    [UI] readonly SizeGroup sgSource = null;
    [UI] readonly SizeGroup sgOTPPrivateVaultSearch = null;
    [UI] readonly SizeGroup sgCredentialRepository = null;
    readonly PasswordEntry txtKey = null;
    readonly PasswordVisibilityButton butHidePassword = null;

    readonly Connection credentialsConnection = null;
    private bool allowSelectCredential = false;
    private bool isPrivate = false;

    public OTPSettingsView(Connection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder())
    {

    }

    /// <summary>
    /// Autoconnect must run first: it fills the UI fields that every later step uses.
    /// </summary>
    private OTPSettingsView(Connection credentialsConnection, Builder builder) : base(builder.GetRawOwnedObject(nameof(OTPSettingsView)))
    {
        builder.Autoconnect(this);
        this.Translate();

        this.credentialsConnection = credentialsConnection;

        this.butHidePassword = new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butHidePassword)));

        this.txtKey = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtKey)), this.butHidePassword) { TouchConnection = this.credentialsConnection };

        var engine = EngineCurrencyManager.EngineOrDefault(this.credentialsConnection);
        // The reveal button stays only for administrators or private connections. Otherwise it is
        // removed from the grid, so the key cannot be unmasked from this view.
        if (engine.Context.IsAdministrator || credentialsConnection.IsPrivate)
        {
            butHidePassword.Visible = true;
        }
        else
        {
            gridGeneral.Remove(butHidePassword);
        }

        // Order matters here. RefreshCredentialCombo reads the active mode, so the mode rows must
        // exist before it runs.
        RefreshSourceModeCombo();

        RefreshCredentialCombo();

        SetControlStates();
    }

    public bool AllowSelectCredential
    {
        get => allowSelectCredential;
        set
        {
            // The new value is stored before SetControlStates runs, so that call sees it.
            allowSelectCredential = value;

            SetControlStates();
        }
    }

    public bool IsPrivate
    {
        get => isPrivate;
        set
        {
            // The offered modes depend on IsPrivate, so each change rebuilds the mode combo.
            isPrivate = value;
            RefreshSourceModeCombo();
        }
    }

    public string OTPAccount
    {
        get => txtQRCodeAccount.Text;
        set => txtQRCodeAccount.Text = value;
    }

    public string OTPApplication
    {
        get => txtQRCodeApplication.Text;
        set => txtQRCodeApplication.Text = value;
    }

    public OTPCodeSize OTPCodeSize { get; set; }

    public string OTPCredentialId
    {
        get
        {
            OTPCredentialSourceMode sourceMode = CurrentOTPCredentialSourceMode;
            RdmBusiness.Connection item = CurrentCrendential;

            // An ID is returned only for Credential or PrivateCredential mode with a row selected.
            // A credential still selected while PrivateVault is active therefore yields an empty
            // string.
            if (!(sourceMode == OTPCredentialSourceMode.Credential || sourceMode == OTPCredentialSourceMode.PrivateCredential) || item == null)
                return string.Empty;

            return item.ID.ToString();
        }
        set
        {
            // The selection is cleared first, so an empty ID, or one the data source cannot find,
            // leaves no credential selected.
            cbCredential.Active = -1;

            if (string.IsNullOrEmpty(value))
                return;

            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(value);

            if (connection == null)
                return;

            // The mode is set from the connection's IsPrivate before the row is selected. If the
            // connection is not a row of the credential combo, nothing is selected.
            if (connection.IsPrivate)
            {
                CurrentOTPCredentialSourceMode = OTPCredentialSourceMode.PrivateCredential;
            }
            else
            {
                CurrentOTPCredentialSourceMode = OTPCredentialSourceMode.Credential;
            }

            CurrentCrendential = connection;
        }
    }

    public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

    public string OTPKey { get => txtKey.Password; set => txtKey.Password = value; }

    public string OTPPrivateVaultSearchString
    {
        get
        {
            if (CurrentOTPCredentialSourceMode != OTPCredentialSourceMode.PrivateVault)
                return string.Empty;

            return txtOTPPrivateVaultSearch.Text;
        }
        set
        {
            // Only a non-blank value switches the mode to PrivateVault. A blank value just sets
            // the text.
            if (!string.IsNullOrWhiteSpace(value))
                CurrentOTPCredentialSourceMode = OTPCredentialSourceMode.PrivateVault;

            txtOTPPrivateVaultSearch.Text = value;
        }
    }

    public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

    public int OTPTimeStep { get; set; }

    OTPCredentialSourceMode CurrentOTPCredentialSourceMode
    {
        get
        {
            // With no active row the mode reads as None.
            if (cbOTPSourceMode.GetActiveIter(out TreeIter it))
                return (OTPCredentialSourceMode)cbOTPSourceMode.Model.GetValue(it, COMBOBOX_COLUMN_VALUE);

            return OTPCredentialSourceMode.None;
        }
        set
        {
            // The GTK Foreach stops when the callback returns true. A row without an enum value
            // ends the walk, a non-matching row continues it, and a match becomes active and ends
            // it. If nothing matches, the active row is unchanged.
            cbOTPSourceMode.Model.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is OTPCredentialSourceMode v))
                    return true;

                if (v != value)
                    return false;

                cbOTPSourceMode.SetActiveIter(iter);
                return true;
            });
        }
    }

    private RdmBusiness.Connection CurrentCrendential
    {
        get
        {
            if (cbCredential.GetActiveIter(out TreeIter it))
                return cbCredential.Model.GetValue(it, COMBOBOX_COLUMN_VALUE) as RdmBusiness.Connection;

            return null;
        }
        set
        {
            // Same walk as the mode setter, here comparing each row's Connection with the given
            // one using the != operator.
            cbCredential.Model.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is RdmBusiness.Connection c))
                    return true;

                if (c != value)
                    return false;

                cbCredential.SetActiveIter(iter);
                return true;
            });
        }
    }

    void RefreshCredentialCombo()
    {
        var sourceMode = CurrentOTPCredentialSourceMode;
        // Only the two credential modes build a list, from the current UI engine or from the
        // private engine. For any other mode the array stays null and the store keeps its previous
        // rows.
        RdmBusiness.Connection[] credentialConnections = null;

        if (sourceMode == OTPCredentialSourceMode.Credential)
        {
            credentialConnections = EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries
                .Where(x => x.UsesOTP(true))
                .ToArray();
        }

        if (sourceMode == OTPCredentialSourceMode.PrivateCredential)
        {
            credentialConnections = PrivateConnectionManager.Engine.CredentialsAndCredentialDataEntries
                .Where(x => x.UsesOTP(true))
                .ToArray();
        }

        if (credentialConnections != null)
        {
            // A model that is not a ListStore is left as it is.
            if (!(cbCredential.Model is ListStore store))
                return;

            store.Clear();

            foreach (var c in credentialConnections)
            {
                // Column 0 holds the full name for display, and column 1 holds the Connection read
                // back by CurrentCrendential.
                store.AppendValues(c.GetNameFull(), c);
            }
        }
    }

    void RefreshSourceModeCombo()
    {
        var values = new List<OTPCredentialSourceMode>();

        // The set of modes depends on private-vault support, IsPrivate and the data-source
        // setting, as the branches below lay out.
        if (!PrivateConnectionManager.IsSupported())
        {
            values.Add(OTPCredentialSourceMode.PrivateVault);
            values.Add(OTPCredentialSourceMode.PrivateCredential);
        }
        else if (IsPrivate)
        {
            values.Add(OTPCredentialSourceMode.PrivateVault);

            if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                values.Add(OTPCredentialSourceMode.Credential);
        }
        else
        {
            values.Add(OTPCredentialSourceMode.PrivateCredential);
        }

        // The store is cleared before repopulating, so rows do not pile up when IsPrivate changes
        // several times.
        if (cbOTPSourceMode.Model is ListStore store)
            store.Clear();

        cbOTPSourceMode.PopulateLocalized((value) => value == OTPCredentialSourceMode.None, values.ToArray());
    }

    void OnOTPCredentialChanged(object sender, EventArgs args)
    {
        // SetControlStates runs, and then the credential list is reloaded for whichever mode is
        // now active.
        SetControlStates();
        RefreshCredentialCombo();
    }

    void OnRecoveryCodes(object sender, EventArgs args)
    {
        var w = new RecoveryCodesWindow(this.OTPRecoveryCodes, credentialsConnection);

        // The recovery codes are replaced only on Accept. The window is disposed on any response.
        if (w.Run() == (int)WindowResponse.Accept)
            this.OTPRecoveryCodes = w.OTPRecoveryCodes;

        w.Dispose();
    }

    void OnAdvanced(object sender, EventArgs args)
    {
        // The window is seeded with the current values. They are copied back only on Accept, so
        // cancelling keeps the old time step, code size and hash.
        var window = new AdvancedOTPSettingsWindow
        {
            OTPTimeStep = this.OTPTimeStep,
            OTPCodeSize = this.OTPCodeSize,
            OTPHashAlgorithm = this.OTPHashAlgorithm
        };

        if (window.Run() == (int)WindowResponse.Accept)
        {
            this.OTPTimeStep = window.OTPTimeStep;
            this.OTPCodeSize = window.OTPCodeSize;
            this.OTPHashAlgorithm = window.OTPHashAlgorithm;
        }

        window.Dispose();
    }

    void OnBrowseOTP(object sender, EventArgs args)
    {
        // The browse list comes from the data-source engine's OTP-capable credentials, whatever
        // the active mode. The pick becomes active only if it is also a row of the credential
        // combo.
        var receveredConnection = ActionManager.BrowseCredentials(EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Credentials).Where(c => c.UsesOTP(true)).ToArray());

        if (receveredConnection != null)
        {
            CurrentCrendential = receveredConnection;
        }
    }
}
