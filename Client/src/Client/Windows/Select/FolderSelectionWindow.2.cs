/*
 * Edits a list of folder paths in a one-column list, seeded from the caller's list. Add opens a
 * folder picker and appends the chosen path. Remove deletes the selected rows. Save rewrites the
 * caller's list from the rows and responds Apply. Cancel leaves the list untouched, because the
 * list is only written in Save.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;
using System;
using System.Collections.Generic;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
	public class FolderSelectionWindow : BaseModalDialog
	{
		public FolderSelectionWindow(List<string> folderList) : this(folderList, BuilderHelper.CreateBuilder())
		{
		}

		[Builder.Object]
		private Button btnAdd;
		[Builder.Object]
		private Button btnRemove;
		[Builder.Object]
		private Button btnOk;
		[Builder.Object]
		private Button btnCancel;
		[Builder.Object]
		private Gtk.Image imgAdd;
		[Builder.Object]
		private Gtk.Image imgRemove;
		[Builder.Object]
		private TreeView tvPathsList;


		private FolderSelectionWindow(List<string> folderList, Builder builder) : base(builder.GetRawOwnedObject("FolderSelectionWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			// FolderList is the caller's own list, so the clear-and-refill in Save is how the
			// edits reach the caller.
			FolderList = folderList;

			AddFromList(folderList, tvPathsList.Model as ListStore);

			imgAdd.Pixbuf = (Pixbuf)ImageResources.RibbonAddSmall;
			imgRemove.Pixbuf = (Pixbuf)ImageResources.RibbonDeleteSmall;
		}

		public List<string> FolderList { get; }

		public void AddPath(object sender, EventArgs args)
		{
			UIManager.ShowSelectFolder(folder =>
			{
				// A cancelled or blank pick adds no row.
				if (string.IsNullOrWhiteSpace(folder))
				{
					return;
				}

				(tvPathsList.Model as ListStore)?.AppendValues(folder);
			}, null);
		}

		public void RemovePath(object sender, EventArgs args)
		{
			if (!(tvPathsList.Model is ListStore model))
			{
				return;
			}

			TreePath[] selectedRows = tvPathsList.Selection.GetSelectedRows();

			// Rows are removed from last to first so that each removal does not shift the paths of
			// rows still waiting to be removed.
			for (int i = selectedRows.Length; i > 0; i--)
			{
				model.GetIter(out var iter, selectedRows[i - 1]);
				model.Remove(ref iter);
			}
		}

		public void Cancel(object sender, EventArgs args)
		{
			Respond(ResponseType.Cancel);
			Hide();
		}

		public void Save(object sender, EventArgs args)
		{
			// The list is emptied first so it ends up matching the rows, in order, with empty
			// entries skipped.
			FolderList.Clear();

			tvPathsList.Model.Foreach((model, path, iter) =>
			{
				string s = (string)model.GetValue(iter, 0);

				if (!string.IsNullOrEmpty(s))
				{
					FolderList.Add(s);
				}

				// Returning false tells Foreach to keep walking to the next row.
				return false;
			});

			Respond(ResponseType.Apply);
			Hide();
		}

		void AddFromList(List<string> list, ListStore store)
		{
			if (store == null)
			{
				return;
			}

			foreach (string item in list)
			{
				store.AppendValues(item);
			}
		}
	}
}
