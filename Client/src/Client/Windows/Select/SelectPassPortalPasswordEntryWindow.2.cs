/*
 * A modal dialog for choosing a password from a PassPortal service. Loading runs as a chain of
 * service calls: request the user, get an authentication token from its key and secret, then fetch
 * the clients and folders to build the client and folder tree. Selecting a row in that tree
 * authenticates again, fetches all passwords and lists only those of the selected client and
 * folder. The search box hides rows through a visibility column read by filterPassword, and never
 * removes them. A failed service step shows its message and stops, and an exception is only
 * logged.
 */
namespace Client.Windows.Select;

using System;
using System.Linq;

using Gtk;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

using Helpers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;

public partial class SelectPassPortalPasswordEntryWindow : BaseModalDialog
{
	/// <summary>
	/// Column indexes of storeFolder rows. Every row stores its client, but a client's own
	/// top-level row stores null in the folder column.
	/// </summary>
	private const int TREE_COLUMN_NAME = 0;
	private const int TREE_COLUMN_IMAGE = 1;
	private const int TREE_COLUMN_CLIENT = 2;
	private const int TREE_COLUMN_FOLDER = 3;

	/// <summary>
	/// Column indexes of storePassword rows. LIST_COLUMN_PASSWORD holds the PassPortalPassword
	/// object and LIST_COLUMN_VISIBLE the search-match flag.
	/// </summary>
	private const int LIST_COLUMN_USERNAME = 0;
	private const int LIST_COLUMN_DESCRIPTION = 1;
	private const int LIST_COLUMN_TYPE = 2;
	private const int LIST_COLUMN_PASSWORD = 3;
	private const int LIST_COLUMN_VISIBLE = 4;

	#region Builder Objects
#pragma warning disable CS0649

	[Builder.ObjectAttribute] private readonly SearchEntry txtSearch;
	[Builder.ObjectAttribute] private readonly TreeView treeFolder;
	[Builder.ObjectAttribute] private readonly TreeStore storeFolder;
	[Builder.ObjectAttribute] private readonly TreeView listPassword;
	[Builder.ObjectAttribute] private readonly TreeModelFilter filterPassword;
	[Builder.ObjectAttribute] private readonly ListStore storePassword;
	[Builder.ObjectAttribute] private readonly Button butRefresh;
	[Builder.ObjectAttribute] private readonly Button butOk;

#pragma warning restore CS0649
	#endregion

	private readonly string url;
	private readonly string username;
	private readonly string password;
	private readonly string passphrase;

	/// <summary>
	/// Kept between refreshes. RefreshPasswords reuses it whenever it is non-null, but
	/// RefreshClients reuses it only when called with fromCache true.
	/// </summary>
	private PassPortalRequestUserResult requestUserResult;
	/// <summary>
	/// The last full password list fetched, reused only when RefreshPasswords is called with
	/// isFiltering true.
	/// </summary>
	private PassPortalPasswordsResult passwordsResult;

	public SelectPassPortalPasswordEntryWindow(string url, string username, string password, string passphrase, PassPortalRequestUserResult requestUserResult) : this(url, username, password, passphrase, requestUserResult, BuilderHelper.CreateBuilder())
	{
	}

