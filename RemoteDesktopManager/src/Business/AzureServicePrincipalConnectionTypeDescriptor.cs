/*
 * Describes the Azure service principal credential type. It registers the type's label, enum value
 * and icon with the base descriptor and supplies a resolver for it. It exposes the tenant ID,
 * client ID and client secret through three indexed clipboard actions and an HTML overview. The
 * clipboard methods share one index scheme (0 tenant, 1 client, 2 secret), so the menu text, icon,
 * password flag and copy action for an index must stay aligned.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class AzureServicePrincipalConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
	{
		public AzureServicePrincipalConnectionTypeDescriptor()
		  : base(BusinessResources.CredentialResolverConnectionType_AzureServicePrincipal,
			  CredentialResolverConnectionType.AzureServicePrincipal,
			  SvgNames.AzureServicePrincipal)
		{
		}

		public override CredentialCategory Category => CredentialCategory.Password;

		public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
		{
			// Each call builds a new resolver bound to the given connection; nothing is cached
			// here.
			return new CredentialAzureServicePrincipalResolver(credentialsConnection);
		}

		
		public override void ExecuteCustomClipboard(Connection connection, int index)
		{
			// Fetched once, before the status check, and passed to whichever TouchCopyCustomData
			// call runs below.
			var messagePasswordViewed = ConnectionManager.GetMessagePasswordViewed(connection);

			// When status processing returns false, the method returns before any value is copied,
			// recorded or announced.
			if (!ConnectionStatusUIManager.ProcessStatus(connection))
				return;

			// Indexes outside 0 to 2 copy nothing. The same numbering drives
			// GetCustomClipboardText, GetCustomClipboardSvgName and GetCustomClipboardIsPassword.
			switch (index)
			{
				case 0:
					ClipboardManager.Copy(connection.Credentials.TenantID, false, false, ClipboardCopyMethod.OnlyWithCtrlIlwaysWithMenu);
					DataEntryConnectionTypeManager.TouchCopyCustomData(connection, UIResources.lblTenantID, messagePasswordViewed);
					TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
						string.Format(MsgResources.TenantIDWasCopiedInTheClipboard, UIResources.lblTenantID),
						imageTrayIcon: ImageResources.GetSvgLargeImage(SvgNames.CopyUserName));
					break;

				case 1:
					ClipboardManager.Copy(connection.Credentials.ClientID, false, false, ClipboardCopyMethod.OnlyWithCtrlIlwaysWithMenu);
					DataEntryConnectionTypeManager.TouchCopyCustomData(connection, UIResources.lblClientId, messagePasswordViewed);

					TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
						string.Format(MsgResources.ClientIDWasCopiedInTheClipboard, UIResources.lblClientId),
						imageTrayIcon: ImageResources.GetSvgLargeImage(SvgNames.CopyDomain));
					break;

				case 2:
					// GetCustomClipboardIsPassword flags only this index as a password, but all
					// three cases pass the same copy method and flags.
					ClipboardManager.Copy(connection.Credentials.ClientSecret, false, false, ClipboardCopyMethod.OnlyWithCtrlIlwaysWithMenu);
					DataEntryConnectionTypeManager.TouchCopyCustomData(connection, UIResources.lblClientSecret, messagePasswordViewed);

					TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
						string.Format(MsgResources.ClientSecretWasCopiedInTheClipboard, UIResources.lblClientSecret),
						imageTrayIcon: ImageResources.GetSvgLargeImage(SvgNames.CopyPassword));
					break;
			}
		}

		public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters,
			bool isSubConnection = false)
		{
			var engine = EngineCurrencyManager.EngineOrDefault(connection);
			// Copy is offered only for a top-level connection whose engine allows copying the
			// password.
			var copyAllow = engine.Security.CanCopyPassword(connection) && isSubConnection == false;
			// Example: in Dataview mode, with send enabled and copyAllow true, sendAllow is true.
			// In any other mode it is false.
			var sendAllow = parameters.Mode == HtmlExportMode.Dataview
			                && engine.DataSourceSettings.EnableDaldevelSend && copyAllow;

			// Rows appear as client ID, secret, tenant ID, which differs from the clipboard order.
			// The secret can be revealed only outside Dataview, when the context has not disabled
			// revealing and security allows it.
			List<OverviewRow> models =
			[
				new()
				{
					ClassName = "ClientID", Label = UIResources.lblClientId, Value = connection.Credentials.ClientID
				},
				new OverviewRowPassword(UIResources.lblClientSecret, connection.Credentials.ClientSecret,
					parameters.Password,
					parameters.Mode != HtmlExportMode.Dataview && !engine.Context.RevealPasswordDisabled &&
					engine.Security.AllowRevealPassword(connection), OverviewRow.CreateSendButton(sendAllow, connection),
					OverviewRow.CreateCopyButton(copyAllow)),
				new()
				{
					ClassName = "TenantID", Label = UIResources.lblTenantID, Value = connection.Credentials.TenantID
				}
			];

			return models.ToArray();
		}

		public override bool GetCustomClipboardIsPassword(Connection connection, int index)
		{
			// True only for index 2, the client secret.
			return index == 2;
		}

		public override string GetCustomClipboardSvgName(Connection connection, int index)
		{
			switch (index)
			{
				case 0: return SvgNames.CopyUserName;
				case 1: return SvgNames.CopyDomain;
				case 2: return SvgNames.CopyPassword;
			}

			// Any other index yields null, so no icon is supplied.
			return null;
		}

		public override string GetCustomClipboardText(Connection connection, int index)
		{
			switch (index)
			{
				case 0: return UIResources.mnuClipboardTenantID;
				case 1: return UIResources.mnuClipboardClientID;
				case 2: return UIResources.mnuClipboardClientSecret;
			}

			// Null for any index other than 0, 1 or 2.
			return null;
		}
	}
}
