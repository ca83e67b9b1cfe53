using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;

#if RDM_BLAZOR
using Daldevel.RDM.Blazor.Ui.Properties;
#else
using Daldevel.RemoteDesktopManager.Properties;
#endif

namespace Daldevel.RemoteDesktopManager.Business.Importers;

public abstract class CsvPasswordImporter
{
	protected readonly ICsvPasswordImporterExecutionContext context;

	public int ErrorCount { get; set; }

	public virtual char EscapeCharacter { get { return '\"'; } }

	public virtual bool HasHeader { get { return true; } }

	public int ParseCount { get; private set; }
	public virtual char Separator { get { return ','; } }
	public int SkipCount { get; set; }

	protected CsvPasswordImporter(ICsvPasswordImporterExecutionContext context)
	{
		this.context = context;
	}

	public sealed class CsvImportMapping
	{
		public string CustomFieldsFieldName { get; private set; } = string.Empty;
		public string DescriptionFieldName { get; private set; }
		public string DomainFieldName { get; private set; } =string.Empty;
		public string GroupFieldName { get; private set; } = string.Empty;
		public string NameFieldName { get; private set; }
		public string OtpFieldName { get; private set; } = string.Empty;
		public string PasswordFieldName { get; private set; }
		public string UrlFieldName { get; private set; }
		public string UserNameFieldName { get; private set; }

		public CsvImportMapping(string nameFieldName, string urlFieldName, string userNameFieldName, string passwordFieldName, string descriptionFieldName)
		{
			PasswordFieldName = passwordFieldName;
			UserNameFieldName = userNameFieldName;
			NameFieldName = nameFieldName;
			UrlFieldName  = urlFieldName;
			DescriptionFieldName = descriptionFieldName ?? string.Empty;
		}

		public CsvImportMapping(string groupFieldName, string nameFieldName, string urlFieldName, string userNameFieldName, string domainFieldName, string passwordFieldName, string descriptionFieldName)
		{
			DescriptionFieldName = descriptionFieldName;
			NameFieldName = nameFieldName;
			GroupFieldName = groupFieldName;
			PasswordFieldName = passwordFieldName;
			UrlFieldName  = urlFieldName;
			UserNameFieldName = userNameFieldName ;
			DomainFieldName = domainFieldName;
		}

		public CsvImportMapping(string groupFieldName, string nameFieldName, string urlFieldName, string userNameFieldName, string passwordFieldName, string descriptionFieldName, string customFieldsFieldName, string otpFieldName)
		{
			DescriptionFieldName = descriptionFieldName;
			NameFieldName = nameFieldName;
			GroupFieldName = groupFieldName;
			PasswordFieldName = passwordFieldName;
			UrlFieldName = urlFieldName;
			UserNameFieldName = userNameFieldName;
			CustomFieldsFieldName = customFieldsFieldName;
			OtpFieldName = otpFieldName;
		}
	}

	protected abstract CsvImportMapping GetMapping(string[] csvHeader);

	public static string GetData(CsvRow csvRow, string[] header, string tag)
	{
		if (string.IsNullOrEmpty(tag))
			return string.Empty;

		for(int i = 0; i < header.Length; i++)
		{
			if (StringUtils.RemoveQuotes(header[i]).Equals(StringUtils.RemoveQuotes(tag), System.StringComparison.OrdinalIgnoreCase))
			{
				return StringUtils.RemoveQuotes(csvRow.Values[i]);
			}
		}

		return string.Empty;
	}

