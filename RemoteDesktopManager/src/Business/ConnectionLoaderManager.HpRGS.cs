using System;
using System.Collections.Generic;
using System.Xml;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
		/// <summary>
		/// The element names an HpRGSConnection is saved under, with the kind each is read as (the names the
		/// readers of this kind compare).
		/// </summary>
		private static readonly Dictionary<string, ConnectionLoaderPropertyType> s_dicHpRGSConnectionPropertyLoaders = new Dictionary<string, ConnectionLoaderPropertyType>
		{
			{ "EnableAudio", ConnectionLoaderPropertyType.Bool },
			{ "EnableClipboard", ConnectionLoaderPropertyType.Bool },
			{ "EnableMic", ConnectionLoaderPropertyType.Bool },
			{ "EnableUSB", ConnectionLoaderPropertyType.Bool },
			{ "ForceExternalApplication", ConnectionLoaderPropertyType.Bool },
			{ "IsAutoMenubarEnabled", ConnectionLoaderPropertyType.Bool },
			{ "IsBordersEnabled", ConnectionLoaderPropertyType.Bool },
			{ "IsMenuBar", ConnectionLoaderPropertyType.Bool },
			{ "MatchDisplayLayout", ConnectionLoaderPropertyType.Bool },
			{ "MatchDisplayResolution", ConnectionLoaderPropertyType.Bool },
			{ "ShowLoginDialog", ConnectionLoaderPropertyType.Bool },
			{ "ShowSplashScreen", ConnectionLoaderPropertyType.Bool },
			{ "Stereo", ConnectionLoaderPropertyType.Bool },
			{ "AudioQuality", ConnectionLoaderPropertyType.Enum },
			{ "Port", ConnectionLoaderPropertyType.Int },
			{ "TimeoutDialog", ConnectionLoaderPropertyType.Int },
			{ "TimeoutError", ConnectionLoaderPropertyType.Int },
			{ "TimeoutWarning", ConnectionLoaderPropertyType.Int },
			{ "ConfigFileName", ConnectionLoaderPropertyType.String },
			{ "EmbeddedConfiguration", ConnectionLoaderPropertyType.String },
			{ "EncryptedPassword", ConnectionLoaderPropertyType.String },
			{ "OtherProperties", ConnectionLoaderPropertyType.String },
			{ "Server", ConnectionLoaderPropertyType.String },
			{ "UserName", ConnectionLoaderPropertyType.String },
			{ "Domain", ConnectionLoaderPropertyType.String },
		};

		/// <summary>
		/// The element names a HyperVConnection is saved under, with the kind each is read as.
		/// </summary>
		private static readonly Dictionary<string, ConnectionLoaderPropertyType> s_dicHyperVConnectionPropertyLoaders = new Dictionary<string, ConnectionLoaderPropertyType>
		{
			{ "InstanceCount", ConnectionLoaderPropertyType.Int },
			{ "MonitorVMCPUResource", ConnectionLoaderPropertyType.Bool },
			{ "MonitorVMMemoryDemand", ConnectionLoaderPropertyType.Bool },
			{ "Domain", ConnectionLoaderPropertyType.String },
			{ "Host", ConnectionLoaderPropertyType.String },
			{ "MachineID", ConnectionLoaderPropertyType.String },
			{ "MachineName", ConnectionLoaderPropertyType.String },
			{ "SafePassword", ConnectionLoaderPropertyType.String },
			{ "TemplateID", ConnectionLoaderPropertyType.String },
			{ "UserName", ConnectionLoaderPropertyType.String },
		};

		private static void HpRGSConnectionPropertyLoader_Bool(HpRGSConnection pConnection, XmlReader xmlReader)
		{
			string key = xmlReader.Name;
			bool value = Convert.ToBoolean(xmlReader.ReadElementContentAsString());

			switch (key)
			{
				case "EnableAudio": pConnection.EnableAudio = value; break;
				case "EnableClipboard": pConnection.EnableClipboard = value; break;
				case "EnableMic": pConnection.EnableMic = value; break;
				case "EnableUSB": pConnection.EnableUSB = value; break;
				case "ForceExternalApplication": pConnection.ForceExternalApplication = value; break;
				case "IsAutoMenubarEnabled": pConnection.IsAutoMenubarEnabled = value; break;
				case "IsBordersEnabled": pConnection.IsBordersEnabled = value; break;
				case "IsMenuBar": pConnection.IsMenuBar = value; break;
				case "MatchDisplayLayout": pConnection.MatchDisplayLayout = value; break;
				case "MatchDisplayResolution": pConnection.MatchDisplayResolution = value; break;
				case "ShowLoginDialog": pConnection.ShowLoginDialog = value; break;
				case "ShowSplashScreen": pConnection.ShowSplashScreen = value; break;
				case "Stereo": pConnection.Stereo = value; break;
			}
		}

		private static void HpRGSConnectionPropertyLoader_Enum(HpRGSConnection pConnection, XmlReader xmlReader)
		{
			string key = xmlReader.Name;
			string value = xmlReader.ReadElementContentAsString();

			if (key == "AudioQuality")
			{
				pConnection.AudioQuality = ParseEnum<HpRGSAudio>(value);
			}
		}
	}
}
