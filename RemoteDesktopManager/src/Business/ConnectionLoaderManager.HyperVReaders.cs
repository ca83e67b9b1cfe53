/*
 * Fills connection objects from XML in which each child element holds one property. The loader for
 * each connection kind walks the children of the current element. It looks up each element name in
 * a static table that gives the property's value type, then hands the reader to the typed loader
 * for that type. Each typed loader reads the element's text, which moves the reader past the
 * element, and assigns the property whose name matches. The loop therefore skips its own Read on
 * the next pass, and it stops at the end tag named by endElement. A separate reader collects
 * auto-fill items into an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Encoding = System.Text.Encoding;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
		/// <summary>
		/// Expects the reader on the connection's start tag. For example, with
		/// &lt;HpRGSConnection&gt;&lt;Port&gt;3389&lt;/Port&gt;&lt;Server&gt;h&lt;/Server&gt;&lt;/HpRGSConnection&gt;,
		/// Read moves to Port and the Int loader stores 3389, leaving the reader on Server. Without
		/// another Read, Server is stored and the reader lands on the closing HpRGSConnection tag,
		/// which ends the loop.
		/// </summary>
		private static void HpRGSConnectionLoader(XmlReader xmlReader, HpRGSConnection pConnection, string endElement = "HpRGSConnection")
		{
			// A self-closing element has no children and no end tag. Reading on would walk into
			// the parent's following nodes, so nothing is set.
			if (xmlReader.IsEmptyElement)
			{
				return;
			}

			bool done = false;
			bool advanced = false;
			// Read runs only when the previous pass did not already move the reader. Read
			// returning false at end of input also ends the loop.
			while (!done && (advanced || xmlReader.Read()))
			{
				advanced = false;
				// Whitespace, comments and other node kinds match no case, so the next pass simply
				// reads on.
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						// The element name picks the value type. Properties are matched by name
						// only inside the typed loader.
						switch (s_dicHpRGSConnectionPropertyLoaders[xmlReader.Name])
						{
							case ConnectionLoaderPropertyType.Bool:
								HpRGSConnectionPropertyLoader_Bool(pConnection, xmlReader);
								break;
							case ConnectionLoaderPropertyType.Enum:
								HpRGSConnectionPropertyLoader_Enum(pConnection, xmlReader);
								break;
							case ConnectionLoaderPropertyType.Int:
								HpRGSConnectionPropertyLoader_Int(pConnection, xmlReader);
								break;
							case ConnectionLoaderPropertyType.String:
								HpRGSConnectionPropertyLoader_String(pConnection, xmlReader);
								break;
							default:
								// Names whose type has no loader here are logged and not applied.
								Common.Diagnostic.Debug("Cannot load property for element: " + xmlReader.Name);
								// Skip passes over the whole element, children included, so the
								// loop resumes at its next sibling.
								xmlReader.Skip();
								break;
						}

						// Each branch leaves the reader on the node after the element.
						advanced = true;
						break;

					case XmlNodeType.EndElement:
						// End tags with other names are passed over. Only the closing tag of the
						// connection element stops the loop.
						if (xmlReader.Name == endElement)
						{
							done = true;
						}

						break;
				}
			}
		}

		private static void HpRGSConnectionPropertyLoader_Int(HpRGSConnection pConnection, XmlReader xmlReader)
		{
			// The name must be taken before reading the content, because afterwards the reader
			// sits on the next node and Name would describe that node.
			string key = xmlReader.Name;
			// ReadElementContentAsString leaves the reader after the end tag, on the next sibling,
			// which the outer loop handles without another Read.
			string value = xmlReader.ReadElementContentAsString();

			if (key == "Port")
			{
				// An empty element reads as "", and Convert.ToInt32 throws FormatException on that
				// or on non-numeric text. The exception is not caught here.
				pConnection.Port = Convert.ToInt32(value);
			}
			else if (key == "TimeoutDialog")
			{
				pConnection.TimeoutDialog = Convert.ToInt32(value);
			}
			else if (key == "TimeoutError")
			{
				pConnection.TimeoutError = Convert.ToInt32(value);
			}
			else if (key == "TimeoutWarning")
			{
				pConnection.TimeoutWarning = Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// Values are stored exactly as read, so an empty element sets the property to an empty
		/// string. A name that matches no branch is still consumed but changes nothing.
		/// </summary>
		private static void HpRGSConnectionPropertyLoader_String(HpRGSConnection pConnection, XmlReader xmlReader)
		{
			string key = xmlReader.Name;
			string value = xmlReader.ReadElementContentAsString();

			if (key == "ConfigFileName")
			{
				pConnection.ConfigFileName = value;
			}
			else if (key == "EmbeddedConfiguration")
			{
				pConnection.EmbeddedConfiguration = value;
			}
			else if (key == "EncryptedPassword")
			{
				pConnection.EncryptedPassword = value;
			}
			else if (key == "OtherProperties")
			{
				pConnection.OtherProperties = value;
			}
			else if (key == "Server")
			{
				pConnection.Server = value;
			}
			else if (key == "UserName")
			{
				pConnection.UserName = value;
			}
			else if (key == "Domain")
			{
				pConnection.Domain = value;
			}
		}

		/// <summary>
		/// Works like the HpRGS loader but has no Enum case. An element whose table entry is Enum
		/// therefore falls to the default branch, is logged and skipped.
		/// </summary>
		private static void HyperVConnectionLoader(XmlReader xmlReader, HyperVConnection pConnection, string endElement = "HyperVConnection")
		{
			if (xmlReader.IsEmptyElement)
			{
				return;
			}

			bool done = false;
			bool advanced = false;
			while (!done && (advanced || xmlReader.Read()))
			{
				advanced = false;
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						switch (s_dicHyperVConnectionPropertyLoaders[xmlReader.Name])
						{
							case ConnectionLoaderPropertyType.Bool:
								HyperVConnectionPropertyLoader_Bool(pConnection, xmlReader);
								break;
							case ConnectionLoaderPropertyType.Int:
								HyperVConnectionPropertyLoader_Int(pConnection, xmlReader);
								break;
							case ConnectionLoaderPropertyType.String:
								HyperVConnectionPropertyLoader_String(pConnection, xmlReader);
								break;
							default:
								Common.Diagnostic.Debug("Cannot load property for element: " + xmlReader.Name);
								xmlReader.Skip();
								break;
						}

						// Each branch leaves the reader on the node after the element.
						advanced = true;
						break;

					case XmlNodeType.EndElement:
						if (xmlReader.Name == endElement)
						{
							done = true;
						}

						break;
				}
			}
		}

		private static void HyperVConnectionPropertyLoader_Int(HyperVConnection pConnection, XmlReader xmlReader)
		{
			string key = xmlReader.Name;
			// Reading the content advances the reader even when the key is not InstanceCount, so
			// unmatched elements are still consumed.
			string value = xmlReader.ReadElementContentAsString();

			if (key == "InstanceCount")
			{
				pConnection.InstanceCount = Convert.ToInt32(value);
			}
		}

		private static void HyperVConnectionPropertyLoader_Bool(HyperVConnection pConnection, XmlReader xmlReader)
		{
			string key = xmlReader.Name;
			string value = xmlReader.ReadElementContentAsString();

			if (key == "MonitorVMCPUResource")
			{
				// Convert.ToBoolean accepts "True" or "False" in any case, with surrounding
				// whitespace. Text such as "1" or an empty element throws FormatException.
				pConnection.MonitorVMCPUResource = Convert.ToBoolean(value);
			}
			else if (key == "MonitorVMMemoryDemand")
			{
				pConnection.MonitorVMMemoryDemand = Convert.ToBoolean(value);
			}
		}

		private static void HyperVConnectionPropertyLoader_String(HyperVConnection pConnection, XmlReader xmlReader)
		{
			string key = xmlReader.Name;
			// Every matched key is copied as raw text with no conversion, including SafePassword.
			string value = xmlReader.ReadElementContentAsString();

			if (key == "Domain")
			{
				pConnection.Domain = value;
			}
			else if (key == "Host")
			{
				pConnection.Host = value;
			}
			else if (key == "MachineID")
			{
				pConnection.MachineID = value;
			}
			else if (key == "MachineName")
			{
				pConnection.MachineName = value;
			}
			else if (key == "SafePassword")
			{
				pConnection.SafePassword = value;
			}
			else if (key == "TemplateID")
			{
				pConnection.TemplateID = value;
			}
			else if (key == "UserName")
			{
				pConnection.UserName = value;
			}
		}

		/// <summary>
		/// Each child element becomes a new item that ReadWebCustomAutoFillHtmlItem fills in, in
		/// document order. The first end tag that the loop's own Read reaches returns the items
		/// gathered so far. Where the item reader leaves the reader therefore decides which end tag
		/// that is.
		/// </summary>
		private static WebCustomAutoFillHtmlItem[] WebHostLoader_DefaultAutoFillItems(XmlReader xmlReader)
		{
			if (xmlReader.IsEmptyElement)
			{
				// A self-closing container yields a zero-length array, never null, and nothing is
				// read past it.
				return new WebCustomAutoFillHtmlItem[0];
			}

			List<WebCustomAutoFillHtmlItem> listAutoFillItem = new List<WebCustomAutoFillHtmlItem>();

			while (xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						WebCustomAutoFillHtmlItem item = new WebCustomAutoFillHtmlItem();
						ReadWebCustomAutoFillHtmlItem(xmlReader, item);

						listAutoFillItem.Add(item);

						break;

					case XmlNodeType.EndElement:
						return listAutoFillItem.ToArray();
				}
			}

			// Reached only if the input ends before any end tag, and it returns whatever was
			// collected.
			return listAutoFillItem.ToArray();
		}

		private static void IdracConnectionPropertyLoader_Bool(IDracConnection pConnection, XmlReader xmlReader)
		{
			// As in the other loaders, the name is captured first because the read below moves the
			// reader to the following node.
			string key = xmlReader.Name;
			string value = xmlReader.ReadElementContentAsString();

			// Checks run in order and the first equal name wins. Each key appears once, so order
			// does not change the result.
			if (key == "UseAutoFillTimer")
			{
				pConnection.UseAutoFillTimer = Convert.ToBoolean(value);
			}
			else if (key == "UseLegacyControlIDs")
			{
				pConnection.UseLegacyControlIDs = Convert.ToBoolean(value);
			}
			else if (key == "AlwaysLaunchOnProtocolRequest")
			{
				pConnection.AlwaysLaunchOnProtocolRequest = Convert.ToBoolean(value);
			}
			else if (key == "AutoFillLogin")
			{
				pConnection.AutoFillLogin = Convert.ToBoolean(value);
			}
			else if (key == "AutomaticRefresh")
			{
				pConnection.AutomaticRefresh = Convert.ToBoolean(value);
			}
			else if (key == "AutoSubmit")
			{
				pConnection.AutoSubmit = Convert.ToBoolean(value);
			}
			else if (key == "ClearCache")
			{
				pConnection.ClearCache = Convert.ToBoolean(value);
			}
			else if (key == "DisableAutoFillOnNewTab")
			{
				pConnection.DisableAutoFillOnNewTab = Convert.ToBoolean(value);
			}
			else if (key == "DisableAutomation")
			{
				pConnection.DisableAutomation = Convert.ToBoolean(value);
			}
			else if (key == "DisableAutoSubmit")
			{
				pConnection.DisableAutoSubmit = Convert.ToBoolean(value);
			}
			else if (key == "DisableLoadingMessages")
			{
				pConnection.DisableLoadingMessages = Convert.ToBoolean(value);
			}
			else if (key == "DisableSameOriginPolicy")
			{
				pConnection.DisableSameOriginPolicy = Convert.ToBoolean(value);
			}
			else if (key == "EnableAutoFillDelay")
			{
				pConnection.EnableAutoFillDelay = Convert.ToBoolean(value);
			}
			else if (key == "EnableKeyboardShortcuts")
			{
				pConnection.EnableKeyboardShortcuts = Convert.ToBoolean(value);
			}
			else if (key == "EnableWebBrowserExtension")
			{
				pConnection.EnableWebBrowserExtension = Convert.ToBoolean(value);
			}
			else if (key == "Force32Bit")
			{
				pConnection.Force32Bit = Convert.ToBoolean(value);
			}
			else if (key == "ForceHttps")
			{
				pConnection.ForceHttps = Convert.ToBoolean(value);
			}
			else if (key == "IgnoreCertificateAuthentication")
			{
				pConnection.IgnoreCertificateAuthentication = Convert.ToBoolean(value);
			}
			else if (key == "IgnoreCertificateErrors")
			{
				pConnection.IgnoreCertificateErrors = Convert.ToBoolean(value);
			}
			else if (key == "NoMerge")
			{
				pConnection.NoMerge = Convert.ToBoolean(value);
			}
			else if (key == "OnlySendPasswordInPasswordField")
			{
				pConnection.OnlySendPasswordInPasswordField = Convert.ToBoolean(value);
			}
			else if (key == "OpenInNewWindow")
			{
				pConnection.OpenInNewWindow = Convert.ToBoolean(value);
			}
			else if (key == "OverrideDefaultDownloadPath")
			{
				pConnection.OverrideDefaultDownloadPath = Convert.ToBoolean(value);
			}
			else if (key == "PrivateSession")
			{
				pConnection.PrivateSession = Convert.ToBoolean(value);
			}
			else if (key == "PromptForCredentials")
			{
				pConnection.PromptForCredentials = Convert.ToBoolean(value);
			}
			else if (key == "ProxyPromptForCredentials")
			{
				pConnection.ProxyPromptForCredentials = Convert.ToBoolean(value);
			}
			else if (key == "ScriptErrorsSuppressed")
			{
				pConnection.ScriptErrorsSuppressed = Convert.ToBoolean(value);
			}
			else if (key == "ShowFavicon")
			{
				pConnection.ShowFavicon = Convert.ToBoolean(value);
			}
			else if (key == "ShowToolbar")
			{
				pConnection.ShowToolbar = Convert.ToBoolean(value);
			}
			else if (key == "ShowUrl")
			{
				pConnection.ShowUrl = Convert.ToBoolean(value);
			}
			else if (key == "SubmitWithoutUserName")
			{
				pConnection.SubmitWithoutUserName = Convert.ToBoolean(value);
			}
			else if (key == "UrlEncodeBasicAuthentication")
			{
				pConnection.UrlEncodeBasicAuthentication = Convert.ToBoolean(value);
			}
			else if (key == "UseBasicAuthentication")
			{
				pConnection.UseBasicAuthentication = Convert.ToBoolean(value);
			}
			else if (key == "UseRegularExpression")
			{
				pConnection.UseRegularExpression = Convert.ToBoolean(value);
			}
		}

		private static void IdracConnectionPropertyLoader_Enum(IDracConnection pConnection, XmlReader xmlReader)
		{
			string key = xmlReader.Name;
			// Every branch converts the text through Common.StringToEnum with its own enum type.
			// That call alone decides how unknown or empty text is handled.
			string value = xmlReader.ReadElementContentAsString();

			if (key == "WebBrowserApplication")
			{
				pConnection.WebBrowserApplication = Common.StringToEnum<WebBrowserApplication>(value);
			}
			else if (key == "AuthenticationMode")
			{
				pConnection.AuthenticationMode = Common.StringToEnum<WebBrowserAuthenticationMode>(value);
			}
			else if (key == "BrowserExtensionLinkerCompareType")
			{
				pConnection.BrowserExtensionLinkerCompareType = Common.StringToEnum<BrowserExtensionLinkerCompareType>(value);
			}
			else if (key == "ChromeProxyType")
			{
				pConnection.ChromeProxyType = Common.StringToEnum<ChromeProxyType>(value);
			}
			else if (key == "DefaultDownloadAction")
			{
				pConnection.DefaultDownloadAction = Common.StringToEnum<ChromeDownloadAction>(value);
			}
			else if (key == "MozillaManualProxyConfigurationProxyType")
			{
				pConnection.MozillaManualProxyConfigurationProxyType = Common.StringToEnum<MozillaManualProxyConfigurationProxyType>(value);
			}
			else if (key == "MozillaProxyType")
			{
				pConnection.MozillaProxyType = Common.StringToEnum<MozillaNetworkProxyType>(value);
			}
			else if (key == "OTPCodeSize")
			{
				pConnection.OTPCodeSize = Common.StringToEnum<OTPCodeSize>(value);
			}
			else if (key == "OTPHashAlgorithm")
			{
				pConnection.OTPHashAlgorithm = Common.StringToEnum<OTPHashAlgorithm>(value);
			}
			else if (key == "ProxyCredentialSource")
			{
				pConnection.ProxyCredentialSource = Common.StringToEnum<CredentialSourceMode>(value);
			}
			else if (key == "TabPageMode")
			{
				pConnection.TabPageMode = Common.StringToEnum<WebTabPageMode>(value);
			}
			else if (key == "UseLegacyClick")
			{
				// UseLegacyClick is stored as the DefaultBoolean enum, not as a bool, which is why
				// it is converted here and not in the Bool loader.
				pConnection.UseLegacyClick = Common.StringToEnum<DefaultBoolean>(value);
			}
			else if (key == "WebBrowserSubApplication")
			{
				pConnection.WebBrowserSubApplication = Common.StringToEnum<WebBrowserSubApplication>(value);
			}
		}
	}
}
