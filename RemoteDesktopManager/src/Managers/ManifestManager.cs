/*
 * Loads resources embedded in the assemblies already loaded into the current application domain,
 * looked up by manifest name, and returns them as bytes, an image or text. Every reader goes
 * through GetManifestResource, which scans the loaded non-dynamic assemblies and takes the first
 * stream it finds. A null or empty name, or a name that no assembly holds, gives null rather than
 * an exception. The one-argument GetText also passes its result through TransformText.
 * PrepareCssText wraps bare CSS in a style element so it can be placed in an HTML page.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;

using Daldevel.Drawing;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    /// <summary>
    /// The class keeps no state between calls, so its methods can be called in any order.
    /// </summary>
    public static class ManifestManager
    {
        #region Manifest Constants

        /// <summary>
        /// Each value is passed unchanged to GetManifestResourceStream, which needs the exact
        /// embedded name, case included; a mismatch shows up only as a null result.
        /// </summary>
        public const string DiffPlexHtml = "Daldevel.RemoteDesktopManager.Resources.Html.DiffPlex.htm";
        public const string EFFLargeWordlist = "Daldevel.RemoteDesktopManager.Resources.PassphraseDictionary.eff_large_wordlist.txt";
        public const string EntraIDProductsAndPlans = "Daldevel.RemoteDesktopManager.Resources.EntraID.EntraIDProductsAndPlans.zip";
        public const string EntryInformationReportHtmlStyle = "Daldevel.RemoteDesktopManager.Resources.CSS.EntryInformationReportHtmlStyle.css";
        public const string ExportDashboardHtmlStyle = "Daldevel.RemoteDesktopManager.Resources.CSS.dashboard.min.css";
        public const string ExportDashboardHtmlStyleBlack = "Daldevel.RemoteDesktopManager.Resources.CSS.black.dashboard.min.css";
        public const string ExportHtmlStyle = "Daldevel.RemoteDesktopManager.Resources.CSS.ExportHtmlStyle.css";
        public const string ExportHtmlStyleBlack = "Daldevel.RemoteDesktopManager.Resources.CSS.black.ExportHtmlStyleBlack.css";
        public const string FormBuilderAsset = "Daldevel.RemoteDesktopManager.Resources.formbuilder.zip";
        public const string FormBuilderEditor = "Daldevel.RemoteDesktopManager.Resources.Html.FormBuilderEditor.htm";
        public const string FormBuilderViewer = "Daldevel.RemoteDesktopManager.Resources.Html.FormBuilderViewer.htm";
        public const string FreelangFrWordlist = "Daldevel.RemoteDesktopManager.Resources.PassphraseDictionary.freelang_fr_wordlist.txt";
        public const string HelpPasswordPattern = "Daldevel.RemoteDesktopManager.Resources.Html.HelpPasswordPattern.htm";
        public const string HelpTerminalScript = "Daldevel.RemoteDesktopManager.Resources.Html.HelpTerminalScript.htm";
        public const string HtmlTinyMCEEditor = "Daldevel.RemoteDesktopManager.Resources.Html.HtmlTinyMCEEditor.htm";
        public const string HtmlTinyMCEUIAsset = "Daldevel.RemoteDesktopManager.Resources.tinymce.zip";
        public const string HtmlTinyMCEViewer = "Daldevel.RemoteDesktopManager.Resources.Html.HtmlTinyMCEViewer.htm";
        public const string JSDiscovery = "Daldevel.RemoteDesktopManager.Resources.Javascript.discovery.js";
        public const string JSEncryption = "Daldevel.RemoteDesktopManager.Resources.Javascript.jsencryption.js";
        public const string MarkdownToastUIAssets = "Daldevel.RemoteDesktopManager.Resources.toastui.zip";
        public const string MarkdownToastUIEditor = "Daldevel.RemoteDesktopManager.Resources.Html.MarkdownToastUIEditor.htm";
        public const string MarkdownToastUIViewer = "Daldevel.RemoteDesktopManager.Resources.Html.MarkdownToastUIViewer.htm";
        public const string MonacoEditorUIAssets = "Daldevel.RemoteDesktopManager.Resources.monaco.zip";
        public const string MyDataSourceInformationHtmlStyle = "Daldevel.RemoteDesktopManager.Resources.CSS.MyDataSourceInformationHtmlStyle.css";
        public const string OpenSansFont = "Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSans.css";
        public const string OpenSansFontEmbedded = "Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSansEmbedded.css";
        public const string OpenSansFontItalicTtf = "Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSansItalic.ttf";
        public const string OpenSansFontTtf = "Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSans.ttf";
        public const string PowerCliCommands = "Daldevel.RemoteDesktopManager.Resources.Powershell.PowerCLICommands.ps1";
        public const string SecurityDashboardHtmlStyle = "Daldevel.RemoteDesktopManager.Resources.CSS.security-dashboard.min.css";
        public const string SecurityDashboardHtmlStyleBlack = "Daldevel.RemoteDesktopManager.Resources.CSS.black.security-dashboard.min.css";
        public const string WebFillerCredentialQuery = "Daldevel.RemoteDesktopManager.Resources.Html.CredentialsQuery.htm";
        public const string WebFillerCredentialSuccess = "Daldevel.RemoteDesktopManager.Resources.Html.CredentialsSuccess.htm";

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the whole resource as a byte array, or null when no loaded assembly holds the
        /// name.
        /// </summary>
        public static Byte[]? GetBytes(string manifestName)
        {
            var stream = GetManifestResource(manifestName);

            if (stream == null)
                return null;

            return StreamUtils.ReadFully(stream);

        }

        /// <summary>
        /// Returns null when the resource is not found; otherwise Image.FromStream decodes the
        /// stream into an image.
        /// </summary>
        public static Image? GetImage(string manifestName)
        {
            var stream = GetManifestResource(manifestName);

            if (stream == null)
                return null;

            return Image.FromStream(stream);
        }
       
        /// <summary>
        /// Reads with the encoding detected from the stream and then hands the text, which may be
        /// null, to TransformText.
        /// </summary>
        public static string? GetText(string manifestName)
        {
            var result = GetText(manifestName, null);
            return TransformText(manifestName, result);
        }
            
        /// <summary>
        /// A null encoding means detect it from a byte order mark. Disposing the reader also closes
        /// the resource stream.
        /// </summary>
        public static string? GetText(string manifestName, Encoding? encoding)
        {
            var stream = GetManifestResource(manifestName);

            if (stream == null)
                return null;
            
            string data;
            if (encoding == null)
            {
                // The flag turns on byte order mark detection; without a mark, StreamReader reads
                // the bytes as UTF-8.
                using (var reader = new StreamReader(stream, true))
                {
                    data = reader.ReadToEnd();
                }
            }
            else
            {
                // This StreamReader constructor still checks for a byte order mark, so a mark in
                // the resource overrides the given encoding.
                using (var reader = new StreamReader(stream, encoding))
                {
                    data = reader.ReadToEnd();
                }
            }
            
            return data;
            
        }

        /// <summary>
        /// Validate if <c>text</c> actual contain a style tag 
        /// if not, embed the content in a style tag.
        /// </summary>
        /// <param name="text">The text to validate</param>
        /// <returns>
        /// The input <c>text</c> if it already contains a style tag,
        /// otherwise a string that embed the input text inside a style tag.
        /// </returns>
        public static string? PrepareCssText(string? text)
        {
            // Null and empty text come back unchanged, so a missing resource stays null and is not
            // wrapped.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Only this exact opening text counts as an existing tag. A bare "<style>" fails the
            // check and gets wrapped again. For example, "body{}" becomes "<style type="text/css"
            // >\r\nbody{}\r\n</style>".
            if (text.Contains("<style type=\"text/css\""))
            {
                return text;
            }

            return "<style type=\"text/css\" >\r\n"
                   + text
                   + "\r\n</style>";
            
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every branch returns the text as given, so the result equals the input for any name,
        /// including the two named here.
        /// </summary>
        static private string? TransformText(string manifestName, string? text)
        {
            if (manifestName == ManifestManager.ExportDashboardHtmlStyle)
            {
                return text;
            }
            else if (manifestName == ManifestManager.ExportHtmlStyle)
            {
                return text;
            }

            return text;
        }

        /// <summary>
        /// Returns the first matching stream, or null. A non-null stream is left open for the
        /// caller to read.
        /// </summary>
        static public Stream? GetManifestResource(string manifestName)
        {
            if (String.IsNullOrEmpty(manifestName))
                return null;

            Stream? stream = null;
            // Only assemblies already loaded are searched. They are scanned in the order
            // GetAssemblies returns, so when two assemblies embed the same name, the earlier one
            // wins.
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly assembly in assemblies)
            {
                // GetManifestResourceStream throws NotSupportedException on a dynamic assembly, so
                // skipping these keeps the scan from failing.
                if (assembly.IsDynamic)
                    continue;
                stream = assembly.GetManifestResourceStream(manifestName);

                // The loop stops at the first hit. When nothing matches, stream stays null from
                // the last miss.
                if (stream != null)
                    break;
            }

            return stream;
        }

        #endregion

    }
}
