/*
 * Reads terminal and terminal-server connection settings from XML into TerminalConnection and
 * TerminalServerConnection objects through a forward-only XmlReader. Each helper loops over child
 * elements until the end tag named by endTagNodeName. For each element it asks GetPropertyType
 * which kind of property the element name belongs to, then hands the reader to a loader for that
 * kind, which reads the value and sets the matching property. Macro and port-forward lists are
 * built one object per child element by ParseTerminalMacros and ParsePortForwards. All methods
 * share the one reader, so each must leave it where the caller's loop expects it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Drawing;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
		/// <summary>
		/// Handles elements whose property kind is String: the element's text is copied unchanged
		/// into one string property of conn. Since each branch overwrites its property, a repeated
		/// element leaves the last value read.
		/// </summary>
		private static void LoadNodeTerminalConnectionMetaData(TerminalConnection conn, XmlReader reader)
		{
			// The name must be taken first, because ReadElementContentAsString moves the reader
			// past the element. That call also throws if the element holds child elements, and
			// gives an empty string for an empty element such as <X/>.
			var key = reader.Name;
			var value = reader.ReadElementContentAsString();

			// The name is compared by plain string equality against each A.StringTable.Get result
			// in turn, and the first match wins. A name that matches none still has its text
			// consumed, and then it is dropped with no error.
			if (key == A.StringTable.Get(167602))
			{
				conn.ColorANSIBlack = value;
			}
			else if (key == A.StringTable.Get(167631))
			{
				conn.ColorANSIBlackBold = value;
			}
			else if (key == A.StringTable.Get(167668))
			{
				conn.ColorANSIBlue = value;
			}
			else if (key == A.StringTable.Get(167695))
			{
				conn.ColorANSIBlueBold = value;
			}
			else if (key == A.StringTable.Get(167730))
			{
				conn.ColorANSICyan = value;
			}
			else if (key == A.StringTable.Get(167757))
			{
				conn.ColorANSICyanBold = value;
			}
			else if (key == A.StringTable.Get(167792))
			{
				conn.ColorANSIGreen = value;
			}
			else if (key == A.StringTable.Get(167821))
			{
				conn.ColorANSIGreenBold = value;
			}
			else if (key == A.StringTable.Get(167858))
			{
				conn.ColorANSIMagenta = value;
			}
			else if (key == A.StringTable.Get(167891))
			{
				conn.ColorANSIMagentaBold = value;
			}
			else if (key == A.StringTable.Get(167932))
			{
				conn.ColorANSIRed = value;
			}
			else if (key == A.StringTable.Get(167957))
			{
				conn.ColorANSIRedBold = value;
			}
			else if (key == A.StringTable.Get(167990))
			{
				conn.ColorANSIWhite = value;
			}
			else if (key == A.StringTable.Get(168019))
			{
				conn.ColorANSIWhiteBold = value;
			}
			else if (key == A.StringTable.Get(168056))
			{
				conn.ColorANSIYellow = value;
			}
			else if (key == A.StringTable.Get(168087))
			{
				conn.ColorANSIYellowBold = value;
			}
			else if (key == A.StringTable.Get(168126))
			{
				conn.ColorCursorColor = value;
			}
			else if (key == A.StringTable.Get(168159))
			{
				conn.ColorCursorText = value;
			}
			else if (key == A.StringTable.Get(168190))
			{
				conn.ColorDefaultBackground = value;
			}
			else if (key == A.StringTable.Get(168235))
			{
				conn.ColorDefaultBoldBackground = value;
			}
			else if (key == A.StringTable.Get(168288))
			{
				conn.ColorDefaultBoldForeground = value;
			}
			else if (key == A.StringTable.Get(168341))
			{
				conn.ColorDefaultForeground = value;
			}
			else if (key == A.StringTable.Get(26609))
			{
				conn.Domain = value;
			}
			else if (key == A.StringTable.Get(168386))
			{
				conn.DoubleClickDelimiters = value;
			}
			else if (key == A.StringTable.Get(168429))
			{
				conn.ExpectedPasswordPrompt = value;
			}
			else if (key == A.StringTable.Get(168474))
			{
				conn.ExpectedUserPrompt = value;
			}
			else if (key == A.StringTable.Get(168511))
			{
				conn.Font = value;
			}
			else if (key == A.StringTable.Get(168520))
			{
				conn.FontMac = value;
			}
			else if (key == A.StringTable.Get(62095))
			{
				conn.Host = value;
			}
			else if (key == A.StringTable.Get(168535))
			{
				conn.LinkedProxyID = value;
			}
			else if (key == A.StringTable.Get(143811))
			{
				conn.LogPath = value;
			}
			else if (key == A.StringTable.Get(168562))
			{
				conn.OverrideTerminalName = value;
			}
			else if (key == A.StringTable.Get(168603))
			{
				conn.PingCharacter = value;
			}
			else if (key == A.StringTable.Get(128801))
			{
				conn.PrivateKeyFileName = value;
			}
			else if (key == A.StringTable.Get(116703))
			{
				conn.ProxyCredentialConnectionID = value;
			}
			else if (key == A.StringTable.Get(168630))
			{
				conn.ProxyExcludedHosts = value;
			}
			else if (key == A.StringTable.Get(144138))
			{
				conn.ProxyHost = value;
			}
			else if (key == A.StringTable.Get(168667))
			{
				conn.ProxyTelnetCommand = value;
			}
			else if (key == A.StringTable.Get(116955))
			{
				conn.ProxyUsername = value;
			}
			else if (key == A.StringTable.Get(168704))
			{
				conn.PublicKeyComment = value;
			}
			else if (key == A.StringTable.Get(111298))
			{
				conn.RemoteCommand = value;
			}
			else if (key == A.StringTable.Get(112491))
			{
				// Values of the Safe properties are stored exactly as read from the XML, with no
				// conversion in this method.
				conn.SafePassword = value;
			}
			else if (key == A.StringTable.Get(129765))
			{
				conn.SafePrivateKeyData = value;
			}
			else if (key == A.StringTable.Get(129863))
			{
				conn.SafePrivateKeyPassPhrase = value;
			}
			else if (key == A.StringTable.Get(117038))
			{
				conn.SafeProxyPassword = value;
			}
			else if (key == A.StringTable.Get(168737))
			{
				conn.SafePublicKeyValue = value;
			}
			else if (key == A.StringTable.Get(153916))
			{
				conn.SafeSSHGatewayPassword = value;
			}
			else if (key == A.StringTable.Get(153961))
			{
				conn.SafeSSHGatewayPrivateKeyData = value;
			}
			else if (key == A.StringTable.Get(154018))
			{
				conn.SafeSSHGatewayPrivateKeyPassPhrase = value;
			}
			else if (key == A.StringTable.Get(168774))
			{
				conn.SafeSSHGatewayPublicKeyValue = value;
			}
			else if (key == A.StringTable.Get(168831))
			{
				conn.SerialLine = value;
			}
			else if (key == A.StringTable.Get(154307))
			{
				conn.SSHGatewayCredentialConnectionGroup = value;
			}
			else if (key == A.StringTable.Get(154378))
			{
				conn.SSHGatewayCredentialConnectionID = value;
			}
			else if (key == A.StringTable.Get(154443))
			{
				conn.SSHGatewayCredentialDynamicDescription = value;
			}
			else if (key == A.StringTable.Get(154520))
			{
				conn.SSHGatewayCredentialDynamicValue = value;
			}
			else if (key == A.StringTable.Get(154585))
			{
				conn.SSHGatewayHost = value;
			}
			else if (key == A.StringTable.Get(154614))
			{
				conn.SSHGatewayPrivateKeyConnectionID = value;
			}
			else if (key == A.StringTable.Get(154679))
			{
				conn.SSHGatewayPrivateKeyFileName = value;
			}
			else if (key == A.StringTable.Get(168852))
			{
				conn.SSHGatewayPublicKeyComment = value;
			}
			else if (key == A.StringTable.Get(154736))
			{
				conn.SSHGatewayUsername = value;
			}
			else if (key == A.StringTable.Get(69308))
			{
				conn.Username = value;
			}
			else if (key == A.StringTable.Get(168905))
			{
				conn.X11AuthorityFilePath = value;
			}
			else if (key == A.StringTable.Get(168946))
			{
				conn.X11DisplayLocation = value;
			}
		}

		/// <summary>
		/// Handles elements of kind Complex, which hold nested lists. This method does not read the
		/// element itself; the list parsers move the reader from the start tag into the children.
		/// </summary>
		private static void LoadNodeTerminalConnectionComplex(TerminalConnection conn, XmlReader reader)
		{
			// An empty element leaves the existing macros or port forwards unchanged rather than
			// clearing them. The reader stays on the empty tag, and the caller's next Read moves
			// past it.
			if (reader.IsEmptyElement)
			{
				return;
			}

			string key = reader.Name;
			// If the name matches neither branch, the reader is still on the start tag. The
			// caller's loop then reads into its children and handles them as if they were
			// properties of conn.
			if (key == A.StringTable.Get(169163))
			{
				conn.AfterConnectTerminalMacros = ParseTerminalMacros(reader);
			}
			else if (key == A.StringTable.Get(169216))
			{
				conn.PortForwards = ParsePortForwards(reader);
			}
		}

		/// <summary>
		/// The name is captured before ReadMultivaluedString, which is expected to move the reader. An
		/// unknown name still has its array read and then thrown away.
		/// </summary>
		private static void LoadNodeTerminalConnectionArray(TerminalConnection conn, XmlReader reader)
		{
			var key = reader.Name;
			var value = ReadMultivaluedString(reader);

			if (key == A.StringTable.Get(168983))
			{
				conn.AfterConnectMacros = value;
			}
			else if (key == A.StringTable.Get(169020))
			{
				conn.AfterConnectMacrosMore = value;
			}
			else if (key == A.StringTable.Get(169065))
			{
				conn.BeforeDisconnectMacros = value;
			}
			else if (key == A.StringTable.Get(169110))
			{
				conn.BeforeDisconnectMacrosMore = value;
			}
		}


		/// <summary>
		/// Fills conn from the children of the current element. The caller must position the reader
		/// on the connection's start tag. On return the reader sits on the matching end tag, or at
		/// the end of input.
		/// </summary>
		private static void LoadNodeTerminalConnectionHelper(XmlReader reader, TerminalConnection conn, string endTagNodeName = "TerminalConnection")
		{
			if (reader.IsEmptyElement)
			{
				return;
			}

			var end = false;
			// Read stops the loop at the end of input. Text, whitespace and comment nodes fall
			// through both cases and are ignored.
			while (!end && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// The lookup table c778af3ac600000201fc6155815faa468 decides which loader
						// gets each element, so a name missing from it is never seen by the
						// loaders below.
						switch (GetPropertyType(c778af3ac600000201fc6155815faa468, reader.Name))
						{
							case ConnectionLoaderPropertyType.Bool:
								LoadNodeTerminalConnection(conn, reader);
								break;
							case ConnectionLoaderPropertyType.Enum:
								LoadNodeTerminalConnectionEnum(conn, reader);
								break;
							case ConnectionLoaderPropertyType.Int:
								LoadNodeTerminalConnectionInt(conn, reader);
								break;
							case ConnectionLoaderPropertyType.Complex:
								LoadNodeTerminalConnectionComplex(conn, reader);
								break;
							case ConnectionLoaderPropertyType.StringArray:
								LoadNodeTerminalConnectionArray(conn, reader);
								break;
							case ConnectionLoaderPropertyType.String:
								LoadNodeTerminalConnectionMetaData(conn, reader);
								break;
							default:
								// PropertyNotLoaded is given the name before Skip, because Skip
								// moves the reader away from the element. Skip passes over the
								// whole unknown subtree, so its descendants are not mistaken for
								// properties.
								PropertyNotLoaded(reader.Name);
								reader.Skip();
								break;
						}

						break;
					case XmlNodeType.EndElement:
						// Only an end tag whose name equals endTagNodeName stops the loop. Any
						// other end tag, such as one left by a Complex child, is passed over.
						if (reader.Name == endTagNodeName)
						{
							end = true;
						}

						break;
				}
			}
		}

		private static void LoadNodeTerminalServerConnection(TerminalServerConnection conn, XmlReader reader)
		{
			var key = reader.Name;
			var value = reader.ReadElementContentAsString();

			// AutoRefresh is the only name this method handles. Any other element sent here has
			// its text read and discarded.
			if (key == A.StringTable.Get(169241))
			{
				conn.AutoRefresh = ParseBool(value);
			}
		}

		/// <summary>
		/// Despite its name, this method handles the String kind: it copies text into Domain, Host,
		/// SafePassword or UserName. Three of the name ids here also appear in the terminal string
		/// loader.
		/// </summary>
		private static void LoadNodeTerminalServerConnectionComplex(TerminalServerConnection conn, XmlReader reader)
		{
			var key = reader.Name;
			var value = reader.ReadElementContentAsString();

			if (key == A.StringTable.Get(26609))
			{
				conn.Domain = value;
			}
			else if (key == A.StringTable.Get(62095))
			{
				conn.Host = value;
			}
			else if (key == A.StringTable.Get(112491))
			{
				conn.SafePassword = value;
			}
			else if (key == A.StringTable.Get(26539))
			{
				conn.UserName = value;
			}
		}

		/// <summary>
		/// Follows the same loop as LoadNodeTerminalConnectionHelper, but uses the table
		/// cf950d8e53aa69c7a3c762baaadffc996. It accepts only the Bool and String kinds, so any
		/// element of another kind is reported and skipped.
		/// </summary>
		private static void LoadNodeTerminalServerConnectionHelper(XmlReader reader, TerminalServerConnection conn, string endTagNodeName = "TerminalServerConnection")
		{
			if (reader.IsEmptyElement)
			{
				return;
			}

			var end = false;
			while (!end && reader.Read())
			{
				var nodeType = reader.NodeType;

				switch (nodeType)
				{
					case XmlNodeType.Element:
						var itemType = GetPropertyType(cf950d8e53aa69c7a3c762baaadffc996, reader.Name);
						switch (itemType)
						{
							case ConnectionLoaderPropertyType.Bool:
								LoadNodeTerminalServerConnection(conn, reader);
								break;

							case ConnectionLoaderPropertyType.String:
								LoadNodeTerminalServerConnectionComplex(conn, reader);
								break;
							default:
								PropertyNotLoaded(reader.Name);
								reader.Skip();
								break;
						}

						break;
					case XmlNodeType.EndElement:
						if (reader.Name == endTagNodeName)
						{
							end = true;
						}

						break;
				}
			}
		}

		/// <summary>
		/// Builds one TerminalMacro per child element of the current element. It returns an empty
		/// array, never null, for an empty list element.
		/// </summary>
		private static TerminalMacro[] ParseTerminalMacros(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				return new TerminalMacro[0];
			}

			var result = new List<TerminalMacro>();
			// The first end tag reached here is taken as the end of the list. This works only
			// because LoadNodeTerminalMacroHelper leaves the reader on each item's own end tag,
			// and the next Read then steps past it.
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						var macro = new TerminalMacro();
						// Each child element becomes a macro, whatever its name. The given end-tag
						// name tells the item helper which end tag closes one item.
						LoadNodeTerminalMacroHelper(reader, macro, A.StringTable.Get(165259));
						result.Add(macro);
						break;
					case XmlNodeType.EndElement:
						return result.ToArray();
				}
			}

			// This line is reached only if the input ends before the list's end tag; the items
			// read so far are still returned.
			return result.ToArray();
		}

		/// <summary>
		/// Parses the list the same way as ParseTerminalMacros, but produces PortForward items
		/// filled by LoadNodePortForwardHelper.
		/// </summary>
		private static PortForward[] ParsePortForwards(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				return new PortForward[0];
			}

			var result = new List<PortForward>();
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						var portForward = new PortForward();
						// A new PortForward is created and added for every child element, even one
						// the helper finds no known properties in.
						LoadNodePortForwardHelper(reader, portForward, A.StringTable.Get(165286));
						result.Add(portForward);
						break;
					case XmlNodeType.EndElement:
						return result.ToArray();
				}
			}

			return result.ToArray();
		}
	}
}
