/*
 * Defines the macOS settings editors for document entries and computer-style group entries. Each
 * controller is tied to one or more type descriptors through EditorForTypeDescriptor attributes
 * and loads a nib named after itself from the main bundle. Controllers set up bindings in
 * AwakeFromNib, and OnBeforeOKClick prepares the model before the base class accepts the dialog.
 * The general document controller picks a tab from the document's data mode and clears the
 * filename when that mode changes. The PDF controller hosts the general controller's view inside
 * its own first tab, and the RTF controller keeps a snapshot of the original text to detect edits.
 */
using CoreGraphics;
using Foundation;
using System;
using System.IO;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Client.Services;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager.Services.Mac;
using ObjCRuntime;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Connectors.Ssh.Templates;
using Device = Daldevel.RemoteDesktopManager.Business.Device;
using Daldevel.RemoteDesktopManager.Business.Connectors.Windows;
using Daldevel.RemoteDesktopManager.Business.DynamicConnection;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Restful;
using Daldevel.RemoteDesktopManager.Business.Connectors.Awake;
using Daldevel.RemoteDesktopManager.Business.Connectors.PasswordManagement;
using Daldevel.RemoteDesktopManager.Business.Connectors.SNMP;
using Daldevel.RemoteDesktopManager.Business.Connectors.TeamViewer;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Business.Connectors.Empty;
using Daldevel.RemoteDesktopManager.Business.Connectors.Web;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.RemoteDesktopManager.Business.Connectors.ActiveSSH;
using Daldevel.RemoteDesktopManager.Business.Connectors.AnyDesk;
using Daldevel.RemoteDesktopManager.Business.Connectors.Arca;
using Daldevel.RemoteDesktopManager.Business.Connectors.AzureBastion;
using Daldevel.RemoteDesktopManager.Business.Connectors.ESXiManagement;
using Daldevel.RemoteDesktopManager.Business.Connectors.FileTransfer.CloudDrives;
using Daldevel.RemoteDesktopManager.Business.Connectors.FileTransfer.SFTP;
using Daldevel.RemoteDesktopManager.Business.Connectors.GenericHost;
using Daldevel.RemoteDesktopManager.Business.Connectors.HyperV;
using Daldevel.RemoteDesktopManager.Business.Connectors.KeePass;
using Daldevel.RemoteDesktopManager.Business.Connectors.KeePassXC;
using Daldevel.RemoteDesktopManager.Business.Connectors.LogMeIn;
using Daldevel.RemoteDesktopManager.Business.Connectors.LogMeInPro;
using Daldevel.RemoteDesktopManager.Business.Connectors.ManageEngine.AssetsExplorer;
using Daldevel.RemoteDesktopManager.Business.Connectors.ManageEngine.PAM360;
using Daldevel.RemoteDesktopManager.Business.Connectors.OnePasswordManagementConnector;
using Daldevel.RemoteDesktopManager.Business.Connectors.Personnal.Email;
using Daldevel.RemoteDesktopManager.Business.Connectors.Personnal.PhoneCall;
using Daldevel.RemoteDesktopManager.Business.Connectors.PersonnalServer.Database;
using Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.OpenSSH;
using Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.WakeOnLan;
using Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.Web;
using Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.WMI;
using Daldevel.RemoteDesktopManager.Business.Connectors.PSPasswordManagement;
using Daldevel.RemoteDesktopManager.Business.Connectors.Pulseway;
using Daldevel.RemoteDesktopManager.Business.Connectors.Remmina;
using Daldevel.RemoteDesktopManager.Business.Connectors.RustDesk;
using Daldevel.RemoteDesktopManager.Business.Connectors.SecretServer;
using Daldevel.RemoteDesktopManager.Business.Connectors.SecWeb;
using Daldevel.RemoteDesktopManager.Business.Connectors.SecWebBrowser.Edge;
using Daldevel.RemoteDesktopManager.Business.Connectors.ServerSuite;
using Daldevel.RemoteDesktopManager.Business.Connectors.SPICE;
using Daldevel.RemoteDesktopManager.Business.Connectors.SSMS;
using Daldevel.RemoteDesktopManager.Business.Connectors.SystemTools.Mac;
using Daldevel.RemoteDesktopManager.Business.Connectors.TeamPass;
using Daldevel.RemoteDesktopManager.Business.Connectors.Telnet;
using Daldevel.RemoteDesktopManager.Mac;
using Daldevel.RemoteDesktopManager.Business.Connectors.TightVNC;
using Daldevel.RemoteDesktopManager.Business.Connectors.UltraVNC;
using Daldevel.RemoteDesktopManager.Business.Connectors.VMWareHorizon;
using Daldevel.RemoteDesktopManager.Business.Connectors.Win;
using Daldevel.RemoteDesktopManager.Business.Connectors.WindowsPasswordManagement;
using Daldevel.RemoteDesktopManager.Business.Connectors.WindowsTerminalServices;
using Daldevel.RemoteDesktopManager.Business.Connectors.Wizard;
using Daldevel.RemoteDesktopManager.Business.Connectors.WynshSoftwarePasswordSecure;
using Daldevel.RemoteDesktopManager.Business.Connectors.ZenPak;
using Daldevel.RemoteDesktopManager.Business.Connectors.ZOHOVault;

