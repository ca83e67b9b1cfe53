using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lists the vault's accounts (the first page the server gives for the search text); the
    /// chosen one is read from SelectedAccount after an Ok response.
    /// </summary>
    public class SelectCyberArkAccountWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_VALUE = 3;

        [Builder.Object] private readonly TreeView tvAccounts = null;
        [Builder.Object] private readonly SearchEntry txtSearch = null;

        private readonly CyberArkContext context;

        public SelectCyberArkAccountWindow(CyberArkContext context) : this(context, BuilderHelper.CreateBuilder())
        {
        }

        private SelectCyberArkAccountWindow(CyberArkContext context, Builder builder) : base(builder.GetRawOwnedObject(nameof(SelectCyberArkAccountWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.context = context;
            this.tvAccounts.AppendColumn(UIResources.lblName, new CellRendererText(), "text", 0);
            this.tvAccounts.AppendColumn(UIResources.lblAddress, new CellRendererText(), "text", 1);
            this.tvAccounts.AppendColumn(UIResources.lblVault, new CellRendererText(), "text", 2);
            this.txtSearch.Activated += (sender, args) => this.LoadAccounts();
            this.LoadAccounts();
        }

        public CyberArkAccountV10 SelectedAccount => this.tvAccounts.Selection.GetSelected(out var model, out var iter)
            ? model.GetValue(iter, MODEL_COLUMN_VALUE) as CyberArkAccountV10
            : null;

        private void LoadAccounts()
        {
            var store = new ListStore(typeof(string), typeof(string), typeof(string), typeof(CyberArkAccountV10));
            var (accounts, _) = CyberArkManager.GetAccounts(this.context, null, 0, filter: this.txtSearch.Text);
            foreach (var account in accounts)
            {
                store.AppendValues(account.Name, account.Address, account.SafeName, account);
            }

            this.tvAccounts.Model = store;
        }
    }
}
