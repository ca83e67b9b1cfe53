/*
 * Shows the inline private image attachments of one connection as a dialog page and lets the user
 * add, delete, download and refresh them. RefreshLinks reloads the list from the data source and
 * assigns Images, whose exported setter raises key-value change notifications. The array
 * controller acImages supplies the current selection. Setting SelectionIndexes recomputes
 * EnableDelete from that selection. The extra Insert button is handed to the dialog host and
 * closes it with OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using R = Daldevel.RemoteDesktopManager.Properties.Resources;
using Daldevel.Utils;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ConnectionHandbookImagesViewController : BaseViewController
    {
        /// <summary>
        /// Set only by the constructor that takes a Connection; the handle and coder constructors
        /// leave it null.
        /// </summary>
        private readonly Connection _connection;
        /// <summary>
        /// Created with the instance but configured in ViewDidLoad; AdditionalDialogControls hands
        /// this same instance to the dialog host.
        /// </summary>
        private NSButton _insertLinkButton = new NSButton();
        private bool _enableDelete;
        private AttachmentItemWrapper[] _images;
        private NSIndexSet _selectionIndexes;

        public ConnectionHandbookImagesViewController(nint handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ConnectionHandbookImagesViewController(NSCoder coder) : base(coder)
        {
        }

        public ConnectionHandbookImagesViewController(Connection connection) : base(R.ConnectionHandBookHorizontalImagesViewControllerID, NSBundle.MainBundle)
        {
            _connection = connection;
        }

        #region Base Dialog

        public override IEnumerable<NSControl> AdditionalDialogControls { get { return new NSControl[] { _insertLinkButton }; } }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the first object the array controller reports as selected, or null when nothing
        /// is selected or that object is not a wrapper.
        /// </summary>
        public AttachmentItemWrapper SelectedItem
        {
            get
            {
                if (acImages.SelectedObjects == null)
                {
                    return null;
                }

                if (acImages.SelectedObjects.Length == 0)
                {
                    return null;
                }

                return acImages.SelectedObjects[0] as AttachmentItemWrapper;
            }

            set
            {
                // Replaces the whole selection with this single item.
                acImages.SelectedObjects = new NSObject[] { value };
            }
        }

        public new ConnectionHandbookImagesView View
        {
            get { return (ConnectionHandbookImagesView)base.View; }
        }

        [Export("enableDelete")]
        bool EnableDelete
        {
            get { return _enableDelete; }
            set
            {
                // The Will/Did pair around the assignment lets key-value observers of
                // "enableDelete" see the new value.
                WillChangeValue("enableDelete");
                _enableDelete = value;
                DidChangeValue("enableDelete");
            }
        }

        [Export("images")]
        AttachmentItemWrapper[] Images
        {
            get { return _images; }
            set
            {
                WillChangeValue("images");
                _images = value;
                DidChangeValue("images");
            }
        }

        [Export("selectionIndexes")]
        NSIndexSet SelectionIndexes
        {
            get { return _selectionIndexes; }
            set
            {
                WillChangeValue("selectionIndexes");
                _selectionIndexes = value;
                // Runs between the two notifications, so EnableDelete is already updated when
                // selectionIndexes observers are told. It reads the selection from acImages rather
                // than from the new index set.
                SelectionIndexesChanged();
                DidChangeValue("selectionIndexes");
            }
        }

        #endregion

        #region Base

        public override void ViewDidLoad()
        {
            _insertLinkButton.Title = UIResources.butInsert;
            _insertLinkButton.BezelStyle = NSBezelStyle.Rounded;
            _insertLinkButton.Bordered = true;
            _insertLinkButton.Font = NSFont.SystemFontOfSize(13);
            _insertLinkButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _insertLinkButton.Activated += InsertButton_Click;

            headerView.Title = UIResources.FrmConnectionHandbookImages_WizardTitle;
            headerView.Image = ImageResources.RibbonDocumentLarge;

            RefreshLinks();
        }

        #endregion

        private void RefreshLinks()
        {
            // Only private attachments of the ImageInline type are loaded.
            SortableBindingList<AttachmentItem> localPrivateImages = Kernel.DataSourceService.DataSource.Attachment.GetPrivateAttachments(_connection, PrivateAttachmentType.ImageInline);

            if (localPrivateImages == null)
            {
                // A null result becomes an empty array, so Images is not left null after a
                // refresh.
                Images = new AttachmentItemWrapper[0];
                return;
            }

            // Each AttachmentItem is wrapped in an NSObject so it can be exposed through the
            // exported "name" key.
            Images = localPrivateImages.Select(x => new AttachmentItemWrapper(x)).ToArray();
        }

        partial void butAddClick(NSObject sender)
        {
            DialogHelper.ShowOpenPanel(null, false, delegate (string[] fileNames)
            {
                // Only the first chosen file is used; an empty or cancelled choice does nothing.
                if (ArrayUtils.IsNullOrEmpty(fileNames))
                {
                    return;
                }

                try
                {
                    AttachmentItem imageItem = new AttachmentItem();
                    imageItem.ConnectionID = _connection.ID;
                    // The attachment is stored under the bare file name, which is also what the
                    // later reselection matches on. When two images share a name, the first match
                    // is selected.
                    imageItem.Filename = Path.GetFileName(fileNames[0]);
                    imageItem.PrivateSubType = PrivateAttachmentType.ImageInline.ToString();
                    imageItem.IsPrivate = true;

                    GroupConnectionTypeManager.EnsureNonVirtualGroup(_connection);

                    Kernel.DataSourceService.DataSource.Attachment.SaveAttachment(imageItem, imageItem.Filename, File.ReadAllBytes(fileNames[0]));

                    // Refresh and reselection are dispatched to the main thread because they
                    // change Images and the array controller's selection.
                    NSApplication.SharedApplication.InvokeOnMainThread(() =>
                    {
                        RefreshLinks();

                        SelectedItem = Images.FirstOrDefault(s => s.Item.Filename == imageItem.Filename);
                    });
                }
                catch (Exception ex)
                {
                    // Failures are logged and shown to the user, and the list is not refreshed.
                    LogManager.LogError(ex);
                    Kernel.UIService.ShowErrorMessage(ex.Message);
                    return;
                }
            }, true, true);
        }

        partial void butDeleteClick(NSObject sender)
        {
            // Uses the current selection directly, then reloads the list so the removed item
            // disappears.
            Kernel.DataSourceService.DataSource.Attachment.DeleteAttachment(SelectedItem.Item);
            RefreshLinks();
        }

        partial void butDownloadClick(NSObject sender)
        {
            // The selection is captured before the panel opens, so the callback saves this item
            // even if the selection changes meanwhile.
            AttachmentItemWrapper item = SelectedItem;

            Kernel.UIService.ShowSavePanel(null, item.Item.Filename, true, true, delegate (string fileName)
            {
                if (String.IsNullOrEmpty(fileName))
                {
                    return;
                }

                try
                {
                    // The attachment's bytes are fetched only after a target path is chosen.
                    byte[] document = Kernel.DataSourceService.DataSource.Attachment.GetDocument(item.Item);
                    File.WriteAllBytes(fileName, document);
                }
                catch (Exception ex)
                {
                    // Fetch or write failures are only logged at debug level; no message is shown.
                    LogManager.LogDebug(ex);
                    return;
                }
            }, true);
        }

        partial void butRefreshClick(NSObject sender)
        {
            RefreshLinks();
        }

        void SelectionIndexesChanged()
        {
            EnableDelete = SelectedItem != null;
        }

        void InsertButton_Click(object sender, EventArgs e)
        {
            // Closing with OK leaves the current selection readable through SelectedItem.
            DialogHost.Close(System.Windows.Forms.DialogResult.OK);
        }

        /// <summary>
        /// NSObject subclass so items can be handed to Cocoa; the exported Name returns the item's
        /// file name.
        /// </summary>
        public class AttachmentItemWrapper : NSObject
        {
            private AttachmentItem _item;
            public AttachmentItemWrapper(AttachmentItem item)
            {
                Item = item;
            }

            public AttachmentItem Item
            {
                get { return _item; }
                set { _item = value; }
            }

            [Export("name")]
            public string Name
            {
                get
                {
                    return Item.Filename;
                }
            }
        }
    }
}
