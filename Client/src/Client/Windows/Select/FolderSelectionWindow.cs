/*
 * Edits a list of folder paths in a dialog. The caller's list is copied into a one-column store;
 * AddPath appends a path chosen in a folder picker, and RemovePath deletes the selected rows. Only
 * Save writes back: it clears the same List object the caller passed and refills it from the
 * store, so Cancel leaves the caller's list as it was.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using Gtk;

namespace Client.Windows.Select
{
    public class FolderSelectionWindow : BaseModalDialog
    {
		[Builder.Object] private Button btnAdd;
		[Builder.Object] private Button btnRemove;
		[Builder.Object] private Button btnOk;
		[Builder.Object] private Button btnCancel;
		[Builder.Object] private Image imgAdd;
		[Builder.Object] private Image imgRemove;
		[Builder.Object] private TreeView tvPathsList;

		public FolderSelectionWindow(List<string> folderList)
			: this(folderList, BuilderHelper.CreateBuilder())
		{
		}

		private FolderSelectionWindow(List<string> folderList, Builder builder)
			: base(builder.GetRawOwnedObject("FolderSelectionWindow"))
		{
			builder.Autoconnect(this);
			this.Translate();

			// Holds the caller's own reference; Save changes it in place rather than returning a
			// new list.
			this.FolderList = folderList;

			this.AddFromList(folderList, this.tvPathsList.Model as ListStore);

			this.imgAdd.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Add, ImagePaletteType.Default);
			this.imgRemove.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Delete, ImagePaletteType.Default);
		}

        public List<string> FolderList {get;}

		//Event handlers
		public void AddPath(object sender, EventArgs args)
		{
			UIManager.ShowSelectFolder(path =>
			{
				// A cancelled or blank choice adds nothing.
				if(string.IsNullOrWhiteSpace(path)) 
					return;

				(this.tvPathsList.Model as ListStore)?.AppendValues(path);
			});
		}

		public void RemovePath(object sender, EventArgs args)
		{
			if (!(this.tvPathsList.Model is ListStore model)) return;

			var paths = this.tvPathsList.Selection.GetSelectedRows();
			// Removes from the last selected path to the first, so a removal does not shift rows
			// still to be removed; e.g. with rows 1 and 3 selected, 3 goes first, then 1.
			for (var i = paths.Length; i > 0; i--)
			{
				model.GetIter(out var iter, paths[i-1]);
				model.Remove(ref iter);
			}
		}

		public void Cancel(object sender, EventArgs args)
		{
			this.Respond(ResponseType.Cancel);
			this.Hide();
		}

		public void Save(object sender, EventArgs args)
		{
			this.FolderList.Clear();

			// Returning false keeps Foreach visiting every row; null or empty values are skipped.
			this.tvPathsList.Model.Foreach((model, _, iter) =>
			{
				var row = ((string) model.GetValue(iter, 0));
				if(!string.IsNullOrEmpty(row))
					this.FolderList.Add(row);
				return false;
			});

			this.Respond(ResponseType.Apply);
			this.Hide();
		}

		// Private methods

		private void AddFromList(List<string> list, ListStore store)
		{
			// Nothing is loaded when the model is not a ListStore.
			if(store == null) return;

			foreach (var path in list)
			{
				store.AppendValues(path);
			}
		}

	}
}
