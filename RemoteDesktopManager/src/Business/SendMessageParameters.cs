/*
 * XML-serializable message request with a title, a body and a target terminal session. The session
 * element is written only when a session is set.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public class SendMessageParameters
	{
		public SendMessageParameters()
		{
			this.Session = null;
			this.Title = string.Empty;
			this.Message = string.Empty;
		}

		[DefaultValue("")]
		public string Message { get; set; }

		public TerminalSession Session { get; set; }

		[DefaultValue("")]
		public string Title { get; set; }

		/// <summary>
		/// XmlSerializer finds this method by naming convention and skips the Session element while
		/// it is null.
		/// </summary>
		public bool ShouldSerializeSession()
		{
			return this.Session != null;
		}
	}
}
