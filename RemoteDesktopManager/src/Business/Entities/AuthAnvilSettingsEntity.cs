/*
 * Holds a host name and a site identifier as two plain settable strings.
 */
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class AuthAnvilSettingsEntity
	{
		public AuthAnvilSettingsEntity()
		{
		}
		public string HostName { get; set; }
		public string SiteId { get; set; }
	}
}
