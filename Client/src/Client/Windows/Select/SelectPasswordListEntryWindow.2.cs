/*
 * A modal dialog for choosing one item from a password list for a connection. The items are sorted
 * by the credential's priority when a credential is given. The header shows the owning
 * connection's image, expanded name and main group. The search text filters the rows across host,
 * user, name and description, and OK stores the selected item in CurrentItem.
 */
namespace Client.Windows.Select;

using System;

using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

using Helpers;

public partial class SelectPasswordListEntryWindow : BaseModalDialog
{
	/// <summary>
	/// The item object sits after the six display columns: name, host, user, domain, description
	/// and expiration.
	/// </summary>
	private const int MODEL_COLUMN_ITEM = 6;

	#region Builder Objects
#pragma warning disable CS0649

	[Builder.ObjectAttribute] private readonly Button butOk;
	[Builder.ObjectAttribute] private readonly Button butRefresh;
	[Builder.ObjectAttribute] private readonly Image imgConnection;
	[Builder.ObjectAttribute] private readonly Label lblGroup;
	[Builder.ObjectAttribute] private readonly Label lblName;
	[Builder.ObjectAttribute] private readonly TreeView treeView;
	[Builder.ObjectAttribute] private readonly SearchEntry txtSearch;

#pragma warning restore CS0649
	#endregion

	private readonly PasswordListItem[] entries;

	public SelectPasswordListEntryWindow(PasswordListItem[] passwords, Connection owner, Connection credential) : this(passwords, owner, credential, BuilderHelper.CreateBuilder())
	{
	}

	private SelectPasswordListEntryWindow(PasswordListItem[] passwords, Connection owner, Connection credential, Builder builder) : base(builder.GetRawOwnedObject("SelectPasswordListEntryWindow"))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);
		
		// Sorting happens only when a credential is given; otherwise the array keeps the order it
		// was passed in.
		this.entries = credential != null ? PasswordListHelper.SortPasswordListItems(passwords, credential.Credentials.PasswordListSortPriority) : passwords;
		this.imgConnection.Pixbuf = owner.GetLargeImage();
		this.lblName.Text = owner.GetNameExpanded();
		this.lblGroup.Text = owner.GroupMain;

		this.RefreshTree();
	}

	public PasswordListItem CurrentItem
	{
		get;
		private set;
	}

	private PasswordListItem SelectedItem
	{
		get
		{
			if (!this.treeView.Selection.GetSelected(out var model, out var iter))
			{
				return null;
			}

			return model.GetValue(iter, MODEL_COLUMN_ITEM) as PasswordListItem;
		}
	}
	
	/// <summary>
	/// Rebuilds the rows from the in-memory entries, so Refresh and search both just re-run this
	/// method and reload nothing. It does nothing if the view's model is not a ListStore.
	/// </summary>
	private void RefreshTree()
	{
		if (!(this.treeView.Model is ListStore model))
		{
			return;
		}

		model.Clear();

		if (this.entries == null)
		{
			return;
		}

		var filter = this.txtSearch.Text;

		foreach (var entry in this.entries)
		{
			// An entry is skipped only when none of the four fields contains the text, ignoring
			// case under the current culture. An empty search keeps every entry.
			if (!(entry.Host.Contains(filter, StringComparison.CurrentCultureIgnoreCase)) && !(entry.User.Contains(filter, StringComparison.CurrentCultureIgnoreCase)) && !(entry.Name.Contains(filter, StringComparison.CurrentCultureIgnoreCase)) && !(entry.Description.Contains(filter, StringComparison.CurrentCultureIgnoreCase)))
			{
				continue;
			}

			model.AppendValues(entry.Name, entry.Host, entry.User, entry.Domain, entry.Description, entry.ExpirationDateTimeString, entry);
		}
	}

	#region Events
	/// <summary>
	/// CurrentItem is set before Respond, so a caller that reads it after the response sees the
	/// selection.
	/// </summary>
	private void OnOk(object sender, EventArgs args)
	{
		this.CurrentItem = this.SelectedItem;
		this.Respond(ResponseType.Ok);
		this.Hide();
	}

	private void OnRefresh(object sender, EventArgs args)
	{
		this.RefreshTree();
	}

	private void OnSearchChange(object sender, EventArgs args)
	{
		this.RefreshTree();
	}

	private void OnSelectionChange(object sender, EventArgs args)
	{
		this.butOk.Sensitive = this.SelectedItem != null;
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
