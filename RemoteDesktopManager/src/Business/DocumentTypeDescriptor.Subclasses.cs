/*
 * Concrete document type descriptors, one class per document connection type. Each passes a
 * resource display name, a type and an SVG icon name to the DocumentTypeDescriptor base, then sets
 * its file filter, default extension, category and support flags. A derived constructor runs after
 * its base constructor, so settings made there override the base. OfficeDocumentTypeDescriptor is
 * an intermediate base that turns embedding off for the Word, Excel and PowerPoint descriptors.
 * Three descriptors override CreateConnector: documentation opens through ActionManager and yields
 * no connector, while spreadsheet and text editor pick an embedded or external connector from the
 * open mode.
 */
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Services.Commands;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Certificates use the certificate filter and the .pfx extension; the support flags keep
    /// whatever values the base class sets.
    /// </summary>
    public class CertificateDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public CertificateDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Certificate, DocumentConnectionType.Certificate, SvgNames.Certificate)
        {
            Filter = FilterConsts.CERTIFICATE_FILTER;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".pfx";
            }
        }
    }

    /// <summary>
    /// Catch-all descriptor: Unknown category, no default extension, no filter set here, and the
    /// General universal category.
    /// </summary>
    public class DefaultDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public DefaultDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Default, DocumentConnectionType.Default, SvgNames.Document)
        {
            UniversalCategory = ConnectionUniversalCategory.General;
        }

        public override DocumentTypeCategory Category => DocumentTypeCategory.Unknown;
        public override string DefaultExtension => string.Empty;
    }

    /// <summary>
    /// Documentation is embedded only, and it counts as supported only when the base check passes
    /// and the current UI data source's handbook is supported too.
    /// </summary>
    public class DaldevelDocumentationTypeDescriptor : DocumentTypeDescriptor
    {
        public DaldevelDocumentationTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Documentation, DocumentConnectionType.Documentation, SvgNames.Documentation)
        {  
            this.SupportExternal = false;
            this.SupportEmbedded = true;
        }
        
        public override string DefaultExtension
        {
            get
            {
                return string.Empty;
            }
        }
        public override DocumentTypeCategory Category => DocumentTypeCategory.Message;
        public override bool IsSupported => base.IsSupported && DataSourceManager.CurrentUIDataSource.Handbook.IsSupported;


        /// <summary>
        /// Opens the documentation for the connection through ActionManager as a side effect and
        /// returns null, so callers get no connector to manage for this type.
        /// </summary>
        public override BaseConnector CreateConnector(Connection connection, OpenConnectionMode openConnectionMode)
        {
            ActionManager.OpenDocumentation(connection);
            return null;
        }
    }

    /// <summary>
    /// Email messages use the email filter and the .msg extension, with monitor selection turned
    /// off.
    /// </summary>
    public class EmailDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public EmailDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Email, DocumentConnectionType.Email, SvgNames.Email)
        {
            Filter = FilterConsts.EMAIL_FILTER;
            SupportMonitorSelection = false;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".msg";
            }
        }
    }    
    
    /// <summary>
    /// Marked deprecated; inheriting from OfficeDocumentTypeDescriptor keeps embedding off, and
    /// this class replaces the base's empty default extension with .xlsx.
    /// </summary>
    public class ExcelDocumentTypeDescriptor: OfficeDocumentTypeDescriptor
    {
        public ExcelDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Excel, DocumentConnectionType.Excel, SvgNames.Excel)
        {
            Filter = FilterConsts.EXCEL_FILTER;
            SupportMonitorSelection = false;
            IsDeprecated = true;
        }
        
        public override string DefaultExtension
        {
            get
            {
                return ".xlsx";
            }
        }

    }
    /// <summary>
    /// Plain HTML files use the HTML filter and the .html extension with no monitor selection;
    /// external and embedded support keep whatever values the base class sets.
    /// </summary>
    public class HtmlDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public HtmlDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Html, DocumentConnectionType.Html, SvgNames.Html)
        {
            Filter = FilterConsts.HTML_FILTER;
            SupportMonitorSelection = false;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".html";
            }
        }
    }    
    
    /// <summary>
    /// External support is off, embedding is on, and no file filter is set. It shares the .html
    /// extension with HtmlDocumentTypeDescriptor but belongs to the Message category.
    /// </summary>
    public class HtmlEditorDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public HtmlEditorDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_HtmlEditor, DocumentConnectionType.HtmlEditor, SvgNames.Text)
        {
            SupportExternal = false;
            SupportMonitorSelection = false;
            this.SupportEmbedded = true;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".html";
            }

        }

        public override DocumentTypeCategory Category { get { return DocumentTypeCategory.Message;           } }

        /// <summary>
        /// Builds a new one-element array on every read, so the keyword list holds only MARKDOWN,
        /// and a caller that changes the array does not affect later reads.
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return new[] { "MARKDOWN" };
            }
        }
    }

    /// <summary>
    /// Images can open both externally and embedded, with the image filter and .png as the default
    /// extension.
    /// </summary>
    public class ImageDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public ImageDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Image, DocumentConnectionType.Image, SvgNames.Image)
        {
            Filter = FilterConsts.IMAGE_FILTER;
            SupportExternal = true;
            SupportMonitorSelection = false;
            SupportEmbedded = true;
        }

         
        public override string DefaultExtension
        {
            get
            {
                return ".png";
            }
        }
    }
    
    /// <summary>
    /// Shared base for the Word, Excel and PowerPoint descriptors. It takes the name, type and icon
    /// from the subclass and disables embedding; each subclass overrides the empty default
    /// extension.
    /// </summary>
    public class OfficeDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public OfficeDocumentTypeDescriptor(string name, DocumentConnectionType connectionType, string svgName) : base(name, connectionType, svgName)
        {
            this.SupportEmbedded = false;
        }

        public override string DefaultExtension => string.Empty;
    }
    /// <summary>
    /// PDF supports embedding and uses the PDF filter and the .pdf extension, with monitor
    /// selection off.
    /// </summary>
    public class PDFDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public PDFDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_PDF, DocumentConnectionType.Pdf, SvgNames.PDF)
        {
            Filter = FilterConsts.PDF_FILTER;
            SupportMonitorSelection = false;
            SupportEmbedded = true;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".pdf";
            }             
        }
    }

    /// <summary>
    /// Phonebook files use the phonebook filter and the .pbk extension, without monitor selection.
    /// </summary>
    public class PhonebookDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public PhonebookDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_PhoneBook, DocumentConnectionType.Phonebook, SvgNames.Phonebook)
        {
            Filter = FilterConsts.PBK_FILTER;
            SupportMonitorSelection = false;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".pbk";
            }          
        }
    }

    /// <summary>
    /// Deprecated like Word and Excel, with embedding kept off by the Office base and .pptx in
    /// place of its empty extension.
    /// </summary>
    public class PowerPointDocumentTypeDescriptor : OfficeDocumentTypeDescriptor
    {
        public PowerPointDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_PowerPoint, DocumentConnectionType.PowerPoint, SvgNames.PowerPoint)
        {
            Filter = FilterConsts.POWERPOINT_FILTER;
            SupportMonitorSelection = false;
            IsDeprecated = true;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".pptx";
            }
        }

    }

    /// <summary>
    /// Shares its filter and .xlsx extension with ExcelDocumentTypeDescriptor, but this type is not
    /// deprecated, supports embedding and sits in the Message category.
    /// </summary>
    public class SpreadsheetDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public SpreadsheetDocumentTypeDescriptor(): base(BusinessResources.DocumentConnectionType_Spreadsheet, DocumentConnectionType.Spreadsheet, SvgNames.Spreadsheet)
        {
            this.SupportEmbedded = true;
            this.SupportMonitorSelection = false;
            this.Filter = FilterConsts.EXCEL_FILTER;
        }

        public override string DefaultExtension => ".xlsx";

        public override BaseConnector CreateConnector(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // External mode always wins; otherwise the connector is embedded when the entry asks
            // for it or the caller requests Embedded. For example, OpenEmbedded true with External
            // gives false, OpenEmbedded false with Embedded gives true, and any other mode follows
            // OpenEmbedded.
            var isEmbedded = openConnectionMode != OpenConnectionMode.External && (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.Embedded);
            return ConnectorFactory.ConnectorForConnectionTypeDescriptor(this, isEmbedded);
        }

        public override DocumentTypeCategory Category => DocumentTypeCategory.Message;
    }    
    
    /// <summary>
    /// Text editor descriptor with the text filter, the .txt extension, the Message category and
    /// the same embedded-or-external connector choice as the spreadsheet.
    /// </summary>
    public class TextEditorDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public TextEditorDocumentTypeDescriptor(): base(BusinessResources.DocumentConnectionType_TextEditor, DocumentConnectionType.TextEditor, SvgNames.Text)
        {
            this.SupportEmbedded = true;
            Filter = FilterConsts.TEXT_FILE_FILTER;
        }

        public override string DefaultExtension => ".txt";

        public override BaseConnector CreateConnector(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // Same rule as the spreadsheet: External forces an external connector, while Embedded
            // or the entry's OpenEmbedded flag gives an embedded one.
            var isEmbedded = openConnectionMode != OpenConnectionMode.External && (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.Embedded);
            return ConnectorFactory.ConnectorForConnectionTypeDescriptor(this, isEmbedded);
        }

        public override DocumentTypeCategory Category => DocumentTypeCategory.Message;

    }

    /// <summary>
    /// Plain text shares the text filter and the .txt extension with the text editor, but it sits
    /// in the Document category and keeps the base connector creation.
    /// </summary>
    public class TextPlainDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public TextPlainDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_TextPlain, DocumentConnectionType.TextPlain, SvgNames.Text)
        {
            Filter = FilterConsts.TEXT_FILE_FILTER;
            SupportExternal = true;
            SupportEmbedded = true;
        }

        public override DocumentTypeCategory Category { get {  return DocumentTypeCategory.Document;} }

        public override string DefaultExtension
        {
            get
            {
                return ".txt";
            }
        }
    }
    
    /// <summary>
    /// Rich text is deprecated and embedded only, using the RTF filter, the .rtf extension and the
    /// Document category.
    /// </summary>
    public class TextRtfDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public TextRtfDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Text, DocumentConnectionType.RichText, SvgNames.Text)
        {
            Filter = FilterConsts.RTF_FILTER;
            SupportExternal = false;
            SupportEmbedded = true;
            IsDeprecated = true;
        }

        public override DocumentTypeCategory Category { get {  return DocumentTypeCategory.Document;} }

        public override string DefaultExtension
        {
            get
            {
                return ".rtf";
            }
        }

    }

    /// <summary>
    /// Video opens externally only, with the video filter and .avi as the default extension.
    /// </summary>
    public class VideoDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public VideoDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Video, DocumentConnectionType.Video, SvgNames.Video)
        {
            Filter = FilterConsts.VIDEO_FILTER;
            SupportExternal = true;
            SupportEmbedded = false;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".avi";
            }
        }
    }    
    
    /// <summary>
    /// Visio is deprecated and turns embedding off in its own constructor rather than through
    /// OfficeDocumentTypeDescriptor.
    /// </summary>
    public class VisioDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public VisioDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Visio, DocumentConnectionType.Visio, SvgNames.Visio)
        {
            Filter = FilterConsts.VISIO_FILTER;
            this.SupportEmbedded = false;
            this.SupportMonitorSelection = false;
            IsDeprecated = true;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".vsdx";
            }
        }

    }
    
    /// <summary>
    /// Deprecated Word descriptor; embedding stays off through the Office base, and .docx replaces
    /// its empty default extension.
    /// </summary>
    public class WordDocumentTypeDescriptor : OfficeDocumentTypeDescriptor
    {
        public WordDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_Word, DocumentConnectionType.Word, SvgNames.Word)
        {
            Filter = FilterConsts.WORD_FILTER;
            SupportMonitorSelection = false;
            IsDeprecated = true;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".docx";
            }
        }

    }


    /// <summary>
    /// XML files support embedding, with the XML filter and the .xml extension and no monitor
    /// selection.
    /// </summary>
    public class XMLDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public XMLDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_XML, DocumentConnectionType.Xml, SvgNames.XML)
        {
            Filter = FilterConsts.XML_FILTER;
            SupportMonitorSelection = false;
            this.SupportEmbedded = true;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".xml";
            }
        }
    }
}
