using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;
using System.IO;

namespace Client.Windows
{
    public class AboutWindow : BaseModalDialog
    {
        #region Private Fields

        /// <summary>
        /// Column 0 of the store holds the component name, which is also the sort column.
        /// </summary>
        private const int TV_COLUMN_NAME = 0;

        /// <summary>
        /// Column 3 holds the OpenSourceLicense object itself. Columns 1 and 2 hold the version and
        /// license name.
        /// </summary>
        private const int TV_COLUMN_VALUE = 3;

        [Builder.Object]
        private readonly Image imgLogo;

        [Builder.Object]
        private readonly Label txtCompanyName;

        [Builder.Object]
        private readonly Label txtCopyright;

        [Builder.Object]
        private readonly Label txtVersion;

        [Builder.Object]
        private readonly TreeView tvOpenSource;

        [Builder.Object]
        private readonly TreeModelSort sortOpenSource;

        [Builder.Object]
        private readonly ListStore storeOpenSource;

        [Builder.Object]
        private readonly LinkButton lnkLicense;

        [Builder.Object]
        private readonly Label lblLicense;

        [Builder.Object]
        private readonly LinkButton lnkDownload;

        [Builder.Object]
        private readonly Label lblDownload;

        [Builder.Object]
        private readonly LinkButton lnkSource;

        [Builder.Object]
        private readonly Label lblSource;

        #endregion

        #region Constructors

        public AboutWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect must run first, because it fills the Builder.Object fields that every line
        /// below uses.
        /// </summary>
        private AboutWindow (Builder builder) : base(builder.GetRawOwnedObject("AboutWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var logo = Gdk.Pixbuf.LoadFromResource(
                ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.icns"));
            // The icon resource is scaled to a fixed 128 by 128 pixels with bilinear
            // interpolation.
            this.imgLogo.Pixbuf = logo.ScaleSimple(128, 128, Gdk.InterpType.Bilinear);

            this.txtCompanyName.Text = SystemService.AssemblyCompany;
            this.txtCopyright.Text = SystemService.AssemblyCopyright;

            // The " Beta" suffix is added after the version is formatted, so it falls outside the
            // translated format string.
            this.txtVersion.Text = string.Format(UIResources.lblVersionX, SystemService.AssemblyVersion) +
                                   (RegistrationService.IsBeta ? " Beta" : string.Empty);

            foreach (OpenSourceLicense component in OpenSourceManager.OpenSourceLicenses)
            {
                this.storeOpenSource.AppendValues(component.Name, component.Version, component.LicenseName, component);
            }

            this.sortOpenSource.SetSortColumnId(0, SortType.Ascending);

            // The first row is read from the tree view's model, which is the sorted model, so the
            // first component in alphabetical order is preselected.
            if (this.tvOpenSource.Model.GetIterFirst(out var iterFirst))
            {
                this.tvOpenSource.Selection.SelectIter(iterFirst);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// With no selection, or a row without a license object, every label is cleared and all
        /// three links are disabled. Each link is enabled only when its label text is not empty.
        /// </summary>
        private void OnOpenSourceChange(object sender, EventArgs args)
        {
            OpenSourceLicense openSourceLicense = null;

            if (this.tvOpenSource.Selection.GetSelected(out TreeIter iter))
            {
                openSourceLicense = this.tvOpenSource.Model.GetValue(iter, TV_COLUMN_VALUE) as OpenSourceLicense;
            }

            this.lblLicense.Text = openSourceLicense?.LicenseName ?? string.Empty;
            this.lnkLicense.Sensitive = !string.IsNullOrEmpty(this.lblLicense.Text);

            this.lblDownload.Text = openSourceLicense?.DownloadLink ?? string.Empty;
            this.lnkDownload.Uri = openSourceLicense?.DownloadLink ?? string.Empty;
            this.lnkDownload.Sensitive = !string.IsNullOrEmpty(this.lblDownload.Text);

            this.lblSource.Text = openSourceLicense?.SourceLink ?? string.Empty;
            this.lnkSource.Uri = openSourceLicense?.SourceLink ?? string.Empty;
            this.lnkSource.Sensitive = !string.IsNullOrEmpty(this.lblSource.Text);
        }

        /// <summary>
        /// Returns silently when there is no selection, no license object, or no license file name.
        /// </summary>
        private void OnLicense(object sender, EventArgs args)
        {
            if (!this.tvOpenSource.Selection.GetSelected(out TreeIter iter))
            {
                return;
            }

            if (!(this.tvOpenSource.Model.GetValue(iter, TV_COLUMN_VALUE) is OpenSourceLicense openSourceLicense))
            {
                return;
            }

            if (openSourceLicense.LicenseFileName == null)
            {
                return;
            }

            string filePath;

            if (openSourceLicense.LicenseFileName.StartsWith("http://") ||
                openSourceLicense.LicenseFileName.StartsWith("https://"))
            {
                filePath = openSourceLicense.LicenseFileName;
            }
            else
            {
                filePath = FileUtils.Combine(FileManager.OpenSourceDirectory, openSourceLicense.LicenseFileName);
                // A local license file that is missing opens no viewer.
                if (!File.Exists(filePath))
                {
                    return;
                }
            }

            var viewer = new TextViewerWindow();
            if (openSourceLicense.LicenseFileName.StartsWith("http://") || openSourceLicense.LicenseFileName.StartsWith("https://"))
            {
                viewer.DocumentLink = filePath;
            }
            else
            {
                var text = File.ReadAllText(filePath);
                // The extension check ignores case, so "LICENSE.HTML" is shown as web content and
                // "LICENSE.txt" as plain text.
                if (filePath.ToLowerInvariant().EndsWith(".htm") || filePath.ToLowerInvariant().EndsWith(".html"))
                {
                    viewer.DocumentWeb = text;
                }
                else
                {
                    viewer.DocumentText = text;
                }
            }

            viewer.Show();
        }
        #endregion
    }
}
