/*
 * Modal dialog that collects a target folder and an "export images" choice for a Markdown
 * documentation export, and exposes both as read-only properties once the dialog is closed.
 */
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Export
{
    public class ExportDocumentationMarkdownWindow : BaseModalDialog
    {
        #region UI ATTRIBUTES
        [UI] private readonly CheckButton chkExportImages;
        [UI] private readonly Entry txtExportPath;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Builds the Gtk.Builder from the path SourcePathHelper reports for this source file, then
        /// hands it to the private constructor, which takes the top-level object named after the
        /// class.
        /// </summary>
        public ExportDocumentationMarkdownWindow() : this(BuilderHelper.CreateBuilder(SourcePathHelper.GetCurrentSourceFilePath())) { }

        private ExportDocumentationMarkdownWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(ExportDocumentationMarkdownWindow)))
        {
            // Autoconnect binds the [UI] fields and signal handlers by name, so it must run before
            // any field is touched below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.chkExportImages.Active = true;
        }
        #endregion

        #region METHODS
        public string Filename
        {
            get => this.txtExportPath.Text;
            // A null value is stored as an empty string.
            private set => this.txtExportPath.Text = String.IsNullOrEmpty(value) ? string.Empty : value;
        }

        public bool ExportImages => this.chkExportImages.Active;

        #endregion

        #region EVENTS
        private void OnBrowseClicked(object sender, EventArgs args)
        {
            // The folder chooser's callback writes the chosen path into the entry through the
            // private setter.
            UIManager.ShowSelectFolder((s) => Filename = s);
        }
        #endregion
    }
}
