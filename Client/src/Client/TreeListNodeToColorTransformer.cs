/*
 * A value transformer that chooses the text color for a tree row. The node's status column decides
 * first: not responding shows orange, error red and offline gray. Otherwise, in Remote Desktop
 * Manager with a tree-font jump clue, a row whose connection is a jump shows dark green. Every
 * other case uses the normal control text color. String tags are treated as group names and
 * resolved through a dictionary that the caller shares.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

using AppKit;
using Foundation;

namespace Client
{
    public class TreeListNodeToColorTransformer : NSValueTransformer
    {
        /// <summary>
        /// Supplied by the caller and filled here, so resolved groups are cached in a dictionary
        /// the caller also holds.
        /// </summary>
        private readonly Dictionary<string, Connection> _loadedGroups;

        public TreeListNodeToColorTransformer(Dictionary<string, Connection> loadedGroups)
        {
            _loadedGroups = loadedGroups;
        }

        public override NSObject TransformedValue(NSObject value)
        {
            // Any value that is not a TreeListNode, including null, gets the default text color.
            if(!(value is TreeListNode listNode))
            {
                return NSColor.ControlText;
            }
            
            Connection tag;
            // A non-empty string tag is a group name. Its connection is looked up once and cached,
            // even when the result is null, so later rows with the same name skip the lookup.
            if (listNode.Tag is string stringProperty && !string.IsNullOrEmpty(stringProperty))
            {
                if (!_loadedGroups.ContainsKey(stringProperty) || !_loadedGroups.TryGetValue(stringProperty, out tag))
                {
                    tag = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(stringProperty, true);
                    _loadedGroups.Add(stringProperty, tag);
                }
            }
            else
            {
                // Any other tag is used directly if it is a Connection; otherwise tag becomes
                // null.
                tag = listNode.Tag as Connection;
            }

            // Status takes priority: any of these three states returns before the jump check is
            // reached.
            switch (GetConnectionStatusBehaviorState(listNode))
            {
                case ConnectionStatusBehavior.NotResponding:
                    return NSColor.Orange;
                case ConnectionStatusBehavior.Error:
                    return NSColor.Red;
                case ConnectionStatusBehavior.Offline:
                    return NSColor.Gray;
                default:
                    if (ApplicationManager.IsRemoteDesktopManager)
                    {

                        if (OptionManager.Options.JumpDisplayClue == JumpDisplayClue.TreeFont ||
                            OptionManager.Options.JumpDisplayClue == JumpDisplayClue.TreeFontAndMenu)
                        {
                            if (tag != null)
                            {
                                if (tag.IsJump)
                                {
                                    return ColorConstants.DarkGreen;
                                }
                            }
                        }
                    }

                    return NSColor.ControlText;
            }
        }

        private ConnectionStatusBehavior GetConnectionStatusBehaviorState(TreeListNode node)
        {
            // Column 4 holds the status. A null or empty-text value counts as Empty; otherwise the
            // boxed value is unboxed as ConnectionStatusBehavior, which throws if the cell holds a
            // different type.
            var cellValue = node.GetValue(4);
            if (cellValue == null)
            {
                return ConnectionStatusBehavior.Empty;
            }

            var cellString = cellValue.ToString();
            if (string.IsNullOrEmpty(cellString))
            {
                return ConnectionStatusBehavior.Empty;
            }

            return (ConnectionStatusBehavior)cellValue;
        }
    }
}
