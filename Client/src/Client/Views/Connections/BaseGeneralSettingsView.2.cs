/*
 * Base class for general settings pages. The constructor fills the name label and entry from the
 * connection, attaches the connection image button when the UI definition has one, and registers
 * the page as an option-change dispatcher. SaveInConnection requires a name and writes it to
 * either TemplateName or Name, depending on the edit mode. FillCredentialSource builds the
 * credential source choices from the connection and vault state, then preselects the mode that
 * GetCredentialSource derives from the connection's CredentialConnectionID. The image helpers do
 * nothing when there is no image button, and DispatchSignal keeps the name entry in step with
 * "EntryName" signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Views.BatchEditViews;
using Daldevel.Drawing;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Connections;

public abstract class BaseGeneralSettingsView : BaseConnectionSettingsView, IOptionChangeDispatcher
{
    #region Fields
    /// <summary>
    /// Bound from the UI definition. Holds the name text that the constructor fills,
    /// SaveInConnection validates and DispatchSignal overwrites.
    /// </summary>
    [UI]
    protected readonly Entry bkm;
    [UI]
    protected readonly Label bkn;
    /// <summary>
    /// Stays null when the UI definition has no "butConnectionImage" object, so every image helper
    /// checks ImagePanel first.
    /// </summary>
    protected readonly ConnectionImageButton butConnectionImage;
    #endregion

    #region Constructors

    protected BaseGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.Design, [CallerFilePath] string path = "") : base(connection, connectionEditMode, path)
    {
        var isTemplateOrDefaultMode = IsTemplateOrDefaultSettingsMode;

        // Label and entry setup is skipped unless both fields were bound.
        if (bkn != null && bkm != null)
        {
            bkn.Text = isTemplateOrDefaultMode ? UIResources.lblTemplateName : UIResources.lblName;
            // In template modes the template name is shown, falling back to Name when TemplateName
            // is empty. Example: a TemplateName of "" with a Name of "Srv1" shows "Srv1".
            bkm.Text = isTemplateOrDefaultMode ? (string.IsNullOrEmpty(connection.TemplateName) ? connection.Name : connection.TemplateName) : connection.Name;
            
            if (isTemplateOrDefaultMode)
                bkn.StyleContext.AddClass("greenLabel");
        }

        var ptr = Builder.GetRawOwnedObject("butConnectionImage");

        // A zero pointer means the button is absent, so neither the default-image handler nor the
        // connection image is set up.
        if (!ptr.Equals(IntPtr.Zero))
        {
            butConnectionImage = new ConnectionImageButton(ptr);

            // The panel gets its default large image through the overridable GetDefaultLargeImage.
            ImagePanel.OnGetDefaultLargeImage += GetDefaultLargeImage;
            ImagePanel.LoadConnectionInControls(Connection, ConnectionTypeManager.Descriptors);
        }
        
        OptionChangeManager.RegisterDispatcher(this, true);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Represent the group of the connection.
    /// </summary>
    public virtual string CurrentGroup
    {
        get;
    }


    /// <summary>
    /// The old group before any changes.
    /// </summary>
    public virtual string OldGroup
    {
        get;
        set;
    }

    protected ConnectionImageButton ImagePanel => butConnectionImage;

    #endregion

    /// <summary>
    /// Only CredentialEntryConnection, Repository, GlobalRepository, Embedded, Keeper and
    /// DelineaSecretServer depend on conditions; the last four modes are always offered. The combo
    /// entry equal to the mode derived from CredentialConnectionID is the one selected.
    /// </summary>
    protected void FillCredentialSource(ComboBox comboBox)
    {
        var list = new List<CredentialSourceMode>();

        if (Connection.ParentLegacy == null)
        {
            list.Add(CredentialSourceMode.CredentialEntryConnection);
        }
        if (Connection.ConnectionType == ConnectionType.PamAccount)
        {
            list.Add(CredentialSourceMode.Repository);
        }
        if (PrivateConnectionService.IsCurrent || !PrivateConnectionService.IsSupported(null))
        {
            list.Add(CredentialSourceMode.GlobalRepository);
        }

        if (PrivateConnectionService.IsCurrent && !ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
        {
            list.Add(CredentialSourceMode.Embedded);
        }

        if (!PrivateConnectionService.IsCurrent)
        {
            list.Add(CredentialSourceMode.Keeper);
        }
        
        if (PAMManager.ConnectionSupportsPamCredentials(Connection) != PamApplicationContextVerificationResult.Valid)
        {
            list.Add(CredentialSourceMode.DelineaSecretServer);
        }

        list.Add(CredentialSourceMode.PamSetting);
        list.Add(CredentialSourceMode.Inherit);
        list.Add(CredentialSourceMode.OverrideFromEntry);
        list.Add(CredentialSourceMode.AzureKeyVault);

        var credMode = GetCredentialSource(Connection.CredentialConnectionID);

        WidgetUtils.PopulateLocalized(comboBox, value => value == credMode, list.ToArray());
    }

    public bool AssignImage(string fileName)
    {
        if (ImagePanel == null || string.IsNullOrEmpty(fileName))
            return false;

        return ImagePanel.AssignImage(fileName);
    }

    public void AssignImage(Image image)
    {
        if (ImagePanel == null || image == null)
            return;

        ImagePanel.AssignImage(image, false);
    }

    public void ClearImage()
    {
        ImagePanel?.ClearImage();
    }

    public bool HasCustomImage()
    {
        if (ImagePanel == null)
            return false;

        // A custom image means either an image name or a non-empty byte array is set.
        return !string.IsNullOrEmpty(ImagePanel.ImageName) || (ImagePanel.ImageBytes != null && ImagePanel.ImageBytes.Length > 0);
    }

    public bool IsDefaultImage(string connectionSubType)
    {
        return ImagePanel != null && ImagePanel.IsDefault(connectionSubType);
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        // The batch-edit page skips name validation and writes nothing.
        if (this is BatchEditGeneralSettingsView)
            return true;
        
        if (string.IsNullOrEmpty(bkm.Text))
        {
            UIManager.ShowValidationErrorMessage(
                ConnectionEditMode == ConnectionEditMode.ShareTemplate
                || ConnectionEditMode == ConnectionEditMode.ShareMachine
                    ? MsgResources.TheTemplateNameIsRequired
                    : MsgResources.TheEntryNameIsRequired, bkm);
            return false;
        }

        // Exactly one of TemplateName and Name keeps the entered text, and the other is cleared.
        if (ConnectionEditMode == ConnectionEditMode.ShareTemplate || ConnectionEditMode == ConnectionEditMode.ShareMachine)
        {
            connectionToSave.TemplateName = bkm.Text;
            connectionToSave.Name = String.Empty;
        }
        else
        {
            connectionToSave.Name = bkm.Text;
            connectionToSave.TemplateName = String.Empty;
        }

        return true;
    }
    
    protected virtual Image GetDefaultLargeImage()
    {
        return ImageManager.ApplicationLarge;
    }

    #region IReady

    public bool IsReady { get; set; }

    #endregion
    
    #region IOptionChangeDispatcher

    /// <summary>
    /// Only "EntryName" with a string value is handled; any other option name or value type is
    /// ignored.
    /// </summary>
    public void DispatchSignal(object sender, string optionName, object option)
    {
        switch (optionName)
        {
            case "EntryName":
                if (option is string sessionName)
                {
                    bkm.Text = sessionName;
                }

                break;
        }
    }

    #endregion IOptionChangeDispatcher
}
