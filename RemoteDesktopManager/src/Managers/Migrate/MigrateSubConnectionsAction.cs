/*
 * Flattens connections kept as legacy nested children into standalone connections that point to
 * their parent by ID. CreateConnectionsFromSubConnections walks the tree depth first and clones
 * each child. It gives the clone a fresh ID on collision and copies repository, privacy, sharing
 * and group from the parent, then empties the parent's children. Templates that still carry
 * children are first turned into template groups, and MigrateTemplate flattens the group members'
 * children into the group itself. Migrate passes each produced connection to the engine's
 * SaveConnection, using a do-nothing engine when given null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateSubConnectionsAction : MigrateConnectionAction
    {
        /// <summary>
        /// Reports every ID as free and ignores saves. With this engine, only duplicates within one
        /// batch get new IDs.
        /// </summary>
        private sealed class MyDummyEngine : IConnectionEngine
        {
            public bool ConnectionIDExists(Guid id)
            {
                return false;
            }

            public void SaveConnection(Connection connection, Connection original)
            {
            }
        }

        private static IConnectionEngine NullEngine { get; } = new MyDummyEngine();

        public static Connection[] CreateConnectionsFromSubConnections(IConnectionEngine engine, Connection connection)
        {
            if (connection == null)
            {
                return Array.Empty<Connection>();
            }

            engine ??= NullEngine;

            ConvertParentTemplateToTemplateGroup(connection);

            // An entry without legacy children produces nothing, except a template group. For a
            // group, the members' children are flattened by MigrateTemplate and the group is
            // returned as the single result.
            if (!connection.HasChildrenLegacy)
            {
                if (connection.IsTemplateGroup)
                {
                    var template = MigrateTemplate(engine, connection);
                    if (template != null)
                    {
                        return new[] { template };
                    }
                }

                return Array.Empty<Connection>();
            }

            var res = new List<Connection>();

            // A shortcut that is not the root yields nothing and keeps its children, because it
            // returns before the clear at the end.
            if (connection.IsShortcut && !connection.IsShortcutRoot)
            {
                return Array.Empty<Connection>();
            }

            var subConnections = connection.Children.FilterOutNull().Select(x => x.Clone(true, true)).ToArray();
            foreach (var subConnection in subConnections)
            {
                // IDs are checked against everything collected so far, including descendants added
                // by earlier recursive calls, and then against the engine. Either hit assigns a
                // new GUID.
                if (res.Exists(c => c.ID == subConnection.ID))
                {
                    subConnection.ID = Guid.NewGuid();
                }

                if (engine.ConnectionIDExists(subConnection.ID))
                {
                    subConnection.ID = Guid.NewGuid();
                }

                subConnection.RepositoryID = connection.RepositoryID;
                subConnection.IsPrivate = connection.IsPrivate;
                subConnection.SharedTemplate = connection.SharedTemplate;
                subConnection.Group = connection.Group;
                // The ID is final at this point, so the recursion below gives grandchildren this
                // child's possibly regenerated ID as their ParentID.
                subConnection.ParentID = connection.IDString;
                subConnection.ParentLegacy = null;

                res.Add(subConnection);
                // Results come in depth-first order, with each child directly followed by its own
                // descendants. For example, children A (with child A1) and B give A, A1, B.
                res.AddRange(CreateConnectionsFromSubConnections(engine, subConnection));
            }

            // The parent's children are emptied only after all clones are collected; the returned
            // entries are the clones, not the original child objects.
            connection.Children = Array.Empty<Connection>();
            return res.FilterOutNull().ToArray();
        }


        public static Connection MigrateTemplate(IConnectionEngine engine, Connection connection)
        {
            ConvertParentTemplateToTemplateGroup(connection);

            if (!connection.IsTemplateGroup)
            {
                return null;
            }

            engine ??= NullEngine;

            // Existing members come first and flattened sub-connections are appended after them.
            // If no member yields anything, null is returned and TemplateGroup keeps its old
            // array.
            var res = new List<Connection>(connection.TemplateGroup);

            bool atLeastOne = false;

            foreach (var child in connection.TemplateGroup)
            {
                var migratedChildren = CreateConnectionsFromSubConnections(engine, child);
                if (!ArrayUtils.IsNullOrEmpty(migratedChildren))
                {
                    res.AddRange(migratedChildren);
                    atLeastOne = true;
                }
            }

            if (!atLeastOne)
            {
                return null;
            }

            connection.TemplateGroup = res.ToArray();

            return connection;
        }

        public override bool Migrate(IConnectionEngine engine, Connection connection)
        {
            engine ??= NullEngine;

            var migratedSubConnections = CreateConnectionsFromSubConnections(engine, connection);
            if (ArrayUtils.IsNullOrEmpty(migratedSubConnections))
            {
                return false;
            }

            // Only the produced connections are saved, each with a null original. The parent whose
            // children were emptied is not passed to SaveConnection here.
            migratedSubConnections.ForEach(c => engine?.SaveConnection(c, null));
            return true;
        }


        /// <summary>
        /// Splits a template that holds legacy children into two. A clone becomes the group's only
        /// member, named by its TemplateName and marked neither shared nor local. The original
        /// becomes a TemplateGroup with no group path and its legacy children cleared. The clone is
        /// made before any of these changes, so it comes from the unchanged template.
        /// </summary>
        private static void ConvertParentTemplateToTemplateGroup(Connection connection)
        {
            if (!connection.IsTemplate)
            {
                return;
            }

            if (!connection.HasChildrenLegacy)
            {
                return;
            }

            var firstTempate = connection.Clone(true, true);
            connection.ConnectionType = ConnectionType.TemplateGroup;
            connection.Group = string.Empty;
            firstTempate.SharedTemplate = false;
            firstTempate.LocalTemplate = false;
            firstTempate.Name = firstTempate.TemplateName;
            connection.TemplateGroup = new[] { firstTempate };
            connection.ClearChildrenLegacy();
        }
    }
}
