/*
 * Lets the user choose an external client from the localized values of the enum T, or pick a
 * Custom row that takes an executable path and arguments. The constructor loads the list and
 * preselects either the given client or, when the saved default RDP client options are custom, the
 * Custom row with their path and arguments filled in. OnSelectionChanged keeps the client and
 * iscustom fields in step with the selected row and decides whether the custom fields and OK are
 * enabled. When T is RDPType, RDPClientOptions turns the choice into options, and Set as Default
 * stores them.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Select
{
    public partial class SelectExternalClientWindow<T> : BaseModalDialog where T : Enum
    {
        /// <summary>
        /// Column 0 holds the localized display name; column 1 holds the enum value, which is null
        /// on the Custom row.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        // Selected client column 
        private const int MODEL_COLUMN_CLIENT = 1;
    
        [UI] private readonly Entry txtArguments;
        [UI] private readonly Entry txtCustom;
        [UI] private readonly TreeView treeView;
        [UI] private readonly TreeStore storeClients;
        [UI] private readonly Button butOk;
        [UI] private readonly Button butRefresh;
        [UI] private readonly Button butSetAsDefault;
        
        [UI] private readonly Gtk.Image imgTitle;
        [UI] private readonly Grid mainGrid;

        private readonly InfoTextView lblInfo;
        
        private readonly Connection connection;
        /// <summary>
        /// Passed to EnumHelper.EachLocalizedValue each time the list is rebuilt.
        /// </summary>
        private readonly T[] clientIgnoreList;
        
        /// <summary>
        /// Last non-custom client chosen; selecting the Custom row leaves it unchanged, so
        /// RDPClientOptions pairs that client with IsCustom.
        /// </summary>
        private T client;
        private bool iscustom;

        public SelectExternalClientWindow(T client, Daldevel.Drawing.Image image = null, T[] clientIgnoreList = null, bool showSetAsDefault = false)   : this(client, BuilderHelper.CreateBuilder(), image, clientIgnoreList, showSetAsDefault)
        {
        }

        private SelectExternalClientWindow(T client, Builder builder, Daldevel.Drawing.Image image = null, T[] clientIgnoreList = null, bool showSetAsDefault = false) : base(builder.GetRawOwnedObject("SelectExternalClientWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblInfo = new InfoTextView(builder.GetObject("lblInfo") as Gtk.Label);
            
            this.client = client;
            this.clientIgnoreList = clientIgnoreList;

            if (image != null)
            {
                this.imgTitle.Pixbuf = image.ToPixbuf();
            }

            // T is an enum, so this test holds only when T is RDPType; the button also needs the
            // caller to ask for it.
            this.butSetAsDefault.Visible = this.client is RDPType && showSetAsDefault;

            this.mainGrid.EnableAutoRowSensitivity();
        
            this.LoadData();

            var rdpOptions = OptionManager.Options.DefaultRDPClientOptions;
        }

        public T Client { get => this.client; }

        public bool IsCustom { get => this.iscustom; }

        public string CustomClient { get => this.txtCustom.Text; }
        
        public string CustomArguments { get => this.txtArguments.Text; }

        /// <summary>
        /// The dialog's choice as RDP client options (no longer asking each time); null when the
        /// clients listed are not RDP clients.
        /// </summary>
        public RDPClientOptions RDPClientOptions => this.client is RDPType rdpType
            ? new RDPClientOptions { RDPType = rdpType, IsCustom = this.IsCustom, CustomClient = this.IsCustom ? this.CustomClient : null, CustomArguments = this.IsCustom ? this.CustomArguments : null, AlwaysAsk = false }
            : null;

        private void LoadData()
        {
            // The default RDP client options are read whatever T is; null or non-custom options
            // leave the text fields untouched and preselect the client instead.
            RDPClientOptions rfClient = OptionManager.Options.DefaultRDPClientOptions;
            if (rfClient?.IsCustom == true)
            {
                this.txtArguments.Text = rfClient.CustomArguments;
                this.txtCustom.Text = rfClient.CustomClient;
            }

            this.InitializeTree(rfClient?.IsCustom == true);
        }

        private void InitializeTree(bool isCustom)
        {
            // Cleared first so that a refresh rebuilds the list instead of appending a second
            // copy.
            this.storeClients.Clear();
            
            EnumHelper.EachLocalizedValue<T>((enumObject, value) =>
            {
                var iter = this.storeClients.AppendValues(value, enumObject);
                // Equals(object, object) compares the boxed enum values, so the row matching the
                // given client is selected unless the Custom row is to be chosen.
                if (!isCustom && Equals(enumObject, this.client))
                {
                    this.treeView.Selection.SelectIter(iter);
                }
            }, this.clientIgnoreList);

            // The Custom row is appended after every enum value and stores null as its client,
            // which OnSelectionChanged relies on to enable the custom fields.
            var iterCustom = this.storeClients.AppendValues(UIResources.lblCustom, null);

            if (isCustom)
            {
                this.treeView.Selection.SelectIter(iterCustom);
            }
        }
        
        private void OnCancel(object sender, EventArgs args)
        {
            // -6 and -5 are GTK's Cancel and Ok responses; the dialog is only hidden, so its
            // properties stay readable.
            this.Respond(-6);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(-5);
            this.Hide();
        }

        private void OnButRefresh(object sender, EventArgs args)
        {
            // A null selected value is taken to mean the Custom row, so the rebuild reselects
            // Custom; otherwise it reselects the current client.
            this.InitializeTree(this.treeView.GetSelectedValue<object>() == null);
            this.treeView.ExpandAll();
        }

        private void OnSetAsDefault(object sender, EventArgs args)
        {
            if (!(this.client is RDPType))
            {
                return;
            }

            // Stores the current choice, with AlwaysAsk false, as the default and persists the
            // options before confirming to the user.
            OptionManager.Options.DefaultRDPClientOptions = this.RDPClientOptions;
            OptionManager.SaveOptions();
            Kernel.UIService.ShowMessage(MsgResources.OptionSaved);
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // With nothing selected, client, iscustom and the sensitivity of the controls keep
            // their previous values.
            if (!treeView.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                return;
            }

            // The Custom row is recognized by its localized label in the name column.
            this.iscustom = model.GetValue(iter, MODEL_COLUMN_NAME).Equals(UIResources.lblCustom);

            object value = model.GetValue(iter, MODEL_COLUMN_CLIENT);
            if (!this.iscustom)
            {
                this.client = (T) model.GetValue(iter, MODEL_COLUMN_CLIENT);
            }

            // The custom path and arguments fields are enabled only on the Custom row, whose
            // client column is null.
            this.txtCustom.Sensitive = this.txtArguments.Sensitive = value == null;
            // An enum row enables OK at once; the Custom row needs both a path and arguments, so
            // for example a path with empty arguments keeps OK disabled.
            this.butOk.Sensitive = !this.txtCustom.Sensitive || (value == null && !string.IsNullOrEmpty(this.txtCustom.Text) && !string.IsNullOrEmpty(this.txtArguments.Text));
            this.lblInfo.Sensitive = this.txtCustom.Sensitive;
        }
        
        private void OnBrowseCustom(object sender, EventArgs args)
        {
            // The first picked file replaces the custom path; an empty choice leaves the path as
            // it was.
            Kernel.UIService.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, (files) =>
            {
                string file = files.FirstOrDefault();
                if (string.IsNullOrEmpty(file))
                {
                    return;
                }

                this.txtCustom.Text = file;
            }, true);
        }

        /// <summary>
        /// Only double-clicks count here; like OnSelect, they press OK only while it is enabled, so
        /// the same OK handler runs.
        /// </summary>
        private void OnButtonPressed(object sender, ButtonPressEventArgs args)
        {
            if (args.Event.Type != Gdk.EventType.DoubleButtonPress)
            {
                return;
            }
            
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }
    }
}
