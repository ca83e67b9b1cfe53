/*
 * A modal dialog for choosing an entry from a Password Safe database. It reads the entries through
 * PasswordSafeReader and builds a tree under a root row named after the database file. Entries are
 * nested under folder rows made from their backslash-separated directory paths, and the search
 * matches only the entry name. The selected entry's UUID and name are exposed to the caller, while
 * the root and folder rows store no UUID.
 */
namespace Client.Windows.Select;

using System;
using System.Collections.Generic;
using System.IO;

using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

using Helpers;

public partial class SelectPasswordSafeEntryWindow : BaseModalDialog
{
	private const int MODEL_COLUMN_NAME = 0;
	private const int MODEL_COLUMN_IMAGE = 1;
	private const int MODEL_COLUMN_UUID = 2;

	#region Builder Objects
#pragma warning disable CS0649

	[Builder.ObjectAttribute] private readonly SearchEntry txtSearch;
	[Builder.ObjectAttribute] private readonly TreeView treePasswordSafe;
	[Builder.ObjectAttribute] private readonly TreeStore storePasswordSafe;
	[Builder.ObjectAttribute] private readonly Button butOk;
	[Builder.ObjectAttribute] private readonly Button butRefresh;

#pragma warning restore CS0649
	#endregion

	private readonly string database;
	/// <summary>
	/// Key is the entry's UUID and Value is its path, which FileManager splits into a directory and
	/// a name.
	/// </summary>
	private KeyValuePair<string, string>[] itemKeyValuePairs;

	public SelectPasswordSafeEntryWindow(string database) : this(database, BuilderHelper.CreateBuilder())
	{
	}

	private SelectPasswordSafeEntryWindow(string database, Builder builder) : base(builder.GetRawOwnedObject("SelectPasswordSafeEntryWindow"))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);
		
		this.database = database;
		// The Refresh button's click handler reads the database, so the first tree is filled
		// through this click.
		this.butRefresh.Click();
	}

	public PasswordSafeReader PasswordSafeReader
	{
		get;
		private set;
	}

	/// <summary>
	/// Empty when nothing is selected. Root and folder rows hold null here, which is why
	/// OnSelectionChange tests with IsNullOrEmpty.
	/// </summary>
	public string PasswordSafeUuid
	{
		get
		{
			if (!this.treePasswordSafe.Selection.GetSelected(out var model, out var iter))
			{
				return string.Empty;
			}

			return (string) model.GetValue(iter, MODEL_COLUMN_UUID);
		}
	}

	public string PasswordSafeName
	{
		get
		{
			if (!this.treePasswordSafe.Selection.GetSelected(out var model, out var iter))
			{
				return string.Empty;
			}

			return (string) model.GetValue(iter, MODEL_COLUMN_NAME);
		}
	}

	private void RefreshTree()
	{
		this.storePasswordSafe.Clear();

		// The root row is added even when there are no entries or nothing matches the search.
		var rootNode = this.storePasswordSafe.AppendValues(Path.GetFileNameWithoutExtension(this.database), ImageResources.GroupFolderSmall.ToPixbuf(), null);

		if (this.itemKeyValuePairs == null || this.itemKeyValuePairs.Length == 0)
		{
			return;
		}

		foreach (var item in this.itemKeyValuePairs)
		{
			var name = FileManager.GetFileName(item.Value);
			var directory = FileManager.GetDirectoryName(item.Value);
			var uuid = item.Key;

			// Folders are created only for entries that match, so a search leaves no empty folders
			// behind.
			if (!name.ToUpper().Contains(this.txtSearch.Text.ToUpper()))
			{
				continue;
			}

			this.storePasswordSafe.AppendValues(this.GetEntryNode(directory, rootNode), name, ImageResources.RibbonCredentialsSmall.ToPixbuf(), uuid);
		}

		this.treePasswordSafe.ExpandAll();
	}

	/// <summary>
	/// Walks down from the root one path segment at a time, reusing a child row with the same name
	/// or appending a new folder row. For example, "A\B" gives root, then A, then B. An empty
	/// directory returns the root itself.
	/// </summary>
	private TreeIter GetEntryNode(string directory, TreeIter rootNode)
	{
		var directories = new Queue<string>(directory.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries));
		var currentNode = rootNode;

		foreach (var d in directories)
		{
			if (!this.storePasswordSafe.IterHasChild(currentNode))
			{
				currentNode = this.storePasswordSafe.AppendValues(currentNode, d, ImageResources.GroupFolderSmall.ToPixbuf(), null);
			}
			else
			{
				this.storePasswordSafe.IterChildren(out var childNode, currentNode);
				bool found;

				do
				{
					// The name column is compared exactly and case-sensitively.
					found = (this.storePasswordSafe.GetValue(childNode, 0)?.ToString() ?? string.Empty).Equals(d);
				}
				while (!found && this.storePasswordSafe.IterNext(ref childNode));

				if (found)
				{
					currentNode = childNode;
				}
				else
				{
					currentNode = this.storePasswordSafe.AppendValues(currentNode, d, ImageResources.GroupFolderSmall.ToPixbuf(), null);
				}
			}
		}

		return currentNode;
	}

	#region Events
	/// <summary>
	/// Each refresh creates a new reader, and the exposed PasswordSafeReader is the one that
	/// produced the listed entries.
	/// </summary>
	private void OnRefresh(object sender, EventArgs args)
	{
		this.PasswordSafeReader = new PasswordSafeReader(this.database);
		this.itemKeyValuePairs = this.PasswordSafeReader.GetEntries();
		this.RefreshTree();
	}

	private void OnSearchChange(object sender, EventArgs args)
	{
		this.RefreshTree();
	}

	private void OnSelectionChange(object sender, EventArgs args)
	{
		this.butOk.Sensitive = !string.IsNullOrEmpty(this.PasswordSafeUuid);
	}

	private new void OnSelect(object sender, RowActivatedArgs args)
	{
		if (this.butOk.Sensitive)
		{
			this.butOk.Click();
		}
	}
	#endregion
}