	public Connection[] Import(Csv csv, ConnectionType connectionType, DataEntryConnectionType? dataEntryConnectionType = null, string baseGroup = "")
	{
		if (csv == null)
			return [];

		if (!HasHeader)
			csv.SetHeader(GetDynamicHeader());

		if (csv.Rows.Length == 0 || !csv.HasHeader)
		{
			context.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
			return [];
		}

		string[]? header = null;

		if (HasHeader && csv.Header.Length > 0)
			header = csv.Header;

		CsvImportMapping? mapping = GetMapping(header);
		if (mapping == null)
			return [];

		var connections = new List<Connection>();

		ParseCount = 0;
		ErrorCount = 0;
		SkipCount = 0;

		int row = 0;
		foreach (var csvRow in csv.Rows)
		{
			row++;
			try
			{
				var transformedRow = TransformCsvFormat(csvRow);

				if (transformedRow.Values.Length < csv.Header.Length)
				{
					SkipCount++;
					continue;
				}

				Connection? connection  = context.CreateConnectionInstance(connectionType);
				if (connection == null)
				{
					SkipCount++;
					continue;
				}

				connection.Name = GetData(transformedRow, csv.Header, mapping.NameFieldName);
				connection.Description = HtmlUtils.UrlDecode(GetData(transformedRow, csv.Header, mapping.DescriptionFieldName));

				if (connectionType == ConnectionType.DataEntry)
				{
					if (dataEntryConnectionType == DataEntryConnectionType.Software)
					{
						connection.DataEntry.Software = GetData(transformedRow, csv.Header, mapping.NameFieldName);
						connection.DataEntry.SoftwareVersion = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
						connection.DataEntry.SoftwareUserName = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
						connection.DataEntry.SoftwareSerials = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);

						if (string.IsNullOrEmpty(connection.DataEntry.Software))
						{
							SkipCount++;
							continue;
						}

						connection.Encrypt = true;
						var connectionTypeInfo = new DataEntryConnectionTypeInfo(DataEntryConnectionType.Software, string.Empty);
						connection.DataEntry.ConnectionTypes.Add(connectionTypeInfo);
					}
				}
				else if (connectionType == ConnectionType.Credential)
				{
					connection.Credentials.UserName = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
					connection.Credentials.Domain = GetData(transformedRow, csv.Header, mapping.DomainFieldName);
					connection.Credentials.Password = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);
					connection.Url = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
					AssignOtpIfPresent(connection, transformedRow, csv.Header, mapping);

					if (string.IsNullOrEmpty(connection.Name))
						connection.Name = connection.DataEntry.Url;

					if (string.IsNullOrEmpty(connection.Name) &&
					    string.IsNullOrEmpty(connection.Description) &&
					    string.IsNullOrEmpty(connection.Credentials.UserName) &&
					    string.IsNullOrEmpty(connection.Credentials.Domain) &&
					    string.IsNullOrEmpty(connection.Credentials.Password))
					{
						SkipCount++;
						continue;
					}
				}
				else if (connectionType == ConnectionType.WebBrowser)
				{
					connection.Web.UserName = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
					connection.Web.Domain = GetData(transformedRow, csv.Header, mapping.DomainFieldName);
					connection.Web.Password = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);
					connection.WebBrowserUrl = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
					connection.OpenEmbedded = true;
					AssignOtpIfPresent(connection, transformedRow, csv.Header, mapping);

					if (string.IsNullOrEmpty(connection.Name))
						connection.Name = connection.WebBrowserUrl;

					if (string.IsNullOrEmpty(connection.Name) &&
					    string.IsNullOrEmpty(connection.Description) &&
					    string.IsNullOrEmpty(connection.Web.UserName) &&
					    string.IsNullOrEmpty(connection.Web.Domain) &&
					    string.IsNullOrEmpty(connection.Web.Password) &&
					    string.IsNullOrEmpty(connection.WebBrowserUrl))
					{
						SkipCount++;
						continue;
					}
				}

