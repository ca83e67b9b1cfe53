/*
 * Declares what a VPN settings view exposes to its host: the VPN application, per-connection
 * flags, validation, control-state and list refresh, loading, sensitivity and saving.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections.VPNSettings;

public interface IBaseVPNSettingsView
{
	VPNApplication Application { get; }

	Guid CurrentConnectionID { get; set; }

	bool IsEmbeddedMode { get; set; }

	bool IsPrivate { get; set; }

	bool UseCredentialRepository { get; set; }

	bool CanSaveConnectionFromControls();

	/// <summary>
	/// Defaults to an empty string, so implementers need not supply a subtype.
	/// </summary>
	string ApplicationSubType => string.Empty;

	void SetControlStates();

	void RefreshVPNList();

	void LoadInControls(Connection connection);
	
	void SetSensitive(bool isSensitive);

	bool Save();
}
