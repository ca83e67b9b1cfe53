/*
 * Shows a modal dialog for choosing a value of the enum type T, or a custom executable with
 * arguments. The store lists each localized enum value not in the ignore list, then a final Custom
 * row whose client column is null. The selection handler derives iscustom, client and the
 * sensitivity of the custom fields and OK from the selected row. Prefilled text and the
 * preselected row come from the saved default RDP client options, and the set-as-default button
 * writes RDPClientOptions back only when the client value is an RDPType. Callers read Client,
 * IsCustom, CustomClient and CustomArguments after an Ok response.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;

namespace Client.Windows.Select
{
    public partial class SelectExternalClientWindow<T> : BaseModalDialog where T : Enum
    {
        /// <summary>
        /// Column 0 holds the localized display text; column 1 holds the enum value, or null on the
        /// Custom row.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_CLIENT = 1;

        [Builder.Object] private readonly Entry txtArguments;
        [Builder.Object] private readonly Entry txtCustom;
        [Builder.Object] private readonly TreeView treeView;
        [Builder.Object] private readonly TreeStore storeClients;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly Button butSetAsDefault;
        [Builder.Object] private readonly Gtk.Image imgTitle;
        [Builder.Object] private readonly Grid mainGrid;

        private readonly InfoTextView lblInfo;
        private readonly Connection connection;
        private readonly T[] clientIgnoreList;

        private T client;
        private bool iscustom;

        public SelectExternalClientWindow(T client, Daldevel.Drawing.Image image = null, T[] clientIgnoreList = null, bool showSetAsDefault = false) : this(client, BuilderHelper.CreateBuilder(), image, clientIgnoreList, showSetAsDefault)
        {
        }

        private SelectExternalClientWindow(T client, Builder builder, Daldevel.Drawing.Image image = null, T[] clientIgnoreList = null, bool showSetAsDefault = false) : base(builder.GetRawOwnedObject("SelectExternalClientWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.lblInfo = new InfoTextView(builder.GetObject("lblInfo") as Label);

            this.client = client;
            this.clientIgnoreList = clientIgnoreList;

            if (image != null)
            {
                imgTitle.Pixbuf = image.ToPixbuf();
            }

            // Shown only when the caller asks for it and the client value is an RDPType, matching
            // the guard in OnSetAsDefault.
            this.butSetAsDefault.Visible = this.client is RDPType && showSetAsDefault;

            this.mainGrid.EnableAutoRowSensitivity();

            LoadData();

            _ = OptionManager.Options.DefaultRDPClientOptions;
        }
        
        public T Client => client;

        public bool IsCustom => iscustom;

        public string CustomClient => txtCustom.Text;

        public string CustomArguments => txtArguments.Text;

        private void LoadData()
        {
            var options = OptionManager.Options.DefaultRDPClientOptions;

            // Only saved custom options prefill the path and arguments; otherwise both fields keep
            // their builder text.
            if (options is not null && options.IsCustom)
            {
                txtArguments.Text = options.CustomArguments;
                txtCustom.Text = options.CustomClient;
            }

            // Null options count as not custom, so the row for the passed client is preselected.
            this.InitializeTree(options?.IsCustom ?? false);
        }

        private void InitializeTree(bool isCustom)
        {
            storeClients.Clear();
            // Adds each localized value outside the ignore list and selects the row equal to the
            // current client, unless the Custom row is to be selected instead.
            EnumHelper.EachLocalizedValue<T>((enumObject, value) =>
            {
                var treeIter = storeClients.AppendValues(value, enumObject);
                if (!isCustom && Equals(enumObject, client))
                {
                    this.treeView.Selection.SelectIter(treeIter);
                }
            }, this.clientIgnoreList);
            
            // The Custom row always comes last. OnSelectionChanged recognizes it by comparing its
            // name column with lblCustom.
            var customTreeIter = storeClients.AppendValues(UIResources.lblCustom, null);
            
            if(!isCustom) return;
            
            this.treeView.Selection.SelectIter(customTreeIter);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        
        private void OnButRefresh(object sender, EventArgs args)
        {
            // When GetSelectedValue returns null, the rebuilt tree reselects Custom; otherwise it
            // reselects the row for the current client.
            this.InitializeTree(treeView.GetSelectedValue<object>() == null);
            this.treeView.ExpandAll();
        }
        
        private void OnSetAsDefault(object sender, EventArgs args)
        {
            if(this.client is not RDPType) return;
            OptionManager.Options.DefaultRDPClientOptions = this.RDPClientOptions;                       
            OptionManager.SaveOptions();
            UIService.ShowMessage(MsgResources.OptionSaved);
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if(butOk.Sensitive) butOk.Click();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // With no selection the previous state is kept.
            if (!treeView.Selection.GetSelected(out var model, out var iter)) return;

            //Update field sensitivity
            this.iscustom = model.GetValue(iter, MODEL_COLUMN_NAME).Equals(UIResources.lblCustom);
            
            var clientValue = model.GetValue(iter, MODEL_COLUMN_CLIENT);
            // The client changes only for enum rows, so choosing Custom leaves Client at the last
            // enum value picked.
            if (!iscustom)
            {
                client = (T)model.GetValue(iter, MODEL_COLUMN_CLIENT);
            }

            // The custom fields are editable only on the row whose client column is null.
            txtCustom.Sensitive = txtArguments.Sensitive = clientValue == null;
            // Any enum row enables OK. The Custom row enables it only when both fields are
            // non-empty: path "app" with empty arguments gives false, and with "-v" gives true.
            // This is computed when the selection changes.
            butOk.Sensitive = !txtCustom.Sensitive || (clientValue == null && !string.IsNullOrEmpty(txtCustom.Text) && !string.IsNullOrEmpty(txtArguments.Text));
            lblInfo.Sensitive = txtCustom.Sensitive;
        }
        
        private void OnBrowseCustom(object sender, EventArgs args)
        {
            // The callback takes the first chosen file; no selection gives null, and the current
            // text is left unchanged.
            UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, files =>
            {
                var file = files.FirstOrDefault();
                if (string.IsNullOrEmpty(file))
                    return;
                txtCustom.Text = file;
            }, true);
        }

        private void OnButtonPressed(object sender, ButtonPressEventArgs args)
        {
            // Only a double-click triggers OK here; single presses fall through to normal
            // selection.
            if (args.Event.Type != EventType.TwoButtonPress)
                return;
            
            if(butOk.Sensitive) butOk.Click();
        }
    }
}
