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
