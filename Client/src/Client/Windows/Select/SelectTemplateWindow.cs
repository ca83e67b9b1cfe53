/*
 * Modal dialog listing the templates passed in by the caller. Templates sit in a tree store viewed
 * through a filter model, whose visibility function matches template names against the search text
 * ignoring case. The caller can set MultiSelect and AllowBlankTemplate. After Ok it reads
 * CurrentTemplate or CurrentTemplates, their IDs and UseCredentialsFromTemplate. The credentials
 * check box is shown only when the dialog is opened with parameters; it starts from a stored
 * option, and its state is written back when the dialog closes.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

using Client.Utils;
using Client.Helpers;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Select
{
    public class SelectTemplateWindow : BaseModalDialog
    {

        // Private Constants
        const int TV_TEMPLATE_VALUE = 2;

        // UI
        [UI] readonly Button butBlankTemplate = null;
        [UI] readonly CheckButton chkUseTemplateCredentials = null;
        [UI] readonly SearchEntry txtSearch = null;
        [UI] readonly TreeView tvTemplates = null;

        /// <summary>
        /// Selections come back as paths in the tree view's model, so CurrentTemplates resolves
        /// them against that model, not against storeTemplates directly.
        /// </summary>
        [UI] readonly TreeModelFilter filterTemplates = null;
        [UI] readonly TreeStore storeTemplates = null;

        private readonly bool isOpenWithParameters;

        public SelectTemplateWindow(ConnectionEngine engine, Connection[] templates, bool isOpenWithParameters = false)
            : this(engine, templates, isOpenWithParameters, BuilderHelper.CreateBuilder())
        {
        }

        private SelectTemplateWindow(ConnectionEngine engine, Connection[] templates, bool isOpenWithParameters, Builder builder)
            : base(engine, builder.GetRawOwnedObject("SelectTemplateWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.isOpenWithParameters = isOpenWithParameters;
            chkUseTemplateCredentials.Visible = isOpenWithParameters;
            // The check box starts from the stored option even when it is hidden.
            chkUseTemplateCredentials.Active = OptionManager.OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate;

            // The search text is read each time a row is tested, so OnSearch only has to call
            // Refilter; empty text shows every template.
            filterTemplates.VisibleFunc = ((ITreeModel model, TreeIter iter) =>
            {
                // Column 2 holds the Connection, the third value appended below; rows without one
                // are hidden.
                var template = model.GetValue(iter, TV_TEMPLATE_VALUE) as Connection;
                return template != null && TemplateManager.GetTemplateName(template).Contains(txtSearch.Text, StringComparison.OrdinalIgnoreCase);
            });

            foreach ( Connection templateConnection in templates )
            {
                storeTemplates.AppendValues(
                    TemplateManager.GetTemplateName(templateConnection), 
                    templateConnection.TemplateSourceText, 
                    templateConnection, 
                    ImageManager.GetSmallImage(engine, templateConnection).ToPixbuf()
                );
            }

        }

        public bool AllowBlankTemplate
        {
            get { return butBlankTemplate.Visible; }
            set { butBlankTemplate.Visible = value; }
        }

        /// <summary>
        /// Null when nothing is selected; with several rows selected it is the first one.
        /// </summary>
        public Connection CurrentTemplate => this.CurrentTemplates.FirstOrDefault();

        /// <summary>
        /// A path that cannot be resolved produces a null entry rather than being dropped.
        /// </summary>
        public Connection[] CurrentTemplates => tvTemplates.Selection.GetSelectedRows(out var model).Select(p =>
        {
            if (!model.GetIter(out var iter, p))
            {
                return null;
            }

            return model.GetValue(iter, TV_TEMPLATE_VALUE) as Connection;
        }).ToArray();

        /// <summary>
        /// Requires a selection, since it dereferences CurrentTemplate without a null check.
        /// </summary>
        public string CurrentTemplateID => this.CurrentTemplate.ID.ToString();

        public Guid[] CurrentTemplateIDs => this.CurrentTemplates.Select(t => t.ID).ToArray();

        public bool MultiSelect
        {
            get => tvTemplates.Selection.Mode == SelectionMode.Multiple;
            set => tvTemplates.Selection.Mode = value ? SelectionMode.Multiple : SelectionMode.Single;
        }

        /// <summary>
        /// Always false when not opened with parameters, whatever the hidden check box holds.
        /// </summary>
        public bool UseCredentialsFromTemplate => this.isOpenWithParameters && chkUseTemplateCredentials.Active;

        void OnOk(object sender, EventArgs args)
        {
            // With no selection the dialog simply stays open.
            if (this.CurrentTemplate == null)
            {
                return;
            }

            Respond(ResponseType.Ok);
        }

        void OnDialogClose(object sender, ResponseArgs args)
        {
            // Saved on every response, including Cancel.
            OptionManager.OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate = chkUseTemplateCredentials.Active;
        }

        void OnSearch(object sender, EventArgs args)
        {
            filterTemplates.Refilter();
        }

        void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Row activation uses the same rule as Ok, so activating a row always confirms the
            // dialog.
            OnOk(sender, args);
        }

    }
}
