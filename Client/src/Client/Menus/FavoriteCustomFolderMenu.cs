/*
 * Builds a context menu for a favorites custom folder from a Gtk builder definition and keeps its
 * rename and delete items in step with the current engine and connection source. The constructor
 * binds the item fields, translates the menu, sets the source, and then wraps each item in an
 * ActionButton with its action state. SetSource relabels the items for group or non-group sources.
 * RefreshAll asks each button to update itself from fresh control states, at most once every 250
 * ms per source.
 */
using System;
using System.Collections.Generic;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using ActionButton = Client.Views.Controls.ActionButton;

namespace Client.Menus
{
    public class FavoriteCustomFolderMenu : Menu,IActionButtonDisplay
    {
        [Builder.Object] private readonly MenuItem mnuRenameConnection;
        [Builder.Object] private readonly MenuItem mnuDeleteConnection;

        public FavoriteCustomFolderMenu(ConnectionEngine engine, IConnectionSource source) : this(engine, source, BuilderHelper.CreateBuilder())
        {
        }

        public List<ActionButton> ActionButtons { get; } = new List<ActionButton>();

        /// <summary>
        /// Autoconnect must run before SetSource, because SourceChanged writes labels on the two
        /// item fields that Autoconnect fills.
        /// </summary>
        private FavoriteCustomFolderMenu(ConnectionEngine engine, IConnectionSource source, Builder builder) : base(builder.GetRawOwnedObject(nameof(FavoriteCustomFolderMenu)))
        {
            builder.Autoconnect(this);

            this.Translate();

            Engine = engine;

            // The source is set before the buttons are built so that each ActionButton receives
            // the new Source rather than null.
            SetSource(engine, source);

            ActionButtons.Add(new ActionButton(mnuRenameConnection,true, Source) { ActionState = ActionStateManager.RenameFavoriteCustomFolderState });
            ActionButtons.Add(new ActionButton(mnuDeleteConnection,true, Source) { ActionState = ActionStateManager.DeleteFavoriteCustomFolderState });
        }

        public ConnectionEngine Engine { get; set; }

        public IConnectionSource Source { get; private set; }

        private bool IsNotLimitedMode => !RegistrationManager.IsLimitedMode(Engine);

        /// <summary>
        /// This is false whenever registration is not ready; otherwise it needs the engine ready or
        /// offline, plus either a real repository or a current private connection manager.
        /// </summary>
        private bool IsReadyOrOffline
        {
            get
            {
                if (!RegistrationService.IsReady(Engine))
                    return false;

                return Engine.IsReadyOrOffline && (!Engine.IsNoneRepository || PrivateConnectionManager.IsCurrent);
            }
        }

        public void SetSource(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            // Clearing the timestamp lets a new source refresh at once. For example, after a
            // refresh at 0 ms and a source change at 100 ms, a RefreshAll at 150 ms still runs.
            if (Source != source)
                lastRefresh = default;

            Engine = engine;
            Source = source;
            SourceChanged();
        }

        private DateTime? lastRefresh;
        public void RefreshAll()
        {
            // Throttle example: with a last refresh at t, a call at t+200 ms returns early, while
            // one at t+300 ms proceeds.
            if (lastRefresh.HasValue && DateTime.Now - lastRefresh <= TimeSpan.FromMilliseconds(250)) // 0.25 sec
                return;

            lastRefresh = DateTime.Now;

            RefreshActionButtons(new ConnectionControlStates(Engine, Source));

            this.SetSeparatorStates();
        }

        public void RefreshActionButtons(ConnectionControlStates states)
        {
            var unfiltered = this.IsReadyOrOffline && IsNotLimitedMode && !Engine.IsVaultLocked;
            // Each button works out its own enabled and visible state from Source and the shared
            // states snapshot.
            ActionButtons.ForEach(button => button.SetControlState(Source, states));
        }

        private void SourceChanged()
        {
            if (Source.CurrentGroupConnection != null)
            {
                // Only the group variant of the delete label gets the trailing ellipsis.
                mnuDeleteConnection.Label = UIResources.mnuDeleteConnection_Group +"...";
                mnuRenameConnection.Label = UIResources.mnuRenameConnection_Group;
            }
            else
            {
                mnuDeleteConnection.Label = UIResources.lblDelete;
                mnuRenameConnection.Label = UIResources.lblRename;
            }
        }
    }
}
