/*
 * Enums for FTP settings and FreeRDP codec and gateway settings. Several give a second name to an
 * existing value, and the System using supplies the Flags attribute.
 */
using System;
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
	public enum FtpLoggingLevel
	{
		Info = 0,
		Debug,
		Verbose,
		ErrorOnly
	}

	public enum FreeRDPCodecLevel
	{
		Level6 = 6,
		Level7 = 7,
		Level8 = 8,
		/// <summary>
		/// Default is int.MaxValue, so the zero value of this type matches no member name.
		/// </summary>
		Default = int.MaxValue,
		Auto = 100,
		AV1 = 101,
		H264 = 102,
		Broadcast = 103,
		Remote = 104,
		Low = 105,
		High = 106,
		Unspecified = 107,
		Quality = 108,
		OSDefault = 109,
	}

	[Flags]
	public enum FreeRDPGatewayTransport
	{
		Default = 0,
		Http = 1,
		RPC = 2,
		/// <summary>
		/// Auto = 3 equals Http | RPC, so HasFlag(Http) is true for Auto. None = 4 is a separate
		/// bit, not the zero value.
		/// </summary>
		Auto = 3,
		None = 4,
		Rpc = RPC,
		OSDefault = 16,
	}

	public enum FtpApplication
	{
		Default = 0,
		Filezilla = 1,
		WinSCP = 2,
		Configured = 3,
		/// <summary>
		/// From Internal onward the values are single bits, from 8 to 8192, but this enum is not
		/// marked Flags.
		/// </summary>
		FileZilla = Filezilla,
		Internal = 8,
		Native = 16,
		Integrated = 32,
		Explorer = 64,
		FileExplorer = 128,
		CommandLine = 256,
		XCmd = 512,
		InternetExplorer = 1024,
		NotSet = 2048,
		WebInBrowser = 4096,
		FileTransferProtocol = 8192,
	}

	public enum FtpEncryption
	{
		NoEncryption = 0,
		ImplicitEncryption,
		ExplicitSSLEncryption,
		ExplicitTLSEncryption,
	}

	[ProductFeatureTarget]
	public enum FtpSecurityType
	{
		NoSecurity = 0,
		ExplicitTLSorSSL,
		ImplicitTLSorSSL,
		None,
		ExplicitTLS,
		ImplicitTLS,
		FtpOverSSL,
		FtpOverTLS,
		Implicit,
		Explicit,
	}

	[ProductFeatureTarget]
	public enum FtpAllowedSuite
	{
		AllCiphers = 0,
		SecureOnly,
	}

	public enum FtpTransferType
	{
		Ascii,
		Binary,
		ASCII = Ascii,
	}

	public enum FtpProtocol
	{
		Ftp = 0,
		SFtp = 1,
		SCP = 2,
		Ftps = 3,
		Ftpes = 4,
        Session = 5,
        Http = 6,
        Https = 7,
		/// <summary>
		/// SessionFtp continues after Https = 7, so it is 8 and Putty is 12.
		/// </summary>
		SessionFtp,
		LocalShell,
		Custom,
		SerialRemoteShell,
		Putty,
		Sftp = SFtp,
		Scp = SCP,
	}

	[ProductFeatureTarget]
	public enum FtpProxyType
	{
		Socks4 = 0,
		Socks4a = 1,
		Socks5 = 2,
		HttpConnect = 3,
		FtpSite = 4,
		FtpUser = 5,
		FtpOpen = 6,
		/// <summary>
		/// UsingHost continues after FtpOpen = 6, so it is 7 and Custom is 16. The Http alias
		/// therefore means 9.
		/// </summary>
		UsingHost,
		HttpProxy,
		HTTP,
		None,
		ProxySocks,
		HttpProxyWithConnect,
		FtpProxy,
		NoProxyConfigured,
		HTTPS,
		Custom,
		Http = HTTP,
		SOCKS4 = Socks4,
		SOCKS4A = Socks4a,
		SOCKS4a = Socks4a,
		SOCKS5 = Socks5,
	}
}
