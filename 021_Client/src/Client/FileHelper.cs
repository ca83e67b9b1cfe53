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
	}
}
