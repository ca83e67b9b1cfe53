/*
 * Reads connection settings from an XmlReader into VNC, add-on and VPN connection objects. The VNC
 * section loader walks child elements until its own closing tag. For each element it asks
 * GetPropertyType what kind of value the element name holds, then hands the element to the
 * matching per-kind loader. Each per-kind loader reads the element's text and sets the property
 * whose name matches. An element whose kind is unknown is logged and skipped, and one whose name a
 * loader does not handle is consumed without setting anything. Every method reads forward from the
 * reader's current position, so the caller must leave it on the section's start element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Xml.Schema;


namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
		#region VNCConnection

		/// <summary>
		/// Fills c from the child elements of the current element and stops at the end tag named
		/// moduleName, which defaults to "VNCConnection".
		/// </summary>
		static void LoadCommonVNCproperties(XmlReader reader, VNCConnection c, string moduleName = "VNCConnection")
		{
			// A self-closing element such as <VNCConnection/> has no children and no separate end
			// tag, so reading on would run into the nodes that follow it.
			if (reader.IsEmptyElement)
			{
				return;
			}

			// A break inside the switch only leaves the switch, so this flag is what ends the
			// while loop once the closing tag is found.
			bool bExit = false;
			while (!bExit && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// The kind returned for the element name decides which typed loader reads
						// the element's text.
						switch (GetPropertyType(c445e8d24a49144b95b3f52d1ecaba08a, reader.Name))
						{
							case ConnectionLoaderPropertyType.Bool:
								Load_VNCConnection_Bool(c, reader);
								break;
							case ConnectionLoaderPropertyType.Enum:
								Load_VNCConnection_Enum(c, reader);
								break;
							case ConnectionLoaderPropertyType.Int:
								Load_VNCConnection_Int(c, reader);
								break;
							case ConnectionLoaderPropertyType.String:
								Load_VNCConnection_String(c, reader);
								break;
							default:
								LogUnknownElement(reader.Name);
								// Skip moves past the whole unknown element, including its
								// children, so nested elements are not read as properties.
								reader.Skip();
								break;
						}

						break;
					case XmlNodeType.EndElement:
						// End tags with other names are passed over, and only the section's own
						// end tag stops the loop.
						if (reader.Name == moduleName)
						{
							bExit = true;
							break;
						}
						break;
				}
			}
		}

		#endregion VNCConnection

		#region AddOnConnection

		/// <summary>
		/// Returns null for a self-closing element, even when addOn was supplied. Otherwise it
		/// fills the given object, or a new one when null is passed.
		/// </summary>
		static AddOnConnection LoadAddOnConnection(XmlReader reader, AddOnConnection addOn)
		{
			if (reader.IsEmptyElement)
			{
				return null;
			}

			if (addOn == null)
			{
				addOn = new AddOnConnection();
			}

			// "AddOn" is the end-tag name at which the shared loader stops.
			LoadCommonAddOnproperties(reader, addOn, "AddOn");

			return addOn;
		}

		#endregion AddOnConnection

		/// <summary>
		/// Builds one VPNConnectionCommand per child element. A self-closing element yields an
		/// empty array rather than null.
		/// </summary>
		static VPNConnectionCommand[] LoadVPNCommands(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				return new VPNConnectionCommand[0];
			}

			var cmds = new List<VPNConnectionCommand>();

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						{
							var cmd = new VPNConnectionCommand();
							// Each child element is read as one command by the shared command
							// loader.
							LoadCommonVPNConnectionCommandproperties(reader, cmd, "VPNConnectionCommand");
							cmds.Add(cmd);
						}
						break;
					case XmlNodeType.EndElement:
						// The first end tag seen at this level returns the commands read so far;
						// for example, two command elements give an array of two.
						return cmds.ToArray();
				}
			}

			// This is reached only if the input ends before any end tag is seen.
			return cmds.ToArray();
		}

		/// <summary>
		/// Reads the element's text, which moves the reader past the element, and then assigns it
		/// to the one bool property whose name matches. If no name matches, the value is consumed
		/// and c is left unchanged.
		/// </summary>
		private static void Load_VPNConnection_Bool(VPNConnection c, XmlReader reader)
		{
			// The name must be captured before the read, because afterwards the reader no longer
			// points at this element.
			var name = reader.Name;
			var value = reader.ReadElementContentAsString();

			if (name == "AutoClose")
			{
				c.AutoClose = ParseBool(value);
				return;
			}

			if (name == "AutofillCredentials")
			{
				c.AutofillCredentials = ParseBool(value);
				return;
			}

			if (name == "AutofillPassphrase")
			{
				c.AutofillPassphrase = ParseBool(value);
				return;
			}

			if (name == "CiscoAcceptContinuePrompt")
			{
				c.CiscoAcceptContinuePrompt = ParseBool(value);
				return;
			}

			if (name == "CiscoNoCertPwd")
			{
				c.CiscoNoCertPwd = ParseBool(value);
				return;
			}

			if (name == "CiscoPromptForPassword")
			{
				c.CiscoPromptForPassword = ParseBool(value);
				return;
			}

			if (name == "CiscoWaitForExit")
			{
				c.CiscoWaitForExit = ParseBool(value);
				return;
			}

			if (name == "CustomWaitForExit")
			{
				c.CustomWaitForExit = ParseBool(value);
				return;
			}

			if (name == "Enabled")
			{
				c.Enabled = ParseBool(value);
				return;
			}
			
			if (name == "Force64Bit")
			{
				c.Force64Bit = ParseBool(value);
				return;
			}

			if (name == "ForceAllowMultipleConnections")
			{
				c.ForceAllowMultipleConnections = ParseBool(value);
				return;
			}

			if (name == "ForceBackground")
			{
				c.ForceBackground = ParseBool(value);
				return;
			}

			if (name == "UseTaskkillToClose")
			{
				c.UseTaskkillToClose = ParseBool(value);
				return;
			}


			if (name == "GoOfflineOnConnect")
			{
				c.GoOfflineOnConnect = ParseBool(value);
				return;
			}

			if (name == "GoOnlineOnDisconnect")
			{
				c.GoOnlineOnDisconnect = ParseBool(value);
				return;
			}

			if (name == "IgnoreErrorCode")
			{
				c.IgnoreErrorCode = ParseBool(value);
				return;
			}

			if (name == "IsAfterConnectCommandEnabled")
			{
				c.IsAfterConnectCommandEnabled = ParseBool(value);
				return;
			}

			if (name == "IsBeforeDisconnectCommandEnabled")
			{
				c.IsBeforeDisconnectCommandEnabled = ParseBool(value);
				return;
			}

			if (name == "IsCompressed")
			{
				c.IsCompressed = ParseBool(value);
				return;
			}

			if (name == "OverrideParent")
			{
				c.OverrideParent = ParseBool(value);
				return;
			}

			if (name == "OverrideVisibility")
			{
				c.OverrideVisibility = ParseBool(value);
				return;
			}

			if (name == "SendCredentialsThroughKeystrokes")
			{
				c.SendCredentialsThroughKeystrokes = ParseBool(value);
				return;
			}

			if (name == "ShowConsoleError")
			{
				c.ShowConsoleError = ParseBool(value);
				return;
			}

			if (name == "UseAdapterToDetectOpened")
			{
				c.UseAdapterToDetectOpened = ParseBool(value);
				return;
			}

			if (name == "UseCertificateOnly")
			{
				c.UseCertificateOnly = ParseBool(value);
				return;
			}

			if (name == "UseConnectionManagerAdministratorKit")
			{
				c.UseConnectionManagerAdministratorKit = ParseBool(value);
				return;
			}

			if (name == "UseDynamicPort")
			{
				c.UseDynamicPort = ParseBool(value);
				return;
			}

			if (name == "UsePrivateLinkedSession")
			{
				c.UsePrivateLinkedSession = ParseBool(value);
				return;
			}

			if (name == "UseUnifiedVPN")
			{
				c.UseUnifiedVPN = ParseBool(value);
				return;
			}
		}

		/// <summary>
		/// Only PhonebookEmbeddedBytes is handled here. Its text is converted by ParseByteArray,
		/// and any other name is consumed and ignored.
		/// </summary>
		private static void Load_VPNConnection_Phonebook(VPNConnection c, XmlReader reader)
		{
			var name = reader.Name;
			var value = reader.ReadElementContentAsString();

			if (name == "PhonebookEmbeddedBytes")
			{
				c.PhonebookEmbeddedBytes = ParseByteArray(value);
				return;
			}
		}

		/// <summary>
		/// Each property is parsed into its own enum type. ConnectionEventType serves all four
		/// before/after connection and disconnection events, and DefaultBoolean serves three
		/// settings.
		/// </summary>
		private static void Load_VPNConnection_Enum(VPNConnection c, XmlReader reader)
		{
			var name = reader.Name;
			var value = reader.ReadElementContentAsString();

			if (name == "AfterVPNConnectionEvent")
			{
				c.AfterVPNConnectionEvent = ParseEnum<ConnectionEventType>(value);
				return;
			}

			if (name == "AfterVPNDisconnectionEvent")
			{
				c.AfterVPNDisconnectionEvent = ParseEnum<ConnectionEventType>(value);
				return;
			}

			if (name == "AppleVPNMethod")
			{
				c.AppleVPNMethod = ParseEnum<AppleVPNMethod>(value);
				return;
			}

			if (name == "Application")
			{
				c.Application = ParseEnum<VPNApplication>(value);
				return;
			}

			if (name == "BeforeVPNConnectionEvent")
			{
				c.BeforeVPNConnectionEvent = ParseEnum<ConnectionEventType>(value);
				return;
			}

			if (name == "BeforeVPNDisconnectionEvent")
			{
				c.BeforeVPNDisconnectionEvent = ParseEnum<ConnectionEventType>(value);
				return;
			}

			if (name == "CloseMode")
			{
				c.CloseMode = ParseEnum<VPNCloseMode>(value);
				return;
			}

			if (name == "EnableAutoDetectIsOnlineVPN")
			{
				c.EnableAutoDetectIsOnlineVPN = ParseEnum<DefaultBoolean>(value);
				return;
			}

			if (name == "ForceLocalhostWithDynamicPort")
			{
				c.ForceLocalhostWithDynamicPort = ParseEnum<DefaultBoolean>(value);
				return;
			}

			if (name == "Mode")
			{
				c.Mode = ParseEnum<VPNMode>(value);
				return;
			}

			if (name == "PhoneBookType")
			{
				c.PhoneBookType = ParseEnum<PhonebookTypeList>(value);
				return;
			}
			
			if (name == "ReconnectMode")
			{
				c.ReconnectMode = ParseEnum<VPNReconnectMode>(value);
				return;
			}

			if (name == "Visibility")
			{
				c.Visibility = ParseEnum<DefaultBoolean>(value);
				return;
			}

			if (name == "VPNConnectionWaitType")
			{
				c.VPNConnectionWaitType = ParseEnum<VPNConnectionWaitType>(value);
				return;
			}
		}

		/// <summary>
		/// Follows the same capture-name, read-text, match-name pattern as the other loaders,
		/// converting the text with ParseInt. Names that are not listed leave c unchanged.
		/// </summary>
		private static void Load_VPNConnection_Int(VPNConnection c, XmlReader reader)
		{
			var name = reader.Name;
			var value = reader.ReadElementContentAsString();

			if (name == "AdapterAfterIPDelayMilliseconds")
			{
				c.AdapterAfterIPDelayMilliseconds = ParseInt(value);
				return;
			}

			if (name == "AdapterIPWaitTime")
			{
				c.AdapterIPWaitTime = ParseInt(value);
				return;
			}

			if (name == "AutofillDelay")
			{
				c.AutofillDelay = ParseInt(value);
				return;
			}

			if (name == "CiscoWaitTimeCommand")
			{
				c.CiscoWaitTimeCommand = ParseInt(value);
				return;
			}

			if (name == "CloseConnectionAfterTime")
			{
				c.CloseConnectionAfterTime = ParseInt(value);
				return;
			}

			if (name == "ExistingSessionWaitTime")
			{
				c.ExistingSessionWaitTime = ParseInt(value);
				return;
			}

			if (name == "PingCustomPort")
			{
				c.PingCustomPort = ParseInt(value);
				return;
			}

			if (name == "SonicWaitTime")
			{
				c.SonicWaitTime = ParseInt(value);
				return;
			}

			if (name == "WaitInterval")
			{
				c.WaitInterval = ParseInt(value);
				return;
			}
		}
	}
}
