/*
 * Edits a vault's general settings (name, description, sort priority, offline flag, access-request
 * role and content type) through widgets loaded from a builder definition. The public constructor
 * creates the builder and passes it to the private one, which binds the widgets, translates them,
 * stores the repository and fills the controls from it. Save later copies the control values back
 * into the same repository object, so LoadDataInControls and Save must stay in step field by
 * field. The description box is held to 256 characters by the text-insertion handler.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Services;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Management;

public partial class VaultGeneralSettingsView : BaseView, ISettingPage
{
    #region Fields

    /// <summary>
    /// These readonly widget fields start as null and are set by builder.Autoconnect in the private
    /// constructor; touching any of them before that call would throw.
    /// </summary>
    [Builder.Object]
    private readonly CheckButton ckAllowOffline = null;

    [Builder.Object]
    private readonly ComboBox cbVaultAccessRequestRole = null;

    [Builder.Object]
    private readonly ComboBox cbTemplate = null;

    [Builder.Object]
    private readonly Gtk.Entry txtRepositoryID = null;

    [Builder.Object]
    private readonly Gtk.Entry txtName = null;

    [Builder.Object]
    private readonly ListStore storeTemplate = null;
    
    [Builder.Object]
    private readonly SizeGroup sgTemplate = null;

    [Builder.Object]
    private readonly SpinButton sbSortPriority = null;

    [Builder.Object]
    private readonly TextView txtDescription = null;

    [Builder.Object]
    private readonly ComboBox cbContentType = null;

    #endregion Fields

    #region Constructors

    public VaultGeneralSettingsView(ConnectionEngine engine, RepositoryEntity repository) : this(engine, repository, BuilderHelper.CreateBuilder())
    {
        
    }

    /// <summary>
    /// Order matters here: Autoconnect must bind the widgets before anything uses them, and the
    /// repository must be stored before LoadDataInControls reads it.
    /// </summary>
    private VaultGeneralSettingsView(ConnectionEngine engine, RepositoryEntity repository, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(VaultGeneralSettingsView)))
    {
        builder.Autoconnect(this);
        this.Translate();
        this.repository = repository;
        this.LoadDataInControls();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Reads the Connection selected in the template combo each time it is called; nothing is
    /// cached.
    /// </summary>
    public Connection Template => cbTemplate.GetSelectedValue<Connection>();

    #endregion Properties

    #region Methods
    public bool Save()
    {
        // A blank or whitespace-only name fails before any field is written, so a false result
        // leaves the repository unchanged.
        if (string.IsNullOrWhiteSpace(txtName.Text)) 
        {
            UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
            return false;
        }

        this.repository.Name = this.txtName.Text;
        this.repository.RepositorySettings.SortPriority = this.sbSortPriority.ValueAsInt;
        this.repository.Description = this.txtDescription.Buffer.Text;
        this.repository.IsAllowedOffline = this.ckAllowOffline.Active;
        this.repository.RepositorySettings.VaultAllowAccessRequestRole = this.cbVaultAccessRequestRole.GetSelectedValue<VaultAllowAccessRequestRole>();
        this.repository.RepositorySettings.VaultContentType = this.cbContentType.GetSelectedValue<VaultContentType>();

        return true;
    }

    /// <summary>
    /// Shows the repository in the controls that Save reads back.
    /// </summary>
    private void LoadDataInControls()
    {
        var settings = this.repository.RepositorySettings;
        this.txtName.Text = this.repository.Name ?? string.Empty;
        this.txtRepositoryID.Text = this.repository.ID.ToString();
        this.sbSortPriority.Value = settings.SortPriority;
        this.txtDescription.Buffer.Text = this.repository.Description ?? string.Empty;
        this.ckAllowOffline.Active = this.repository.IsAllowedOffline;
        this.cbVaultAccessRequestRole.PopulateLocalized<VaultAllowAccessRequestRole>(value => value == settings.VaultAllowAccessRequestRole);
        // A null content type is shown as the enum's default value; the lambda picks which enum
        // value matches the current setting.
        this.cbContentType.PopulateLocalized<VaultContentType>(value => value == (settings.VaultContentType ?? default));
    }

    private void OnTextInserted(object sender, InsertTextArgs args)
    {
        // Once the description passes 256 characters, the text just inserted is cut out again,
        // taking the cursor as the end of that insertion: with 250 characters and 10 pasted at the
        // end, a cursor at 260 gives a start of 250, and removing 10 characters returns the text
        // to 250.
        if(txtDescription.Buffer.Text.Length > 256)
        {
            this.txtDescription.Buffer.Text = this.txtDescription.Buffer.Text.Remove(this.txtDescription.Buffer.CursorPosition - args.NewText.Length, args.NewText.Length);
        }
    }

    private readonly RepositoryEntity repository;

    #endregion Methods
}
