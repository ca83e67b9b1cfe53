/*
 * Supplies the cell and row views for credential outline views whose items are NSTreeController
 * nodes. The constructor builds two value transformers once, and GetView reuses them for every
 * cell. GetView picks a group or entry cell template by tree depth and binds its text, text colour
 * and, for entries only, its image to the node's represented object. RowViewForItem lets each
 * TreeListNode supply its own row view.
 */
using System.Collections.Generic;
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    public class SelectCredentialOutlineViewDelegate : NSOutlineViewDelegate
    {
        private readonly TreeListNodeToColorTransformer _treeListNodeToColorTransformer;

        private readonly ImageListIndexToImageTransformer _transform;

        public SelectCredentialOutlineViewDelegate(Core.Graphics.ImageList imageList, Dictionary<string, Connection> imageIndexToEntryMap)
        {
            _transform = new ImageListIndexToImageTransformer(imageList);
            _treeListNodeToColorTransformer = new TreeListNodeToColorTransformer(imageIndexToEntryMap);
        }

        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            // A node with an index path of length 1 sits at the top level and is drawn as a group;
            // for example, path [0] is a group and path [0,2] is an entry.
            bool isGroup = ((NSTreeNode)item).IndexPath.Length == 1;
            
            var view = (NSTableCellView)outlineView.MakeView(isGroup ? "GrpTextTableCellView" : "TextTableCellView", this);

            view.TextField.Bind(new NSString("value"), item, "ObjectValue.Name", new NSDictionary());
            // Binds the whole ObjectValue rather than one of its properties, so the colour
            // transformer receives the node itself and derives the colour from it.
            view.TextField.Bind(new NSString("textColor"), item, "ObjectValue", NSDictionary.FromObjectAndKey(_treeListNodeToColorTransformer, AppkitConstants.NSValueTransformerBindingOption));
            if (!isGroup) // Groups has no images
            {
                view.ImageView.Bind(new NSString("value"), item, "ObjectValue.ImageList", NSDictionary.FromObjectAndKey(_transform, AppkitConstants.NSValueTransformerBindingOption));
            }
            
            return view;
        }

        public override NSTableRowView RowViewForItem(NSOutlineView outlineView, NSObject item)
        {
            if (item is NSTreeNode treeNode)
            {
                if (treeNode.RepresentedObject is TreeListNode node)
                {
                    return node.GetTableRowView();
                }
            }

            // Any item that is not an NSTreeNode wrapping a TreeListNode gets a plain default row
            // view.
            return new NSTableRowView();
        }
    }
}
