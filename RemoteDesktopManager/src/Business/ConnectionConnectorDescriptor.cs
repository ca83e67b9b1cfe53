/*
 * Describes how one connection kind is opened and shown. It builds connectors through the kernel's
 * connector factory, picking embedded or external from the open mode and the connection's own
 * setting. It also resolves the credentials shown for an entry in the HTML overview and builds
 * that entry's overview rows. The public CreateConnector hands off to a protected virtual overload
 * that takes the factory, and ExportToHtml puts a host row ahead of whatever ExportToHtmlCustom
 * adds. Descriptor must be set before HtmlStyleName or connector creation is used.
 */
using System;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Core;

namespace Daldevel.RemoteDesktopManager.Business;

public class ConnectionConnectorDescriptor : IConnectionConnectorDescriptor
{
	/// <summary>
	/// Joins the connection type's name with the descriptor's SubType; Descriptor must be a
	/// BaseConnectionTypeDescriptor or the cast throws.
	/// </summary>
	public string HtmlStyleName => Descriptor.ConnectionType.ToString() + ((BaseConnectionTypeDescriptor)Descriptor).SubType;

	public ConnectionTypeDescriptor Descriptor { get; set; }

	/// <summary>
	/// Empty hook a subclass may override to react when a connection closes; AfterConnect below is
	/// not virtual and does nothing.
	/// </summary>
	public virtual void AfterClose(ConnectionResult connectionResult)
	{
	}

	public void AfterConnect(Connection connection)
	{
	}

	public BaseConnector CreateConnector(Connection connection, OpenConnectionMode openConnectionMode)
	{
		// Passes the kernel's shared connector factory to the protected overload, which subclasses
		// can override.
		return CreateConnector(Kernel.ConnectorFactory, connection, openConnectionMode);
	}

	public CredentialInfo GetCredentialInfo(Connection connection, HtmlExportMode exportMode)
	{
		CredentialInfo credentialInfo = new CredentialInfo();
		// In link mode with overview credential resolution turned on, the processed credentials
		// are returned as they come and the lookup below is skipped.
		if (exportMode == HtmlExportMode.Link && ConnectionManager.DataSourceSettings.ResolveCredentialsInOverview)
		{
			credentialInfo = CredentialTypeManager.GetProcessedCredentials(connection);
			return credentialInfo;
		}
		CredentialResolverConnectionTypeDescriptor credentialResolverConnectionTypeDescriptor = CredentialTypeManager.Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
		// With no matching credential descriptor, or one whose Category is not 0, an empty
		// CredentialInfo is returned rather than null.
		if (credentialResolverConnectionTypeDescriptor == null || credentialResolverConnectionTypeDescriptor.Category != 0)
		{
			return credentialInfo;
		}
		credentialInfo.UserName = Kernel.ConnectionTypeService.GetHostUserName(connection, false);
		credentialInfo.Domain = Kernel.ConnectionTypeService.GetHostDomain(connection, false, null);
		// Password resolution may prompt the user when no stored password is found.
		credentialInfo.Password = Kernel.ConnectionTypeService.GetHostPassword(connection, CredentialResolveMode.PromptWhenNotFound);
		// Null comes back only when user name, domain and password all resolve empty, unlike the
		// empty object returned above.
		if (string.IsNullOrEmpty(credentialInfo.UserName) && string.IsNullOrEmpty(credentialInfo.Domain) && string.IsNullOrEmpty(credentialInfo.Password))
		{
			return null;
		}
		return credentialInfo;
	}

	/// <summary>
	/// Uses the same rule as the embedded flag in CreateConnector: NoEmbedded gives the external
	/// connector, AdaptiveEmbedded gives the embedded one, and any other mode follows
	/// connection.OpenEmbedded.
	/// </summary>
	public BaseConnector SelectConnector(Connection connection, OpenConnectionMode openConnectionMode, BaseConnector externalConnector, BaseConnector embeddedConnector)
	{
		return openConnectionMode switch
		{
			OpenConnectionMode.NoEmbedded => externalConnector, 
			OpenConnectionMode.AdaptiveEmbedded => embeddedConnector, 
			_ => connection.OpenEmbedded ? embeddedConnector : externalConnector, 
		};
	}

	protected virtual BaseConnector CreateConnector(IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
	{
		// The flag is true for AdaptiveEmbedded, or when the connection opens embedded and the
		// mode is not NoEmbedded; for example External with OpenEmbedded set gives true.
		return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, openConnectionMode == OpenConnectionMode.AdaptiveEmbedded || (connection.OpenEmbedded && openConnectionMode != OpenConnectionMode.NoEmbedded));
	}

	/// <summary>
	/// The entry's rows in the HTML export: its host (a launch link unless it is a sub-connection), then the
	/// kind's own rows. Empty, never null, without a connection or parameters.
	/// </summary>
	public virtual OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
	{
		if (connection == null || parameters == null)
		{
			return Array.Empty<OverviewRow>();
		}
		// The host row always comes first, so rows added by overrides follow it.
		var rows = new System.Collections.Generic.List<OverviewRow> { CreateHostOverviewRow(Kernel.ConnectionTypeService.GetHost(connection), null, connection, isSubConnection) };
		rows.AddRange(ExportToHtmlCustom(connection, parameters));
		return rows.ToArray();
	}

	/// <summary>
	/// Base kinds add no rows of their own; overrides return the extra rows appended after the
	/// host.
	/// </summary>
	protected virtual OverviewRow[] ExportToHtmlCustom(Connection connection, HtmlExportParameters parameters)
	{
		return Array.Empty<OverviewRow>();
	}

	private static OverviewRow CreateCredentialOverviewRow(string value, string label = null, Connection connection = null, bool isSubConnection = false)
	{
		if (label == null)
		{
			label = Daldevel.RemoteDesktopManager.Properties.UIResources.lblCredentials;
		}
		if (connection != null && !isSubConnection)
		{
			return new OverviewRowHref
			{
				ClassName = "Credentials",
				Label = label,
				Value = value,
				Href = ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.Go)
			};
		}
		return new OverviewRow
		{
			ClassName = "Credentials",
			Label = label,
			Value = value
		};
	}

	/// <summary>
	/// A sub-connection gets a plain row. Otherwise the row links to the protocol handler's Go URI
	/// for the connection, or, with no connection, to a copy-host action with a copy button icon.
	/// </summary>
	private static OverviewRow CreateHostOverviewRow(string value, string label = null, Connection connection = null, bool isSubConnection = false)
	{
		if (label == null)
		{
			label = Daldevel.RemoteDesktopManager.Properties.UIResources.lblHost;
		}
		if (isSubConnection)
		{
			return new OverviewRow
			{
				ClassName = "Host",
				Label = label,
				Value = value
			};
		}
		if (connection != null)
		{
			return new OverviewRowHref
			{
				ClassName = "Host",
				Label = label,
				Value = value,
				Href = ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.Go)
			};
		}
		return new OverviewRowHref
		{
			ClassName = "Host",
			Label = label,
			Value = value,
			Href = ProtocolHandlerManager.GenerateUriExecuteAction(ProtocolHandlerExecuteAction.CopyHost),
			ButtonSvg = ImageResources.GetSvgRaw(SvgNames.Copy2, HtmlExportManager.ActionButtonColor)
		};
	}
}
