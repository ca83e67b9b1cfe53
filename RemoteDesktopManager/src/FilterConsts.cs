/*
 * Holds the file-type filters offered when choosing files, each as a shared static array of
 * strings. Most entries follow the file dialog Filter form "description|pattern". Several patterns
 * in one entry are separated by ";", so a set of entries can be joined with "|" into one dialog
 * filter string. LINUX_LIBRARY_FILTER is the only set made of bare extensions, and
 * ALL_FILES_FILTER holds no entries at all.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
    public static class FilterConsts
    {
        #region Rdm extension

        /// <summary>
        /// An empty array, so it adds no entries of its own. LICENSE_FILTER is assigned this same
        /// instance, and static field initializers run in textual order, so this field must stay
        /// above it or LICENSE_FILTER would be null.
        /// </summary>
        public static readonly String[] ALL_FILES_FILTER = Array.Empty<String>();
        public static readonly String[] APPLESCRIPT_FILTER = { "AppleScript File (*.scpt)|*.scpt" };
        public static readonly String[] BIN_FILTER = { "Binary files (*.bin)|*.bin" };
        /// <summary>
        /// Four entries, one per extension, so each certificate format is picked on its own; no
        /// single entry matches all four at once.
        /// </summary>
        public static readonly String[] CERTIFICATE_FILTER = { "PEM files (*.pem)|*.pem", "PFX files (*.pfx)|*.pfx", "Private Key files (*.pk)|*.pk", "Certificate files (*.crt)|*.crt" };
        public static readonly String[] CFG_FILTER = { "CFG File (*.cfg)|*.cfg" };
        public static readonly String[] COLOR_FILTER = { "Color scheme files (*.itermcolors)|*.itermcolors" };
        public static readonly String[] CSV_FILTER = { "CSV file (*.csv)|*.csv" };
        public static readonly String[] EMAIL_FILTER = { "Email files (*.eml;*.emlx)|*.eml;*.emlx" };
        public static readonly String[] EXCEL_FILTER = { "Excel 97-2003 files (*.xls)|*.xls", "Excel files (*.xlsx)|*.xlsx" };
        /// <summary>
        /// The first entry joins the patterns of the four entries after it, so a format added here
        /// needs its pattern in both places.
        /// </summary>
        public static readonly String[] HTML_FILTER = { "All supported files|*.htm;*.html;*.doc;*.docx;*.rtf", "HTML files (*.htm;*.html)|*.htm;*.html", "Word 97-2004 files (*.doc)|*.doc", "Word files (*.docx)|*.docx", "Rich Text files (*.rtf)|*.rtf" };
        public static readonly String[] IMAGE_FILTER = { "Bitmap files (*.bmp)|*.bmp", "JPeg files (*.jpeg;*.jpg)|*.jpeg;*.jpg", "PNG files (*.png)|*.png", "GIF files (*.gif)|*.gif" };
        public static readonly String[] INVENTORY_FILTER = { "Inventory File (*.rdminventory)|*.rdminventory" };
        public static readonly String[] JSON_FILTER = { "JSON files (*.json)|*.json" };
        public static readonly String[] JUMPDESKTOP_FILTER = { "JumpDesktop file (*.jdcfg)|*.jdcfg" };
        /// <summary>A licence file (a token as text); its extension is not in the first commit, so any file.</summary>
        public static readonly String[] LICENSE_FILTER = ALL_FILES_FILTER;
        public static readonly String[] LOG_FILTER = { "logs files (*.log)|*.log", "text files (*.txt)|*.txt" };
        /// <summary>The shared library extensions alone: the GTK file chooser makes "*.so" of each.</summary>
        public static readonly String[] LINUX_LIBRARY_FILTER = { "so" };
        /// <summary>
        /// Unlike the Linux set, this keeps the full "description|pattern" form.
        /// </summary>
        public static readonly String[] MACOS_LIBRARY_FILTER = { "Library files (*.dylib)|*.dylib" };
        public static readonly String[] ONENOTE_FILTER = { "Onenote - 2010+ files (*.one)|*.one" };
        public static readonly String[] OPEN_DOCUMENT_FILTER = { "Open Document Format files (*.odt)|*.odt" };
        /// <summary>
        /// Both entries match *.txt; only their description and position tell them apart.
        /// </summary>
        public static readonly String[] PASSWORD_FILTER = { "text file unprotected (*.txt)|*.txt", "text files (*.txt)|*.txt" };
        public static readonly String[] PBK_FILTER = { "PBK File (*.pbk)|*.pbk" };
        public static readonly String[] PDF_FILTER = { "PDF files (*.pdf)|*.pdf" };
        /// <summary>
        /// The last entry, "*.*", lets any file be chosen when a key has neither extension.
        /// </summary>
        public static readonly String[] PRIVATE_KEY_FILTER_PRI_PPK_ALL = { "Private key files (*.pri)|*.pri", "PuTTY private key files (*.ppk)|*.ppk", "All files (*.*)|*.*" };
        public static readonly String[] PUBLIC_KEY_FILTER = { "Public key files (*.pub)|*.pub" };
        public static readonly String[] POWERPOINT_FILTER = { "Powerpoint 97-2003 files (*.ppt)|*.ppt", "Powerpoint files (*.pptx)|*.pptx" };
        public static readonly String[] RDCM_FILTER = { "RemoteDesktop Manager OVPN Profil files (*.rdcm)|*.rdcm" };
        public static readonly String[] RDD_FILTER = { "RemoteDesktop Manager Profil files (*.rdd)|*.rdd" };
        public static readonly String[] RDP_FILTER = { "Remote desktop files (*.rdp)|*.rdp" };
        public static readonly String[] RDS_FILTER = { "Specific settings files (*.rds)|*.rds" };
        public static readonly String[] REMMINA_FILTER = { "Remmina files (*.remmina)|*.remmina" };
        public static readonly String[] RTF_FILTER = { "Rich Text File (*.rtf)|*.rtf", "text files (*.txt)|*.txt", "HTML files (*.htm;*.html)|*.htm;*.html" };
        public static readonly String[] RTS_FILTER = { "Rich Text Select Template (*.RTS)|*.rts", "UrBackup Client Template Files (*.RTS)|*.urbackup", "Template Select Files (*.tss)|*.tss" };
        /// <summary>
        /// One entry matching both *.trp and *.cast; TERMINAL_PLAYBACK_TRP_FILTER and
        /// ASCIICAST_FILTER below each match just one of them.
        /// </summary>
        public static readonly String[] TRP_ASCIICAST_FILTER = { "Terminal recording files (*.trp;*.cast)|*.trp;*.cast" };
        /// <summary>
        /// Each of the four entries matches one extension; its *.cfg entry uses the same pattern as
        /// CFG_FILTER.
        /// </summary>
        public static readonly String[] TEXT_FILE_FILTER = { "text files (*.txt)|*.txt", "Login Script file (*.rls)|*.rls", "CFG File (*.cfg)|*.cfg", "Session History files (*.xml)|*.xml" };
        public static readonly String[] TERMINAL_PLAYBACK_TRP_FILTER = { "Terminal recording files (*.trp)|*.trp" };
        public static readonly String[] ASCIICAST_FILTER = { "Asciicast recording files (*.cast)|*.cast" };
        /// <summary>
        /// The same string as the second entry of VIDEO_FILTER, for when only WebM is offered.
        /// </summary>
        public static readonly String[] VIDEO_FILTER_WEBM = { "Webm Video files (*.webm)|*.webm" };
        public static readonly String[] VIDEO_FILTER = { "MP4 Video files (*.mp4)|*.mp4", "Webm Video files (*.webm)|*.webm", "OGG Video files (*.ogg)|*.ogg" };
        public static readonly String[] VISIO_FILTER = { "Visio 2013+ files (*.vsdx)|*.vsdx" };
        public static readonly String[] VNC_FILTER = { "VNC files (*.vnc)|*.vnc" };
        /// <summary>
        /// Five entries; its *.rde pattern also appears in XML_CONNECTION_FILTER.
        /// </summary>
        public static readonly String[] VRE_VRD_RDE_CSV_FILTER = { "RemoteDesktop Manager Profil files (*.vre)|*.vre", "RemoteDesktop Manager Profil files (*.vrd)|*.vrd", "RemoteDesktop Manager Profil files (*.rde)|*.rde", "RemoteDesktop Manager Portable Manager Profile files (*.rsepf)|*.rsepf", "CSV file (*.csv)|*.csv" };
        public static readonly String[] WORD_FILTER = { "Word 97-2003 files (*.doc)|*.doc", "Word files (*.docx)|*.docx" };
        public static readonly String[] IMPORT_FILTER_RDM_ONLY = { "RemoteDesktop Manager XML Profil files (*.rdm)|*.rdm" };
        public static readonly String[] IMPORT_FILTER_RDX_ONLY = { "RemoteDesktop Manager Export files (*.rdx)|*.rdx" };
        /// <summary>
        /// The first entry is identical to XML_FILTER's only entry.
        /// </summary>
        public static readonly String[] XML_CONNECTION_FILTER = { "XML files (*.xml)|*.xml", "RemoteDesktop Manager XML Profil files (*.rdm)|*.rdm", "RemoteDesktop Manager XML Profil files (*.rde)|*.rde" };
        public static readonly String[] XML_FILTER = { "XML files (*.xml)|*.xml" };
        public static readonly String[] YAML_FILTER = { "YAML files (*.yml;*.yaml)|*.yml;*.yaml" };
        public static readonly String[] ZIP_FILTER = { "Filters files (*.zip)|*.zip" };

        #endregion
    }
}
