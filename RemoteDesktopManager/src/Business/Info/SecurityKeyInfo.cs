/*
 * Pairs a UserInfoID with its TwoFactorInfo and can render itself as a string.
 */
#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager.Business.Info
{
	using System.Xml.Serialization;
	
	
	[System.SerializableAttribute()]
	[XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
	public class SecurityKeyInfo {
		public string UserInfoID { get; set; }
		public TwoFactorInfo TwoFactorInfo { get; set; }
		
		public SecurityKeyInfo()
		{
		}
		
		public string Serialize()
		{
			return Managers.SerializationManager.SaveObjectToString(this);
		}
	}
}
