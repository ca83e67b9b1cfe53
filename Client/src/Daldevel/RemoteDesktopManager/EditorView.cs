/*
 * Provides the controller behind a layout-saving dialog. The constructor wraps the given Workspace
 * in a WorkspaceModel. AwakeFromNib then binds the dialog's OK button, the header and the image
 * picker to that model, and fills the acSessions array controller with one item model per session
 * found under the workspace root. Each nested item model looks up its Connection on first use and
 * exposes name, image and broadcast state through exported keys, so AppKit bindings can read them.
 * ReleaseDesignerOutlets disposes the three outlets and clears their references.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Businesses;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.Business;
using static Client.Scaffolds.WorkspaceModel;
using RemoteDesktopManager.Rpc.MacOS;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    //
    // EditorView
    //
    [Register("LayoutEditorView")]
    public class LayoutEditorView : BaseView
    {
        /// <summary>
        /// Used when the runtime wraps an existing native object; no extra setup is done.
        /// </summary>
        public LayoutEditorView(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the view is decoded from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public LayoutEditorView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("LayoutEditorViewController")]
    public class LayoutEditorViewController : BaseViewController
    {
        /// <summary>
        /// Native-handle constructor; the workspace field stays null on this path.
        /// </summary>
        public LayoutEditorViewController(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Nib-decoding constructor; no WorkspaceModel is created here either.
        /// </summary>
        [Export("initWithCoder:")]
        public LayoutEditorViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "LayoutEditorView" nib from the main bundle through the base class.
        /// </summary>
        public LayoutEditorViewController(ConnectionEngine engine, Workspace workspace)
            : base(engine, "LayoutEditorView", NSBundle.MainBundle)
        {

            // With a null workspace the field stays null, and AwakeFromNib then adds no sessions.
            if (workspace != null)
            {
                this.workspace = new WorkspaceModel(Engine, workspace);
            }
        }

        /// <summary>
        /// Casts the base view; if the nib supplies a view of another class, the cast throws
        /// InvalidCastException.
        /// </summary>
        public new LayoutEditorView View => (LayoutEditorView)base.View;

        /// <summary>
        /// Exported as "workspace" so that binding key paths such as "workspace.name" resolve
        /// through this property.
        /// </summary>
        [Export("workspace")]
        public WorkspaceModel Workspace => workspace;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                // The OK button is enabled only while IsNotNullNorEmptyTransformer turns
                // workspace.name into true, so the dialog can't be confirmed with a name the
                // transformer rejects.
                DialogHost.OKButton.Bind(new NSString("enabled"), this, "workspace.name", NSDictionary.FromObjectAndKey(new IsNotNullNorEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }

            hvHeaderView.Image = ImageResources.RibbonLayoutLarge;
            hvHeaderView.Title = UIResources.lblSaveLayout;

            ipImage.Mode = RDMImagePickerMode.Workspace;
            // These three bindings tie the picker's imageName, imageData and customImageID to the
            // matching properties on the WorkspaceModel, with no binding options.
            ipImage.Bind(new NSString("imageName"), Workspace, "imageNameValue", ObjectHelper.NSDictionaryEmpty);
            ipImage.Bind(new NSString("imageData"), Workspace, "imageData", ObjectHelper.NSDictionaryEmpty);
            ipImage.Bind(new NSString("customImageID"), Workspace, "customImageID", ObjectHelper.NSDictionaryEmpty);

            // Passed as a method group, so the default list comes from GetDefaultImage.
            ipImage.AddDefaultImageList(GetDefaultImage);
            
            // Each link in the chain is checked; if the model, its Workspace or the Root is
            // missing, the session list stays empty.
            if (Workspace != null && Workspace.Workspace != null && Workspace.Workspace.Root != null)
            {
                // Select is lazy, so the item models are created one by one as the loop below
                // walks the sessions.
                IEnumerable<WorkspaceSessionItemModel> sessions = Workspace.Workspace.Root.GetAllSessions().Select(item => new WorkspaceSessionItemModel(Engine, item));

                foreach (WorkspaceSessionItemModel item in sessions)
                {
                    // Adding through the array controller updates its arranged objects, which is
                    // what the bound controls observe.
                    acSessions.AddObject(item);
                }
            }
        }

        /// <summary>
        /// Never returns null: the result holds one entry with the ribbon image, or is empty when
        /// that resource is missing.
        /// </summary>
        private RDMImage[] GetDefaultImage()
        {
            var defaultImage = ImageResources.RibbonLayoutLarge;
            if (defaultImage != null)
            {
                return new[] { new RDMImage(defaultImage) };
            }
            return new RDMImage[] { };
        }

        /// <summary>
        /// Subclasses NSObject and uses Export attributes so AppKit bindings can read each property
        /// by its key.
        /// </summary>
        private class WorkspaceSessionItemModel : NSObject
        {
            readonly WorkspaceSessionItem item;
            /// <summary>
            /// The connection and image are filled in on first access and then reused; the engine
            /// and item are fixed at construction.
            /// </summary>
            Connection connection;
            readonly ConnectionEngine engine;
            NSImage image;

            public WorkspaceSessionItemModel(ConnectionEngine engine, WorkspaceSessionItem item)
            {
                this.engine = engine;
                this.item = item;
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    // A terminal item has no connection, so its name is built from resources as
                    // lblTerminal followed by lblLocal in parentheses.
                    switch (item.ItemType)
                    {
                        case WorkspaceSessionItem.Type.Terminal:
                            return UIResources.lblTerminal + " (" + UIResources.lblLocal + ")";
                    }
                    // For any other item, the name is the connection's expanded name; it is an
                    // empty string when no connection is found.
                    return Connection == null ? string.Empty : Connection.GetNameExpanded(engine);
                }
            }

            [Export("image")]
            public NSImage Image
            {
                get
                {
                    // The image is cached only after a lookup succeeds; if the index is negative,
                    // it stays null and the lookup runs again on the next access.
                    if (image == null)
                    {
                        switch (item.ItemType)
                        {
                            case WorkspaceSessionItem.Type.Terminal:
                                image = (NSImage)ImageResources.SessionCommandLineSmall;
                                break;
                            default:
                                var index = ImageManager.GetImageIndex(Connection);
                                if (index >= 0)
                                {
                                    image = (NSImage)Kernel.ImageService.SmallImageList[index];
                                }
                                break;
                        }
                    }
                    return image;
                }
            }

            [Export("isBroadcasting")]
            public bool IsBroadcasting
            {
                get
                {
                    if (item == null) return false;

                    return item.IsBroadcasting;
                }
                set
                {
                    if (item == null) return;

                    // The Will/DidChangeValue pair around the write notifies KVO observers bound
                    // to isBroadcasting. A null item is ignored.
                    WillChangeValue("isBroadcasting");
                    item.IsBroadcasting = value;
                    DidChangeValue("isBroadcasting");
                }
            }

            [Export("canBroadcast")]
            public bool CanBroadcast => Connection != null && TerminalBroadcastManager.CanBroadcast(Connection);

            public Connection Connection
            {
                get
                {
                    // The lookup uses EngineCurrencyManager.DataSourceEngine, not the engine
                    // passed to the constructor. A null result isn't cached, so the search repeats
                    // on each access.
                    if (connection == null && item != null)
                    {
                        connection = EngineCurrencyManager.DataSourceEngine.FindConnection(item.ID);
                    }
                    return connection;
                }
            }
        }

        [Outlet]
        NSArrayController acSessions { get; set; }

        [Outlet]
        HeaderView hvHeaderView { get; set; }

        [Outlet]
        RDMImagePicker ipImage { get; set; }
        /// <summary>
        /// Assigned only by the engine constructor; it is null on instances built from a handle or
        /// a coder.
        /// </summary>
        private readonly WorkspaceModel workspace;

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so no reference to a disposed object is
        /// kept.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acSessions != null)
            {
                acSessions.Dispose();
                acSessions = null;
            }
            if (ipImage != null)
            {
                ipImage.Dispose();
                ipImage = null;
            }
            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }
    }
}
