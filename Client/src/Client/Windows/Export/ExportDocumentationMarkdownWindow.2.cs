/*
 * Modal dialog that collects two export options, a target path and whether to include images, and
 * exposes them through read-only properties after it closes. The browse signal writes the chosen
 * folder into the path entry, which is also the value Filename reads back.
 */
using Client.Frames;
using Client.Helpers;
using Client.Managers;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Export
{
    public class ExportDocumentationMarkdownWindow : BaseModalDialog
    {
	    #region Builder Widgets
	    [Builder.Object] private readonly CheckButton chkExportImages;
        [Builder.Object] private readonly Entry txtExportPath;
        #endregion

        public ExportDocumentationMarkdownWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The window and its widgets come from the same builder. Autoconnect must run first,
        /// because the Builder.Object fields stay null until it binds them.
        /// </summary>
        private ExportDocumentationMarkdownWindow(Builder builder) : base(builder.GetRawOwnedObject("ExportDocumentationMarkdownWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.chkExportImages.Active = true;
        }

        #region Properties

        public string Filename
        {
            get => txtExportPath.Text;
            private set => txtExportPath.Text = string.IsNullOrEmpty(value) ? string.Empty : value;
        }
        public bool ExportImages => chkExportImages.Active;

        #endregion
        #region Builder Signals

        private void OnBrowseClicked(object sender, EventArgs args)
        {
			UIManager.ShowSelectFolder(path =>
			{
				this.Filename = path;
			});
        }
        #endregion Builder Signals
    }
}