	private SelectPassPortalPasswordEntryWindow(string url, string username, string password, string passphrase, PassPortalRequestUserResult requestUserResult, Builder builder) : base(builder.GetRawOwnedObject("SelectPassPortalPasswordEntryWindow"))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);
		
		this.url = url;
		this.username = username;
		this.password = password;
		this.passphrase = passphrase;
		this.requestUserResult = requestUserResult;
		// Rows whose visibility flag is false are hidden from listPassword by the filter model, so
		// a search needs no rebuild of the store.
		this.filterPassword.VisibleColumn = LIST_COLUMN_VISIBLE;
			
		// A non-null result handed in by the caller is reused and saves a RequestUser call; with
		// null the user is requested here.
		this.RefreshClients(this.requestUserResult != null);
	}

	public PassPortalPassword SelectedPassword
	{
		get
		{
			if (!this.listPassword.Selection.GetSelected(out var model, out var iter))
			{
				return null;
			}

			return model.GetValue(iter, LIST_COLUMN_PASSWORD) as PassPortalPassword;
		}
	}

	/// <summary>
	/// Null when nothing is selected and also when a client's top-level row is selected, because
	/// those rows store no folder.
	/// </summary>
	private PassPortalFolder SelectedFolder
	{
		get
		{
			if (!this.treeFolder.Selection.GetSelected(out var model, out var iter))
			{
				return null;
			}

			return model.GetValue(iter, TREE_COLUMN_FOLDER) as PassPortalFolder;
		}
	}

	/// <summary>
	/// Non-null whenever any tree row is selected, since folder rows also carry their client.
	/// </summary>
	private PassPortalClient SelectedClient
	{
		get
		{
			if (!this.treeFolder.Selection.GetSelected(out var model, out var iter))
			{
				return null;
			}

			return model.GetValue(iter, TREE_COLUMN_CLIENT) as PassPortalClient;
		}
	}
	
	/// <summary>
	/// Only the password list is cleared here; tree rows are appended after every check in the
	/// chain succeeds.
	/// </summary>
	private void RefreshClients(bool fromCache = false)
	{
		try 
		{
			this.storePassword.Clear();

			// With fromCache false the user is always requested again. With fromCache true it is
			// requested only when none is cached.
			if (this.requestUserResult == null || !fromCache)
			{
				this.requestUserResult = PassPortalHelper.RequestUser(this.url, this.username, this.password, this.passphrase, string.Empty);
			}

			// A null result is only logged and shows the user no message.
			if (this.requestUserResult == null)
			{
				LogManager.LogDebug("RefreshClients: this.requestUserResult is null.");
				return;
			}

			if (!this.requestUserResult.Response)
			{
				Kernel.UIService.ShowErrorMessage(this.requestUserResult.Message);
				return;
			}

			var authResult = PassPortalHelper.GetAuthenticationToken(this.url, this.requestUserResult.Key, this.requestUserResult.Secret);
			
			if (!authResult.Response)
			{
				Kernel.UIService.ShowErrorMessage(authResult.Message);
				return;
			}
			
			var resultClients = PassPortalHelper.GetClients(this.url, authResult.Token, authResult.UserId);

			if(!resultClients.Response)
			{
				Kernel.UIService.ShowErrorMessage(resultClients.Message);
				return;
			}

			var pmClients = resultClients.Clients;
			
			if(pmClients == null)
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.UnableToFetchTheClients);
				return;
			}

			// An empty client list gets its own message, separate from a null list.
			if (!(pmClients.Any()))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.NoAssignedClientsCouldBeFound);
				return;
			}

			var resultFolder = PassPortalHelper.GetFolders(this.url, authResult.Token);
			
			if ( !resultFolder.Response )
			{
				Kernel.UIService.ShowErrorMessage(resultFolder.Message);
				return;
			}
			
			// Each client becomes a top-level row with a null folder, and AddChildrenNodes then
			// nests its folders beneath it.
			foreach (var pmClient in pmClients)
			{
				var iter = this.storeFolder.AppendValues(pmClient.Name, ImageResources.RibbonFolderSmall.ToPixbuf(), pmClient, null);
				this.AddChildrenNodes(iter, pmClient, resultFolder.Folders);
			}

			this.treeFolder.ExpandAll();
		}
		catch (Exception ex)
		{
			// The exception is logged without a dialog, and any rows already appended stay in the
			// tree.
			LogManager.LogSilentError(ex);
		}
	}
	
	/// <summary>
	/// With isFiltering true and a cached list, no service call is made. Otherwise the chain
	/// re-authenticates and fetches every password, and the filtering by client and folder happens
	/// locally.
	/// </summary>
	private void RefreshPasswords(bool isFiltering = false)
	{
		try
		{
			this.storePassword.Clear();

			PassPortalPasswordsResult result = null;
			if (isFiltering && this.passwordsResult != null)
			{
				result = this.passwordsResult;
			}
			else
			{
				if (this.requestUserResult == null)
				{
					this.requestUserResult = PassPortalHelper.RequestUser(this.url, this.username, this.password, this.passphrase, string.Empty);
				}

				if (this.requestUserResult == null)
				{
					LogManager.LogDebug("RefreshPasswords: this.requestUserResult is null.");
					return;
				}

				if (!this.requestUserResult.Response)
				{
					Kernel.UIService.ShowErrorMessage(this.requestUserResult.Message);
					return;
				}

				var authResult = PassPortalHelper.GetAuthenticationToken(this.url, this.requestUserResult.Key, this.requestUserResult.Secret);

				if (!authResult.Response)
				{
					Kernel.UIService.ShowErrorMessage(authResult.Message);
					return;
				}

				// This check runs after authentication, so with no tree selection a token is still
				// requested but nothing is listed.
				if (this.SelectedClient == null)
				{
					return;
				}
				
				result = PassPortalHelper.GetAllPasswords(this.url, authResult.Token);
				this.passwordsResult = result;
			}

			if (!result.Response)
			{
				Kernel.UIService.ShowErrorMessage(result.Message);
				return;
			}

			// When a client's own row is selected SelectedFolder is null, so passwords are matched
			// against the folder id "0".
			var folderId = this.SelectedFolder?.Id ?? "0";
			
			foreach (var pass in result.Passwords.Where(p => p.ClientId == this.SelectedClient?.Id && p.FolderID == folderId).ToArray())
			{
				// The visibility flag is computed when the row is added, so a search typed before
				// the refresh still applies. A null Description or Username matches as empty.
				this.storePassword.AppendValues(pass.Username, pass.Description, pass.CredentialName, pass, Daldevel.Utils.StringUtils.NullToEmpty(pass.Description).ToUpper().Contains(this.txtSearch.Text.ToUpper()) || Daldevel.Utils.StringUtils.NullToEmpty(pass.Username).ToUpper().Contains(this.txtSearch.Text.ToUpper()));
			}
		}
		catch (Exception ex)
		{
			LogManager.LogSilentError(ex);
		}
	}

    /// <summary>
    /// Builds the folder subtree recursively. Under a client row (null folder) it takes that
    /// client's folders with an empty ParentId. Under a folder row it takes that client's folders
    /// whose ParentId equals the folder's Id. Each match is appended and then expanded the same
    /// way.
    /// </summary>
    private void AddChildrenNodes(TreeIter iter, PassPortalClient client, PassPortalFolder[] folders)
    {
	    List<PassPortalFolder> filteredFolders;
	    if (this.storeFolder.GetValue(iter, TREE_COLUMN_FOLDER) == null)
	    {
		    filteredFolders = folders.Where(f => string.IsNullOrEmpty(f.ParentId) && f.ClientId == client.Id).ToList();
	    }
	    else
	    {
		    filteredFolders = folders.Where(f => f.ParentId == (this.storeFolder.GetValue(iter, TREE_COLUMN_FOLDER) as PassPortalFolder)?.Id && f.ClientId == client.Id).ToList();
	    }
	    
	    foreach (var folder in filteredFolders)
	    {
		    var newIter = this.storeFolder.AppendValues(iter, folder.Name, ImageResources.RibbonFolderSmall.ToPixbuf(), client, folder);
		    this.AddChildrenNodes(newIter, client, folders);
	    }
    }

	#region Events
	private void OnRefresh(object sender, EventArgs args)
	{
		this.RefreshPasswords();
	}

	/// <summary>
	/// Recomputes the flag in place for every row. The match ignores case by upper-casing both
	/// sides, and an empty search text marks every row visible because Contains of "" is true.
	/// </summary>
	private void OnSearchChange(object sender, EventArgs args)
	{
		if (!this.storePassword.GetIterFirst(out var iter))
		{
			return;
		}

		do
		{
			var prop_0 = (string) this.storePassword.GetValue(iter, LIST_COLUMN_USERNAME);
			var prop_1 = (string) this.storePassword.GetValue(iter, LIST_COLUMN_DESCRIPTION);

			this.storePassword.SetValue(iter, LIST_COLUMN_VISIBLE, Daldevel.Utils.StringUtils.NullToEmpty(prop_0).ToUpper().Contains(this.txtSearch.Text.ToUpper()) || Daldevel.Utils.StringUtils.NullToEmpty(prop_1).ToUpper().Contains(this.txtSearch.Text.ToUpper()));
		} while (this.storePassword.IterNext(ref iter));
	}

	private void OnFolderSelectionChange(object sender, EventArgs args)
	{
		this.RefreshPasswords();
	}

	/// <summary>
	/// OK is enabled only while a password row is selected.
	/// </summary>
	private void OnEntrySelectionChange(object sender, EventArgs args)
	{
		this.butOk.Sensitive = this.SelectedPassword != null;
	}

	/// <summary>
	/// Row activation goes through the OK button only when it is enabled, so it takes the same path
	/// as a click.
	/// </summary>
	private new void OnSelect(object sender, RowActivatedArgs args)
	{
		if (this.butOk.Sensitive)
		{
			this.butOk.Click();
		}
	}
	#endregion
}
