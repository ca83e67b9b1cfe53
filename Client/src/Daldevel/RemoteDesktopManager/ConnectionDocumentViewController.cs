/*
 * Edits a document-type connection entry. The constructors set the display flags and the
 * folder-content data mode. AwakeFromNib binds the image picker to ConnectionModel and registers a
 * DisplayMode observer, which Release removes. The exported key-value properties feed the view's
 * bindings, and each setter raises change notifications around the write. On OK, base validation
 * runs first, then IsValid, then SetFile, which fills in size, filename and embedded-data details
 * from the chosen file. The group browser writes the selected groups into ConnectionModel.Group as
 * one semicolon-separated string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.ViewModel;
using Daldevel.Utils;
using Foundation;
using Client;
using Client.Scaffolds;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ConnectionDocumentViewController")]
    [ViewForConnectionType(ConnectionType.Document)]
	public partial class ConnectionDocumentViewController : BaseConnectionViewController
	{
        /// <summary>
        /// False when the connection's display mode is Minimized or FullscreenAll; recomputed on
        /// every DisplayMode notification.
        /// </summary>
        private bool displayMonitorEnabled;
        private bool supportEmbedded;
        private bool supportExternal;
        /// <summary>
        /// True whenever the display mode is anything other than Undefined, both in
        /// SetDefaultValues and in ObserveValue.
        /// </summary>
        private bool unsupportedDisplayMode;
        /// <summary>
        /// True only for PasswordList documents; SetFile then switches a new private document to
        /// Embedded and copies its bytes into Data.
        /// </summary>
        private bool EmbedDataInXml { get; set; }
        /// <summary>
        /// Starts as an empty array rather than null, so bindings read an empty list until a value
        /// is assigned.
        /// </summary>
        private NSArray availableDisplayModes = new NSArray();

        public ConnectionDocumentViewController (IntPtr handle) : base (handle)
        {
            SetDefaultValues();
        }

        [Export("initWithCoder:")]
        public ConnectionDocumentViewController (NSCoder coder) : base (coder)
        {
            SetDefaultValues();
        }

        public ConnectionDocumentViewController(Connection connection) : base(connection, "ConnectionDocumentViewController", NSBundle.MainBundle)
        {
            SetDefaultValues();
        }

        [Outlet]
        private NSBox bHeaderBox { get; set; }

        [Outlet]
        private RDMImagePicker ipEntryImage { get; set; }

        [Outlet]
        private NSTextField txtName { get; set; }

        public ConnectionDocumentView View
        {
            get { return (ConnectionDocumentView)base.View; }
        }

        /// <summary>
        /// Every constructor calls this after the base constructor has run, and it dereferences
        /// ConnectionModel and its Document, so both must already be available.
        /// </summary>
        void SetDefaultValues()
        {
            displayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.Minimized && ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.FullscreenAll;
            unsupportedDisplayMode = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.Undefined;

            EmbedDataInXml = (ConnectionModel.Document.DocumentType == DocumentConnectionType.PasswordList);

            // Folder content becomes Private only when the data source supports private
            // attachments and the entry is neither a template nor a child; every other
            // folder-content entry falls back to Embedded, and other document types keep their
            // current data mode.
            if (ConnectionModel.Document.DocumentType == DocumentConnectionType.FolderContent && ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported && !ConnectionModel.IsTemplate && !ConnectionModel.IsChild)
            {
                ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.Private);
            }
            else if (ConnectionModel.Document.DocumentType == DocumentConnectionType.FolderContent)
            {
                ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.Embedded);
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            //Bind image view to model image
            ipEntryImage.Bind(new NSString("Image"),
                              ConnectionModel, "Image",
                              ObjectHelper.NSDictionaryEmpty);

            ipEntryImage.Bind(new NSString("Name"),
                              ConnectionModel, "Name",
                              ObjectHelper.NSDictionaryEmpty);

            // The picker receives the method itself rather than its result, so it can build the
            // default list whenever it needs one.
            ipEntryImage.AddDefaultImageList(GetDefaultImages);
            
            // Element 0 is used only when GetDefaultImages returns a non-empty array (the type has
            // a default image).
            if (ConnectionModel.Image == null && GetDefaultImages().Length > 0)
            {
                ipEntryImage.Image = (NSImage)GetDefaultImages()[0].Image;
            }

            // Pushes the stored sub-mode through DisplayModeChanged so the view starts on the
            // saved mode; skipped when there is no connection.
            if (Connection != null)
            {
                DisplayModeChanged(Connection.SubMode);
            }

            // The handler runs each time the view moves to a window, so the name field regains
            // focus each time.
            View.DidMoveToWindow += () =>
            {
                txtName.BecomeFirstResponder();
            };

            // The Initial option makes ObserveValue run immediately, recomputing the display flags
            // from the model; Release removes this observer, and the two calls must stay paired.
            ConnectionModel.AddObserver(this, "DisplayMode".ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
        }

        public override void CalculatePreferredSize()
        {
            // The preferred size is simply the header box's current frame, so the header's layout
            // decides how large the view asks to be.
            var height = bHeaderBox.Frame.Height;
            var width = bHeaderBox.Frame.Width;

            View.PreferredSize = new CGSize(width, height);
        }

	    /// <summary>
	    /// Handles only notifications sent by ConnectionModel for DisplayMode or
	    /// IndexedDisplayMode; any other key path or sender goes to the base class.
	    /// </summary>
	    public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context)
	    {
            if (keyPath == "DisplayMode")
            {
                if (control == ConnectionModel)
                {
                    // This test matches the one in SetDefaultValues, so the value after the
                    // initial notification agrees with the constructor's value.
                    DisplayMonitorEnabled = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.Minimized && ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.FullscreenAll;
                    // Assigning through the properties rather than the fields raises the change
                    // notifications that bound controls need.
                    UnsupportedDisplayMode = ConnectionModel.Connection.DisplayMode != ConnectionDisplayMode.Undefined;
                    return;
                }
            }

            if (keyPath == "IndexedDisplayMode")
            {
                if (control == ConnectionModel)
                {
                    // The new value is read under the change dictionary's new key; if it is not an
                    // NSNumber, the notification is consumed without calling DisplayModeChanged.
                    var val = (change[AppkitConstants.NSKeyValueChangeNewKey] as NSNumber);

                    if (val != null)
                        DisplayModeChanged(val.Int32Value);
                    return;
                }
            }

            base.ObserveValue(keyPath, control, change, context);
        }

        /// <summary>
        /// Each exported setter below wraps the write in WillChangeValue and DidChangeValue using
        /// the same key as its Export name, so bindings to that key refresh; the keys must stay
        /// identical.
        /// </summary>
        [Export("availableDisplayModes")]
        public NSArray AvailableDisplayModes
        {
            get { return availableDisplayModes; }
            set
            {
                WillChangeValue("availableDisplayModes");
                availableDisplayModes = value;
                DidChangeValue("availableDisplayModes");
            }
        }

        [Export("displayMonitorEnabled")]
        public bool DisplayMonitorEnabled
        {
            get { return displayMonitorEnabled; }
            set
            {
                WillChangeValue("displayMonitorEnabled");
                displayMonitorEnabled = value;
                DidChangeValue("displayMonitorEnabled");
            }
        }

        /// <summary>
        /// Reads through to the data source on every get and has no setter, so it never raises
        /// change notifications.
        /// </summary>
        [Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource
        {
            get { return Kernel.ConnectionService.DataSource.IsAdvancedDataSource; }
        }

        [Export("supportEmbedded")]
        public bool SupportEmbedded
        {
            get { return supportEmbedded; }
            set
            {
                WillChangeValue("supportEmbedded");
                supportEmbedded = value;
                DidChangeValue("supportEmbedded");
            }
        }

        [Export("supportExternal")]
        public bool SupportExternal
        {
            get { return supportExternal; }
            set
            {
                WillChangeValue("supportExternal");
                supportExternal = value;
                DidChangeValue("supportExternal");
            }
        }

        [Export("unsupportedDisplayMode")]
        public bool UnsupportedDisplayMode
        {
            get { return unsupportedDisplayMode; }
            set
            {
                WillChangeValue("unsupportedDisplayMode");
                unsupportedDisplayMode = value;
                DidChangeValue("unsupportedDisplayMode");
            }
        }

		#region Action

        /// <summary>
        /// Opens a multi-select group picker over the private connection list when that service is
        /// current, otherwise over the main list. Cancelling or selecting nothing leaves Group
        /// unchanged. Selected nodes without a parent are skipped, and the rest add their Tag text
        /// joined by semicolons: selecting nodes tagged A and B\C plus a root node gives A;B\C,
        /// which replaces the previous Group value.
        /// </summary>
        [Action("butBrowserClick:")]
        void butBrowserClick(NSObject sender)
		{
			var groups = new SelectGroupController
			{
				ShowSessionGroup = true,
				AllowsMultipleSelection = true
			};
            if (Kernel.PrivateConnectionService.IsCurrent)
            {
				groups.LoadConnectionList(Kernel.PrivateConnectionService.Connections);

            }
            else
            {
				groups.LoadConnectionList(Kernel.ConnectionService.Connections);
			}


			if (System.Windows.Forms.DialogResult.Cancel == DialogHelper.RunSheetForController(groups) 
                || groups.SelectedNodes.IsNullOrEmpty())
				return;

            string val = String.Empty;

            foreach (var node in groups.SelectedNodes)
            {
                if (node.ParentNode != null)
                {
                    if (!String.IsNullOrEmpty(val))
                    {
                        val += ";";
                    }

                    val += node.Tag.ToString();
                }
				
            }
            ConnectionModel.Group = val;
        }

        #endregion

		#region Release

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call finds nothing left to
        /// dispose.
        /// </summary>
        void UnglueOutlet()
        {
            if (ipEntryImage != null)
            {
                ipEntryImage.Dispose();
                ipEntryImage = null;
            }
            if (txtName != null)
            {
                txtName.Dispose();
                txtName = null;
            }
            if (bHeaderBox != null)
            {
                bHeaderBox.Dispose();
                bHeaderBox = null;
            }
        }
		#endregion

        /// <summary>
        /// Order matters: base checks run first, then IsValid, which may also fill a blank name
        /// with DefaultName, and only then SetFile, so the file is read only for entries that
        /// passed validation. Folder content and RdpConfigFile documents skip SetFile.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;
           
			if (!IsValid())
				return false;

            if (ConnectionModel.Document.DocumentType != DocumentConnectionType.FolderContent && ConnectionModel.Document.DocumentType != DocumentConnectionType.RdpConfigFile)
            {
                SetFile();
            }

            return true;
        }

        /// <summary>
        /// Removes the observer added in AwakeFromNib only after the base release succeeds; a
        /// failed base release leaves it registered.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            ConnectionModel.RemoveObserver(this, "DisplayMode", IntPtr.Zero);

            return true;
        }

        #region SaveSelectedType

        /// <summary>
        /// Only the first selected descriptor is used: its type value is converted to a document
        /// type, and its sub-type is copied to the document.
        /// </summary>
        public override void SaveSelectedType(IEnumerable<IConnectionTypeDescriptor> selectedTypeDescriptors)
        {
            var firstCategory = selectedTypeDescriptors.FirstOrDefault();

            var type = DocumentTypeDescriptor.ToConnectionDocumentType(firstCategory.TypeValue);
            ConnectionModel.Document.DocumentType = type;
            ConnectionModel.Document.ConnectionSubType = firstCategory.SubType;
        }

        #endregion

        public override void SetImage(NSImage image)
        {
            ipEntryImage.Image = image;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, showing one validation message.
        /// The three data-mode checks are skipped in template mode. Linked, Private and Embedded
        /// documents other than folder content and RdpConfigFile need a filename, and for a new
        /// entry the file must also exist on disk; Url mode needs only a non-empty value unless the
        /// type is folder content.
        /// </summary>
        private bool IsValid()
        {
            if (!IsTemplateMode)
            {
                if (ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Linked)
                {
                    if (ConnectionModel.Document.DocumentType != DocumentConnectionType.FolderContent
                        && ConnectionModel.Document.DocumentType != DocumentConnectionType.RdpConfigFile)
                    {
                        if (String.IsNullOrEmpty(ConnectionModel.Document.Filename) || (IsNew && !System.IO.File.Exists(ConnectionModel.Document.Filename)))
                        {
                            UIManager.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                            return false;
                        }
                    }
                }
            }

            if (!IsTemplateMode)
            {
                if (ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Url)
                {
                    if (String.IsNullOrEmpty(ConnectionModel.Document.Filename))
                    {
                        if (ConnectionModel.Document.DocumentType != DocumentConnectionType.FolderContent)
                        {
                            UIManager.ShowValidationMessage(MsgResources.TheUrlIsNotValid);
                            return false;
                        }
                    }
                }
            }

            if (!IsTemplateMode)
            {
                if (ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Private || ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Embedded)
                {
                    if (ConnectionModel.Document.DocumentType != DocumentConnectionType.FolderContent && ConnectionModel.Document.DocumentType != DocumentConnectionType.RdpConfigFile)
                    {
                        if (String.IsNullOrEmpty(ConnectionModel.Document.Filename) || (IsNew && !System.IO.File.Exists(ConnectionModel.Document.Filename)))
                        {
                            UIManager.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                            return false;
                        }
                    }
                }
            }

            // An empty name is accepted when DefaultName is not blank, because the name is filled
            // in at the end.
            if (String.IsNullOrEmpty(ConnectionModel.Name))
            {
                if (String.IsNullOrWhiteSpace(DefaultName))
                {
                    UIManager.ShowValidationMessage(MsgResources.TheNameIsRequired);
                    return false;
                }
            }

            if (!CanSaveInGroup(ConnectionModel.Group, IsNew))
            {
                return false;
            }

			// Runs only after every check has passed, so a rejected entry keeps its name as typed;
			// whitespace-only names are replaced as well.
			if (String.IsNullOrWhiteSpace(ConnectionModel.Name))
			{
				ConnectionModel.Name = DefaultName;
			}
			
			return true;
        }
        
        /// <summary>
        /// Returns the type's default large image first, followed by the colored variants for the
        /// connection; with no default image the result is empty, which AwakeFromNib checks before
        /// reading element 0.
        /// </summary>
        private RDMImage[] GetDefaultImages()
        {
            var defaultSmalImage = Kernel.ImageService.GetDefaultLargeImage(ConnectionModel.Connection.Document.DocumentType, ConnectionModel.Connection.Document.ConnectionSubType);
            
            if (defaultSmalImage != null)
            {
                var images = new List<RDMImage>();
                images.Add(new RDMImage(defaultSmalImage));

                var defaultImages = RDMImagePicker.GetDefaultColoredLargeImages(Connection).ToArray();

                if (defaultImages != null)
                {
                    images.AddRange(defaultImages);
                }

                return images.ToArray();
            }
            else
            {
                return new RDMImage[0];
            }
        }

        /// <summary>
        /// Returns info only for a new entry that is still in Private mode, carrying the file path
        /// and a null second argument. SetFile calls this last, so a PasswordList entry it has just
        /// switched to Embedded gets null.
        /// </summary>
        private global::RemoteDesktopManager.AddOn.EmbeddedDataInfo GetEmbeddedDataInfo(string filename)
        {
            if (IsNew && ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Private)
            {
                return new global::RemoteDesktopManager.AddOn.EmbeddedDataInfo(filename, (string)null);
            }

            return null;
        }

        /// <summary>
        /// Must run after IsValid, which ensures a new entry's file exists before it is read.
        /// </summary>
        private void SetFile()
        {
            // The full path is kept here because Filename is cut down to the bare file name below,
            // while the size and embedded info still need the full path; for example,
            // docs/report.pdf becomes report.pdf.
            string filename = ConnectionModel.Document.Filename;

            if (ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Private)
            {
                // Existing private entries keep their Filename and Size unchanged.
                if (IsNew)
                {
                    if (EmbedDataInXml)
                    {
                        ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.Embedded);
                        ConnectionModel.Document.Data = FileUtils.ReadAllBytes(ConnectionModel.Document.Filename);
                    }

                    ConnectionModel.Document.Filename = System.IO.Path.GetFileName(filename);
                    ConnectionModel.Document.Size = FileUtils.GetFileSize(filename);
                }
            }
            else if (ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Url)
            {
                // Url mode stores -1 as the size instead of reading any file.
                ConnectionModel.Document.Size = -1;
            }
            else
            {
                // Every remaining mode reads the size from Filename as given, with no existence
                // check here.
                ConnectionModel.Document.Size = FileUtils.GetFileSize(filename);
            }

            ConnectionModel.EmbeddedDataInfo = GetEmbeddedDataInfo(filename);
        }
	}
}
