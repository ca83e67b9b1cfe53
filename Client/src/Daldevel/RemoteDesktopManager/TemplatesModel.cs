/*
 * Exposes vault template data to Cocoa bindings through exported keys. TemplatesModel is a flat
 * table row, and TemplateTreeNode is a tree node built recursively by matching each entry's
 * ParentID to its parent's ID. Both export "templateName" and "templateDescription", so the same
 * key names work in either mode.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System.Linq;
    using AppKit;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Foundation;

    public partial class DataSourceSettingsVaultTemplateViewController
    {
        /// <summary>
        /// Copies ID, description and name at construction, so later changes to the Connection
        /// appear only after the table is rebuilt.
        /// </summary>
        private class TemplatesModel : NSObject
        {
            private string description;
            private string templateName;

            public TemplatesModel(Connection connection)
            {
                this.ID = connection.IDString;
                // The description comes from the connection's Root and is null when Root is null.
                this.description = connection.Root?.Description;
                this.templateName = connection.TemplateName;
            }

            public string ID { get; private set; }

            [Export("templateName")]
            private string TemplateName
            {
                get => this.templateName;
            }

            [Export("templateDescription")]
            private string TemplateDescription
            {
                get => this.description;
            }
        }

        /// <summary>
        /// Unlike TemplatesModel, reads through to its Connection on each access. The exported
        /// children, count and leaf keys give bindings the node structure, with leaf true when
        /// there are no children.
        /// </summary>
        private class TemplateTreeNode : NSTreeNode
        {
            private Connection connection;
            private System.Collections.Generic.List<TemplateTreeNode> children = new System.Collections.Generic.List<TemplateTreeNode>();
            private NSImage image;

            public TemplateTreeNode(Connection connection, ConnectionEngine engine)
            {
                this.connection = connection;
                this.image = (NSImage)ImageManager.GetSmallImage(engine, connection);
            }

            public string Id
            {
                get => this.connection?.IDString ?? string.Empty;
            }

            public Connection NodeConnection
            {
                get => this.connection;
            }

            /// <summary>
            /// Set by AddChildren, which BuildTree and the recursion call on every node; it stays
            /// null on a node where AddChildren never ran.
            /// </summary>
            public string VaultID { get; private set; }

            [Export("templateName")]
            public string TemplateName
            {
                get
                {
                    // Vault nodes show the template name and entries show their own Name; a
                    // missing connection gives an empty string.
                    if (this.Id == this.VaultID)
                    {
                        return this.connection?.TemplateName ?? string.Empty;
                    }
                    else
                    {
                        return this.connection?.Name ?? string.Empty;
                    }
                }
            }

            [Export("templateDescription")]
            private string TemplateDescription
            {
                get => this.connection?.Description ?? string.Empty;
            }

            [Export("children")]
            private TemplateTreeNode[] Children
            {
                get => this.children.ToArray();
            }

            [Export("count")]
            private int Count
            {
                get => this.children.Count;
            }

            [Export("image")]
            private NSImage Image
            {
                get => this.image;
            }

            [Export("leaf")]
            private bool Leaf
            {
                get => this.Count == 0;
            }

            public void AddChild(TemplateTreeNode node)
            {
                this.children.Add(node);
            }

            /// <summary>
            /// Example: vault V with entries a (ParentID V) and b (ParentID a) produces V, then a,
            /// then b. Entries whose ParentID matches no ID reachable from the vault are not shown.
            /// </summary>
            public void AddChildren(Connection[] connections, ConnectionEngine engine, string parentID, string vaultID)
            {
                this.VaultID = vaultID;
                var tmpConnections = connections.Where(c => c.ParentID == parentID).ToArray();
                if (!Daldevel.Utils.ArrayUtils.IsNullOrEmpty(tmpConnections))
                {
                    foreach (var connection in tmpConnections)
                    {
                        var node = new TemplateTreeNode(connection, engine);
                        this.children.Add(node);
                        node.AddChildren(connections, engine, connection.IDString, this.VaultID);
                    }
                }
            }
        }
    }
}
