/*
 * Edits the PowerShell settings of a connection in a GTK form. The constructor adds the run-as
 * grid, wraps the password widgets, copies the connection into the controls and then sets which
 * controls are visible and enabled. SaveInConnection checks the form, then writes back exactly one
 * of command, script file or embedded script, chosen by the type combo. The embedded script has no
 * widget: it lives in a field and is edited in a modal script window. The type, version,
 * working-directory and cmdlet change handlers all rerun SetControlState, which also rebuilds the
 * prompt-mode list.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Connections.ConnectionMenus;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings
{
	[EditorForTypeDescriptor(typeof(PowerShellConnectionTypeDescriptor))]
	public class PowershellConnectionSettingsView : BaseConnectionSettingsView
	{
		/// <summary>
		/// None of these widget fields is assigned in this class, yet the constructor uses boxRunAs
		/// and txtPasswordStrength straight after the base constructor, so they must already be
		/// filled by then.
		/// </summary>
		[Builder.Object]
		private readonly Entry txtArguments;
		[Builder.Object]
		private readonly Entry txtHost;
		[Builder.Object]
		private readonly Entry txtUserName;
		[Builder.Object]
		private readonly Entry txtDomain;
		[Builder.Object]
		private readonly Entry txtCommand;
		[Builder.Object]
		private readonly Entry txtFilename;
		[Builder.Object]
		private readonly Entry txtWorkingDirectory;
		[Builder.Object]
		private readonly ComboBox cbPowerShellType;
		[Builder.Object]
		private readonly ComboBox cbPowerShellVersion;
		[Builder.Object]
		private readonly ComboBox cbThreading;
		[Builder.Object]
		private readonly ComboBox cbExecutionMode;
		[Builder.Object]
		private readonly ComboBox cbPromptMode;
		[Builder.Object]
		private readonly CheckButton chkDebug;
		[Builder.Object]
		private readonly CheckButton chkLoadRDMCmdLet;
		[Builder.Object]
		private readonly CheckButton chkHideWindow;
		[Builder.Object]
		private readonly CheckButton chkResizeWindow;
		[Builder.Object]
		private readonly CheckButton chkChangeDefaultWorkingDirectory;
		[Builder.Object]
		private readonly CheckButton chkNoExit;
		[Builder.Object]
		private readonly CheckButton chkNoLogo;
		[Builder.Object]
		private readonly CheckButton chkNoProfile;
		[Builder.Object]
		private readonly CheckButton chkNoResize;
		[Builder.Object]
		private readonly CheckButton chkRunAsAdministrator;
		[Builder.Object]
		private readonly Label lblPasswordAgoValue;
		[Builder.Object]
		private readonly LinkButton butEditEmbeddedScript;
		[Builder.Object]
		private readonly Button butBrowseFile;
		[Builder.Object]
		private readonly Button butBrowseDirectory;
		[Builder.Object]
		private readonly Box boxRunAs;
		[Builder.Object]
		private readonly PasswordStrength txtPasswordStrength;

		/// <summary>
		/// Unlike the attributed fields, this is built in the constructor from the builder's raw
		/// password and show-password objects.
		/// </summary>
		private readonly PasswordEntry txtPassword;
		private readonly RunAsConnectionSettingsGrid runAsConnectionSettingsGrid;

		/// <summary>
		/// Holds the script text between editor sessions. SaveInConnection writes it only when the
		/// selected type is embedded script.
		/// </summary>
		private string embeddedScript;

		/// <summary>
		/// Reads the combo each time it is used, so it always reflects the current selection.
		/// </summary>
		private PowerShellType CurrentPowerShellType => cbPowerShellType.GetSelectedValue<PowerShellType>();

		/// <summary>
		/// Order matters here: the combos must be populated by LoadConnectionInControls before
		/// SetControlState reads their selected values.
		/// </summary>
		public PowershellConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditorMode) : base(engine, connection, connectionEditorMode)
		{
			ConnectionEditMode = connectionEditorMode;
			runAsConnectionSettingsGrid = new RunAsConnectionSettingsGrid(engine, connection);
			boxRunAs.Add(runAsConnectionSettingsGrid);

			txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassword")));
			// Links the strength meter to the entry created on the line above.
			txtPasswordStrength.PasswordEntry = txtPassword;

			LoadConnectionInControls();

			SetControlState();
		}

		/// <summary>
		/// Returns false only when CanSaveFromControls fails. For a connection that is not
		/// PowerShell it returns true without writing anything.
		/// </summary>
		public override bool SaveInConnection(Connection connectionToSave)
		{
			if (!CanSaveFromControls())
			{
				return false;
			}

			if (connectionToSave.ConnectionType != ConnectionType.PowerShell)
			{
				return true;
			}

			// Keeps one source and empties the other two so that LoadConnectionInControls selects
			// the same type again. For example, a script file saves FileName "a.ps1" with
			// IsEmbeddedScript false, and reloads as ScriptFile. A command line saves an empty
			// FileName and reloads as CommandLine.
			switch (cbPowerShellType.GetSelectedValue<PowerShellType>())
			{
				case PowerShellType.PowerShellCommandLine:
					connectionToSave.PowerShell.Command = txtCommand.Text;
					connectionToSave.PowerShell.FileName = string.Empty;
					connectionToSave.PowerShell.EmbeddedScript = string.Empty;
					break;

				case PowerShellType.PowerShellEmbeddedScript:
					connectionToSave.PowerShell.Command = string.Empty;
					connectionToSave.PowerShell.FileName = string.Empty;
					connectionToSave.PowerShell.EmbeddedScript = embeddedScript;
					break;

				case PowerShellType.PowerShellScriptFile:
					connectionToSave.PowerShell.Command = string.Empty;
					connectionToSave.PowerShell.FileName = txtFilename.Text;
					connectionToSave.PowerShell.EmbeddedScript = string.Empty;
					break;
			}

			// LoadConnectionInControls checks this flag before it looks at FileName.
			connectionToSave.PowerShell.IsEmbeddedScript = cbPowerShellType.GetSelectedValue<PowerShellType>() == PowerShellType.PowerShellEmbeddedScript;

			connectionToSave.PowerShell.Debug = chkDebug.Active;
			connectionToSave.PowerShell.LoadRDMCmdLet = chkLoadRDMCmdLet.Active;
			connectionToSave.PowerShell.Version = cbPowerShellVersion.GetSelectedValue<PowerShellVersion>();
			connectionToSave.PowerShell.Arguments = txtArguments.Text;
			var threading = cbThreading.GetSelectedValue<PowerShellThreading>();
			// Default threading sets both flags to false, and loading maps two false flags back to
			// Default.
			connectionToSave.PowerShell.Sta = threading == PowerShellThreading.STA;
			connectionToSave.PowerShell.Mta = threading == PowerShellThreading.MTA;
			connectionToSave.PowerShell.NoExit = chkNoExit.Active;
			connectionToSave.PowerShell.NoLogo = chkNoLogo.Active;
			connectionToSave.PowerShell.HideWindow = chkHideWindow.Active;
			connectionToSave.PowerShell.ResizeWindow = chkResizeWindow.Active;
			connectionToSave.PowerShell.RunAsAdministrator = chkRunAsAdministrator.Active;
			connectionToSave.PowerShell.NoProfile = chkNoProfile.Active;
			// An unchecked box stores an empty directory. Loading sets the box from whether the
			// directory is non-empty, so the two round-trip.
			connectionToSave.PowerShell.WorkingDirectory = chkChangeDefaultWorkingDirectory.Active ? txtWorkingDirectory.Text : string.Empty;
			var promptMode = cbPromptMode.GetSelectedValue<PowerShellPromptMode>();
			// Default prompt mode leaves both flags false.
			connectionToSave.PowerShell.NonInteractive = promptMode == PowerShellPromptMode.NonInteractive;
			connectionToSave.PowerShell.Interactive = promptMode == PowerShellPromptMode.Interactive;

			connectionToSave.PowerShell.Host = txtHost.Text;
			connectionToSave.PowerShell.UserName = txtUserName.Text;
			connectionToSave.PowerShell.Domain = txtDomain.Text;
			connectionToSave.PowerShell.Password = txtPassword.Password;
			connectionToSave.PowerShell.ExecutionMode = cbExecutionMode.GetSelectedValue<PowerShellExecutionMode>();

			// The run-as grid writes its own values into the connection.
			runAsConnectionSettingsGrid.SaveInConnection(connectionToSave);

			connectionToSave.Cmd.RunAsUsername = String.Empty;
			connectionToSave.Cmd.RunAsDomain = String.Empty;
			connectionToSave.Cmd.RunAsPassword = String.Empty;

			return true;
		}

		/// <summary>
		/// Blocks a save only when the embedded-script type is chosen and the script is null or
		/// empty, and even then not in template or default-settings mode. The error message is
		/// shown before returning false.
		/// </summary>
		private bool CanSaveFromControls()
		{
			if (cbPowerShellType.GetSelectedValue<PowerShellType>() == PowerShellType.PowerShellEmbeddedScript && string.IsNullOrEmpty(embeddedScript))
			{
				if (!IsTemplateOrDefaultSettingsMode)
				{
					UIManager.ShowErrorMessage(MsgResources.TheEmbeddedScriptIsEmpty);
					return false;
				}
			}

			return true;
		}

		private void LoadConnectionInControls()
		{
			PowerShellType type;

			// Precedence: the embedded flag first, then an empty FileName means command line, and
			// anything else is a script file. A connection holding both Command and FileName
			// therefore loads as a script file.
			if (Connection.PowerShell.IsEmbeddedScript)
			{
				type = PowerShellType.PowerShellEmbeddedScript;
				embeddedScript = Connection.PowerShell.EmbeddedScript;
			}
			else if (string.IsNullOrEmpty(Connection.PowerShell.FileName))
			{
				type = PowerShellType.PowerShellCommandLine;
				txtCommand.Text = Connection.PowerShell.Command;
			}
			else
			{
				type = PowerShellType.PowerShellScriptFile;
				txtFilename.Text = Connection.PowerShell.FileName;
			}

			// If both Sta and Mta are set, STA wins.
			cbThreading.PopulateLocalized(threading => threading == (Connection.PowerShell.Sta ? PowerShellThreading.STA : Connection.PowerShell.Mta ? PowerShellThreading.MTA : PowerShellThreading.Default));
			cbPowerShellVersion.PopulateLocalized(version => version == Connection.PowerShell.Version);
			cbPowerShellType.PopulateLocalized(t => t == type);
			// The second argument lists values that are left out. Interactive is offered only for
			// WinPS70, which matches what SetControlState does when the version changes.
			cbPromptMode.PopulateLocalized(mode => mode == (Connection.PowerShell.Interactive ? PowerShellPromptMode.Interactive : Connection.PowerShell.NonInteractive ? PowerShellPromptMode.NonInteractive : PowerShellPromptMode.Default), Connection.PowerShell.Version == PowerShellVersion.WinPS70 ? null : new[] { PowerShellPromptMode.Interactive });
			// ConsoleApplication is never offered as an execution mode.
			cbExecutionMode.PopulateLocalized(mode => mode == Connection.PowerShell.ExecutionMode, new List<PowerShellExecutionMode> { PowerShellExecutionMode.ConsoleApplication });

			chkResizeWindow.Active = Connection.PowerShell.ResizeWindow;
			chkDebug.Active = Connection.PowerShell.Debug;
			chkLoadRDMCmdLet.Active = Connection.PowerShell.LoadRDMCmdLet;
			chkHideWindow.Active = Connection.PowerShell.HideWindow;
			chkRunAsAdministrator.Active = Connection.PowerShell.RunAsAdministrator;

			lblPasswordAgoValue.Text = Connection.PasswordAgoLabel;
			// The password-age label is shown only when a password is stored.
			lblPasswordAgoValue.Visible = !string.IsNullOrEmpty(Connection.PowerShell.Password);
			txtArguments.Text = Connection.PowerShell.Arguments;
			chkNoExit.Active = Connection.PowerShell.NoExit;
			chkNoLogo.Active = Connection.PowerShell.NoLogo;
			chkNoProfile.Active = Connection.PowerShell.NoProfile;
			txtHost.Text = Connection.PowerShell.Host;
			txtUserName.Text = Connection.PowerShell.UserName;
			txtDomain.Text = Connection.PowerShell.Domain;
			txtPassword.Password = Connection.PowerShell.Password;
			txtWorkingDirectory.Text = Connection.PowerShell.WorkingDirectory;
			chkChangeDefaultWorkingDirectory.Active = !string.IsNullOrEmpty(Connection.PowerShell.WorkingDirectory);
		}

		/// <summary>
		/// Controls the host and credential fields are greyed out when a repository supplies them.
		/// The password is also greyed out when the data source disables shared passwords.
		/// </summary>
		private void SetControlState()
		{
			txtHost.Sensitive = !UseHostRepository;

			txtUserName.Sensitive = !UseCredentialRepository;
			txtDomain.Sensitive = !UseCredentialRepository;
			txtPassword.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;

			// Only the input for the selected script type is shown.
			txtCommand.Visible = CurrentPowerShellType == PowerShellType.PowerShellCommandLine;
			butEditEmbeddedScript.Visible = CurrentPowerShellType == PowerShellType.PowerShellEmbeddedScript;
			txtFilename.Visible = butBrowseFile.Visible = CurrentPowerShellType == PowerShellType.PowerShellScriptFile;
			txtWorkingDirectory.Visible = butBrowseDirectory.Visible = chkChangeDefaultWorkingDirectory.Active;

			bool isVersion70 = cbPowerShellVersion.GetSelectedValue<PowerShellVersion>() == PowerShellVersion.WinPS70;
			var currentPromptMode = cbPromptMode.GetSelectedValue<PowerShellPromptMode>();
			// Example: with Interactive selected, switching the version away from WinPS70 turns
			// the selection into Default, and the list is rebuilt without Interactive.
			if (currentPromptMode == PowerShellPromptMode.Interactive && !isVersion70)
			{
				currentPromptMode = PowerShellPromptMode.Default;
			}
			(cbPromptMode.Model as ListStore)?.Clear();
			// The model is cleared first so the combo holds only one set of entries after it is
			// repopulated.
			cbPromptMode.PopulateLocalized(mode => mode == currentPromptMode, isVersion70 ? null : new[] { PowerShellPromptMode.Interactive });
		}

		private void OnBrowseFileClicked(object sender, EventArgs args)
		{
			// Filters to ps1, psm1 and psd1 files and keeps only the first file returned. An empty
			// result leaves the current text as it is.
			UIService.ShowOpenPanel(new[] { "ps1", "psm1", "psd1" }, false, files =>
			{
				if (files.Length == 0)
				{
					return;
				}
				txtFilename.Text = files[0];
			});
		}

		private void OnEditEmbeddedScriptClicked(object sender, EventArgs args)
		{
			// Does nothing unless the embedded-script type is selected, because the link is hidden
			// otherwise anyway.
			if (cbPowerShellType.GetSelectedValue<PowerShellType>() != PowerShellType.PowerShellEmbeddedScript)
			{
				return;
			}

			var editor = new ScriptEditorWindow
			{
				Monospace = true,
				Language = CodeEditorLanguage.PowerShell,
				Script = embeddedScript
			};

			// The field takes the editor's text once Run returns. The text reaches the connection
			// only through SaveInConnection.
			editor.Run();
			embeddedScript = editor.Script;
			editor.Dispose();
		}

		private void OnBrowseHost(object sender, EventArgs args)
		{
			string host = UIService.SelectHost(Engine);
			// An empty selection keeps the current host.
			if (!string.IsNullOrEmpty(host))
			{
				txtHost.Text = host;
			}
		}

		private void OnBrowseDirectory(object sender, EventArgs args)
		{
			// The folder picker opens at the current directory text, and an empty result changes
			// nothing.
			UIManager.ShowSelectFolder(s =>
			{
				if (string.IsNullOrEmpty(s))
				{
					return;
				}

				txtWorkingDirectory.Text = s;
			}, txtWorkingDirectory.Text);
		}

		/// <summary>
		/// Reruns SetControlState even though no control state shown here depends on this checkbox.
		/// </summary>
		private void OnLoadRDMCmdLetToggled(object sender, EventArgs args)
		{
			SetControlState();
		}

		private void OnPowerShellTypeChanged(object sender, EventArgs args)
		{
			// The type decides which of the command, file or script-link inputs is visible.
			SetControlState();
		}

		private void OnChangeDefaultDirectoryToggled(object sender, EventArgs args)
		{
			// Shows or hides the working-directory entry and its browse button.
			SetControlState();
		}

		private void OnPowerShellVersionChanged(object sender, EventArgs args)
		{
			// A version change can remove or restore the Interactive prompt mode.
			SetControlState();
		}
	}
}
