/*
 * Base for the general page of the connection editor. It binds a name entry, its label, a group
 * combo with its list store, and an optional image button taken from the page's builder. The
 * constructor fills the name from Name or TemplateName depending on the edit mode. It also
 * registers the page as an option-change dispatcher until the widget is destroyed, so an
 * "EntryName" signal can rewrite the name. The browse handler opens a group picker and selects the
 * matching row in the combo. SaveInConnection writes the name back as either Name or TemplateName,
 * and the image members forward to the image button or do nothing when there is none.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Interfaces;
using Client.Utils;
using Client.Views.BatchEditViews;
using Client.Views.Controls;
using Client.Windows.Select;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections
{
    public abstract class BaseGeneralSettingsView : BaseConnectionSettingsView, IOptionChangeDispatcher
    {
        /// <summary>
        /// Index of the bpg column whose text OnBrowseFolder compares with the chosen group.
        /// </summary>
        private const int CBFOLDER_COLUMN_TEXT = 0;

        /// <summary>
        /// Filled from the page's builder layout. The constructor and several members test these
        /// for null before using them.
        /// </summary>
        [UI] protected readonly Entry bpd = null;
        [UI] protected readonly Label bpe = null;
        [UI] protected readonly ComboBox bpf = null;
        [UI] protected readonly ListStore bpg = null;
        /// <summary>
        /// Set only when the builder holds a "butConnectionImage" object. Otherwise it stays null,
        /// and the image members act as if there is no panel.
        /// </summary>
        protected readonly ConnectionImageButton butConnectionImage;

        // The name entry and its label under the names the other version's pages use.
        protected Entry bkm => this.bpd;
        protected Label bkn => this.bpe;

        private bool isDuplicateAndMissingViewPassRights;

        /// <summary>
        /// General page on the current UI engine (BaseView takes it when no engine is given).
        /// </summary>
        protected BaseGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.Edit, [System.Runtime.CompilerServices.CallerFilePath] string path = "")
            : this(null, connection, connectionEditMode, path)
        {
        }

        protected BaseGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode = ConnectionEditMode.Edit, [System.Runtime.CompilerServices.CallerFilePath] string path = "")
            : base(engine, connection, connectionEditMode, path)
        {
            var isTemplateOrDefaultSettingsMode = this.IsTemplateOrDefaultSettingsMode;

            // The name and label are set only when both widgets exist. In template modes the label
            // switches to the template caption and gets the greenLabel style class.
            if (this.bpe != null && this.bpd != null)
            {
                this.bpe.Text = isTemplateOrDefaultSettingsMode ? UIResources.lblTemplateName : UIResources.lblName;
                // Template modes show TemplateName, falling back to Name when it is null or empty.
                this.bpd.Text = isTemplateOrDefaultSettingsMode ? (string.IsNullOrEmpty(connection.TemplateName) ? connection.Name : connection.TemplateName) : connection.Name;

                if (isTemplateOrDefaultSettingsMode)
                {
                    this.bpe.StyleContext.AddClass("greenLabel");
                }
            }

            // A zero pointer means the builder has no such object. The default-image handler is
            // attached before the connection is loaded into the button.
            IntPtr obj = this.Builder.GetRawOwnedObject("butConnectionImage");
            if (!obj.Equals(IntPtr.Zero))
            {
                this.butConnectionImage = new ConnectionImageButton(engine, obj);
                this.ImagePanel.OnGetDefaultLargeImage += this.GetDefaultLargeImage;
                this.ImagePanel.LoadConnectionInControls(this.Connection, ConnectionTypeManager.Descriptors);
            }

            // Unregisters on Destroyed, so the dispatcher registry drops the page together with
            // its widget. The registration follows.
            Destroyed += (_, _) => OptionChangeManager.UnregisterDispatcher(this);

            OptionChangeManager.RegisterDispatcher(this, true);
        }

        /// <summary>
        /// Setting this to true greys out the group combo and empties its items. Setting it to
        /// false makes the combo sensitive again but does not refill it.
        /// </summary>
        public override bool IsDuplicateAndMissingViewPassRights
        {
            get => this.isDuplicateAndMissingViewPassRights;
            set
            {
                if (this.bpf != null)
                {
                    this.bpf.Sensitive = !value;
                    if (value)
                    {
                        WidgetUtils.ClearStore(this.bpf);
                    }
                }

                this.isDuplicateAndMissingViewPassRights = value;
            }
        }

        /// <summary>
        /// The selected value in column 0 of the combo. It falls back to Connection.Group when
        /// there is no combo or the combo yields null.
        /// </summary>
        public virtual string CurrentGroup => this.bpf?.GetSelectedValue<string>(0) ?? this.Connection.Group;

        public virtual string OldGroup { get; set; }

        public bool IsReady { get; set; }

        protected ConnectionImageButton ImagePanel => this.butConnectionImage;

        /// <summary>
        /// Lets the user pick a group in a dialog and then selects that group in the combo. It does
        /// nothing when the combo is missing or locked by IsDuplicateAndMissingViewPassRights, and
        /// a cancelled dialog leaves the combo unchanged. With virtual groups allowed, every
        /// connection is offered; otherwise only the groups GroupConnectionManager returns for this
        /// connection.
        /// </summary>
        private void OnBrowseFolder(object sender, EventArgs args)
        {
            if (this.IsDuplicateAndMissingViewPassRights || this.bpf == null)
            {
                return;
            }

            string group = this.CurrentGroup;

            using (SelectGroupWindow w = new SelectGroupWindow(this.Engine, false, false, false, true))
            {
                Connection[] connections = EngineCurrencyManager.CurrentUIEngine.Connections;

                Connection[] availableGroupList = ConnectionManager.DataSourceSettings.AllowVirtualGroups ? connections : GroupConnectionManager.GetAvailableGroups(this.Engine, connections, this.Connection);

                w.LoadConnectionList(group, availableGroupList, true, false);

                if (w.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                group = GroupConnectionTypeManager.SanitizeGroup(w.CurrentGroup);
            }

            // When departments are configured, the chosen group string is split on semicolons, and
            // empty segments are dropped before it is rebuilt.
            if (!ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSource.Filters.Departments))
            {
                var splitGroups = group.Split(';');
                group = splitGroups.Where(g => !string.IsNullOrEmpty(g)).Aggregate((p, n) => p + ";" + n, string.Empty);
            }

            // Walks the bpg rows and activates the first row whose text column equals the group
            // (ordinal comparison). Returning true stops the walk. If no row matches, the combo
            // keeps its previous selection.
            this.bpg.Foreach(
                (model, _, iter) =>
                {
                    // Retrieve value from the row
                    if (model.GetValue(iter, CBFOLDER_COLUMN_TEXT) is not string candidateObj)
                    {
                        return false;
                    }

                    // Match? - Assign selected item

                    if (candidateObj.Equals(group, StringComparison.Ordinal) == false)
                    {
                        return false;
                    }

                    this.bpf.SetActiveIter(iter);
                    return true;
                });
        }

        /// <summary>
        /// Returns false when there is no panel or the file name is null or empty. Otherwise it
        /// returns the panel's own result.
        /// </summary>
        public bool AssignImage(string fileName)
        {
            if (this.ImagePanel is null || string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            return this.ImagePanel.AssignImage(fileName);
        }

        public void AssignImage(Daldevel.Drawing.Image image)
        {
            if (this.ImagePanel is null || image is null)
            {
                return;
            }

            this.ImagePanel.AssignImage(image, false);
        }

        public void ClearImage()
        {
            this.ImagePanel?.ClearImage();
        }

        /// <summary>
        /// An image counts as custom when the panel holds an image name or a non-empty byte array.
        /// </summary>
        public bool HasCustomImage()
        {
            if (this.ImagePanel == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(this.ImagePanel.ImageName) || (this.ImagePanel.ImageBytes != null && this.ImagePanel.ImageBytes.Length > 0);
        }

        public bool IsDefaultImage(string connectionSubType)
        {
            return this.ImagePanel != null && this.ImagePanel.IsDefault(connectionSubType);
        }

        /// <summary>
        /// Batch-edit pages save nothing here and always succeed. Otherwise a name is required,
        /// except for RPCBroker entries. In Template and MyAccountSettings modes it is stored as
        /// TemplateName and Name is cleared; in all other modes it is stored as Name and
        /// TemplateName is cleared.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (this is BatchEditGeneralSettingsView)
            {
                return true;
            }

            if (string.IsNullOrEmpty(this.bpd.Text) && connectionToSave.ConnectionType != ConnectionType.RPCBroker)
            {
                UIManager.ShowValidationErrorMessage(this.ConnectionEditMode == ConnectionEditMode.Template || this.ConnectionEditMode == ConnectionEditMode.MyAccountSettings ? MsgResources.TheTemplateNameIsRequired : MsgResources.TheEntryNameIsRequired, this.bpd);
                return false;
            }

            if (this.ConnectionEditMode == ConnectionEditMode.Template || this.ConnectionEditMode == ConnectionEditMode.MyAccountSettings)
            {
                connectionToSave.TemplateName = this.bpd.Text;
                connectionToSave.Name = string.Empty;
            }
            else
            {
                connectionToSave.Name = this.bpd.Text;
                connectionToSave.TemplateName = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Builds the list of modes offered in comboBox from the connection's parent, its type, PAM
        /// support and private-vault settings, then selects the mode derived from
        /// CredentialConnectionID. The last four modes are always offered. GlobalRepository appears
        /// in the private vault, or wherever private connections are not supported. No repository
        /// id is passed, so any id outside GetCredentialSource's fixed list resolves to Repository.
        /// </summary>
        protected void FillCredentialSource(ComboBox comboBox)
        {
            var list = new System.Collections.Generic.List<CredentialSourceMode>();

            if (Connection.ParentLegacy == null)
            {
                list.Add(CredentialSourceMode.CredentialEntryConnection);
            }
            if (Connection.ConnectionType == ConnectionType.PamAccount)
            {
                list.Add(CredentialSourceMode.Repository);
            }
            if (Kernel.PrivateConnectionService.IsCurrent || !Kernel.PrivateConnectionService.IsSupported(null))
            {
                list.Add(CredentialSourceMode.GlobalRepository);
            }

            if (Kernel.PrivateConnectionService.IsCurrent && !ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
            {
                list.Add(CredentialSourceMode.Embedded);
            }

            if (!Kernel.PrivateConnectionService.IsCurrent)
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

        public void SetFocusName()
        {
            this.bpd.GrabFocus();
        }

        /// <summary>
        /// Handles only the "EntryName" option, and only with a string value, which replaces the
        /// name entry's text. Every other option is ignored.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            if (optionName == "EntryName")
            {
                if (option is string newname)
                {
                    this.bpd.Text = newname;
                }
            }
        }

        /// <summary>
        /// Default image that the image panel requests through OnGetDefaultLargeImage. Subclasses
        /// may override it.
        /// </summary>
        protected virtual Daldevel.Drawing.Image GetDefaultLargeImage()
        {
            return ImageManager.ApplicationLarge;
        }
    }
}
