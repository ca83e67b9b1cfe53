/*
 * Edits the settings of a command-line connection in a macOS settings panel, reading and writing
 * the shared ConnectionModel. DefaultName proposes a connection name from the executable in the
 * model's command line. The two browse buttons open sheet panels that write the chosen file or
 * folder path back into the model. OnBeforeOKClick validates and normalizes the model before the
 * dialog accepts it.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
	[Register("CommandLineConnectionSettingsView")]
	public class CommandLineConnectionSettingsView : BaseView
	{
		public CommandLineConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CommandLineConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
	}

	[Register("CommandLineConnectionSettingsViewController")]
	[EditorForTypeDescriptor(typeof(CommandLineSessionToolConnectionTypeDescriptor))]
	public class CommandLineConnectionSettingsViewController : BaseSettingsViewController
	{
		public CommandLineConnectionSettingsViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CommandLineConnectionSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public CommandLineConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "CommandLineConnectionSettingsView", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// The name comes from the first element of the split command line, with quotes removed and
		/// the folder and extension stripped; for example the element "/usr/bin/ssh" yields "ssh".
		/// </summary>
		public override string DefaultName
		{
			get
			{
				var path = GetFilePathFromUser();

				// An empty or unsplittable command line gives an empty name rather than null.
				if (String.IsNullOrEmpty(path))
				{
					return String.Empty;
				}

				return System.IO.Path.GetFileNameWithoutExtension(path);
			}
		}

		public new CommandLineConnectionSettingsView View => (CommandLineConnectionSettingsView)base.View;

		public override bool OnBeforeOKClick()
		{
			// Connections of any other tool type skip every check here, including the base
			// validation, and are accepted as they are.
			if (ConnectionModel.Connection.Tools.ConnectionType != SessionToolConnectionType.CommandLine)
			{
				return true;
			}

			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// An empty command line is rejected only in Edit mode; other edit modes accept it.
			if (this.ConnectionEditMode == ConnectionEditMode.Edit)
			{
				if (String.IsNullOrEmpty(ConnectionModel.CommandLine))
				{
					Kernel.UIService.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty, false);

					return false;
				}
			}

			// When the default working directory is in use, any path left over from an earlier
			// choice is cleared so that it is not saved.
			if (ConnectionModel.Cmd.UseDefaultWorkingDirectory)
			{
				ConnectionModel.CommandLineWorkingDirectory = String.Empty;
			}

			return true;
		}

		private string GetFilePathFromUser()
		{
			var parameters = FileUtils.SplitExecutableAndParams(ConnectionModel.CommandLine);
			// A null or empty split result returns an empty string instead of indexing into the
			// array.
			if (parameters == null || parameters.Length == 0)
			{
				return String.Empty;
			}

			return StringUtils.RemoveQuotes(parameters[0]);
		}

		[Action("butBrowseClick:")]
		private void OnBrowseClicked(NSObject s)
		{
			var oPanel = new NSOpenPanel
			{
				CanChooseFiles = true,
				ReleasedWhenClosed = true
			};

			// The sheet runs without blocking, and the callback acts only on a response of 1,
			// which is the AppKit OK response. The chosen path replaces the whole command line, so
			// any parameters typed earlier are dropped.
			oPanel.BeginSheet(View.Window, r =>
			{
				if (r == 1)
				{
					ConnectionModel.CommandLine = oPanel.Url.Path;
				}
			});
		}

		[Action("butBrowseWorkingDirectoryClick:")]
		private void OnBrowseWorkingDirectoryClicked(NSObject s)
		{
			var oPanel = new NSOpenPanel
			{
				CanChooseFiles = false,
				CanChooseDirectories = true,
				ReleasedWhenClosed = true
			};

			// This panel allows folders only, and on OK it overwrites the stored working
			// directory.
			oPanel.BeginSheet(View.Window, r =>
			{
				if (r == 1)
				{
					ConnectionModel.CommandLineWorkingDirectory = oPanel.Url.Path;
				}
			});
		}
	}
}
