/*
 * Wraps the one server cache element to invalidate; the format attribute lists ServerCacheElement
 * as an extra type for XML serialization.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.Server
{
	[Serializable]
	[XmlSerializerFormat(Includes = new Type[] { typeof(Daldevel.RemoteDesktopManager.ServerCacheElement) })]
	public class InvalidateServerCacheEntity
	{
		public InvalidateServerCacheEntity() { }

		public Daldevel.RemoteDesktopManager.ServerCacheElement ElementToInvalidate { get; set; }
	}
}
