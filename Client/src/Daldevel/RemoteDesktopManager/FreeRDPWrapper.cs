using System;
using Foundation;
using CoreFoundation;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.RemoteConnections;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Defines a callback called when a <see cref="FreeRDPClient"/> has connected.
	/// </summary>
	/// <param name="sender">The sender of the event.</param>
	/// <param name="args">The args of the event.</param>
	public delegate void OnConnectedEventHandler(Object sender, OnConnectedEventArgs args);

	/// <summary>
	/// Defines a callback called when a <see cref="FreeRDPClient"/> needs to verify a certificate or perform a Duo Authentication. Set the result in the callback's args.
	/// </summary>
	/// <param name="sender">The sender of the event.</param>
	/// <param name="args">The args of the event.</param>
	public delegate void OnCertificateValidateEventHandler(Object sender, OnCertificateValidateEventArgs args);

	/// <summary>
	/// Defines a callback called when a <see cref="FreeRDPClient"/> is ready to authenticate. Set the result in the callback's args
	/// </summary>
	/// <param name="sender">The sender of the event.</param>
	/// <param name="args">The args of the event.</param>
	public delegate void OnAuthenticateEventHandler(Object sender, OnAuthenticateEventArgs args);

	/// <summary>
	/// This event carries X509 certificate data and is separate from
	/// OnCertificateValidateEventHandler.
	/// </summary>
	public delegate void OnX509CertificateValidateEventHandler(Object sender, OnX509CertificateValidateEventArgs args);

	/// <summary>
	/// Defines methods available on the FreeRDP wrapper's setting.
	/// </summary>
	public interface IFreeRDPClientSettings
	{
		/// <summary>
		/// Each setting is an independent read-write flag. Nothing in this contract makes the
		/// gateway transport flags exclusive of each other.
		/// </summary>
		bool CredentialsFromStdin { get; set; }
		bool ExternalCertificateManagement { get; set; }
		bool GatewayBypassLocal { get; set; }
		bool GatewayEnabled { get; set; }
		bool GatewayHttpTransport { get; set; }
		bool GatewayRPCTransport { get; set; }
		bool RedirectAllDrives { get; set; }
		bool RedirectHomeDrive { get; set; }
		bool RestrictedAdminMode { get; set; }
	}

	/// <summary>
	/// Defines methods available on the FreeRDP wrapper.
	/// </summary>
	public interface IFreeRDPClient
	{
		event OnConnectedEventHandler OnConnected; /* Called when a connection has been established and RdpIpc connection has been initialized */

		event OnCertificateValidateEventHandler OnCertificateValidate; /* Called when classic verification is going to be performed */

		/// <summary>
		/// As with certificate validation, handlers report their outcome by setting the result on
		/// the args.
		/// </summary>
		event OnAuthenticateEventHandler OnAuthenticate;

		/// <summary>
		/// FreeRDPSettings has only a getter, so options change through the returned settings
		/// object rather than by replacing it.
		/// </summary>
		IFreeRDPClientSettings FreeRDPSettings { get; }
	}
}
