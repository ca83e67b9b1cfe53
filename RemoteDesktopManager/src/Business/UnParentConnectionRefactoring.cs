/*
 * Refactoring action that detaches the selected sub-connections from their parent after the user
 * confirms. IsVisible decides whether the action is offered and records in isLegacyMode which
 * parent model the selection uses. DoExecute later reads that flag to pick a path. So the mode is
 * only correct when IsVisible has run for the same selection before DoExecute. Both paths call
 * ActionManager.UnParentSubConnections and mark the returned connections as edited. They differ in
 * which connections they mark for selection.
 */
using System;
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class UnParentConnectionRefactoring : RefactoringAction
    {

        public UnParentConnectionRefactoring()
        {
            this.Name = "UnParentConnection";
            this.Category = BatchActionCategory.Default;
            this.LargeImage = ImageResources.GetSvgLargeImage(SvgNames.RefactorUnParent, ImagePaletteType.Default, ImageEffect.Default);
            this.SmallImage = ImageResources.GetSvgSmallImage(SvgNames.RefactorUnParent, ImagePaletteType.Default, ImageEffect.Default);
            this.Text = UIResources.lblUnParentConnection;
            this.TextRibbon = UIResources.lblUnParent;
        }

        /// <summary>
        /// Written only by IsVisible and read by DoExecute. It stays false, which selects the
        /// non-legacy path, if IsVisible never ran.
        /// </summary>
        private bool isLegacyMode;

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected)
                return false;

            // When both conditions hold, the next line picks the legacy mode.
            if (!states.IsAllChildrenLegacy && !states.IsAllSubConnections)
                return false;


            this.isLegacyMode = states.IsAllChildrenLegacy;

            var engine = EngineCurrencyManager.EngineOrDefault(states.Connection);
            // Even for a valid selection, the action is offered only to an admin or vault owner,
            // or for a private engine.
            return engine.IsAdminOrVaultOwner || engine.IsPrivate;
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            // Reset runs first, before any early return, so marks from an earlier run do not carry
            // over.
            this.Reset();

            if (connections == null)
                return false;

            if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouReallyWantToUnParentTheSelectedEntries))
                return false;

            if (isLegacyMode)
                return UnParentLegacy(connections);
            else
                return UnParent(connections);
        }

        private List<Guid> GetParentIDsLegacy(IEnumerable<Connection> connections)
        {
            var parentIDs = new List<Guid>();

            foreach (var connection in connections)
            {
                // Connections without a legacy parent are skipped. The Contains check keeps each
                // parent ID once, in order of first appearance.
                if (connection.ParentLegacy != null && !parentIDs.Contains(connection.ParentLegacy.ID))
                    parentIDs.Add(connection.ParentLegacy.ID);
            }

            return parentIDs;
        }


        private bool UnParent(Connection[] connections)
        {
            var result = ActionManager.UnParentSubConnections(null, connections);
            // A null or empty result counts as failure, and nothing is marked.
            if (ArrayUtils.IsNullOrEmpty(result))
                return false;

            this.MarkAsEdited(result);
            this.MarkAsToSelect(result);

            return true;
        }

        private bool UnParentLegacy(Connection[] connections)
        {
            // Parent IDs are collected from the connections as passed in, before the unparent call
            // runs.
            var parentIDs = GetParentIDsLegacy(connections);

            var result = ActionManager.UnParentSubConnections(null, connections);
            
            // Unlike UnParent, only a null result is treated as failure, so an empty array still
            // goes on to be marked.
            if (result == null)
                return false;

            // All of the result is marked as edited, but selection uses only what
            // ExcludeConnections keeps after checking against the collected parent IDs.
            var toSelect = ExcludeConnections(parentIDs, result);
            
            this.MarkAsEdited(result);
            this.MarkAsToSelect(toSelect);

            return true;
        }
    }
}
