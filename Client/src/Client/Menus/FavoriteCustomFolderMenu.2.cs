/*
 * Context menu that offers rename and delete for a favorite custom folder through two action
 * buttons driven by ActionStateManager states. SetSource relabels the items with group or plain
 * wording, and a different source clears the refresh timestamp. RefreshAll skips calls within 250
 * ms of the previous refresh.
 */
using Client.Helpers;

using System;
using System.Collections.Generic;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;

namespace Client.Menus;

public class FavoriteCustomFolderMenu : Menu, IActionButtonDisplay
{
    /// <summary>
    /// Null means no refresh has run since construction or since the source changed, which forces
    /// the next RefreshAll to run.
    /// </summary>
    private DateTime? lastRefresh;

    [Builder.Object] private readonly MenuItem mnuDeleteConnection;
    [Builder.Object] private readonly MenuItem mnuRenameConnection;

    public FavoriteCustomFolderMenu(IConnectionSource source) : this(source, BuilderHelper.CreateBuilder())
    {}

    public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

    private FavoriteCustomFolderMenu(IConnectionSource source, Builder builder) : base(builder.GetRawOwnedObject(nameof(FavoriteCustomFolderMenu)))
	{
		builder.Autoconnect(this);
		
		BuilderHelper.Translate(this);

		this.SetSource(source);

		ActionButtons.Add(new ActionButton(this.mnuRenameConnection, true, this.Source) { ActionState = ActionStateManager.RenameFavoriteCustomFolderState });
		ActionButtons.Add(new ActionButton(this.mnuDeleteConnection, true, this.Source) { ActionState = ActionStateManager.DeleteFavoriteCustomFolderState });
	}

	public IConnectionSource Source { get; private set; }
    
    private bool IsNotLimitedMode => !RegistrationManager.IsLimitedMode();

    /// <summary>
    /// True only when registration is ready, the connection manager is ready or offline, and either
    /// a repository other than the none repository or the private connection manager is current.
    /// </summary>
    private bool IsReadyOrOffline => RegistrationService.IsReady() && ConnectionManager.IsReadyOrOffline() && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

    private void SourceChanged()
    {
        if (Source.CurrentGroupConnection != null)
        {
	        this.mnuDeleteConnection.Label = UIResources.mnuDeleteConnection_Group + "...";
	        this.mnuRenameConnection.Label = UIResources.mnuRenameConnection_Group;
        }
		else
        {
	        this.mnuDeleteConnection.Label = UIResources.lblDelete;
	        this.mnuRenameConnection.Label = UIResources.lblRename;
		}
		
    }

    /// <summary>
    /// Set the menu using a specified <see cref="IConnectionSource"/>
    /// </summary>
    /// <param name="source">The <see cref="IConnectionSource"/> to use when using the menu</param>
    public void SetSource(IConnectionSource source)
    {
        // Passing the same source keeps the timestamp; the labels are recomputed either way.
        if (this.Source != source)
        {
            this.lastRefresh = null;
        }

        this.Source = source;
        this.SourceChanged();
    }
    
    /// <summary>
    /// Refresh the <see cref="ActionButton"/> and menu separators
    /// </summary>
    public void RefreshAll()
    {
        // A fast refresh is already done previously
        if (this.lastRefresh.HasValue && DateTime.Now - this.lastRefresh <= TimeSpan.FromMilliseconds(250))
        {
	        return;
        }
        
        // Example: a refresh at 0 ms blocks calls at 100 ms and at exactly 250 ms, because the
        // comparison is inclusive; a call at 300 ms refreshes and restarts the window.
        this.lastRefresh = DateTime.Now;
        this.RefreshActionButtons();
        
		WidgetUtils.SetSeparatorStates(this);
    }
    
    public void RefreshActionButtons()
    {
        bool editEnabled = this.IsReadyOrOffline && this.IsNotLimitedMode && !RepositoryManager.IsLocked;

        // The states are built once from the current Source and shared by every button.
        ConnectionControlStates states = new ConnectionControlStates(this.Source, null);

        this.ActionButtons.ForEach(button => button.SetControlState(this.Source, states));
    }
}
