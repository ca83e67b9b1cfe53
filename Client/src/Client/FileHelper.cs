using System.Collections.Generic;
using System.Linq;
using AppKit;
using Core;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client
{
	/// <summary>
	/// The Finder's file actions for the macOS front end.
	/// </summary>
	public static class FileHelper
	{
		/// <summary>
		/// The pasteboard type of plain text (NSPasteboardTypeString), under which paths and keys are copied.
		/// </summary>
		public const string StringPasteboardType = "public.utf8-plain-text";

		/// <summary>
		/// Opens a Finder window with the file selected.
		/// </summary>
		public static bool RevealInFinder(string path)
		{
			return !string.IsNullOrEmpty(path) && NSWorkspace.SharedWorkspace.SelectFile(path, string.Empty);
		}

		/// <summary>
		/// Moves the files to the Trash; the files that could not be moved are reported in one
		/// message over the window.
		/// </summary>
		public static bool MoveToTrash(IEnumerable<string> files, IWindow window)
		{
			var failed = new List<string>();
			foreach (var file in files?.Where(f => !string.IsNullOrEmpty(f)) ?? Enumerable.Empty<string>())
			{
				if (!NSFileManager.DefaultManager.TrashItem(NSUrl.FromFilename(file), out _, out var error) || error != null)
				{
					failed.Add(file);
				}
			}

			if (failed.Count > 0)
			{
				DialogHelper.ShowErrorMessage(string.Join("\n", failed), null, NSAlertStyle.Critical, window?.ToNSWindow());
			}

			return failed.Count == 0;
		}

		/// <summary>
		/// Creates a new folder in the parent folder under the first free untitled name (the name,
		/// then the name and 2, 3, ...) and returns its path; null, with the error shown over the window,
		/// when it can't be created.
		/// </summary>
		public static string CreateNewFolder(string parentPath, IWindow window)
		{
			string name = Daldevel.RemoteDesktopManager.Properties.UIResources.lblUntitledFolder;
			string path = System.IO.Path.Combine(parentPath, name);
			for (int i = 2; System.IO.Directory.Exists(path) || System.IO.File.Exists(path); i++)
			{
				path = System.IO.Path.Combine(parentPath, name + " " + i);
			}

			try
			{
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
			catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException)
			{
				DialogHelper.ShowErrorMessage(ex.Message, null, NSAlertStyle.Critical, window?.ToNSWindow());
				return null;
			}
		}

		/// <summary>
		/// Opens the Finder's information window of the file or folder.
		/// </summary>
		public static void GetInfo(string path)
		{
			var script = new NSAppleScript("tell application \"Finder\"\nactivate\nopen information window of (POSIX file \"" + Daldevel.Utils.StringUtils.Escape(path) + "\" as alias)\nend tell");
			script.ExecuteAndReturnError(out _);
		}

		/// <summary>
		/// Puts the paths on the general pasteboard under the given type, one per line, in place of
		/// what it held.
		/// </summary>
		public static void CopyPaths(string[] paths, string pasteboardType)
		{
			var pasteboard = NSPasteboard.GeneralPasteboard;
			pasteboard.DeclareTypes(new[] { pasteboardType }, null);
			pasteboard.SetStringForType(string.Join("\n", paths ?? new string[0]), pasteboardType);
		}

		/// <summary>
		/// The paths CopyPaths put on the general pasteboard under the type; empty when it holds none.
		/// </summary>
		public static string[] GetPathsFromPasteboard(string pasteboardType)
		{
			var text = NSPasteboard.GeneralPasteboard.GetStringForType(pasteboardType);
			return string.IsNullOrEmpty(text) ? new string[0] : text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// How many of the paths have a file or folder of the same name in the destination folder.
		/// </summary>
		public static int GetNumberOfConflicts(string destinationPath, string[] paths)
		{
			return paths.Count(path => System.IO.File.Exists(System.IO.Path.Combine(destinationPath, System.IO.Path.GetFileName(path.TrimEnd('/'))))
				|| System.IO.Directory.Exists(System.IO.Path.Combine(destinationPath, System.IO.Path.GetFileName(path.TrimEnd('/')))));
		}

		/// <summary>
		/// Empties the general pasteboard when it holds paths under the type.
		/// </summary>
		public static void ClearPathsFromPasteboard(string pasteboardType)
		{
			if (NSPasteboard.GeneralPasteboard.GetDataForType(pasteboardType) != null)
			{
				NSPasteboard.GeneralPasteboard.ClearContents();
			}
		}
	}
}
