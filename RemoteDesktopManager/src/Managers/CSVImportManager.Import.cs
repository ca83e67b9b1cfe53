/*
 * Builds Connection objects from CSV text, read from a file or a pasted string through CsvHelper,
 * and reports which records were skipped or failed. Import reads record by record, counting
 * records and flagging malformed ones through the BadDataFound callback. It hands each good row to
 * CreateConnection, which builds a connection for the chosen mode and fills it from the mappings,
 * using ResolveVariables to replace $Header$ placeholders with cell values. Import then sorts the
 * results into password-list, alarm, other, door-code and plain buckets. The four Group methods
 * merge connections that share Name and Group and append them after the plain ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Newtonsoft.Json.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using System.Text.RegularExpressions;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class CsvImportManager
	{
		/// <summary>
		/// MappingField is a template: each $Header$ token is replaced by the cell under that
		/// header, matched case-insensitively, and any other text is kept literally.
		/// </summary>
		public class CsvImportMapping
		{
			public ImportProperty ImportProperty { get; set; }
			public string MappingField { get; set; }
		}

		/// <summary>
		/// ErrorCount and SkipCount read the arrays' lengths. The result built for an IOException
		/// sets only ErrorMessage and leaves the arrays null, so check ErrorMessage before reading
		/// the counts.
		/// </summary>
		public class CsvImportResult
		{
			public Connection[] Connections { get; set; }
			public int ErrorCount => ErrorLines.Length;
			/// <summary>
			/// Record numbers count from 1 and include the header record when HasHeader is set, so
			/// they count records rather than physical text lines.
			/// </summary>
			public int[] ErrorLines { get; set; }
			public string ErrorMessage { get; set; }
			/// <summary>
			/// Counts the rows that passed the bad-data check and reached CreateConnection,
			/// including rows later skipped or recorded as errors.
			/// </summary>
			public int ParseCount { get; set; }
			public int SkipCount => SkippedLines.Length;
			public int[] SkippedLines { get; set; }

			/// <summary>
			/// Copied straight from the settings; Import does not use it otherwise.
			/// </summary>
			public bool ImportAsSubConnection { get; set; }
		}

		public class CsvImportSettings
		{
			public GenericCsvImportMode ConnectionType;
			public string CsvFilePath;
			public string CsvPasteValue;
			public string Delimiter;
			public bool ForceUseGroup;
			public string Group;
			public bool HasHeader;
			/// <summary>
			/// Read in every mode by CreateConnection's mapping loop, and password-list rows
			/// rewrite some entries in place, so the caller's array is changed by an import.
			/// </summary>
			public CsvImportMapping[] ImportMappings;
			public bool IsUsingFilePath;
			/// <summary>
			/// Read only in CsvTemplate mode.
			/// </summary>
			public Guid TemplateId;
			public bool ImportAsSubConnection;
		}

		/// <summary>
		/// Returns an empty-connection result only through the IOException path. Every other record
		/// either yields a connection or adds its record number to SkippedLines or ErrorLines.
		/// </summary>
		public static CsvImportResult Import(CsvImportSettings settings)
		{
			try
			{
				var nbLinesInFile = 0;
				var importSkippedLineIndex = new List<int>();
				var importParseErrorIndex = new List<int>();

				var newConnections = new List<Connection>();
				var passwordListConnections = new List<Connection>();
				var alarmCodeConnections = new List<Connection>();
				var otherDataEntryConnections = new List<Connection>();
				var doorCodeConnections = new List<Connection>();

				// An empty Group setting falls back to the main form's current group. Every row's
				// own group is nested under this base.
				var baseGroup = !string.IsNullOrEmpty(settings.Group) ? settings.Group : ((IConnectionSource)UIManager.FrmMain).CurrentGroup;

				// Captured by the BadDataFound closure: csv.Read sets it, and the loop clears it
				// before skipping that record.
				bool isBadRow = false;

				// An IOException from opening the file or from reading it is caught at the end of
				// Import and reported through ErrorMessage alone.
				using (TextReader tr = settings.IsUsingFilePath ? new StreamReader(settings.CsvFilePath) : new StringReader(settings.CsvPasteValue))
				{
					//Create configuration that flags rows with bad data
					var config = new CsvConfiguration(System.Threading.Thread.CurrentThread.CurrentCulture)
					{
						Delimiter = settings.Delimiter,
						HasHeaderRecord = settings.HasHeader,
						BadDataFound = (BadDataFoundArgs a) =>
						{ 
							isBadRow = true;
						}
					};

					//Create CsvReader
					using CsvReader csv = new CsvReader(tr, config, false);

					var headers = Array.Empty<string>();

					if (csv.Configuration.HasHeaderRecord)
					{
						// CsvHelper needs Read before ReadHeader. Counting the header as record 1
						// makes the first data record number 2.
						csv.Read();
						csv.ReadHeader();
						nbLinesInFile++;
						headers = csv.HeaderRecord;
					}

					var nbLinesParse = 0;
					while (csv.Read())
					{
						// Incremented before the bad-row check, so skipped malformed records still
						// use up a number.
						nbLinesInFile++;
						if (isBadRow)
						{
							isBadRow = false;
							importSkippedLineIndex.Add(nbLinesInFile);
							continue;
						}
						try
						{
							nbLinesParse++;
							// Raw cells of the current record, in column order, which is what
							// ResolveVariables indexes into.
							var data = csv.Context.Parser.Record;

							// Without a header, names are made from the first parsed row's width.
							// A 3-cell row gives col1, col2 and col3, so cells beyond that width
							// in later rows can't be addressed by any placeholder.
							if (headers.Length == 0)
							{
								headers = new string[data.Length];
								for (var i = 0; i < data.Length; i++)
								{
									headers[i] = $"col{i + 1}";
								}
							}

							var newConnection = CreateConnection(data, headers, settings);

							// A null result (mode matched no case) and a connection left without a
							// name are both reported as skipped, not as errors.
							if (newConnection == null || string.IsNullOrWhiteSpace(newConnection.Name))
							{
								importSkippedLineIndex.Add(nbLinesInFile);
								continue;
							}

							// The row's own group, possibly empty, is joined under the base group
							// with a backslash separator.
							newConnection.Group = FileUtils.Combine(baseGroup, newConnection.Group, "\\");

							// Buckets are chosen from the built connection's actual type and first
							// data-entry type info, not from the flags CreateConnection used. The
							// ?. guards only a null first entry.
							if (newConnection.ConnectionType == ConnectionType.CredentialsEntry && newConnection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
							{
								passwordListConnections.Add(newConnection);
							}
							else if (newConnection.ConnectionType == ConnectionType.DataEntry && newConnection.DataEntry.ConnectionTypeInfos[0]?.DataEntryConnectionType == DataEntryConnectionType.Alarm)
							{
								alarmCodeConnections.Add(newConnection);
							}
							else if (newConnection.ConnectionType == ConnectionType.DataEntry && newConnection.DataEntry.ConnectionTypeInfos[0]?.DataEntryConnectionType == DataEntryConnectionType.DoorEntryCode)
							{
								doorCodeConnections.Add(newConnection);
							}
							else if (newConnection.ConnectionType == ConnectionType.DataEntry && newConnection.DataEntry.ConnectionTypeInfos[0]?.DataEntryConnectionType == DataEntryConnectionType.Other)
							{
								otherDataEntryConnections.Add(newConnection);
							}
							else
							{
								newConnections.Add(newConnection);
							}
						}
						catch (NotImplementedException)
						{
							// Rethrown rather than counted, so it escapes Import, which catches
							// only IOException.
							throw;
						}
						catch (Exception e)
						{
							// Any other failure while building a row is logged and recorded as an
							// error line, and the loop goes on with the next record.
							LogManager.LogDebug(e);
							importParseErrorIndex.Add(nbLinesInFile);
						}
					}

					//Grouping connections with the same name. 
					GroupPasswordListConnections(passwordListConnections, newConnections);
					// Each Group call appends to newConnections, so the output order is plain
					// connections, then password lists, alarm codes, other entries and door codes.
					GroupAlarmCodeConnections(alarmCodeConnections, newConnections);
					GroupOtherDataEntryConnections(otherDataEntryConnections, newConnections);
					GroupDoorCodeConnections(doorCodeConnections, newConnections);

					return new CsvImportResult
					{
						Connections = newConnections.ToArray(),
						SkippedLines = importSkippedLineIndex.ToArray(),
						ErrorLines = importParseErrorIndex.ToArray(),
						ParseCount = nbLinesParse,
						ImportAsSubConnection = settings.ImportAsSubConnection
					};
				}
			}
			catch (IOException e)
			{
				return new CsvImportResult() { ErrorMessage = e.Message };
			}
		}

		/// <summary>
		/// Returns null when the mode matches no case. The type flags set in the switch decide
		/// where mapped values go and which one-item list is attached at the end.
		/// </summary>
		private static Connection CreateConnection(string[] data, string[] headers, CsvImportSettings settings)
		{
			Connection newConnection = null;
			var isPasswordListType = false;
			var isAlarmType = false;
			var isOtherDataEntryType = false;
			var isDoorCodeDataEntryType = false;

			switch (settings.ConnectionType)
			{
				case GenericCsvImportMode.CsvTemplate:
					// TemplateId comes from the settings, so every row in this mode starts from
					// the same template.
					newConnection = TemplateManager.CreateFromTemplate(settings.TemplateId.ToString(), true, ConnectionType.RDPConfigured);
					break;
				case GenericCsvImportMode.Custom:
				case GenericCsvImportMode.Generic:
					// Only the first mapping of each of these three kinds is used to choose the
					// connection. The mapping loop below still visits all of them.
					var templateMap = settings.ImportMappings.FirstOrDefault(x => x.ImportProperty == ImportProperty.Template);
					var connectionTypeMap = settings.ImportMappings.FirstOrDefault(x => x.ImportProperty == ImportProperty.ConnectionType);
					var accountCategoryMap = settings.ImportMappings.FirstOrDefault(x => x.ImportProperty == ImportProperty.AccountCategory);
					var template = templateMap != null
						? ResolveVariables(data, headers, templateMap)
						: string.Empty;

					var connectionType = connectionTypeMap != null
						? ResolveVariables(data, headers, connectionTypeMap)
						: string.Empty;

					var accountCategory = accountCategoryMap != null
						? ResolveVariables(data, headers, accountCategoryMap)
						: string.Empty;

					// These compare the resolved type text against resource strings; Note mode
					// sets them from its parsed type.
					isPasswordListType = connectionType == BusinessResources.CredentialResolverConnectionType_PasswordList;
					isAlarmType = connectionType == BusinessResources.DataEntryConnectionType_Alarm;
					isOtherDataEntryType = connectionType == BusinessResources.DataEntryConnectionType_Custom;
					isDoorCodeDataEntryType = connectionType == BusinessResources.DataEntryConnectionType_DoorEntryCode;

					// A template name that finds no template is ignored, and construction falls
					// through to the type-name routes below.
					if (!string.IsNullOrEmpty(template))
					{
						var foundTemplate = TemplateManager.FindTemplateByName(template);
						if (foundTemplate != null)
						{
							var guid = foundTemplate.ID;
							newConnection = TemplateManager.CreateFromTemplate(guid.ToString(), true, ConnectionType.RDPConfigured);
						}
					}

					// Enum.TryParse here is case-sensitive and also accepts numeric strings. A
					// template-built connection is never replaced.
					if (newConnection == null && Enum.TryParse<ConnectionType>(connectionType, out var outConType))
					{
						newConnection = ConnectionManager.CreateConnectionInstance(outConType, false, true);
					}

					if (newConnection == null)
					{
						// An empty type text defaults to an RDP connection. Any other text that
						// didn't parse as a ConnectionType is resolved by type name together with
						// the account category.
						newConnection = string.IsNullOrWhiteSpace(connectionType)
							? ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false, true)
							: ConnectionManager.CreateConnectionByTypeName(connectionType, accountCategory);
					}

					if (!string.IsNullOrEmpty(accountCategory))
					{
						(ConnectionTypeManager.GetDescriptor(newConnection) as ConnectionTypeDescriptor)?.SetConnectionSubType(newConnection, accountCategory);
					}

					break;

				case GenericCsvImportMode.Password:
					// Set to Direct, so Password-mode rows land in the password-list bucket only
					// if an advanced-property mapping changes the credential type later.
					newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.CredentialsEntry, false, true);
					newConnection.Credentials.CredentialType = CredentialResolverConnectionType.Direct;
					break;

				case GenericCsvImportMode.Note:

					var noteConnectionTypeMap = settings.ImportMappings.FirstOrDefault(x => x.ImportProperty == ImportProperty.ConnectionType);

					var noteConnectionType = noteConnectionTypeMap != null
						? ResolveVariables(data, headers, noteConnectionTypeMap)
						: string.Empty;

					// Case-insensitive parse. On failure all three flags stay false and the entry
					// gets the Web type below. isPasswordListType is never set in this mode.
					var succeed = Enum.TryParse<DataEntryConnectionType>(noteConnectionType, true, out var outNoteCty);
					isAlarmType = succeed && outNoteCty == DataEntryConnectionType.Alarm;
					isOtherDataEntryType = succeed && outNoteCty == DataEntryConnectionType.Other;
					isDoorCodeDataEntryType = succeed && outNoteCty == DataEntryConnectionType.DoorEntryCode;

					newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.DataEntry, false, true);
					newConnection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(succeed ? outNoteCty : DataEntryConnectionType.Web, string.Empty));
					newConnection.OpenEmbedded = true;
					break;
			}

			if (newConnection == null)
				return null;

			// One item of each kind is filled per row and attached after the loop only when its
			// flag is set. Several items per connection come only from the Group methods.
			var passwordListItem = new PasswordListItem();
			var alarmVal = new DataEntryAlarmValue();
			var otherVal = new DataEntryOtherValue();
			var doorCodeVal = new DataEntryDoorCodeValue();

			if (newConnection.ConnectionType == ConnectionType.CredentialsEntry && newConnection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
			{
				foreach (var map in settings.ImportMappings)
				{
					// Only exact whole-field matches are rewritten, for example
					// $CredentialPassword$ to $Password$, which then reads the column headed
					// Password. The change persists in settings, so later rows see the rewritten
					// fields.
					map.MappingField = map.MappingField switch
					{
						"$CredentialUserName$" => "$UserName$",
						"$CredentialDomain$" => "$Domain$",
						"$CredentialPassword$" => "$Password$",
						_ => map.MappingField
					};
				}
			}

			// For account, domain, password and host, the first non-empty value wins. An empty
			// result is still written but doesn't lock the field, so a later mapping of the same
			// kind can overwrite it.
			var hasResolvedAccount = false;
			var hasResolvedDomain = false;
			var hasResolvedPassword = false;
			var hasResolvedHost = false;

			foreach (var map in settings.ImportMappings)
			{
				var resolvedString = ResolveVariables(data, headers, map);

				// A $url$ mapping that resolves empty falls back to the Host column. For example,
				// an empty Url cell and a Host cell of srv1 give srv1.
				if (string.IsNullOrEmpty(resolvedString) && map.ImportProperty == ImportProperty.Url && map.MappingField.Equals("$url$", StringComparison.OrdinalIgnoreCase))
				{
					resolvedString = ResolveVariables(data, headers, new CsvImportMapping() { ImportProperty = ImportProperty.Url, MappingField = "$Host$" });
				}

				switch (map.ImportProperty)
				{
					case ImportProperty.Description:

						// Password-list rows keep the URL-decoded description on the list item and
						// leave the connection's own Description untouched.
						if (isPasswordListType)
						{
							passwordListItem.Description = HtmlUtils.UrlDecode(resolvedString);
						}
						else
						{
							newConnection.Description = HtmlUtils.UrlDecode(resolvedString);
						}

						break;
					case ImportProperty.Domain:

						if (!hasResolvedDomain)
						{
							hasResolvedDomain = !string.IsNullOrEmpty(resolvedString);
							if (isPasswordListType)
							{
								passwordListItem.Domain = resolvedString;
							}
							else
							{
								newConnection.HostDomain = resolvedString;
							}

							// Written whatever the connection type: Web-typed data entries get the
							// Web-prefixed property, and everything else gets the plain one.
							if (newConnection.DataEntry.HasType(DataEntryConnectionType.Web))
							{
								newConnection.DataEntry.WebDomain = resolvedString;
							}
							else
							{
								newConnection.DataEntry.Domain = resolvedString;
							}
						}
						break;

					case ImportProperty.Group:

						// The last Group mapping wins. The value is later nested under the base
						// group by Import.
						newConnection.Group = resolvedString;
						break;

					case ImportProperty.ConnectionName:
					case ImportProperty.Name:

						// Also feeds the name-based merging in the Group methods. Left empty, it
						// falls back to DataEntry.Url after the loop.
						newConnection.Name = resolvedString;
						break;

					case ImportProperty.Password:

						if (!hasResolvedPassword)
						{
							hasResolvedPassword = !string.IsNullOrEmpty(resolvedString);
							if (isPasswordListType)
							{
								passwordListItem.Password = resolvedString;
							}
							else
							{
								newConnection.HostPassword = resolvedString;
							}

							if (newConnection.DataEntry.HasType(DataEntryConnectionType.Web))
							{
								newConnection.DataEntry.WebPassword = resolvedString;
							}
							else
							{
								newConnection.DataEntry.Password = resolvedString;
							}
						}
						break;

					case ImportProperty.Url:
					case ImportProperty.Host:

						if (!hasResolvedHost)
						{
							hasResolvedHost = !string.IsNullOrEmpty(resolvedString);
							if (isPasswordListType)
							{
								passwordListItem.Host = resolvedString;
							}
							else
							{
								newConnection.Host = resolvedString;
							}

							// Only DataEntry connections get the Url, which is also what the
							// empty-name fallback reads.
							if (newConnection.ConnectionType == ConnectionType.DataEntry)
							{
								// Primarily, Url is used for DataEntry connections.
								newConnection.DataEntry.Url = resolvedString;
							}
						}
						break;

					case ImportProperty.Port:
						// A failed parse leaves port at 0, so an empty or non-numeric cell sets
						// HostPort to 0 rather than keeping a template value.
						_ = int.TryParse(resolvedString, out var port);
						newConnection.HostPort = port;
						break;

					case ImportProperty.Username:
					case ImportProperty.UserName:

						if (!hasResolvedAccount)
						{
							hasResolvedAccount = !string.IsNullOrEmpty(resolvedString);
							if (isPasswordListType)
							{
								passwordListItem.User = resolvedString;
							}
							else
							{
								newConnection.HostUserName = resolvedString;
							}

							if (newConnection.DataEntry.HasType(DataEntryConnectionType.Web))
							{
								newConnection.DataEntry.WebUserName = resolvedString;
							}
							else
							{
								newConnection.DataEntry.UserName = resolvedString;
							}
						}
						break;

					case ImportProperty.CustomField1:
						newConnection.MetaInformation.SetCustomField1ValueOrSensitive(resolvedString);
						break;

					case ImportProperty.CustomField2:
						newConnection.MetaInformation.SetCustomField2ValueOrSensitive(resolvedString);
						break;

					case ImportProperty.CustomField3:
						newConnection.MetaInformation.SetCustomField3ValueOrSensitive(resolvedString);
						break;

					case ImportProperty.CustomField4:
						newConnection.MetaInformation.SetCustomField4ValueOrSensitive(resolvedString);
						break;

					case ImportProperty.CustomField5:
						newConnection.MetaInformation.SetCustomField5ValueOrSensitive(resolvedString);
						break;

					// Fields 6 to 10 live in CustomFieldEntities at positions 0 to 4 instead of
					// having dedicated setters.
					case ImportProperty.CustomField6:
						ImportExtraCustomFields(newConnection, 0, resolvedString);
						break;

					case ImportProperty.CustomField7:
						ImportExtraCustomFields(newConnection, 1, resolvedString);
						break;

					case ImportProperty.CustomField8:
						ImportExtraCustomFields(newConnection, 2, resolvedString);
						break;

					case ImportProperty.CustomField9:
						ImportExtraCustomFields(newConnection, 3, resolvedString);
						break;

					case ImportProperty.CustomField10:
						ImportExtraCustomFields(newConnection, 4, resolvedString);
						break;

					case ImportProperty.Keywords:
						newConnection.MetaInformation.Keywords = resolvedString;
						break;

					// MappingField serves as both template and property path.
					// $DataEntry.OtherValue$ reads the column with that header and, once the
					// dollar signs are stripped, also names the target.
					case ImportProperty.AdvancedProperties:

						try
						{

							if (isAlarmType)
							{
								BusinessHelper.SetPropertyDirect(alarmVal, string.Empty, map.MappingField.Replace("$", string.Empty), resolvedString);
							}
							else
							{
								if (isOtherDataEntryType)
								{
									// Other-type values also reach the door-code check below, so
									// unless the row is a door code they are passed to the
									// connection as well.
									switch (map.MappingField.Replace("$", string.Empty))
									{
										case "DataEntry.OtherName":
											otherVal.Name = resolvedString;
											break;
										case "DataEntry.OtherValue":
											otherVal.Value = resolvedString;
											break;
									}
								}

								if (isDoorCodeDataEntryType)
								{
									BusinessHelper.SetPropertyDirect(doorCodeVal, string.Empty, map.MappingField.Replace("$", string.Empty), resolvedString);
								}
								else
								{
									// Backslashes become dots here only, so a path like A\B
									// targets the nested property A.B on the connection.
									BusinessHelper.SetPropertyDirect(newConnection, string.Empty,
										map.MappingField.Replace("$", string.Empty).Replace("\\", "."),
										resolvedString);
								}
							}
						}
						catch (Exception e)
						{
							// A bad property path or value is logged and only that mapping is
							// dropped. The row still imports.
							LogManager.LogDebug(e);
						}

						break;
				}

			}

			// DataEntry.Url is filled above only for DataEntry connections, so other types without
			// a name mapping are usually skipped by Import.
			if (string.IsNullOrEmpty(newConnection.Name))
			{
				newConnection.Name = newConnection.DataEntry.Url;
			}

			// Each row carries exactly one list item, which the Group methods rely on when they
			// take element 0.
			if (isPasswordListType)
			{
				var passwordListItems = new List<PasswordListItem>();
				passwordListItems.Add(passwordListItem);
				newConnection.Credentials.PasswordList = passwordListItems.ToArray();
			}

			if (isAlarmType)
			{
				var alarmCodeVals = new List<DataEntryAlarmValue>();
				alarmCodeVals.Add(alarmVal);
				newConnection.DataEntry.Alarms = alarmCodeVals.ToArray();
			}

			if (isOtherDataEntryType)
			{
				var otherInfoVals = new List<DataEntryOtherValue>();
				otherInfoVals.Add(otherVal);
				newConnection.DataEntry.Others = otherInfoVals.ToArray();
			}

			if (isDoorCodeDataEntryType)
			{
				var doorCodeInfoVals = new List<DataEntryDoorCodeValue>();
				doorCodeInfoVals.Add(doorCodeVal);
				newConnection.DataEntry.DoorCodes = doorCodeInfoVals.ToArray();
			}
			return newConnection;
		}

		/// <summary>
		/// An empty value changes nothing. An existing non-null slot at the index is updated in
		/// place, and otherwise a new string field is appended at the end, not at the index. With
		/// one existing entity, index 3 produces a new entity at position 1.
		/// </summary>
		private static void ImportExtraCustomFields(Connection newConnection, int customFieldIndex, string resolvedValue)
		{
			if (string.IsNullOrEmpty(resolvedValue))
			{
				return;
			}

			var customFieldEntities = new List<CustomFieldEntity>();
			foreach (var customField in newConnection.MetaInformation.CustomFieldEntities)
			{
				customFieldEntities.Add(customField);
			}

			// The null check covers holes copied from the existing array. Those also lead to an
			// append rather than a fill.
			if (customFieldEntities.Count > customFieldIndex && customFieldEntities[customFieldIndex] != null)
			{
				customFieldEntities[customFieldIndex].SetCustomFieldValueOrSensitive(resolvedValue);
			}
			else
			{
				customFieldEntities.Add(new CustomFieldEntity(false, string.Empty, resolvedValue, CustomFieldType.String));
			}

			newConnection.MetaInformation.CustomFieldEntities = customFieldEntities.ToArray();
		}


		/// <summary>
		/// Keeps the first connection for each exact, case-sensitive Name and Group pair and
		/// appends the first alarm of every later duplicate to it. Three rows named Gate in group
		/// Site become one connection with three alarms, and the other two connection objects are
		/// dropped.
		/// </summary>
		private static void GroupAlarmCodeConnections(List<Connection> alarmConnections, List<Connection> newConnections)
		{
			List<Connection> newAlarmConnections = new();
			foreach (var alarmConnection in alarmConnections)
			{
				var existing = newAlarmConnections.FirstOrDefault(c => c.Name == alarmConnection.Name && c.Group == alarmConnection.Group);
				if (existing == null)
				{
					newAlarmConnections.Add(alarmConnection);
				}
				else
				{
					var alarms = existing.DataEntry.Alarms.ToList();
					alarms.Add(alarmConnection.DataEntry.Alarms[0]);
					existing.DataEntry.Alarms = alarms.ToArray();
				}
			}

			newConnections.AddRange(newAlarmConnections);
		}

		/// <summary>
		/// Same merge as the alarm version, applied to door codes: duplicates by Name and Group
		/// contribute their first door code to the first occurrence.
		/// </summary>
		private static void GroupDoorCodeConnections(List<Connection> doorCodeConnections, List<Connection> newConnections)
		{
			List<Connection> newDoorCodeConnections = new();
			foreach (var doorCodeConnection in doorCodeConnections)
			{
				var existing = newDoorCodeConnections.FirstOrDefault(c => c.Name == doorCodeConnection.Name && c.Group == doorCodeConnection.Group);
				if (existing == null)
				{
					newDoorCodeConnections.Add(doorCodeConnection);
				}
				else
				{
					var doorCodes = existing.DataEntry.DoorCodes.ToList();
					doorCodes.Add(doorCodeConnection.DataEntry.DoorCodes[0]);
					existing.DataEntry.DoorCodes = doorCodes.ToArray();
				}
			}

			newConnections.AddRange(newDoorCodeConnections);
		}

		/// <summary>
		/// Same merge applied to the Others list. First-occurrence order is kept when the merged
		/// connections are appended.
		/// </summary>
		private static void GroupOtherDataEntryConnections(List<Connection> otherDataEntryConnections, List<Connection> newConnections)
		{
			List<Connection> newOtherDataEntryConnections = new();
			foreach (var otherDataEntryConnection in otherDataEntryConnections)
			{
				var existing = newOtherDataEntryConnections.FirstOrDefault(c => c.Name == otherDataEntryConnection.Name && c.Group == otherDataEntryConnection.Group);
				if (existing == null)
				{
					newOtherDataEntryConnections.Add(otherDataEntryConnection);
				}
				else
				{
					var passwordValues = existing.DataEntry.Others.ToList();
					passwordValues.Add(otherDataEntryConnection.DataEntry.Others[0]);
					existing.DataEntry.Others = passwordValues.ToArray();
				}
			}

			newConnections.AddRange(newOtherDataEntryConnections);
		}


		/// <summary>
		/// Same merge applied to password lists: each duplicate row adds its single
		/// PasswordListItem to the first connection with that Name and Group.
		/// </summary>
		private static void GroupPasswordListConnections(List<Connection> passwordListConnections, List<Connection> newConnections)
		{
			List<Connection> newPasswordListConnections = new();
			foreach (var passwordConnection in passwordListConnections)
			{
				var existing = newPasswordListConnections.FirstOrDefault(c => c.Name == passwordConnection.Name && c.Group == passwordConnection.Group);
				if (existing == null)
				{
					newPasswordListConnections.Add(passwordConnection);
				}
				else
				{
					var passwordValues = existing.Credentials.PasswordList.ToList();
					passwordValues.Add(passwordConnection.Credentials.PasswordList[0]);
					existing.Credentials.PasswordList = passwordValues.ToArray();
				}
			}

			newConnections.AddRange(newPasswordListConnections);
		}

		/// <summary>
		/// Headers are lower-cased once, and each token's name is looked up by IndexOf, so with
		/// duplicate header names the first column wins. A token whose header is missing, or whose
		/// index is past the row's length, becomes an empty string.
		/// </summary>
		private static string ResolveVariables(string[] data, string[] headers, CsvImportMapping map)
		{
			var newHeaders = headers.Select(x => x.ToLower()).ToList();

			var result = map.MappingField;

			// The match is non-greedy. In $a$b$c$ the tokens are $a$ and $c$, and b stays literal
			// text.
			var regex = new Regex(@"\$(.*?)\$");
			var matches = regex.Matches(map.MappingField);
			for (var i = 0; i < matches.Count; ++i)
			{
				var key = matches[i].Value;
				var headerIndex = newHeaders.IndexOf(key.Trim('$').ToLower());
				// With headers Host and Port and the row srv1, 3389, the field $Host$:$Port$
				// resolves to srv1:3389.
				var value = headerIndex >= 0 && headerIndex < data.Length ? data[headerIndex] : String.Empty;
				// Replace swaps every occurrence of the token at once, so a repeated placeholder
				// is filled on its first match and later matches find nothing left to change.
				result = result.Replace(key, value);
			}

			return result;
		}
	}
}
