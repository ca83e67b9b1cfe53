/*
 * Reads several small settings objects from XML through a forward-only XmlReader, filling in an
 * object the caller passes in. Each Read method loops over child nodes until it reads an end tag
 * named endElementName. For each child element, TryGet classifies the name as a
 * ConnectionLoaderPropertyType, which picks a helper. Most helpers capture the element name, read
 * its text, convert it with ToEnum, ToInt, ToBool or ToByteArray where needed, and set the
 * property for that name. Elements that fall to the default case are logged and skipped whole.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
		#region DataReportParameter
		private static void _DataReportParameterReadParameterDataType(DataReportParameter parameter, XmlReader reader)
		{
			// The name must be taken first, because ReadElementContentAsString moves the reader
			// past the element's end tag, so reader.Name afterwards would describe a later node.
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "ParameterDataType")
			{
				parameter.ParameterDataType = ToEnum<DataReportParamDataType>(value);
			}
		}
		
		private static void _DataReportParameterReadParameterNumber(DataReportParameter parameter, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "ParameterNumber")
			{
				parameter.ParameterNumber = ToInt(value);
			}
		}
		
		/// <summary>
		/// Handles every element TryGet classifies as String for a parameter, choosing the property
		/// by exact name; for example, &lt;ParameterName&gt;Id&lt;/ParameterName&gt; sets
		/// ParameterName to "Id". A String element matching none of the three names still has its
		/// content read, and the value is dropped.
		/// </summary>
		private static void _DataReportParameterReadParameterLabel(DataReportParameter parameter, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "ParameterLabel")
			{
				parameter.ParameterLabel = value;
			}
			else if (name == "ParameterName")
			{
				parameter.ParameterName = value;
			}
			else if (name == "SafeParamDefault")
			{
				parameter.SafeParamDefault = value;
			}
		}
		
		private static void ReadDataReportParameter(XmlReader reader, DataReportParameter parameter, string endElementName = "DataReportParameter")
		{
			// A self-closing element has no end tag to wait for, so the loop would run on into the
			// parent's siblings; return with parameter left at its defaults.
			if (reader.IsEmptyElement)
				return;
			
			// rootEndFound stops the loop only at the end tag named endElementName; end tags with
			// other names are read and ignored.
			bool rootEndFound = false;
			
			while (!rootEndFound && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// TryGet's result on c3ddaaa9d78efb3b1ffc9ef6f043b1efa and the element
						// name only chooses which helper runs; each helper then checks the exact
						// name again before assigning anything.
						switch (TryGet(c3ddaaa9d78efb3b1ffc9ef6f043b1efa, reader.Name))
						{
							case ConnectionLoaderPropertyType.Enum:
								_DataReportParameterReadParameterDataType(parameter, reader);
								break;
							case ConnectionLoaderPropertyType.Int:
								_DataReportParameterReadParameterNumber(parameter, reader);
								break;
							case ConnectionLoaderPropertyType.String:
								_DataReportParameterReadParameterLabel(parameter, reader);
								break;
							default:
								_LogUnhandledElement(reader.Name);
								// Skip moves past the whole unhandled element, children included,
								// so nested elements inside it are never dispatched to a helper.
								reader.Skip();
								break;
						}
						break;
					
					case XmlNodeType.EndElement:
						// endElementName defaults to the type's own element name, but a caller can
						// pass another name when the same content sits under a differently named
						// wrapper.
						if (reader.Name == endElementName)
						{
							rootEndFound = true;
						}
						break;
				}
			}
		}
		#endregion
		#region PasswordHistory
		/// <summary>
		/// Despite its name, this helper sets any of five string fields, chosen by element name;
		/// SafePassword and ModifiedDateTimeString are stored as raw text with no conversion here.
		/// </summary>
		private static void _PasswordHistoryReadItemID(PasswordHistory history, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "ItemID")
			{
				history.ItemID = value;
			}
			else if (name == "LoggedModifiedBy")
			{
				history.LoggedModifiedBy = value;
			}
			else if (name == "ModifiedBy")
			{
				history.ModifiedBy = value;
			}
			else if (name == "ModifiedDateTimeString")
			{
				history.ModifiedDateTimeString = value;
			}
			else if (name == "SafePassword")
			{
				history.SafePassword = value;
			}
		}
		
		private static void ReadPasswordHistory(XmlReader reader, PasswordHistory history, string endElementName = "PasswordHistory")
		{
			// As in the data report parameter reader, a self-closing element leaves history
			// unchanged.
			if (reader.IsEmptyElement)
				return;
			
			bool rootEndFound = false;
			
			while (!rootEndFound && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (TryGet(c33eec198decd912fcbaf0cfaf3c5d235, reader.Name))
						{
							case ConnectionLoaderPropertyType.String:
								_PasswordHistoryReadItemID(history, reader);
								break;
							default:
								_LogUnhandledElement(reader.Name);
								reader.Skip();
								break;
						}
						break;
					
					case XmlNodeType.EndElement:
						if (reader.Name == endElementName)
						{
							rootEndFound = true;
						}
						break;
				}
			}
		}
		#endregion
		#region ConnectionPlayList
		private static ConnectionPlayListItem[] _ConnectionPlayListReadList(XmlReader reader)
		{
			// A self-closing List has no children, so an empty array is returned at once.
			if (reader.IsEmptyElement)
				return new ConnectionPlayListItem[0];
			
			List<ConnectionPlayListItem> list = new List<ConnectionPlayListItem>();
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// Each child element becomes a new item, filled in by
						// ReaderPlayListItemsReadXml with "ConnectionPlayListItem" as the end tag
						// to stop on, whatever the child element is actually called.
						var item = new ConnectionPlayListItem();
						ReaderPlayListItemsReadXml(reader, item, "ConnectionPlayListItem");
						list.Add(item);
						break;
					
					// Returns on the first EndElement that this loop reads itself; end tags inside
					// an item are read by ReaderPlayListItemsReadXml.
					case XmlNodeType.EndElement:
						return list.ToArray();
				}
			}
			// Reached only if the input runs out before an end tag, in which case the items read
			// so far are returned.
			return list.ToArray();
		}
		
		private static void _ConnectionPlayListReadImage(ConnectionPlayList playList, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			
			if (name == "Image")
			{
				// The element text is converted with ToByteArray; ImageMD5 and ImageName arrive as
				// separate String elements and are stored as given.
				playList.Image = ToByteArray(value);
			}
		}
		
		private static void _ConnectionPlayListReadMacroExecutionMode(ConnectionPlayList playList, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "MacroExecutionMode")
			{
				playList.MacroExecutionMode = ToEnum<MacroExecutionMode>(value);
			}
		}
		
		private static void _ConnectionPlayListReadWaitTime(ConnectionPlayList playList, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "WaitTime")
			{
				// For example, <WaitTime>30</WaitTime> passes "30" to ToInt and stores the result
				// in WaitTime.
				playList.WaitTime = ToInt(value);
			}
		}
		
		private static void _ConnectionPlayListReadDescription(ConnectionPlayList playList, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "Description")
			{
				playList.Description = value;
			}
			else if (name == "ImageMD5")
			{
				playList.ImageMD5 = value;
			}
			else if (name == "ImageName")
			{
				playList.ImageName = value;
			}
			else if (name == "Name")
			{
				playList.Name = value;
			}
		}
		
		private static void _ConnectionPlayListReadList(ConnectionPlayList playList, XmlReader reader)
		{
			// Returning here on a self-closing List leaves playList.List at its current value
			// rather than assigning an empty array.
			if (reader.IsEmptyElement)
				return;
			
			// List is the only Complex element recognized. Unlike the other helpers, this one does
			// not read the element's text, because _ConnectionPlayListReadList walks the children
			// itself.
			if (reader.Name == "List")
			{
				playList.List = _ConnectionPlayListReadList(reader);
			}
		}
		
		private static void ReadConnectionPlayList(XmlReader reader, ConnectionPlayList playList, string endElementName = "ConnectionPlayList")
		{
			if (reader.IsEmptyElement)
				return;
			
			bool rootEndFound = false;
			
			while (!rootEndFound && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// Five property types are dispatched here: Complex goes to the nested item
						// list, and ByteArray, Enum, Int and String go to scalar helpers.
						switch (TryGet(cf712ffcdb558d578074fd6b54030c1e1, reader.Name))
						{
							case ConnectionLoaderPropertyType.ByteArray:
								_ConnectionPlayListReadImage(playList, reader);
								break;
							case ConnectionLoaderPropertyType.Enum:
								_ConnectionPlayListReadMacroExecutionMode(playList, reader);
								break;
							case ConnectionLoaderPropertyType.Int:
								_ConnectionPlayListReadWaitTime(playList, reader);
								break;
							case ConnectionLoaderPropertyType.Complex:
								_ConnectionPlayListReadList(playList, reader);
								break;
							case ConnectionLoaderPropertyType.String:
								_ConnectionPlayListReadDescription(playList, reader);
								break;
							default:
								_LogUnhandledElement(reader.Name);
								reader.Skip();
								break;
						}
						break;
					
					case XmlNodeType.EndElement:
						if (reader.Name == endElementName)
						{
							rootEndFound = true;
						}
						break;
				}
			}
		}
		#endregion
		#region HandbookStyleSheet
		/// <summary>
		/// Data, ID and Name share this helper. Data is kept as the element text returned by
		/// ReadElementContentAsString, which has already decoded any entity references.
		/// </summary>
		private static void _HandbookStyleSheetReadData(HandbookStyleSheet styleSheet, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "Data")
			{
				styleSheet.Data = value;
			}
			else if (name == "ID")
			{
				styleSheet.ID = value;
			}
			else if (name == "Name")
			{
				styleSheet.Name = value;
			}
		}
		
		private static void ReadHandbookStyleSheet(XmlReader reader, HandbookStyleSheet styleSheet, string endElementName = "HandbookStyleSheet")
		{
			if (reader.IsEmptyElement)
				return;
			
			bool rootEndFound = false;
			
			while (!rootEndFound && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (TryGet(c156e6e977e78b2328ec3378effcfade7, reader.Name))
						{
							case ConnectionLoaderPropertyType.String:
								_HandbookStyleSheetReadData(styleSheet, reader);
								break;
							default:
								_LogUnhandledElement(reader.Name);
								reader.Skip();
								break;
						}
						break;
					
					case XmlNodeType.EndElement:
						if (reader.Name == endElementName)
						{
							rootEndFound = true;
						}
						break;
				}
			}
		}
		#endregion
		#region HandbookTemplate
		/// <summary>
		/// Handles Int-classified template elements, but assigns only SortPriority; any other
		/// Int-classified name has its content read and dropped.
		/// </summary>
		private static void _HandbookTemplateReadSortPriority(HandbookTemplate template, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "SortPriority")
			{
				template.SortPriority = ToInt(value);
			}
		}
		private static void _HandbookTemplateReadData(HandbookTemplate template, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "Data")
			{
				template.Data = value;
			}
			else if (name == "ID")
			{
				template.ID = value;
			}
			else if (name == "Name")
			{
				template.Name = value;
			}
		}
		/// <summary>
		/// Same loop shape as the other readers, dispatching Int and String elements; a
		/// self-closing template returns early and is left unchanged.
		/// </summary>
		private static void ReadHandbookTemplate(XmlReader reader, HandbookTemplate template, string endElementName = "HandbookTemplate")
		{
			if (reader.IsEmptyElement)
				return;
			
			bool rootEndFound = false;
			
			while (!rootEndFound && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (TryGet(c9ab5fc49ba6490a7d02ec4b00a9472a4, reader.Name))
						{
							case ConnectionLoaderPropertyType.Int:
								_HandbookTemplateReadSortPriority(template, reader);
								break;
							case ConnectionLoaderPropertyType.String:
								_HandbookTemplateReadData(template, reader);
								break;
							default:
								_LogUnhandledElement(reader.Name);
								reader.Skip();
								break;
						}
						break;
					
					case XmlNodeType.EndElement:
						if (reader.Name == endElementName)
						{
							rootEndFound = true;
						}
						break;
				}
			}
		}
		#endregion
		#region DataSourcePermission
		private static void _DataSourcePermissionReadDataSourcePermissionDefaultValue(DataSourcePermission permission, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			
			if (name == "DataSourcePermissionDefaultValue")
			{
				permission.DataSourcePermissionDefaultValue = ToBool(value);
			}
		}
		
		/// <summary>
		/// One Enum helper covers three properties: DataSourcePermissionValue and Override both use
		/// ToEnum&lt;SecurityRoleOverride&gt;, and Right uses
		/// ToEnum&lt;SecurityRoleDataSourceRight&gt;.
		/// </summary>
		private static void _DataSourcePermissionReadDataSourcePermissionValue(DataSourcePermission permission, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "DataSourcePermissionValue")
			{
				permission.DataSourcePermissionValue = ToEnum<SecurityRoleOverride>(value);
			}
			else if (name == "Override")
			{
				permission.Override = ToEnum<SecurityRoleOverride>(value);
			}
			else if (name == "Right")
			{
				permission.Right = ToEnum<SecurityRoleDataSourceRight>(value);
			}
		}
		
		private static void _DataSourcePermissionReadRoleValues(DataSourcePermission permission, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			// RoleValues is stored as one raw string; nothing here splits it into separate roles.
			if (name == "RoleValues")
			{
				permission.RoleValues = value;
			}
		}
		
		/// <summary>
		/// Dispatches Bool, Enum and String elements to their helpers, and logs and skips anything
		/// else, until the DataSourcePermission end tag (or endElementName) is read.
		/// </summary>
		private static void ReadDataSourcePermission(XmlReader reader, DataSourcePermission permission, string endElementName = "DataSourcePermission")
		{
			if (reader.IsEmptyElement)
				return;
			
			bool rootEndFound = false;
			
			while (!rootEndFound && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (TryGet(c4970fcdffc5256b14ce69b24ed6d9cca, reader.Name))
						{
							case ConnectionLoaderPropertyType.Bool:
								_DataSourcePermissionReadDataSourcePermissionDefaultValue(permission, reader);
								break;
							case ConnectionLoaderPropertyType.Enum:
								_DataSourcePermissionReadDataSourcePermissionValue(permission, reader);
								break;
							case ConnectionLoaderPropertyType.String:
								_DataSourcePermissionReadRoleValues(permission, reader);
								break;
							default:
								_LogUnhandledElement(reader.Name);
								reader.Skip();
								break;
						}
						break;
					
					case XmlNodeType.EndElement:
						if (reader.Name == endElementName)
						{
							rootEndFound = true;
						}
						break;
				}
			}
		}
		#endregion
		#region ConnectionPermission
		/// <summary>
		/// Unlike the data source version, Right is parsed here as SecurityRoleRight, while
		/// Override shares the SecurityRoleOverride enum.
		/// </summary>
		private static void _ConnectionPermissionReadOverride(ConnectionPermission permission, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "Override")
			{
				permission.Override = ToEnum<SecurityRoleOverride>(value);
			}
			else if (name == "Right")
			{
				permission.Right = ToEnum<SecurityRoleRight>(value);
			}
		}
		
		/// <summary>
		/// As with data source permissions, RoleValues is kept as the element's raw text, and any
		/// other name passed here is read and dropped.
		/// </summary>
		private static void _ConnectionPermissionReadRoleValues(ConnectionPermission permission, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();
			if (name == "RoleValues")
			{
				permission.RoleValues = value;
			}
		}
		#endregion
	}
}
