/*
 * Shows an RDMOConnectionDataSource's server-side information, including limits, usage,
 * subscription, license and offline mode, in an info panel. RefreshSystemInformation asks the
 * source's Client for both general and detail info, and fills DataSourceInfo only when both come
 * back. Usage counts are clamped to their maximums before they are stored, while the progress
 * texts use the raw values. The constructor and RefreshInformation both reach it,
 * RefreshInformation only for the source held by Kernel.ConnectionService. A menu action copies
 * the offline file path, and Initialize sets the header.
 */
using System;

using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RDMODataSourceInfoViewController")]
    [Client.InfoViewForDataSourceConnectionTypeDescriptor(typeof(RDMOConnectionDataSource))]
    public class RDMODataSourceInfoViewController : DataSourceInfoViewController
    {
        [Outlet]
        private Client.Controls.ActionBar abActions { get; set; }

        [Outlet]
        private DataSourceInfoUserInfoView cvUserInfoView { get; set; }

        [Outlet]
        private Client.HeaderView hvHeaderView { get; set; }

        /// <summary>
        /// Copies the offline file name of Kernel.ConnectionService.DataSource, not of this
        /// controller's source, to the clipboard.
        /// </summary>
        [Action("mnuCopyOfflineFilePathClick:")]
        private void mnuCopyOfflineFilePathClick(Foundation.NSObject sender)
        {
            Kernel.ClipboardService.Copy(OfflineManager.OfflineFileName(Kernel.ConnectionService.DataSource));
        }

        void ReleaseDesignerOutlets()
        {
            if (cvUserInfoView != null)
            {
                cvUserInfoView.Dispose();
                cvUserInfoView = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        /// <summary>
        /// Runtime constructor for native instantiation; it sets no data source and fills no
        /// fields.
        /// </summary>
        public RDMODataSourceInfoViewController(IntPtr handle) : base(handle)
        {

        }

        public RDMODataSourceInfoViewController(BaseConnectionDataSource dataSource) 
            : base(dataSource, "Main_Information")
        {
            if (dataSource == null) return;
            DataSourceID = dataSource.ID;
            // A source that is not an RDMOConnectionDataSource becomes null here and fills
            // nothing.
            RefreshSystemInformation(dataSource as RDMOConnectionDataSource);
        }

        public override Client.Controls.ActionBar Toolbar => abActions;

        public new RDMODataSourceInfoView View => (RDMODataSourceInfoView)base.View;

        public override void RefreshInformation()
        {
            var dataSource = DataSource as RDMOConnectionDataSource;          
            if (dataSource != null)
            {
                if (dataSource == Kernel.ConnectionService.DataSource)
                {
                    RefreshSystemInformation(dataSource);
                }
            }           
        }
        
        protected override void Initialize()
        {
            base.Initialize();

            var view = View;
            // Outlets are used only after base.Initialize, and the action bar is switched to
            // constraint-based layout.
            abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            hvHeaderView.Image = ImageResources.DataSourceRDMOLarge;
            hvHeaderView.Title = UIResources.FreDataSourceInfo_WizardTitle;
        }
        
        /// <summary>
        /// Appends a space and the trial label when isTrial is set, so Premium on trial gives
        /// RDMO_Premium followed by " " and RDMO_Trial. An unlisted product type returns the
        /// unknown label with no trial suffix.
        /// </summary>
        private static string GetSubscriptionDescription(SubscriptionProductType productType, bool isTrial)
        {
            var trial = string.Empty;

            if (isTrial)
            {
                trial = " " + UIResources.RDMO_Trial;
            }
            
            switch (productType)
            {
                case SubscriptionProductType.Basic:
                    return UIResources.RDMO_Basic + trial;
                case SubscriptionProductType.Standard:
                    return UIResources.RDMO_Standard + trial;
                case SubscriptionProductType.Premium:
                    return UIResources.RDMO_Premium + trial;
                default:
                    return UIResources.lblUnknown;
            }
        }

        private void RefreshSystemInformation(RDMOConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
                return;

            // The null-conditional reads turn a null response into a null value. If either request
            // yields no data, the method returns before touching any field and leaves earlier
            // values in place.
            var info = dataSource.Client.GetDataSourceInfo()?.Data;
            var detailInfo = dataSource.Client.GetDataSourceDetailInfo()?.Data;
            if (info == null || detailInfo == null)
                return;

            DataSourceInfo.Database = info.Name;
            DataSourceInfo.DataSourceDescription = info.Description;

            DataSourceInfo.Info.IsEnabled = info.IsEnabled;

            DataSourceInfo.DetailInfo.IsOwner = detailInfo.IsOwner;
            DataSourceInfo.DetailInfo.IsAdministrator = detailInfo.IsAdministrator;

            DataSourceInfo.Info.AllowSharing = info.AllowSharing;
            DataSourceInfo.Info.AllowAttachments = info.AllowAttachments;
            DataSourceInfo.Info.AllowConnectionLogs = info.AllowConnectionLogs;

            DataSourceInfo.Info.MaxConnectionCount = info.MaxConnectionCount;
            // Stored counts never exceed the maximum: 12 connections with a maximum of 10 stores
            // 10, while the status text below still receives 12.
            DataSourceInfo.Info.ConnectionCount = info.ConnectionCount > info.MaxConnectionCount ? info.MaxConnectionCount : info.ConnectionCount;
            DataSourceInfo.SessionsStatus = GetProgressDisplayText(info.ConnectionCount, info.MaxConnectionCount, DataSourceInfoUnitDisplayType.NoUnit);

            DataSourceInfo.Info.MaxUserCount = info.MaxUserCount;
            DataSourceInfo.Info.UserCount = info.UserCount > info.MaxUserCount ? info.MaxUserCount : info.UserCount;
            DataSourceInfo.UsersStatus = GetProgressDisplayText(info.UserCount, info.MaxUserCount, DataSourceInfoUnitDisplayType.NoUnit);

            // The attachment status is built from the raw size before the stored size is clamped,
            // and it uses byte units instead of none.
            DataSourceInfo.AttachmentsStatus = GetProgressDisplayText(info.AttachmentSize, info.MaxAttachmentSize, DataSourceInfoUnitDisplayType.SizeBytes);
            DataSourceInfo.Info.MaxAttachmentSize = info.MaxAttachmentSize;
            DataSourceInfo.Info.AttachmentSize = info.AttachmentSize > info.MaxAttachmentSize ? info.MaxAttachmentSize : info.AttachmentSize;

            DataSourceInfo.SubscriptionDescription = GetSubscriptionDescription(info.SubscriptionType, info.IsTrial);

            DataSourceInfo.Info.License = info.License;

            // The effective offline mode keeps a flag only if the data source, its settings and
            // custom security all set it.
            var offlineMode = Kernel.ConnectionService.DataSource.OfflineMode & Kernel.ConnectionService.DataSourceSettings.OfflineMode & SecurityManager.CustomSecurity.OfflineMode;
            DataSourceInfo.OfflineModeDescription = Kernel.LocalizationService.GetEnumText(offlineMode);
            DataSourceInfo.OfflineFileSize = FormatManager.FormatFileSize(OfflineManager.OfflineFileSize(Kernel.ConnectionService.DataSource));
            DataSourceInfo.OfflineFilePath = OfflineManager.OfflineFileName(Kernel.ConnectionService.DataSource);

            // The placeholders get the unknown label, then the localized settings, custom security
            // and data source offline modes.
            var offlineModeHint = string.Format(UIResources.lblOfflineModeDescr_Hint, new object[] { UIResources.lblUnknown, Kernel.LocalizationService.GetEnumText(Kernel.ConnectionService.DataSourceSettings.OfflineMode), Kernel.LocalizationService.GetEnumText(SecurityManager.CustomSecurity.OfflineMode), Kernel.LocalizationService.GetEnumText(Kernel.ConnectionService.DataSource.OfflineMode) });
            DataSourceInfo.OfflineModeHint = offlineModeHint;

            // Without an expiration the text is set to empty, so a value from an earlier refresh
            // does not linger.
            if (info.LicenseExpiration.HasValue)
            {
                var licenseExpiration = (DateTime)info.LicenseExpiration;
                DataSourceInfo.DataSourceExpiration = licenseExpiration.ToString(FormatManager.GetDateFormat(false));
            }
            else
            {
                DataSourceInfo.DataSourceExpiration = string.Empty;
            }

            DataSourceInfo.Info.ID = info.ID.ToString();

            // Setup receives the source and the user info outlet only after all fields above are
            // written.
            Setup(dataSource, cvUserInfoView);
        }
    }
}