namespace Daldevel.RemoteDesktopManager
{
    #region Generic Document

    /// <summary>
    /// Every document type listed here shares this one editor; PDF and RTF text documents are
    /// mapped to their own controllers further down.
    /// </summary>
    [EditorForTypeDescriptor(typeof(VisioDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (VideoDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (SpreadsheetDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (WordDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (RDDDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (RichTextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (TextPlainDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (PowerPointDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (DefaultDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (EmailDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (TextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (CertificateDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (ExcelDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (OneNoteDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (PhonebookDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (HtmlDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof (ImageDocumentTypeDescriptor))]

    [Register("GeneralDocumentSettingsViewController")]
    public class GeneralDocumentSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Tab items for the three ways a document's data can be held; the DocumentDataMode
        /// observer in AwakeFromNib selects among them.
        /// </summary>
        [Outlet]
        NSTabViewItem embeddedInAttachmentTabItem { get; set; }

        [Outlet]
        NSTabViewItem linkTabItem { get; set; }

        [Outlet]
        NSTabView tabView { get; set; }

        [Outlet]
        NSTabViewItem urlTabItem { get; set; }

        /// <summary>
        /// Backing field for the KVO-exposed CanStoreInDatabase, which only
        /// HandleIsNewAndEmbedDataInXml assigns.
        /// </summary>
        bool canStoreInDatabase;

        /// <summary>
        /// True only for Text documents; read just once, in HandleIsNewAndEmbedDataInXml.
        /// </summary>
        bool embedDataInXml;

        public GeneralDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GeneralDocumentSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named GeneralDocumentSettingsViewController; OnBrowse later casts the
        /// descriptor given here to DocumentTypeDescriptor.
        /// </summary>
        public GeneralDocumentSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"GeneralDocumentSettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Shows a file picker as a sheet on the editor's window and stores the chosen file's path
        /// as the document filename.
        /// </summary>
        [Action("butBrowseClick:")]
        void OnBrowse(NSObject sender)
        {

            NSOpenPanel openPanel = new NSOpenPanel
            {
                CanChooseFiles = true,
                ReleasedWhenClosed = true
            };

            // The cast requires the descriptor to be a DocumentTypeDescriptor; a null or empty
            // Filter leaves the panel without a type restriction, so any file can be picked.
            var types = ((DocumentTypeDescriptor)ConnectionTypeDescriptor).Filter;
            if (types != null && types.Length > 0)
            {
                openPanel.AllowedFileTypes = types;
            }

            openPanel.BeginSheet(View.Window, (result) =>
            {
                // 1 is the OK response of the panel; cancelling leaves Filename as it was.
                if (result == 1)
                {
                    ConnectionModel.Document.Filename = openPanel.Url.Path;
                }

            });
        }

        [Action("butNavigateClick:")]
        void OnNavigate(NSObject sender)
        {
            // Opens the stored filename in a web browser through the kernel service; the returned
            // result is not inspected.
            Business.Connectors.Results.ConnectionResult connectionResult = Kernel.WebBrowserService.OpenBrowser(ConnectionModel.Document.Filename);
        }

        /// <summary>
        /// Disposes each outlet and sets it to null, so a repeated call skips controls that were
        /// already released.
        /// </summary>
        void DisposeControls()
        {
            if (this.tabView != null)
            {
                tabView.Dispose();
                this.tabView = null;
            }

            if (this.linkTabItem != null)
            {
                linkTabItem.Dispose();
                this.linkTabItem = null;
            }

            if (this.embeddedInAttachmentTabItem != null)
            {
                embeddedInAttachmentTabItem.Dispose();
                this.embeddedInAttachmentTabItem = null;
            }

            if (this.urlTabItem != null)
            {
                urlTabItem.Dispose();
                this.urlTabItem = null;
            }
        }

        /// <summary>
        /// Exported under the KVO key canStoreInDatabase; the Will/DidChangeValue pair in the
        /// setter lets nib bindings see each change.
        /// </summary>
        [Export("canStoreInDatabase")]
        public bool CanStoreInDatabase
        {
            get
            {
                return this.canStoreInDatabase;
            }

            set
            {
                this.WillChangeValue("canStoreInDatabase");
                this.canStoreInDatabase = value;
                this.DidChangeValue("canStoreInDatabase");
            }
        }

        /// <summary>
        /// Narrows the base view to the concrete view class; the cast fails if the nib's root view
        /// is of another type.
        /// </summary>
        public new GeneralDocumentSettingsView View
        {
            get
            {
                return (GeneralDocumentSettingsView)base.View;
            }
        }

        /// <summary>
        /// Plain property with no KVO notification, unlike CanStoreInDatabase, so nothing bound in
        /// the nib observes it.
        /// </summary>
        bool EmbedDataInXml
        {
            get
            {
                return embedDataInXml;
            }
            set
            {
                embedDataInXml = value;
            }
        }

        /// <summary>
        /// Runs in order: copy IsNew onto the document, normalize the data mode, compute the
        /// storage flags, then start the observer that keeps the visible tab in step with the data
        /// mode.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // This copies IsNew as it stands before HandleIsNewAndEmbedDataInXml recomputes it
            // from the filename a few steps later.
            ConnectionModel.Document.IsNew = IsNew;

            // A new document on a data source with private attachments, or any document in
            // Database mode, is switched to Embedded. For example, an existing Database-mode
            // document becomes Embedded even when private attachments are not supported.
            if ((ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported && IsNew) || ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.Database)
            {
                ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.Embedded);
            }

            HandleIsNewAndEmbedDataInXml();

            // The Initial option fires the callback once right away, so the tab matches the
            // starting mode. That first notification carries no old value, so it never clears the
            // filename.
            ObservingHandler.StartObserving(this, "ConnectionModel.Document.DocumentConnection.DocumentDataMode", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Old | NSKeyValueObservingOptions.Initial, (keyPath, ofObject, change) =>
            {
                switch (ConnectionModel.Document.DocumentConnection.DocumentDataMode)
                {
                    case DocumentDataMode.Link:
                        tabView.Select(linkTabItem);
                        break;
                    case DocumentDataMode.Url:
                        tabView.Select(urlTabItem);
                        break;
                    // Any mode other than Link or Url, including Embedded, shows the embedded
                    // attachment tab.
                    default:
                        tabView.Select(embeddedInAttachmentTabItem);
                        break;
                }

                // The filename is emptied only when both old and new entries are EnumValueModel
                // and their values differ. Switching from Link to Url empties it, while a
                // notification repeating the same value, or one without an old entry, keeps it.
                NSObject oldValue;
                NSObject newValue;
                if (change.TryGetValue(new NSString("old"), out oldValue))
                {
                    if (oldValue is EnumValueModel)
                    {
                        if (change.TryGetValue(new NSString("new"), out newValue))
                        {
                            if (newValue is EnumValueModel)
                            {
                                if (((EnumValueModel)newValue).Value != ((EnumValueModel)oldValue).Value)
                                {
                                    ConnectionModel.Document.Filename = string.Empty;
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// A document counts as new when Filename is null or empty. CanStoreInDatabase is true when
        /// the data source supports private attachments and the document is either Text or new;
        /// otherwise it is false. For example, a Text document with a filename is true on a
        /// supporting source and false on one without that support.
        /// </summary>
        void HandleIsNewAndEmbedDataInXml()
        {
            IsNew = string.IsNullOrEmpty(ConnectionModel.Document.Filename);
            EmbedDataInXml = (ConnectionModel.Document.DocumentType == DocumentConnectionType.Text);

            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported && EmbedDataInXml)
            {
                CanStoreInDatabase = true;
            }
            else if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported && IsNew)
            {
                CanStoreInDatabase = true;
            }
            else
            {
                CanStoreInDatabase = false;
            }
        }
    }

    /// <summary>
    /// Root view class for the PDF editor's nib; it adds no behavior of its own.
    /// </summary>
    [Register("PDFDocumentSettingsView")]
    public class PDFDocumentSettingsView : BaseView
    {
        public PDFDocumentSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PDFDocumentSettingsView(NSCoder coder) : base(coder)
        {
        }

        void DisposeControls()
        {
        }
    }

    /// <summary>
    /// PDF documents get their own editor, which embeds the general document editor inside its
    /// first tab.
    /// </summary>
    [Register("PDFDocumentSettingsViewController")]
    [EditorForTypeDescriptor(typeof(PDFDocumentTypeDescriptor))]
    public class PDFDocumentSettingsViewController : BaseSettingsViewController
    {
        [Outlet]
        NSTabView tvTabs { get; set; }

        public PDFDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PDFDocumentSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public PDFDocumentSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"PDFDocumentSettingsViewController", NSBundle.MainBundle)
        {
        }

        void DisposeControls()
        {
            if (this.tvTabs != null)
            {
                tvTabs.Dispose();
                this.tvTabs = null;
            }
        }

        public new PDFDocumentSettingsView View
        {
            get
            {
                return (PDFDocumentSettingsView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // A second controller built from the same descriptor; only its view is used, and it is
            // placed into the first tab below.
            var vc = new GeneralDocumentSettingsViewController(ConnectionTypeDescriptor);

            // The binding makes the inner controller's IsNew follow this controller's IsNew; the
            // direct assignment sets its starting value.
            vc.Bind("IsNew".ToNSString(), this, "IsNew", ObjectHelper.NSDictionaryEmpty);
            vc.IsNew = IsNew;

            // Indexes the first tab directly, so the nib's tab view must contain at least one
            // item.
            tvTabs.Items[0].View = vc.View;
        }
    }

    /// <summary>
    /// Root view class for the rich text editor's nib, with no behavior of its own.
    /// </summary>
    [Register("TextRtfDocumentSettingsView")]
    public class TextRtfDocumentSettingsView : BaseView
    {
        public TextRtfDocumentSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TextRtfDocumentSettingsView(NSCoder coder) : base(coder)
        {
        }

        void DisposeControls()
        {
        }
    }

    /// <summary>
    /// Editor for rich text documents; the text is exposed to the nib through the KVO-compliant
    /// EditedText.
    /// </summary>
    [EditorForTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor))]
    [Register("TextRtfDocumentSettingsViewController")]
    public class TextRtfDocumentSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Holds the text the user is editing, while textAttributedString keeps the snapshot taken
        /// in AwakeFromNib for comparison.
        /// </summary>
        NSAttributedString editedText;

        NSAttributedString textAttributedString;

        public TextRtfDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TextRtfDocumentSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public TextRtfDocumentSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"TextRtfDocumentSettingsViewController", NSBundle.MainBundle)
        {
        }

        void DisposeControls()
        {
        }

        /// <summary>
        /// Exported under the KVO key editedText so the nib's text view can bind to it and see each
        /// change.
        /// </summary>
        [Export("editedText")]
        public NSAttributedString EditedText
        {
            get
            {
                return this.editedText;
            }

            set
            {
                this.WillChangeValue("editedText");
                this.editedText = value;
                this.DidChangeValue("editedText");
            }
        }

        public new TextRtfDocumentSettingsView View
        {
            get
            {
                return (TextRtfDocumentSettingsView)base.View;
            }
        }

        /// <summary>
        /// Both fields start from the model's text; textAttributedString stays as the baseline that
        /// OnBeforeOKClick compares against.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            textAttributedString = ConnectionModel.TextAttributedString;
            EditedText = this.textAttributedString;
        }

        /// <summary>
        /// Compares the exported string forms, not the object references. A fresh GUID is assigned
        /// when no EmbeddedDataID exists yet or the text differs; unchanged text keeps its existing
        /// ID. The edited text is then written back, and the base class decides whether the dialog
        /// closes.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            var textChanged = this.EditedText.ExportToString() != this.textAttributedString.ExportToString();

            if (string.IsNullOrEmpty(ConnectionModel.Document.EmbeddedDataID) || textChanged)
            {
                ConnectionModel.Document.EmbeddedDataID = Guid.NewGuid().ToString();
            }
            ConnectionModel.TextAttributedString = this.EditedText;
            return base.OnBeforeOKClick();
        }

    }

    #endregion


    #region Group Connection

    /// <summary>
    /// Root view class for the computer group editor's nib, with no behavior of its own.
    /// </summary>
    [Register("ComputerGroupSettingsView")]
    public class ComputerGroupSettingsView : BaseView
    {
        public ComputerGroupSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ComputerGroupSettingsView(NSCoder coder) : base(coder)
        {
        }

        void DisposeControls()
        {
        }
    }

    /// <summary>
    /// One editor serves the workstation, printer, server, computer and device group types.
    /// </summary>
    [Register("ComputerGroupSettingsViewController")]
    [EditorForTypeDescriptor(typeof(GroupWorkstationConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupPrinterConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupServerConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupComputerConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupDeviceConnectionTypeDescriptor))]
    public class ComputerGroupSettingsViewController : BaseGroupSettingsViewController
    {
        [Outlet]
        PasswordQualityView pqvPasswordQuality { get; set; }

        [Outlet]
        RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Group types for which OnBeforeOKClick defers to the base class; these are the same five
        /// kinds as the descriptors on this class.
        /// </summary>
        private static readonly GroupConnectionType[] whitelistForGroupPasswordGeneration = new[]
        {
            GroupConnectionType.Workstation,
            GroupConnectionType.Server,
            GroupConnectionType.Printer,
            GroupConnectionType.Computer,
            GroupConnectionType.Device
        };

        public ComputerGroupSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ComputerGroupSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public ComputerGroupSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"ComputerGroupSettingsViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Opens a host picker with no preselection; a null result leaves the current Host
        /// unchanged.
        /// </summary>
        [Action("butSelectComputerClick:")]
        void OnSelectComputer(NSObject sender)
        {
            var selected = Kernel.UIService.SelectHost(null);
            if (selected != null)
            {
                ConnectionModel.GroupDetails.Host = selected;
            }
        }

        /// <summary>
        /// Disposes both password outlets and sets them to null, so a repeated call skips controls
        /// that were already released.
        /// </summary>
        void DisposeControls()
        {
            if (this.pqvPasswordQuality != null)
            {
                pqvPasswordQuality.Dispose();
                this.pqvPasswordQuality = null;
            }

            if (this.pvPassword != null)
            {
                pvPassword.Dispose();
                this.pvPassword = null;
            }
        }

        public new ComputerGroupSettingsView View
        {
            get
            {
                return (ComputerGroupSettingsView)base.View;
            }
        }

        /// <summary>
        /// Configures the password controls before calling base.AwakeFromNib, unlike the other
        /// controllers here, which call the base first.
        /// </summary>
        public override void AwakeFromNib()
        {
            this.pvPassword.ShowOptionButton = true;
            this.pvPassword.ShowToggleButton = true;

            // The value 1 turns on continuous updates, so each keystroke reaches
            // GroupDetails.Password immediately instead of only when editing ends.
            this.pvPassword.TextField.Bind("Value".ToNSString(), ConnectionModel.GroupDetails, "Password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            // Value2 of the text field is bound to this controller's BindingSource, separately
            // from the Value binding above.
            this.pvPassword.TextField.Bind("Value2".ToNSString(), this, "BindingSource", ObjectHelper.NSDictionaryEmpty);

            // The quality indicator reads the same GroupDetails.Password that the text field
            // writes, so its rating follows each keystroke.
            pqvPasswordQuality.Bind("PasswordString".ToNSString(), ConnectionModel.GroupDetails, "Password", ObjectHelper.NSDictionaryEmpty);

            // The view's Value2 is bound to ConnectionModel.Password, which is a different
            // property from the GroupDetails.Password used by the text field.
            this.pvPassword.Bind("Value2".ToNSString(), this.ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);

            base.AwakeFromNib();
        }

        /// <summary>
        /// Any group type outside the list returns true at once, which accepts the dialog without
        /// the base class's checks; listed types go through the base class.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!whitelistForGroupPasswordGeneration.Contains(this.ConnectionModel.GroupDetails.GroupType))
            {
                return true;
            }

            return base.OnBeforeOKClick();
        }
    }

    /// <summary>
    /// Root view class for contact group settings; no controller in this code refers to it.
    /// </summary>
    [Register("ContactGroupSettingsView")]
    public class ContactGroupSettingsView : BaseView
    {
        public ContactGroupSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ContactGroupSettingsView(NSCoder coder) : base(coder)
        {
        }

        void DisposeControls()
        {
        }
    }
    #endregion
}
