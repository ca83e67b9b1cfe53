using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Picks the credentials an entry uses: a shared credential entry, a private vault one,
    /// custom credentials typed here, or (through their buttons, which close with Accept) the
    /// user's personal, the default or the session credentials. The caller checks the Use* flags
    /// before SelectedConnection.
    /// </summary>
    public class SelectCredentialWindow : BaseModalDialog
    {
        private const int CONNECTION_COLUMN = 2;

        [Builder.Object] private readonly Button butUseDefaultCredentials = null;
        [Builder.Object] private readonly Button butUseMyPersonalCredentials = null;
        [Builder.Object] private readonly Button butUseSessionCredentials = null;
        [Builder.Object] private readonly Notebook tabSelectCredential = null;
        [Builder.Object] private readonly Widget tpCredentials = null;
        [Builder.Object] private readonly Widget tpCustom = null;
        [Builder.Object] private readonly Widget tpPrivateVault = null;
        [Builder.Object] private readonly TreeView tvCredentials = null;
        [Builder.Object] private readonly TreeView tvPrivateVaultCredentials = null;
        [Builder.Object] private readonly Entry txtDomain = null;
        [Builder.Object] private readonly Entry txtPassword = null;
        [Builder.Object] private readonly SearchEntry txtSearchCredentials = null;
        [Builder.Object] private readonly SearchEntry txtSearchPrivateVault = null;
        [Builder.Object] private readonly Entry txtUsername = null;

        private readonly Connection[] credentials;
        private readonly Connection[] privateVaultCredentials;

        public SelectCredentialWindow(Connection[] credentials, Connection[] privateVaultCredentials, string groupName, bool hideUseMyPersonalCredentials,
            bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false)
            : this(EngineCurrencyManager.CurrentUIEngine, credentials, privateVaultCredentials, groupName, hideUseMyPersonalCredentials, hideUseSessionCredentials, hideUseDefaultCredentials, hideCustom)
        {
        }

        public SelectCredentialWindow(ConnectionEngine engine, Connection[] credentials, Connection[] privateVaultCredentials, string groupName, bool hideUseMyPersonalCredentials,
            bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false)
            : this(engine, credentials, privateVaultCredentials, groupName, hideUseMyPersonalCredentials, hideUseSessionCredentials, hideUseDefaultCredentials, hideCustom, BuilderHelper.CreateBuilder())
        {
        }

        private SelectCredentialWindow(ConnectionEngine engine, Connection[] credentials, Connection[] privateVaultCredentials, string groupName, bool hideUseMyPersonalCredentials,
            bool hideUseSessionCredentials, bool hideUseDefaultCredentials, bool hideCustom, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(SelectCredentialWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.credentials = credentials ?? Array.Empty<Connection>();
            this.privateVaultCredentials = privateVaultCredentials;

            this.butUseMyPersonalCredentials.Visible = !hideUseMyPersonalCredentials;
            this.butUseSessionCredentials.Visible = !hideUseSessionCredentials;
            this.butUseDefaultCredentials.Visible = !hideUseDefaultCredentials;
            this.tpCustom.Visible = !hideCustom;
            this.tpPrivateVault.Visible = privateVaultCredentials != null;

            // The search starts from the group asked for, so its entries come first in view.
            this.txtSearchCredentials.Text = groupName ?? string.Empty;
            InitList(this.tvCredentials);
            InitList(this.tvPrivateVaultCredentials);
            this.LoadList(this.tvCredentials, this.credentials, this.txtSearchCredentials.Text);
            this.LoadList(this.tvPrivateVaultCredentials, this.privateVaultCredentials, null);

            this.txtSearchCredentials.SearchChanged += (sender, args) => this.LoadList(this.tvCredentials, this.credentials, this.txtSearchCredentials.Text);
            this.txtSearchPrivateVault.SearchChanged += (sender, args) => this.LoadList(this.tvPrivateVaultCredentials, this.privateVaultCredentials, this.txtSearchPrivateVault.Text);
        }

        /// <summary>Hides the shared credentials' page (only the private vault and custom remain).</summary>
        public bool HideSharedCredentials
        {
            get => !this.tpCredentials.Visible;
            set => this.tpCredentials.Visible = !value;
        }

        /// <summary>
        /// Personal credentials take priority over the current page; custom credentials are a new,
        /// unsaved entry under a fixed identifier. Null when nothing is selected.
        /// </summary>
        public Connection SelectedConnection
        {
            get
            {
                if (this.UseMyPersonalCredentials)
                {
                    var myCredentials = TemplateManager.CreateMyPersonalCredentials();
                    if (myCredentials != null)
                    {
                        myCredentials.ID = new Guid(GlobalConstants.FakeMyPersonalCredentialId);
                    }

                    return myCredentials;
                }

                var page = this.tabSelectCredential.GetNthPage(this.tabSelectCredential.CurrentPage);
                if (page == this.tpCustom)
                {
                    return new Connection
                    {
                        ID = Guid.Parse(GlobalConstants.FakeCustomCredentialsId),
                        Name = GlobalConstants.FakeCustomCredentialsName,
                        ConnectionType = ConnectionType.Credential,
                        Credentials = { UserName = this.txtUsername.Text, Domain = this.txtDomain.Text, Password = this.txtPassword.Text }
                    };
                }

                return GetSelected(page == this.tpPrivateVault ? this.tvPrivateVaultCredentials : this.tvCredentials);
            }
        }

        public bool UseDefaultCredentials { get; private set; }

        public bool UseMyPersonalCredentials { get; private set; }

        public bool UseSessionCredentials { get; private set; }

        private static Connection GetSelected(TreeView treeView)
        {
            return treeView.Selection.GetSelected(out var model, out var iter) ? model.GetValue(iter, CONNECTION_COLUMN) as Connection : null;
        }

        private static void InitList(TreeView treeView)
        {
            treeView.AppendColumn(string.Empty, new CellRendererText(), "text", 0);
            treeView.AppendColumn(string.Empty, new CellRendererText(), "text", 1);
        }

        /// <summary>The credential entries (no folders) whose name or folder contains the filter.</summary>
        private void LoadList(TreeView treeView, Connection[] connections, string filter)
        {
            var store = new ListStore(typeof(string), typeof(string), typeof(Connection));
            foreach (var connection in (connections ?? Array.Empty<Connection>()).Where(c => !c.IsGroupConnection()))
            {
                if (string.IsNullOrEmpty(filter)
                    || connection.Name?.Contains(filter, StringComparison.CurrentCultureIgnoreCase) == true
                    || connection.Group?.Contains(filter, StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    store.AppendValues(connection.Name, connection.Group, connection);
                }
            }

            treeView.Model = store;
        }

        private void OnUseDefaultCredentials(object sender, EventArgs args)
        {
            this.UseDefaultCredentials = true;
            this.Respond(ResponseType.Accept);
        }

        private void OnUseMyPersonalCredentials(object sender, EventArgs args)
        {
            this.UseMyPersonalCredentials = true;
            this.Respond(ResponseType.Accept);
        }

        private void OnUseSessionCredentials(object sender, EventArgs args)
        {
            this.UseSessionCredentials = true;
            this.Respond(ResponseType.Accept);
        }
    }
}
