/*
 * Describes document entries. The abstract base holds what the document types share: the document
 * connection type, subtype matching, a file-extension filter and capability flags. Three concrete
 * descriptors set their own name, icon, filter, default extension and flags in their constructors.
 * Connectors come from the kernel's connector factory, keyed on the descriptor itself. Type and
 * name identifiers are built from the connection type plus subtype through manager classes.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.IO;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class DocumentTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<DocumentConnectionType>
    {
        public abstract string DefaultExtension { get; }

        public ConnectionUniversalCategory UniversalCategory { get; protected set; }

        /// <summary>
        /// The base version ignores both the connection and the open mode and asks the factory
        /// using only this descriptor; overrides can pass more.
        /// </summary>
        public virtual BaseConnector CreateConnector(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return Kernel.ConnectorFactory.ConnectorForConnectionTypeDescriptor(this);
        }

        /// <summary>
        /// Null or empty input is rejected first, and a null Filter accepts any file. Otherwise an
        /// entry must equal the extension as Path.GetExtension returns it, leading dot included,
        /// ignoring case: "Notes.RTF" yields ".RTF", which matches ".rtf". A file with no extension
        /// yields an empty string.
        /// </summary>
        public bool IsDocumentFile(string file)
        {
            if (string.IsNullOrEmpty(file)) return false;

            string extension = Path.GetExtension(file);

            if (Filter == null) return true;

            return Array.Exists(Filter, s => s.ToLower().Equals(extension.ToLower()));
        }

        /// <summary>
        /// Sets defaults: external, monitor selection and view are on, embedded stays off, and the
        /// filter is the all-files constant. Subclass constructors run after this and overwrite
        /// these values.
        /// </summary>
        protected DocumentTypeDescriptor(string name, DocumentConnectionType connectionType, string svgName) : base(name, connectionType, svgName)
        {
            SupportExternal = true;
            SupportMonitorSelection = true;
            SupportView = true;
            Filter = FilterConsts.ALL_FILES_FILTER;
        }

        public override object GetConnectionType()
        {
            return this.ConnectionType;
        }

        public virtual DocumentTypeCategory Category
        {
            get { return DocumentTypeCategory.Other; }
        }

        /// <summary>
        /// The value lives in the base class's TypeValue, so reading it casts back and assumes
        /// TypeValue holds a DocumentConnectionType.
        /// </summary>
        public DocumentConnectionType ConnectionType
        {
            get { return (DocumentConnectionType)this.TypeValue; }
            protected set { this.TypeValue = value; }
        }

        public string[] Filter { get; set; }

        public virtual string HelpDescription
        {
            get { return "This entry is used to define and configure a '" + Name + "' document entry."; }
        }

        public override ImagePaletteType ImagePaletteType
        {
            get { return ImagePaletteType.Documents; }
        }

        public override string NameID
        {
            get { return NameIDManager.GetNameID(this.ConnectionType, SubType); }
        }

        public bool SupportEmbedded { get; protected set; }

        public bool SupportExternal { get; protected set; }

        public bool SupportMonitorSelection { get; protected set; }

        public bool SupportView { get; protected set; }

        public override string TypeID
        {
            get { return DocumentTypeManager.GetTypeID(this.ConnectionType, SubType); }
        }

        public override String ToCategoryText()
        {
            return LocalizationManager.GetEnumText(Category);
        }

        /// <summary>
        /// Null maps to None. Any other value is unboxed directly, so it must be a boxed
        /// DocumentConnectionType or its underlying integral type, or the cast throws.
        /// </summary>
        public static DocumentConnectionType ToConnectionDocumentType(object connectionTypeValue)
        {
            if (connectionTypeValue == null)
                return DocumentConnectionType.None;

            return (DocumentConnectionType)connectionTypeValue;
        }

        public override bool IsOfType(object connectionType, String connectionSubType)
        {
            return IsOfType(ToConnectionDocumentType(connectionType), connectionSubType);
        }

        /// <summary>
        /// Both subtypes pass through NullToEmpty, so null and "" count as equal, and the ordinal
        /// comparison ignores case: "Abc" matches "ABC".
        /// </summary>
        public bool IsOfType(DocumentConnectionType connectionType, String connectionSubType)
        {
            return this.ConnectionType == connectionType && StringUtils.NullToEmpty(SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class OneNoteDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public OneNoteDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_OneNote, DocumentConnectionType.OneNote, SvgNames.OneNote)
        {
            // Narrows the filter to OneNote files, turns off monitor selection and marks the type
            // deprecated.
            Filter = FilterConsts.ONENOTE_FILTER;
            this.SupportMonitorSelection = false;
            IsDeprecated = true;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".one";
            }
        }
    }

    public class RDDDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public RDDDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_DataSourceConfiguration, DocumentConnectionType.RDD, SvgNames.Database)
        {
            // Keeps the base flags except view, which is switched off.
            Filter = FilterConsts.RDD_FILTER;
            SupportView = false;
        }

        public override string DefaultExtension
        {
            get
            {
                return ".rdd";
            }
        }
    }

    public class RichTextEditorDocumentTypeDescriptor : DocumentTypeDescriptor
    {
        public override DocumentTypeCategory Category
        {
            get { return DocumentTypeCategory.Text; }
        }

        public override BaseConnector CreateConnector(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // New mode never opens embedded. ForceEmbedded always does. Any other mode follows the
            // connection's own OpenEmbedded setting, so a connection with OpenEmbedded true opened
            // normally gives true.
            bool isOpenEmbedded = openConnectionMode != OpenConnectionMode.New && (connection.OpenEmbedded || openConnectionMode == OpenConnectionMode.ForceEmbedded);
            return Kernel.ConnectorFactory.ConnectorForConnectionTypeDescriptor(this, isOpenEmbedded);
        }

        public RichTextEditorDocumentTypeDescriptor() : base(BusinessResources.DocumentConnectionType_RichText, DocumentConnectionType.RichText, SvgNames.Text)
        {
            SupportEmbedded = true;
            SupportMonitorSelection = false;
            // Union drops extensions that appear in more than one filter and keeps the first
            // occurrence's order. ToArray then stores the merged list as a plain array, because
            // Filter is typed as string[].
            Filter = FilterConsts.WORD_FILTER.Union(
                FilterConsts.RTF_FILTER).Union(
                FilterConsts.TEXT_FILE_FILTER).Union(
                FilterConsts.OPEN_DOCUMENT_FILTER).ToArray();
        }

        public override string DefaultExtension
        {
            get
            {
                return ".rtf";
            }
        }

        public override string[] Keywords
        {
            get
            {
                return new string[] { "RTF" };
            }
        }
    }
}
