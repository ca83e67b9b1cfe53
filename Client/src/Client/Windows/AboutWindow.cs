using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Windows
{
  public class AboutWindow : BaseModalDialog
  {
    /// <summary>
    /// Column 0 holds the name used for sorting; column 3 holds the OpenSourceLicense object
    /// itself, which is read back on selection.
    /// </summary>
    private const int TV_COLUMN_NAME = 0;
    private const int TV_COLUMN_VALUE = 3;
    #region UI Components
    //info tab
    [Utils.UI] private readonly Image imgLogo;
    [Utils.UI] private readonly Label txtCompanyName;
    [Utils.UI] private readonly Label txtCopyright;
    [Utils.UI] private readonly Label lblWebsite;
    [Utils.UI] private readonly Label txtVersion;

    //open source
    [Utils.UI] private readonly TreeView tvOpenSource;
    [Utils.UI] private readonly TreeModelSort sortOpenSource;
    [Utils.UI] private readonly ListStore storeOpenSource;
    [Utils.UI] private readonly LinkButton lnkLicense;
    [Utils.UI] private readonly Label lblLicense;
    [Utils.UI] private readonly LinkButton lnkDownload;
    [Utils.UI] private readonly Label lblDownload;
    [Utils.UI] private readonly LinkButton lnkSource;
    [Utils.UI] private readonly Label lblSource;

    //Update History
    [Utils.UI] private readonly ListStore storeUpdateHistory;
    #endregion

    #region Constructors
    public AboutWindow() : base()
    {
      Pixbuf image = Pixbuf.LoadFromResource(Helpers.ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.png"));
      this.imgLogo.Pixbuf = image.ScaleSimple(128, 128, InterpType.Bilinear);
      this.txtCompanyName.Markup = "<b>" + Kernel.SystemService.AssemblyCompany + "</b>";
      this.txtCopyright.Text = Kernel.SystemService.AssemblyCopyright;

      this.txtVersion.Text = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.lblVersionX, Kernel.SystemService.AssemblyVersion) + (Kernel.RegistrationService.IsBeta ? " Beta" : string.Empty);
      // Ampersands in the tracking URL are escaped to &amp; because the label text is parsed as
      // Pango markup, where a bare & would break the link.
      this.lblWebsite.Markup = $"<a href=\"{TrackingManager.CreateUrl("https://www.vendor.example", TrackingManager.CampaignAbout).Replace("&", "&amp;", StringComparison.Ordinal)}\">https://www.vendor.example</a>";

      foreach (var license in OpenSourceManager.OpenSourceLicenses)
      {
        this.storeOpenSource.AppendValues(license.Name, license.Version, license.LicenseName, license);
      }
      // Sorting by name is set before the first row is picked, so the selection below lands on the
      // alphabetically first license.
      this.sortOpenSource.SetSortColumnId(AboutWindow.TV_COLUMN_NAME, SortType.Ascending);
      if (this.tvOpenSource.Model.GetIterFirst(out TreeIter iter))
      {
        this.tvOpenSource.Selection.SelectIter(iter);
      }
      // A null history falls back to an empty list, which leaves the store empty.
      foreach (var history in UpdateManager.GetUpdateHistory()?.ItemList ?? new List<UpdateHistoryItem>())
      {
        this.storeUpdateHistory.AppendValues(history.Version, history.DateTimeFormatted, history);
      }
    }

    private void OnOpenSourceChange(object sender, EventArgs args)
    {
      OpenSourceLicense license = null;

      // With no selection, license stays null and every label, URI and link below is cleared and
      // disabled.
      if (this.tvOpenSource.Selection.GetSelected(out TreeIter iter))
        license = this.tvOpenSource.Model.GetValue(iter, AboutWindow.TV_COLUMN_VALUE) as OpenSourceLicense;

      this.lblLicense.Text = license?.LicenseName ?? string.Empty;
      this.lnkLicense.Sensitive = !string.IsNullOrEmpty(this.lblLicense.Text);

      this.lblDownload.Text = license?.DownloadLink ?? string.Empty;
      this.lnkDownload.Uri = license?.DownloadLink ?? string.Empty;
      this.lnkDownload.Sensitive = !string.IsNullOrEmpty(this.lblDownload.Text);

      this.lblSource.Text = license?.SourceLink ?? string.Empty;
      this.lnkSource.Uri = license?.SourceLink ?? string.Empty;
      this.lnkSource.Sensitive = !string.IsNullOrEmpty(this.lblSource.Text);
    }

    private void OnLicense(object sender, EventArgs args)
    {
      if (!this.tvOpenSource.Selection.GetSelected(out TreeIter iter))
        return;

      var license = this.tvOpenSource.Model.GetValue(iter, AboutWindow.TV_COLUMN_VALUE) as OpenSourceLicense;

      if (license?.LicenseFileName == null)
        return;

      string licenseFile;

      if (license.LicenseFileName.StartsWith("http://") || license.LicenseFileName.StartsWith("https://"))
      {
        licenseFile = license.LicenseFileName;
      }
      else
      {
        licenseFile = FileUtils.Combine(FileManager.OpenSourceDirectory, license.LicenseFileName);

        if (!File.Exists(licenseFile))
          return;
      }

      using (TextViewerWindow textWindow = new TextViewerWindow())
      {
        if (license.LicenseFileName.StartsWith("http://") || license.LicenseFileName.StartsWith("https://"))
        {
          textWindow.DocumentLink = licenseFile;
        }
        else
        {
          string licenseContent = File.ReadAllText(licenseFile);

          // The extension check is case-insensitive, so LICENSE.HTML is shown as web content;
          // other files are shown as plain text.
          if (licenseFile.ToLowerInvariant().EndsWith(".htm") || licenseFile.ToLowerInvariant().EndsWith(".html"))
          {
            textWindow.DocumentWeb = licenseContent;
          }
          else
          {
            textWindow.DocumentText = licenseContent;
          }
        }

        textWindow.Run();
      }
    }
    #endregion
  }
}
