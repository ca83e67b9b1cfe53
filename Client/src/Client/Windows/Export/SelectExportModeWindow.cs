/*
 * Lets the user choose export options: the file version, which content to include, and an optional
 * master key. The caller reads its public properties after the dialog ends. Each Include property
 * combines its checkbox with a live capability check, so a box left checked still yields false
 * when the data source or role does not permit that content. SetControlStates recomputes
 * sensitivity from the same checks; it runs at construction and on each master key, toggle or
 * version change.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows.Export;

public class SelectExportModeWindow : BaseModalDialog
{
    private const int COMBOBOX_COLUMN_VALUE = 1;
#pragma warning disable 649
    [Builder.Object] private readonly Label lblExportFileVersion;
    [Builder.Object] private readonly CheckButton chkRemoveAllGroups;
    [Builder.Object] private readonly CheckButton chkIncludeCredentials;
    [Builder.Object] private readonly CheckButton chkIncludeDocumentation;
    [Builder.Object] private readonly CheckButton chkIncludeAttachments;
    [Builder.Object] private readonly CheckButton chkExcludeShortcuts;
    [Builder.Object] private readonly CheckButton chkUseMasterKey;
    [Builder.Object] private readonly CheckButton chkRememberFavorites;
    [Builder.Object] private readonly Button butOk;
    [Builder.Object] private readonly SizeGroup sgMasterKey;

    [Builder.Object] private readonly ComboBox cbExportFileVersion;

#pragma warning restore 649

    private readonly PasswordEntry txtMasterKey;

    public SelectExportModeWindow(ConnectionEngine engine)
        : this(engine, BuilderHelper.CreateBuilder())
    {
    }

    /// <summary>
    /// The public constructor creates the builder; here Autoconnect binds the Builder.Object fields
    /// and signal handlers from the UI definition before anything uses them.
    /// </summary>
    private SelectExportModeWindow(ConnectionEngine engine, Builder builder)
        : base(engine, builder.GetRawOwnedObject(nameof(SelectExportModeWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        var passwordVisiblity = new PasswordVisibilityButton(builder.GetRawOwnedObject("butVisibility"));
        // The entry uses the butVisibility button, which had a visibility toggle attached on the
        // line above.
        txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject("txtMasterKey"), builder.GetObject("butVisibility") as Button);
        
        cbExportFileVersion.PopulateLocalized(value => value == RDMExportVersion.UriLink);

        SetControlStates();

        cbExportFileVersion.Changed += OnCbExportFileVersionChanged;
    }

    /// <summary>
    /// Empty whenever the master key option is off, whatever the entry holds.
    /// </summary>
    public string MasterKey => chkUseMasterKey.Active ? txtMasterKey.Password : string.Empty;

    public bool CanExcludeShortcuts
    {
        set => chkExcludeShortcuts.Visible = value;
    }

    public bool IncludeAttachments => chkIncludeAttachments.Active && CanExportAttachments;

    public bool IncludeCredentials => chkIncludeCredentials.Active && CanExportCredentials;
    public bool IncludeDocumentation => chkIncludeDocumentation.Active && CanExportDocumentation;

    public bool IncludeFavorite => chkRememberFavorites.Active;

    public bool ExcludeShortcuts => chkExcludeShortcuts.Active;

    /// <summary>
    /// Falls back to UriLink when no row is active.
    /// </summary>
    public RDMExportVersion ExportFileVersion =>
        cbExportFileVersion.GetActiveIter(out var selected) ? 
            (RDMExportVersion)cbExportFileVersion.Model.GetValue(selected, COMBOBOX_COLUMN_VALUE) : RDMExportVersion.UriLink;

    public bool RemoveAllFolders => chkRemoveAllGroups.Active;

    private bool CanExportCredentials => ConnectionManager.IsReady && Engine.Role.CanExport;

    private bool CanExportAttachments => Engine.DataSource.Attachment.IsSupported && Engine.DataSourceSettings.AllowAttachments;

    /// <summary>
    /// Documentation depends on the chosen version, which is why a version change reruns
    /// SetControlStates.
    /// </summary>
    private bool CanExportDocumentation => Engine.DataSource.Handbook.IsSupported && !Engine.IsOffline && ExportFileVersion != RDMExportVersion.LegacyRDM;

    private void SetControlStates()
    {
        chkIncludeCredentials.Sensitive = CanExportCredentials;
        sgMasterKey.Widgets.ForEach(widget => widget.Sensitive = chkUseMasterKey.Active);
        // OK stays disabled only while a master key is required and still empty.
        butOk.Sensitive = !chkUseMasterKey.Active || !string.IsNullOrEmpty(txtMasterKey.Password);
        chkIncludeDocumentation.Sensitive = CanExportDocumentation;
        chkIncludeAttachments.Sensitive = CanExportAttachments;
    }

    private void OnMasterKeyChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnUseMasterKeyToggle(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnCbExportFileVersionChanged(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnPasswordGenerator(object sender, EventArgs args)
    {
        var password = UIManager.ShowPasswordGenerator(Engine);
        // An empty or null result from the generator leaves the current master key unchanged.
        if (!string.IsNullOrEmpty(password))
        {
            txtMasterKey.Password = password;
        }
    }
}
