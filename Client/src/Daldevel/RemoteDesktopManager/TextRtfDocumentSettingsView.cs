/*
 * Holds the view and controller for editing a rich-text document, plus a general document view.
 * When the nib loads, the controller snapshots the connection's attributed text into initialText
 * and EditedText, and the bound editor then changes EditedText. On OK it compares the two, gives
 * the document a new embedded-data ID when the text changed or none exists yet, and writes the
 * edited text back to the model.
 */
using System;
using System.IO.Compression;

using Foundation;
using AppKit;

using Client;

using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TextRtfDocumentSettingsView")]
    public class TextRtfDocumentSettingsView 
        : BaseView
    {
        public TextRtfDocumentSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TextRtfDocumentSettingsView(NSCoder coder) : base(coder)
        {
        }
    }

    [EditorForTypeDescriptor(typeof(TextRtfDocumentTypeDescriptor))]
    [Register("TextRtfDocumentSettingsViewController")]
    public class TextRtfDocumentSettingsViewController
        : BaseSettingsViewController
    {
        /// <summary>
        /// Exposed as "editedText" for the text view binding.
        /// </summary>
        NSAttributedString _editedText;
        /// <summary>
        /// Baseline kept to decide on OK whether the text was changed.
        /// </summary>
        NSAttributedString initialText;

        #region Constructor
        public TextRtfDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TextRtfDocumentSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public TextRtfDocumentSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, Constants.TextRtfDocumentDefaultXibName, NSBundle.MainBundle)
        {
        }
        #endregion

        [Export("editedText")]
        public NSAttributedString EditedText
        {
            get
            {
                return _editedText;
            }
            set
            {
                WillChangeValue("editedText");
                _editedText = value;
                DidChangeValue("editedText");
            }
        }

        public TextRtfDocumentSettingsView View
        {
            get { return (TextRtfDocumentSettingsView)base.View; }
        }

        #region Overrides
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            initialText = ConnectionModel.TextAttributedString;
            
            EditedText = initialText;
        }

        public override bool OnBeforeOKClick()
        {
            // Compares the exported strings, not object references, so equal content counts as
            // unchanged; the flag is true when the text differs.
            bool newSameDocument = (EditedText.ExportToString() != initialText.ExportToString()); //Compare if the document has changed

            // An unchanged document that already has an ID keeps it; a missing ID or edited text
            // gets a fresh Guid.
            if (string.IsNullOrEmpty(ConnectionModel.Document.EmbeddedDataID) || newSameDocument)
            {
                //Getting new ID, so RDM will re-upload the document to the source
                ConnectionModel.Document.EmbeddedDataID = Guid.NewGuid().ToString();
            }
            
            // The model receives the edited text before the base OK handling runs.
            ConnectionModel.TextAttributedString = EditedText;

            return base.OnBeforeOKClick();
        }
        #endregion
    }



    [Register("ConnectionDocumentView")]
    public class ConnectionDocumentView 
        : BaseView
    {
     
        /// <summary>
        /// Both constructors call Initialize, whether the view is built from a native handle or
        /// decoded from a nib.
        /// </summary>
        public ConnectionDocumentView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public ConnectionDocumentView(NSCoder coder) : base(coder)
        {
            Initialize();
        }
    }


}
