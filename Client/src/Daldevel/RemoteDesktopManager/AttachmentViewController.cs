/*
 * Lets the user create or edit a file attachment: choose a document type from an outline list,
 * pick a file, and set a title and a password. The document types are loaded into a tree model,
 * which is then observed, so that each selection change writes the chosen type and subtype into
 * the attachment's document and updates the isPDF and canViewEmbedded flags. A starting file name,
 * or a file picked through Browse, fills in the file name, the title and the size. The OK path
 * runs Validate, and Release undoes the observer added in AwakeFromNib.
 */
using System;
using System.Linq;
using System.IO;
using AppKit;
using Foundation;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Scaffolds;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    public partial class AttachmentViewController : BaseViewController
    {
        /// <summary>
        /// Holds one tree node per document type descriptor, sorted by name; its selection drives
        /// the attachment's document type.
        /// </summary>
        readonly SimpleTreeModel _documentTypesModel = new SimpleTreeModel();

        /// <summary>
        /// When non-empty, the attachment's file name, title, size and creator are filled in from
        /// this file in PopulateAttachmentItemModel.
        /// </summary>
        readonly string _startFilename = String.Empty;
        /// <summary>
        /// New attachments must point to an existing file before Validate passes; existing ones
        /// skip that check.
        /// </summary>
        readonly bool _isNew;

        AttachmentItemModel _attachmentItemModel;
        bool _canViewEmbedded;
        bool _isPDF;

        #region Constructors

        public AttachmentViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AttachmentViewController(NSCoder coder) : base(coder)
        {
        }

        public AttachmentViewController(AttachmentItem attachmentItem, bool isNew, string fileName = "") : base("AttachmentView", NSBundle.MainBundle)
        {
            // Assigned through the exported property so that the KVO key "attachmentItemModel",
            // which the password bindings start from, is notified.
            this.attachmentItemModel = new AttachmentItemModel(attachmentItem);
            _isNew = isNew;
            _startFilename = fileName;
        }

        #endregion

        #region Events

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The delegate builds each row from the "TextField" view identifier.
            this.ovDocumentTypes.Delegate = new CustomOutlineViewDelegate();
            this.ovDocumentTypes.AllowsMultipleSelection = false;
            this.ovDocumentTypes.AllowsEmptySelection = false;

            // Types are loaded before the observer is added, so inserting the nodes does not
            // trigger ObserveValue.
            LoadDocumentTypes();

            // Registering before populating means any selection change made while the model is
            // being populated already reaches ObserveValue.
            DocumentTypesModel.AddObserver(this, SimpleTreeModel.KEY_SELECTION_INDEX_PATHS, 0, IntPtr.Zero);

            PopulateAttachmentItemModel(this.attachmentItemModel);

            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            // The continuous-update option writes the password into the attachment item on each
            // edit, not only when editing ends.
            this.pvPassword.TextField.Bind("value", this, "attachmentItemModel.attachmentItem.password", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromInt32(1)));
            // The quality view is bound to the same key path, so it follows the password field as
            // it changes.
            this.pqvPassword.Bind("value", this, "attachmentItemModel.attachmentItem.password", ObjectHelper.NSDictionaryEmpty);
        }

        /// <summary>
        /// Only selection index path changes on the document types model are handled here; every
        /// other notification goes to the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if (control == DocumentTypesModel)
            {
                if (keyPath == SimpleTreeModel.KEY_SELECTION_INDEX_PATHS)
                {

                    if (this.attachmentItemModel != null)
                    {
                        if (this.SelectedDocumentType != null)
                        {
                            this.attachmentItemModel.AttachmentItem.Document.DocumentType = DocumentTypeDescriptor.ToConnectionDocumentType(this.SelectedDocumentType.TypeValue);
                            this.attachmentItemModel.AttachmentItem.Document.ConnectionSubType = this.SelectedDocumentType.SubType;

                            // IsPDF is read back from the document model after the type was
                            // written, so it reflects the converted connection type.
                            this.IsPDF = this.attachmentItemModel.DocumentModel.DocumentType == DocumentConnectionType.PDF;

                            // For example, a type that supports embedded but not external viewing
                            // gives false; both flags must be true.
                            this.CanViewEmbedded = this.SelectedDocumentType.SupportEmbedded && this.SelectedDocumentType.SupportExternal;
                        }

                    }

                    // Returning here keeps the handled notification away from the base class.
                    return;
                }
            }
            base.ObserveValue(keyPath, control, change, context);
        }

        /// <summary>
        /// The base check runs first; if it or Validate fails, the dialog is not accepted.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!Validate())
                return false;

            return true;
        }

        /// <summary>
        /// If the base refuses, the method returns before removing the observer, so the observer
        /// stays registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            DocumentTypesModel.RemoveObserver(this, SimpleTreeModel.KEY_SELECTION_INDEX_PATHS, IntPtr.Zero);
            // Cleared through the property so the bindings that start at attachmentItemModel
            // receive a change notification.
            this.attachmentItemModel = null;

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The node's content wraps the descriptor in a TypeDescriptorView, the shape that
        /// SelectedDocumentType unwraps.
        /// </summary>
        void LoadDocumentType(IConnectionTypeDescriptor connectionTypeDescriptor)
        {
            var treeNode = new TreeNode(connectionTypeDescriptor.Name);
            treeNode.ContentObject = new TypeDescriptorView(connectionTypeDescriptor);
            DocumentTypesModel.InsertObject(treeNode);
        }

        void PopulateAttachmentItemModel(AttachmentItemModel item)
        {
            if (item == null)
                return;

            if (!string.IsNullOrEmpty(_startFilename))
            {
                this.attachmentItemModel.Filename = _startFilename;
                this.attachmentItemModel.Title = Path.GetFileNameWithoutExtension(_startFilename);
                // The size change is bracketed by WillChangeValue/DidChangeValue so observers of
                // "size" are notified.
                this.attachmentItemModel.WillChangeValue("size");
                this.attachmentItemModel.Size = Convert.ToInt32(FileUtils.GetFileSize(_startFilename));

                this.attachmentItemModel.DidChangeValue("size");

                this.attachmentItemModel.CreatedBy = SecurityManager.CurrentWindowsUserName;
                // When the type cannot be taken from the file name, the type already stored on the
                // document is used instead.
                if (!this.PopulateDocumentType(_startFilename))
                {
                    this.PopulateDocumentType(item.DocumentModel.DocumentType);
                    return;
                }
            }
            else
            {
                this.PopulateDocumentType(item.DocumentModel.DocumentType);
            }
        }

        void LoadDocumentTypes()
        {
            var list = Kernel.ConnectionTypeService.GetDescriptors(ConnectionType.Document);
            // The descriptors are ordered by Name using string.CompareTo, so the list shows them
            // in culture-sensitive alphabetical order.
            Array.Sort(list, delegate (IConnectionTypeDescriptor x, IConnectionTypeDescriptor y) { return x.Name.CompareTo(y.Name); });

            foreach (var type in list)
            {
                this.LoadDocumentType(type);
            }
        }

        bool Validate()
        {
            // A missing model fails silently, with no message shown.
            if (this.attachmentItemModel == null)
                return false;

            if (string.IsNullOrEmpty(this.attachmentItemModel.Title))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheTitleIsRequired);
                return false;
            }

            if (_isNew)
            {
                // The file must exist on disk, not just be named; an empty file name also fails
                // this check.
                if (!File.Exists(this.attachmentItemModel.Filename))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                    return false;
                }
            }

            return true;
        }

        DocumentTypeDescriptor SelectedDocumentType
        {
            get
            {
                // Returns the descriptor of the first selected node, or null when nothing is
                // selected or the descriptor is not a DocumentTypeDescriptor.
                if (this.tcDocumentTypes.SelectedObjects.Length > 0)
                {
                    return ((this.tcDocumentTypes.SelectedObjects[0] as TreeNode).ContentObject as TypeDescriptorView).TypeDescriptor as DocumentTypeDescriptor;
                }
                return null;
            }
        }

        #endregion

        #region User Interface Actions

        [Action("butBrowseClick:")]
        void OnButBrowseClicked(NSObject sender)
        {
            string[] files = null;

            // With no type selected, the filter stays null and is passed to the open panel as is.
            var filter = this.SelectedDocumentType;

            if (filter != null)
            {
                files = filter.Filter;
            }

            string fileName = string.Empty;
            DialogHelper.ShowOpenPanel(files, false, delegate (string[] result)
            {
                if (result != null && result.Count() > 0)
                {
                    fileName = result[0];
                }
            }, false, true);

            // fileName is read right after the call, so it only holds a choice if the callback has
            // already run by then; a cancel or empty result leaves it empty and nothing changes.
            if (string.IsNullOrEmpty(fileName))
                return;

            this.attachmentItemModel.Filename = fileName;

            // A title the user already typed is kept; only an empty title is filled from the file
            // name.
            if (string.IsNullOrEmpty(this.attachmentItemModel.Title))
            {
                this.attachmentItemModel.Title = Path.GetFileNameWithoutExtension(fileName);
            }

            this.attachmentItemModel.WillChangeValue("size");
            var fileSize = FileUtils.GetFileSize(fileName);
            // Sizes above int.MaxValue are clamped, e.g. a 3,221,225,472-byte file is stored as
            // 2,147,483,647.
            this.attachmentItemModel.Size = fileSize > int.MaxValue ? int.MaxValue : Convert.ToInt32(fileSize);
            this.attachmentItemModel.DidChangeValue("size");

            // The type is inferred from the file only when none has been chosen yet (Default) and
            // the name has an extension.
            if (this.attachmentItemModel.DocumentModel.DocumentType != DocumentConnectionType.Default || !Path.HasExtension(fileName))
                return;

            var result2 = this.PopulateDocumentType(fileName);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exported with KVO notifications so the bound UI updates when the selected type changes
        /// it.
        /// </summary>
        [Export("canViewEmbedded")]
        public bool CanViewEmbedded
        {
            get
            {
                return _canViewEmbedded;
            }

            set
            {
                this.WillChangeValue("canViewEmbedded");
                _canViewEmbedded = value;
                this.DidChangeValue("canViewEmbedded");
            }
        }

        /// <summary>
        /// Exported so nib bindings can reach the document types model by key.
        /// </summary>
        [Export("documentTypesModel")]
        public SimpleTreeModel DocumentTypesModel
        {
            get
            {
                return _documentTypesModel;
            }
        }

        [Export("isNew")]
        public bool IsNew
        {
            get { return _isNew; }
        }

        /// <summary>
        /// Throws InvalidCastException if the loaded view is not an AttachmentView.
        /// </summary>
        public new AttachmentView View
        {
            get
            {
                return (AttachmentView)base.View;
            }
        }

        [Export("isPDF")]
        public bool IsPDF
        {
            get
            {
                return _isPDF; 
            }
            set
            {
                this.WillChangeValue("isPDF");
                _isPDF = value;
                this.DidChangeValue("isPDF");
            }
        }

        /// <summary>
        /// Private in C# but exported, so the key path
        /// "attachmentItemModel.attachmentItem.password" used by the bindings resolves through this
        /// property.
        /// </summary>
        [Export("attachmentItemModel")]
        AttachmentItemModel attachmentItemModel
        {
            get
            {
                return _attachmentItemModel;
            }
            set
            {
                this.WillChangeValue("attachmentItemModel");
                _attachmentItemModel = value;
                this.DidChangeValue("attachmentItemModel");
            }
        }

        #endregion
    }

    #region CustomOutlineViewDelegate

    /// <summary>
    /// Supplies a view made from the "TextField" identifier for every column and item of the
    /// outline view; AppKit's MakeView reuses a queued view with that identifier or creates one
    /// from the nib.
    /// </summary>
    class CustomOutlineViewDelegate: NSOutlineViewDelegate
    {
        public CustomOutlineViewDelegate()
        {
        }

        public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {    
            NSView result = outlineView.MakeView("TextField", this);
            return result;
        }
    }

    #endregion
}
