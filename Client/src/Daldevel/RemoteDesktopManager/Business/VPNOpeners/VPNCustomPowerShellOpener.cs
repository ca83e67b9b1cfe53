/*
 * Runs a user-supplied PowerShell script to connect or disconnect a custom VPN, taking the script
 * either from the VPN settings or, in linked mode, from a linked script by id. Open and Close both
 * go through Execute, which replaces variables and parameter placeholders and launches the script
 * externally. Close wraps the call in a wait progress that is hidden even when the launch throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
	[OpenerForVPNTypeDescriptor(typeof(CustomPowerShellVPNTypeDescriptor))]
	public class VPNCustomPowerShellOpener : VPNOpener
	{
		public override VPNApplication Application => VPNApplication.CustomPowerShell;

		public override bool Close(string vpnName, Connection vpn)
		{
			UIManager.ShowWaitProgress(MsgResources.ClosingCustomVPNConnection + "...");

			try
			{
				var connection = vpn.VPN;
				return Execute(null, vpn, connection.EmbeddedDisconnectScript, connection.CustomPowerShellVPNDisconnectMode, connection.CustomPowerShellVPNDisconnectLinkID, connection.RunAsAdministrator, connection.ForceBackground);
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
		{
			var connection = vpn.VPN;
			var result = Execute(null, vpn, connection.EmbeddedConnectScript, connection.CustomPowerShellVPNConnectMode, connection.CustomPowerShellVPNConnectLinkID, connection.RunAsAdministrator, connection.ForceBackground);

			// The result only says whether a non-empty script was handed to RunScriptExternal.
			return new VpnResult(vpn, vpn, vpn.Name, result, null, this.Application, this.ApplicationSubType);
		}

		private static bool Execute(ConnectionEngine engine, Connection connection, string scriptText, CustomPowerShellVPNMode mode, string linkID, bool runAsAdministrator, bool hideWindow)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			// Linked mode discards the embedded text; if the resulting script is null or empty,
			// false is returned and nothing runs.
			if (mode is CustomPowerShellVPNMode.Linked)
			{
				scriptText = PowerShellManager.GetLinkedPowerShellScript(linkID);
			}

			if (string.IsNullOrEmpty(scriptText))
			{
				return false;
			}

			// Engine and connection variables are replaced before the five parameter placeholders.
			var scriptText2 = ResolveScriptVariables(engine, scriptText, connection);

			PowerShellManager.RunScriptExternal(engine, scriptText2, runAsAdministrator, hideWindow);

			return true;
		}

		static string ResolveScriptVariables(ConnectionEngine engine, string customScript, Connection connection)
		{
			EngineCurrencyManager.AssertNotNull(ref engine);

			// Unknown variables stay as written. Each $ in a parameter is escaped with a backtick so
			// PowerShell takes it literally; for example a$b is inserted as a`$b. A null parameter
			// throws here.
			return VariableManager.ReplaceVariables(engine, customScript, connection)
				.Replace("$PARAMETER1$", connection.VPN.CustomScriptParameter1.Replace("$", "`$"))
				.Replace("$PARAMETER2$", connection.VPN.CustomScriptParameter2.Replace("$", "`$"))
				.Replace("$PARAMETER3$", connection.VPN.CustomScriptParameter3.Replace("$", "`$"))
				.Replace("$PARAMETER4$", connection.VPN.CustomScriptParameter4.Replace("$", "`$"))
				.Replace("$PARAMETER5$", connection.VPN.CustomScriptParameter5.Replace("$", "`$"));
		}
	}
}
