using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    [GeneratedCode("System.Xml", "4.6.1586.0")]
    [Serializable]
    [XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public enum SshArgumentType
	{
		Interpreted,

		Literal,
	}

    [GeneratedCode("System.Xml", "4.6.1586.0")]
    [Serializable]
    [XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public enum SshArgumentType2
	{
		Interpreted,

		Literal,
	}

    [GeneratedCode("System.Xml", "4.6.1586.0")]
    [Serializable]
    [XmlTypeAttribute(Namespace = "urn:thesecretserver.com")]
    public enum UserGroupMapType
	{
		User,

		Group,
	}
}