				connection.Group = GetGroup(transformedRow, csv.Header, mapping.GroupFieldName, baseGroup);
				connections.Add(connection);
				ParseCount++;
			}
			catch (System.Exception ex)
			{
				ErrorCount++;
				context.LogSilentError(ex);
				context.LogSilentError("Import error at row " + row);
			}
		}

		return connections.ToArray();
	}

	public Connection[] ImportPasswordList(Csv csv)
	{
		if (csv == null)
			return [];

		if (!HasHeader)
			csv.SetHeader(GetDynamicHeader());

		if (csv.Rows.Length == 0 || !csv.HasHeader)
		{
			context.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
			return [];
		}

		string[]? header = null;

		if (HasHeader && csv.Header.Length > 0)
			header = csv.Header;

		CsvImportMapping? mapping = GetMapping(header);
		if (mapping == null)
			return [];

		var connections = new List<Connection>();

		ParseCount = 0;
		ErrorCount = 0;
		SkipCount = 0;

		int row = 0;
		foreach (var csvRow in csv.Rows)
		{
			try
			{
				row++;
				var transformedRow = TransformCsvFormat(csvRow);

				if (transformedRow.Values.Length < csv.Header.Length)
				{
					SkipCount++;
					continue;
				}

				var passwordListItem = new PasswordListItem();
				passwordListItem.Id = System.Guid.NewGuid().ToString();
				passwordListItem.Host = GetData(transformedRow, csv.Header, mapping.UrlFieldName);
				passwordListItem.User = GetData(transformedRow, csv.Header, mapping.UserNameFieldName);
				passwordListItem.Domain = GetData(transformedRow, csv.Header, mapping.DomainFieldName);
				passwordListItem.Password = GetData(transformedRow, csv.Header, mapping.PasswordFieldName);
				passwordListItem.Description = HtmlUtils.UrlDecode(GetData(transformedRow, csv.Header, mapping.DescriptionFieldName));

				string group = GetData(transformedRow, csv.Header, mapping.GroupFieldName);
				string name = GetData(transformedRow, csv.Header, mapping.NameFieldName);

				var connection = connections.FirstOrDefault(x => x.Group == group && x.Name == name);


				if (connection == null)
				{
					connection = context.CreateConnectionInstance(ConnectionType.Credential);
					if (connection != null)
					{
						connection.Credentials.CredentialType = CredentialResolverConnectionType.PasswordList;
						connection.Name = name;
						connection.Group = group;
						connections.Add(connection);
					}
				}

				if (connection != null)
				{
					connection.Credentials.PasswordList = ArrayUtils.AddToArray(connection.Credentials.PasswordList, passwordListItem);
					ParseCount++;
				}
			}
			catch (System.Exception ex)
			{
				ErrorCount++;
				context.LogSilentError(ex);
				context.LogSilentError("Import error at row " + row);
			}
		}

		return connections.ToArray();
	}

	public Connection[] ImportWeb(Csv csv, string currentGroup = "")
	{
		if (csv == null)
			return [];

		if (!HasHeader)
			csv.SetHeader(GetDynamicHeader());

		if (csv.Rows.Length == 0 || !csv.HasHeader)
		{
			context.ShowErrorMessage(string.Format(MsgResources.UnableToLoadTheData));
			return [];
		}

		string[]? header = null;

		if (HasHeader && csv.Header is { Length: > 0 })
			header = csv.Header;

		CsvImportMapping? mapping = GetMapping(header);
		if (mapping == null)
			return [];

		var connections = new List<Connection>();

		ParseCount = 0;
		ErrorCount = 0;
		SkipCount = 0;

		int row = 0;
		foreach (var csvRow in csv.Rows)
		{
			row++;
			try
			{
				var transformedRow = TransformCsvFormat(csvRow);

				if (transformedRow.Values.Length < csv.Header?.Length)
				{
					SkipCount++;
					continue;
				}

				Connection? connection = context.CreateConnectionInstance(ConnectionType.RDPConfigured);
				if (connection == null)
				{
					SkipCount++;
					continue;
				}

				connection.Name = GetData(transformedRow, csv.Header ?? [], mapping.NameFieldName);
				connection.Description = HtmlUtils.UrlDecode(GetData(transformedRow, csv.Header ?? [], mapping.DescriptionFieldName));

				connection.ConnectionType = ConnectionType.WebBrowser;
				connection.WebBrowserApplication = WebBrowserApplication.WebView2;
				connection.ConnectionSubType = "GoogleChrome";

				connection.Name = GetData(transformedRow, csv.Header ?? [], mapping.NameFieldName);
				connection.Web.UserName = GetData(transformedRow, csv.Header ?? [], mapping.UserNameFieldName);
				connection.Web.Domain = GetData(transformedRow, csv.Header ?? [], mapping.DomainFieldName);
				connection.Web.Password = GetData(transformedRow, csv.Header ?? [], mapping.PasswordFieldName);
				connection.WebBrowserUrl = GetData(transformedRow, csv.Header ?? [], mapping.UrlFieldName);

				if (string.IsNullOrEmpty(connection.Name))
					connection.Name = connection.WebBrowserUrl;

				if (string.IsNullOrEmpty(connection.Name) &&
				    string.IsNullOrEmpty(connection.Web.UserName) &&
				    string.IsNullOrEmpty(connection.Web.Domain) &&
				    string.IsNullOrEmpty(connection.Web.Password))
				{
					SkipCount++;
					continue;
				}

				if (!string.IsNullOrEmpty(currentGroup))
				{
					connection.Group = currentGroup;
				}

				connections.Add(connection);
				ParseCount++;
			}
			catch (System.Exception ex)
			{
				ErrorCount++;
				context.LogSilentError(ex);
				context.LogSilentError("Import error at row " + row);
			}
		}

		return connections.ToArray();
	}

	public virtual CsvRow TransformCsvFormat(CsvRow row)
	{
		return row;
	}

	protected virtual string[] GetDynamicHeader()
	{
		return [];
	}

	private static void AssignOtpIfPresent(Connection connection, CsvRow csvRow, string[] header, CsvImportMapping mapping)
	{
		if (string.IsNullOrEmpty(mapping.OtpFieldName))
			return;

		string otpSecret = GetData(csvRow, header, mapping.OtpFieldName);
		if (string.IsNullOrEmpty(otpSecret))
			return;

		connection.OTP.Key = otpSecret;
		connection.OTP.SourceMode = CredentialSourceMode.Manual;
	}

	private static string GetGroup(CsvRow csvRow, string[] header, string tag, string baseGroup)
	{
		baseGroup ??= string.Empty;
		if (string.IsNullOrEmpty(tag))
			return baseGroup;

		for (int i = 0; i < header.Length; i++)
		{
			if (StringUtils.RemoveQuotes(header[i]).Equals(tag, System.StringComparison.OrdinalIgnoreCase))
			{
				return FileUtils.Combine(baseGroup, StringUtils.RemoveQuotes(csvRow.Values[i]));
			}
		}

		return baseGroup;
	}
}
