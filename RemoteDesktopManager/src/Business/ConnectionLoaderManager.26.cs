/*
 * Reads VPN connection settings from an XmlReader into VPNConnection and VPNConnectionMac objects,
 * one element at a time. LoadVPNConnection walks the children of a connection element, asks
 * GetPropertyType for each element name's category, and hands the reader to a loader for that
 * category. String values go through LoadChildVPNConnection, and nested structures go through
 * ProcessComplexProperty, which delegates to the add-on and command-array loaders. The loaders
 * share one reader position and are called with the reader on an element's start tag, which each
 * of them consumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
		/// <summary>
		/// Sets one string property from the current element, matched by exact, case-sensitive
		/// element name. The text is read before any name check, so the reader moves past the
		/// element even when no branch matches and nothing is set. An empty element yields an empty
		/// string rather than null.
		/// </summary>
		private static void LoadChildVPNConnection(VPNConnection p_VPNConnection, XmlReader reader)
        {
			string name = reader.Name;
			// ReadElementContentAsString throws an XmlException if the element holds child
			// elements, so this path suits only plain-text properties.
			string text = reader.ReadElementContentAsString();

			// Names are compared with ordinal equality and each appears once, so the order of the
			// branches does not change the result.
			if (name == "AdapterName")
			{
				// Values are stored exactly as read, with no trimming or conversion.
				p_VPNConnection.AdapterName = text;
				return;
			}
			if (name == "AfterVPNConnectionCommandLine")
			{
				p_VPNConnection.AfterVPNConnectionCommandLine = text;
				return;
			}
			if (name == "AfterVPNConnectionPromptMessage")
			{
				p_VPNConnection.AfterVPNConnectionPromptMessage = text;
				return;
			}
			if (name == "AfterVPNConnectionScriptFileName")
			{
				p_VPNConnection.AfterVPNConnectionScriptFileName = text;
				return;
			}
			if (name == "AfterVPNDisconnectionCommandLine")
			{
				p_VPNConnection.AfterVPNDisconnectionCommandLine = text;
				return;
			}
			if (name == "AfterVPNDisconnectionPromptMessage")
			{
				p_VPNConnection.AfterVPNDisconnectionPromptMessage = text;
				return;
			}
			if (name == "AfterVPNDisconnectionScriptFileName")
			{
				p_VPNConnection.AfterVPNDisconnectionScriptFileName = text;
				return;
			}
			if (name == "AppleVPNName")
			{
				p_VPNConnection.AppleVPNName = text;
				return;
			}
			if (name == "ApplicationSubType")
			{
				p_VPNConnection.ApplicationSubType = text;
				return;
			}
			if (name == "BeforeVPNConnectionCommandLine")
			{
				p_VPNConnection.BeforeVPNConnectionCommandLine = text;
				return;
			}
			if (name == "BeforeVPNConnectionPromptMessage")
			{
				p_VPNConnection.BeforeVPNConnectionPromptMessage = text;
				return;
			}
			if (name == "BeforeVPNConnectionScriptFileName")
			{
				p_VPNConnection.BeforeVPNConnectionScriptFileName = text;
				return;
			}
			if (name == "BeforeVPNDisconnectionCommandLine")
			{
				p_VPNConnection.BeforeVPNDisconnectionCommandLine = text;
				return;
			}
			if (name == "BeforeVPNDisconnectionPromptMessage")
			{
				p_VPNConnection.BeforeVPNDisconnectionPromptMessage = text;
				return;
			}
			if (name == "BeforeVPNDisconnectionScriptFileName")
			{
				p_VPNConnection.BeforeVPNDisconnectionScriptFileName = text;
				return;
			}
			if (name == "CiscoProfile")
			{
				p_VPNConnection.CiscoProfile = text;
				return;
			}
			if (name == "CiscoSafePassword")
			{
				p_VPNConnection.CiscoSafePassword = text;
				return;
			}
			if (name == "CiscoUserName")
			{
				p_VPNConnection.CiscoUserName = text;
				return;
			}
			if (name == "CloseArguments")
			{
				p_VPNConnection.CloseArguments = text;
				return;
			}
			if (name == "CredentialConnectionGroup")
			{
				p_VPNConnection.CredentialConnectionGroup = text;
				return;
			}
			if (name == "CredentialDynamicDescription")
			{
				p_VPNConnection.CredentialDynamicDescription = text;
				return;
			}
			if (name == "CredentialDynamicValue")
			{
				p_VPNConnection.CredentialDynamicValue = text;
				return;
			}
			if (name == "DetectNetworkAdapterName")
			{
				p_VPNConnection.DetectNetworkAdapterName = text;
				return;
			}
			if (name == "Domain")
			{
				p_VPNConnection.Domain = text;
				return;
			}
			if (name == "EmbeddedMicrosoftConfiguration")
			{
				p_VPNConnection.EmbeddedMicrosoftConfiguration = text;
				return;
			}
			if (name == "EmbeddedMicrosoftConfigurationFileName")
			{
				p_VPNConnection.EmbeddedMicrosoftConfigurationFileName = text;
				return;
			}
			if (name == "ExecutableFileName")
			{
				p_VPNConnection.ExecutableFileName = text;
				return;
			}
			if (name == "ExistingGatewayID")
			{
				p_VPNConnection.ExistingGatewayID = text;
				return;
			}
			if (name == "ExistingSessionID")
			{
				p_VPNConnection.ExistingSessionID = text;
				return;
			}
			if (name == "Name")
			{
				p_VPNConnection.Name = text;
				return;
			}
			if (name == "OpenArguments")
			{
				p_VPNConnection.OpenArguments = text;
				return;
			}
			if (name == "PersonalConnectionID")
			{
				p_VPNConnection.PersonalConnectionID = text;
				return;
			}
			if (name == "Phonebook")
			{
				p_VPNConnection.Phonebook = text;
				return;
			}
			if (name == "PhonebookConnectionID")
			{
				p_VPNConnection.PhonebookConnectionID = text;
				return;
			}
			if (name == "PhonebookEmbedded")
			{
				p_VPNConnection.PhonebookEmbedded = text;
				return;
			}
			if (name == "PhonebookEmbeddedData")
			{
				p_VPNConnection.PhonebookEmbeddedData = text;
				return;
			}
			if (name == "PingCustomHost")
			{
				p_VPNConnection.PingCustomHost = text;
				return;
			}
			if (name == "PrivateVaultSearchString")
			{
				p_VPNConnection.PrivateVaultSearchString = text;
				return;
			}
			if (name == "RasPhoneNumber")
			{
				p_VPNConnection.RasPhoneNumber = text;
				return;
			}
			if (name == "SafeSecret")
			{
				p_VPNConnection.SafeSecret = text;
				return;
			}
			if (name == "SafeSonicPassword")
			{
				p_VPNConnection.SafeSonicPassword = text;
				return;
			}
			if (name == "SonicDomain")
			{
				p_VPNConnection.SonicDomain = text;
				return;
			}
			if (name == "SonicProfile")
			{
				p_VPNConnection.SonicProfile = text;
				return;
			}
			if (name == "SonicRealm")
			{
				p_VPNConnection.SonicRealm = text;
				return;
			}
			if (name == "SonicServer")
			{
				p_VPNConnection.SonicServer = text;
				return;
			}
			if (name == "SonicUserName")
			{
				p_VPNConnection.SonicUserName = text;
				return;
			}
			if (name == "TunnelblickConfiguration")
			{
				p_VPNConnection.TunnelblickConfiguration = text;
				return;
			}
			if (name == "UserName")
			{
				p_VPNConnection.UserName = text;
				return;
			}
			if (name == "VPNCredentialConnectionID")
			{
				p_VPNConnection.VPNCredentialConnectionID = text;
				return;
			}
			if (name == "VPNGroupName")
			{
				p_VPNConnection.VPNGroupName = text;
				return;
			}
			if (name == "VPNLinkMacID")
			{
				p_VPNConnection.VPNLinkMacID = text;
				return;
			}
			if (name == "VPNLinkWindowsID")
			{
				p_VPNConnection.VPNLinkWindowsID = text;
				return;
			}
			if (name == "VPNSafePassphrase")
			{
				p_VPNConnection.VPNSafePassphrase = text;
				return;
			}
			if (name == "VPNSafePassword")
			{
				p_VPNConnection.VPNSafePassword = text;
				return;
			}
		}
		/// <summary>
		/// Handles elements whose value is itself structured. An empty element such as
		/// &lt;AddOn/&gt; returns at once and leaves the existing value untouched.
		/// LoadAddOnConnectionMac below behaves differently and returns null for an empty add-on.
		/// </summary>
		private static void ProcessComplexProperty(VPNConnection p_VPNConnection, XmlReader reader)
        {
			if (reader.IsEmptyElement)
			{
				return;
			}
			string name = reader.Name;
			if (name == "AddOn")
			{
				// The current AddOn is passed in so it can be filled, and whatever comes back
				// replaces the property.
				p_VPNConnection.AddOn = LoadAddOnConnection(reader, p_VPNConnection.AddOn);
				return;
			}
			if (name == "VPNConnectionCommands")
			{
				// The command array is replaced wholesale, not merged with commands already on the
				// object.
				p_VPNConnection.VPNConnectionCommands = LoadVPNConnectionCommandArray(reader);
			}
		}
		/// <summary>
		/// Fills p_VPNConnection from the children of the current element until an end tag named
		/// readUntilElementName appears or the input ends. An empty start element returns
		/// immediately and leaves the object unchanged.
		/// </summary>
		private static void LoadVPNConnection(XmlReader reader, VPNConnection p_VPNConnection, string readUntilElementName = "VPNConnection")
		{
			if (reader.IsEmptyElement)
			{
				return;
			}

			bool rootElementRead = false;

			// rootElementRead stops the loop right after the matching end tag, leaving the reader
			// on that end tag for the caller. Text, whitespace and comment nodes fall through the
			// switch unhandled.
			while (!rootElementRead && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:

						// Each case hands the reader, still on the start tag, to exactly one
						// loader chosen by the category returned for this element name.
						switch (GetPropertyType(c4ea85051f66305ea59e653ccde89d5da, reader.Name))
						{
							case ConnectionLoaderPropertyType.Bool:
								LoadPropertyBool(p_VPNConnection, reader);
								break;
							case ConnectionLoaderPropertyType.ByteArray:
								LoadPropertyByteArray(p_VPNConnection, reader);
								break;
							case ConnectionLoaderPropertyType.Enum:
								LoadPropertyEnum(p_VPNConnection, reader);
								break;
							case ConnectionLoaderPropertyType.Int:
								LoadPropertyInt(p_VPNConnection, reader);
								break;
							case ConnectionLoaderPropertyType.Complex:
								ProcessComplexProperty(p_VPNConnection, reader);
								break;
							case ConnectionLoaderPropertyType.String:
								LoadChildVPNConnection(p_VPNConnection, reader);
								break;
							default:
								LogUnknownElement(reader.Name);
								// The reader stops on the unknown element's own end tag, so the
								// next Read of the loop reaches the following node.
								if (!reader.IsEmptyElement)
								{
									// Depth is compared with strictly greater, so for an unknown
									// element at depth 2, children at depth 3 and below are passed
									// over and reading stops at the first node back at depth 2.
									int depth = reader.Depth;
									while (reader.Read() && reader.Depth > depth)
									{
									}
								}
								break;
						}

						break;

					case XmlNodeType.EndElement:
						// The name check is exact, so a different readUntilElementName lets this
						// method read connection children wrapped in another tag.
						if (reader.Name == readUntilElementName)
						{
							rootElementRead = true;
						}
						break;
				}
			}
		}
		/// <summary>
		/// Returns a filled AddOnConnection, reusing p_AddOnConnection when one is given and
		/// creating a new one otherwise.
		/// </summary>
		private static AddOnConnection LoadAddOnConnectionMac(XmlReader reader, AddOnConnection p_AddOnConnection)
		{
			if (reader.IsEmptyElement)
			{
				// An empty <AddOn/> yields null even when an existing object was passed, so a
				// caller assigning the result drops the previous add-on.
				return null;
			}

			if (p_AddOnConnection == null)
			{
				p_AddOnConnection = new AddOnConnection();
			}
			// "AddOn" is the end tag name that ends the read. The return value of this call is
			// ignored, so results reach the caller only through the object passed in, and that
			// same reference is returned.
			LoadAddOnConnection(reader, p_AddOnConnection, "AddOn");
			return p_AddOnConnection;
		}
		/// <summary>
		/// Builds a command array from the child elements of the current list element.
		/// </summary>
		private static VPNConnectionCommand[] LoadVPNConnectionMacCommandArray(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				// An empty list element gives a zero-length array rather than null, so callers can
				// iterate without a null check.
				return new VPNConnectionCommand[0];
			}

			List<VPNConnectionCommand> list = new List<VPNConnectionCommand>();

			while (reader.Read())
			{
				XmlNodeType nodeType = reader.NodeType;

				switch (nodeType)
				{
					// Every child element becomes a command whatever its name.
					// "VPNConnectionCommand" is passed as the end tag name that stops each
					// command's read.
					case XmlNodeType.Element:
						VPNConnectionCommand item = new VPNConnectionCommand();
						CreateVPNConnectionCommand(reader, item, "VPNConnectionCommand");
						list.Add(item);
						break;
					case XmlNodeType.EndElement:
						// The first end tag met here is treated as the list's own close, which
						// holds only when each command read above has already consumed its own end
						// tag. For a list wrapping two VPNConnectionCommand elements, two commands
						// are added and the array returns on the list's end tag.
						return list.ToArray();
				}
			}

			// Reached only when the input ends before the list's end tag, and the commands
			// collected so far are still returned.
			return list.ToArray();
		}
		/// <summary>
		/// Sets one bool property of a VPNConnectionMac by element name, converting the text with
		/// LoadBoolValue. As with the string loader, the element is consumed even when its name
		/// matches no branch.
		/// </summary>
		private static void LoadPropertyBool(VPNConnectionMac p_VPNConnectionMac, XmlReader reader)
		{
			string name = reader.Name;
			string value = reader.ReadElementContentAsString();

			if (name == "AutoClose")
			{
				p_VPNConnectionMac.AutoClose = LoadBoolValue(value);
				return;
			}
			if (name == "AutofillCredentials")
			{
				p_VPNConnectionMac.AutofillCredentials = LoadBoolValue(value);
				return;
			}
			if (name == "AutofillPassphrase")
			{
				p_VPNConnectionMac.AutofillPassphrase = LoadBoolValue(value);
				return;
			}
			if (name == "CiscoAcceptContinuePrompt")
			{
				p_VPNConnectionMac.CiscoAcceptContinuePrompt = LoadBoolValue(value);
				return;
			}
			if (name == "CiscoNoCertPwd")
			{
				p_VPNConnectionMac.CiscoNoCertPwd = LoadBoolValue(value);
				return;
			}
			if (name == "CiscoPromptForPassword")
			{
				p_VPNConnectionMac.CiscoPromptForPassword = LoadBoolValue(value);
				return;
			}
			if (name == "CiscoWaitForExit")
			{
				p_VPNConnectionMac.CiscoWaitForExit = LoadBoolValue(value);
				return;
			}
			if (name == "CustomWaitForExit")
			{
				p_VPNConnectionMac.CustomWaitForExit = LoadBoolValue(value);
				return;
			}
			if (name == "Enabled")
			{
				p_VPNConnectionMac.Enabled = LoadBoolValue(value);
				return;
			}
			if (name == "Force64Bit")
			{
				p_VPNConnectionMac.Force64Bit = LoadBoolValue(value);
				return;
			}
			if (name == "ForceAllowMultipleConnections")
			{
				p_VPNConnectionMac.ForceAllowMultipleConnections = LoadBoolValue(value);
				return;
			}
			if (name == "ForceBackground")
			{
				p_VPNConnectionMac.ForceBackground = LoadBoolValue(value);
				return;
			}
			if (name == "UseTaskkillToClose")
			{
				p_VPNConnectionMac.UseTaskkillToClose = LoadBoolValue(value);
				return;
			}
			if (name == "GoOfflineOnConnect")
			{
				p_VPNConnectionMac.GoOfflineOnConnect = LoadBoolValue(value);
				return;
			}
			if (name == "GoOnlineOnDisconnect")
			{
				p_VPNConnectionMac.GoOnlineOnDisconnect = LoadBoolValue(value);
				return;
			}
			if (name == "IgnoreErrorCode")
			{
				p_VPNConnectionMac.IgnoreErrorCode = LoadBoolValue(value);
				return;
			}
			if (name == "IsAfterConnectCommandEnabled")
			{
				p_VPNConnectionMac.IsAfterConnectCommandEnabled = LoadBoolValue(value);
				return;
			}
			if (name == "IsBeforeDisconnectCommandEnabled")
			{
				p_VPNConnectionMac.IsBeforeDisconnectCommandEnabled = LoadBoolValue(value);
				return;
			}
			if (name == "IsCompressed")
			{
				p_VPNConnectionMac.IsCompressed = LoadBoolValue(value);
				return;
			}
			if (name == "OverrideParent")
			{
				p_VPNConnectionMac.OverrideParent = LoadBoolValue(value);
				return;
			}
			if (name == "OverrideVisibility")
			{
				p_VPNConnectionMac.OverrideVisibility = LoadBoolValue(value);
				return;
			}
			if (name == "SendCredentialsThroughKeystrokes")
			{
				p_VPNConnectionMac.SendCredentialsThroughKeystrokes = LoadBoolValue(value);
				return;
			}
			if (name == "ShowConsoleError")
			{
				p_VPNConnectionMac.ShowConsoleError = LoadBoolValue(value);
				return;
			}
			if (name == "UseAdapterToDetectOpened")
			{
				p_VPNConnectionMac.UseAdapterToDetectOpened = LoadBoolValue(value);
				return;
			}
			if (name == "UseCertificateOnly")
			{
				p_VPNConnectionMac.UseCertificateOnly = LoadBoolValue(value);
				return;
			}
			if (name == "UseConnectionManagerAdministratorKit")
			{
				p_VPNConnectionMac.UseConnectionManagerAdministratorKit = LoadBoolValue(value);
				return;
			}
			if (name == "UseDynamicPort")
			{
				p_VPNConnectionMac.UseDynamicPort = LoadBoolValue(value);
				return;
			}
			if (name == "UsePrivateLinkedSession")
			{
				p_VPNConnectionMac.UsePrivateLinkedSession = LoadBoolValue(value);
				return;
			}
			if (name == "UseUnifiedVPN")
			{
				p_VPNConnectionMac.UseUnifiedVPN = LoadBoolValue(value);
				return;
			}
		}
		/// <summary>
		/// Only PhonebookEmbeddedBytes is recognised, and any other byte-array element is read and
		/// discarded. The text is converted by LoadByteArrayValue.
		/// </summary>
		private static void LoadPropertyByteArray(VPNConnectionMac p_VPNConnectionMac, XmlReader reader)
		{
			string name = reader.Name;
			string text = reader.ReadElementContentAsString();

			if (name == "PhonebookEmbeddedBytes")
			{
				p_VPNConnectionMac.PhonebookEmbeddedBytes = LoadByteArrayValue(text);
				return;
			}
		}
    }
}
