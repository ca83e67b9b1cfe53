/*
 * Builds the information panel for an online data source of type RDMOConnectionDataSource by
 * fetching its summary and detail records through the parent's client and writing them as table
 * rows. AddDetails drives the output: it adds a header, then name, type and description rows, then
 * offline-mode rows, then permission flags, then usage bars, then subscription rows.
 * GetProgressDisplayText turns usage counts into bar labels, and GetLicense turns the subscription
 * type into a label. Nothing is written unless the parent has the right type and both fetches
 * return data.
 */
using System.Text;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Net.Http;
using System.Web;
using System.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Drawing.Imaging;
using Daldevel.Utils;
using DaldevelImages;


using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Provides information about a data source
    /// </summary>
    public class RDMOInformationSubDataSource : InformationSubDataSource
    {
		public RDMOInformationSubDataSource()
		{
		}

		/// <summary>
		/// Builds the label shown beside a usage bar, and the display type decides which parts
		/// appear. All joins the percent and size parts with " - " and ends with " kb". NumberOnly
		/// and Kb replace the result outright, so they never mix with the other parts.
		/// </summary>
		protected static string GetProgressDisplayText(int value, int maxValue, Daldevel.RemoteDesktopManager.DataSourceInfoUnitDisplayType unitDisplayType)
		{
			string result = string.Empty;

			if (unitDisplayType == DataSourceInfoUnitDisplayType.Percent || unitDisplayType == DataSourceInfoUnitDisplayType.All)
			{
				// A maxValue of zero or less shows 0% rather than dividing by zero.
				if (maxValue <= 0)
				{
					result = string.Format("{0}%", 0);
				}
				else
				{
					// Decimal division keeps the fraction before scaling, so 50 of 200 gives 25
					// and not the 0 that integer division would produce; the value is not rounded
					// before formatting.
					result = string.Format("{0}%", ((decimal)value / (decimal)maxValue) * 100);
				}

				if (unitDisplayType == DataSourceInfoUnitDisplayType.All)
				{
					result += " - ";
				}
			}
			if (unitDisplayType == DataSourceInfoUnitDisplayType.Size || unitDisplayType == DataSourceInfoUnitDisplayType.All)
			{
				// A used size of zero or less shows the UIValues.NoValue placeholder instead of a
				// formatted size, but the maximum is always formatted.
				result += string.Format("{0} / {1}", value <= 0 ? UIValues.NoValue : StringUtils.FormatKiloByteToString(value), StringUtils.FormatKiloByteToString(maxValue));

				if (unitDisplayType == DataSourceInfoUnitDisplayType.All)
				{
					result += " kb";
				}
			}

			if (unitDisplayType == DataSourceInfoUnitDisplayType.NumberOnly)
			{
				result = string.Format("{0} / {1}", value, maxValue);
			}

			if (unitDisplayType == DataSourceInfoUnitDisplayType.Kb)
			{
				result = string.Format("{0} kb", value);
			}

			return result;
		}

        /// <summary>
        /// General RDMO things about the data source
        /// </summary>
        /// <param name="sb">String Builder</param>
        protected override void AddDetails(StringBuilder sb, OfflineMode offlineMode, string offlineFilePath, string department)
        {
            // Only online data sources carry the client used below; any other parent leaves the
            // builder untouched.
            var rdmDataSource = Parent as RDMOConnectionDataSource;
            if (rdmDataSource == null) return;

            // Both records are fetched before anything is written, so a null from either call ends
            // the method without leaving a header or a half-built table in the builder.
            var dataSourceInfoEntity = rdmDataSource.HandleWebException(() => rdmDataSource.Client.GetDataSourceInfo()?.Data);
            if (dataSourceInfoEntity == null) return;
            var detailInfo = rdmDataSource.HandleWebException(() => rdmDataSource.Client.GetDataSourceDetailInfo()?.Data);
            if (detailInfo == null) return;

            DataSourceInformationManager.AddHeader(sb, UIResources.mnuMyDataSourceInfo);
            DataSourceInformationManager.BeginTable(sb);
            DataSourceInformationManager.AddRow(sb, UIResources.lblName, dataSourceInfoEntity.Name);
            DataSourceInformationManager.AddRow(sb, UIResources.gbDataSourceType, GetDescriptionNormalized(Parent.DataSourceType));
            DataSourceInformationManager.AddRow(sb, UIResources.lblDescription, dataSourceInfoEntity.Description);
            // Beside the effective offline mode, this row also carries the cached file's formatted
            // size and its path.
            DataSourceInformationManager.AddRow(sb, UIResources.lblOfflineMode, GetDescriptionNormalized(offlineMode), Managers.FormatManager.FormatFileSize(Managers.OfflineManager.OfflineFileSize(Parent)), offlineFilePath);
            
            // The four-space prefix on both the label and the value shows the next rows as
            // sub-rows of the offline-mode row: group policy, data source setting and user
            // setting.
            var prefix = "    ";
            DataSourceInformationManager.AddRow(sb, prefix + UIResources.lblGroupPolicySettings, prefix + GetDescriptionNormalized(PolicyManager.Policy.OfflineMode));
            DataSourceInformationManager.AddRow(sb, prefix + UIResources.lblDataSourceSettings, prefix + GetDescriptionNormalized(Parent.Engine.DataSourceSettings.OfflineMode));
            DataSourceInformationManager.AddRow(sb, prefix + UIResources.lblUserSettings, prefix + GetDescriptionNormalized(SecurityManager.CustomSecurity.OfflineMode));

            // In Hybrid or Live mode the data source's session caching type is shown; in any other
            // mode the offline mode itself is shown.
            if(Parent.OfflineMode == OfflineMode.Hybrid || Parent.OfflineMode == OfflineMode.Live)
            {
                DataSourceInformationManager.AddRow(sb, prefix + UIResources.lblDataSourceConfig, prefix + GetDescriptionNormalized(Parent.SessionCachingType));
            }
            else
            {
                DataSourceInformationManager.AddRow(sb, prefix + UIResources.lblDataSourceConfig, prefix + GetDescriptionNormalized(Parent.OfflineMode));
            }
            
            // The AddRow calls with no label or value are placed between groups of rows.
            DataSourceInformationManager.AddRow(sb);
            DataSourceInformationManager.AddRow(sb, UIResources.lblIsEnabled, dataSourceInfoEntity.IsEnabled);
            DataSourceInformationManager.AddRow(sb, UIResources.lblIsOwner, detailInfo.IsOwner);
            DataSourceInformationManager.AddRow(sb, UIResources.lblIsAdministrator, detailInfo.IsAdministrator);
            DataSourceInformationManager.AddRow(sb, UIResources.lblAllowSharing, dataSourceInfoEntity.AllowSharing);
            DataSourceInformationManager.AddRow(sb, UIResources.lblAllowAttachments, dataSourceInfoEntity.AllowAttachments);
            DataSourceInformationManager.AddRow(sb, UIResources.lblAllowConnectionsLogs, dataSourceInfoEntity.AllowConnectionLogs);
            DataSourceInformationManager.AddRow(sb);

			// A maximum of zero gives an empty bar instead of dividing by zero. For example, 15
			// sessions out of 60 gives 25.0 and the label "15 / 60".
			var perc = dataSourceInfoEntity.MaxConnectionCount > 0 ? (dataSourceInfoEntity.ConnectionCount * 100d) / dataSourceInfoEntity.MaxConnectionCount : 0d;
			var text = GetProgressDisplayText(dataSourceInfoEntity.ConnectionCount, dataSourceInfoEntity.MaxConnectionCount, DataSourceInfoUnitDisplayType.NumberOnly);
            DataSourceInformationManager.AddRowBarChart(sb, UIResources.lblSessions, perc, text);

            perc = dataSourceInfoEntity.MaxUserCount > 0 ? (dataSourceInfoEntity.UserCount * 100d) / dataSourceInfoEntity.MaxUserCount : 0d;
            text = GetProgressDisplayText(dataSourceInfoEntity.UserCount, dataSourceInfoEntity.MaxUserCount, DataSourceInfoUnitDisplayType.NumberOnly);
            DataSourceInformationManager.AddRowBarChart(sb, UIResources.lblUsers, perc, text);

            perc = dataSourceInfoEntity.MaxAttachmentSize > 0 ? (dataSourceInfoEntity.AttachmentSize * 100d) / dataSourceInfoEntity.MaxAttachmentSize : 0d;
            // Attachment usage uses the All display, so its label shows the percentage, the
            // formatted sizes and the "kb" suffix.
            text = GetProgressDisplayText(dataSourceInfoEntity.AttachmentSize, dataSourceInfoEntity.MaxAttachmentSize, DataSourceInfoUnitDisplayType.All);
            DataSourceInformationManager.AddRowBarChart(sb, UIResources.lblAttachmentsSize, perc, text);

            DataSourceInformationManager.AddRow(sb);

            DataSourceInformationManager.AddRow(sb, UIResources.lblSubscription, GetLicense(dataSourceInfoEntity.SubscriptionType, dataSourceInfoEntity.IsTrial));
            DataSourceInformationManager.AddRow(sb, UIResources.lblSerial, dataSourceInfoEntity.License);

            // The expiration row is still written when there is no date, with an empty value, so
            // the table layout stays the same.
            if (dataSourceInfoEntity.LicenseExpiration != null)
            {
                var d = dataSourceInfoEntity.LicenseExpiration.Value;
                DataSourceInformationManager.AddRow(sb, UIResources.lblExpiration, d.ToString(Managers.FormatManager.GetDateFormat(false)));
            }
            else
            {
                DataSourceInformationManager.AddRow(sb, UIResources.lblExpiration, string.Empty);
            }

            DataSourceInformationManager.AddRow(sb, UIResources.lblDataSourceID, dataSourceInfoEntity.ID.ToString());
            DataSourceInformationManager.EndTable(sb);
        }

        /// <summary>
        /// Returns the localized subscription name. The trial suffix, the trial label in
        /// parentheses, is added only for Basic, Professional and Enterprise.
        /// </summary>
        private static string GetLicense(SubscriptionProductType type, bool isTrial)
        {
            var addTrial = string.Empty;
            if (isTrial)
            {
                addTrial = string.Format(" ({0})", UIResources.lblTrial);
            }

            switch (type)
            {
                case SubscriptionProductType.Basic:
                    return UIResources.lblBasicSubscription + addTrial;
                case SubscriptionProductType.Professional:
                    return UIResources.lblProfessionalSubscription + addTrial;
                case SubscriptionProductType.Enterprise:
                    return UIResources.lblEnterpriseSubscription + addTrial;
                // Any other subscription type falls back to the free label and drops the trial
                // suffix even when isTrial is true.
                default:
                    return UIResources.lblFreeSubscription;
            }
        }
    }
}
