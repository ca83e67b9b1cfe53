/*
 * Produces HTML fragments for stylesheets, scripts, images and fonts taken from embedded
 * resources, and writes assets and generated pages into the HTML asset folder. CacheAsset writes a
 * resource to disk when its name is first seen or its file has gone, and records the name in a
 * locked hashtable that HasCachedAssetFiles reports on. DeployAsset and DeployHtmlContent write
 * resource bytes or arbitrary HTML into that folder. The Register methods add Handlebars helpers
 * that write CSS, font text or the current language into templates.
 */
using System;
using System.Collections;
using System.IO;
using Daldevel.Utils;
using HandlebarsDotNet;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HtmlAssetManager
    {
        #region Resource Access Lock
        /// <summary>
        /// Serializes the file writes in CacheAsset only; the other methods here write without it.
        /// </summary>
        private static readonly Object FileLock = new Object();

        /// <summary>
        /// Holds each asset file name CacheAsset has seen in this process, as both key and value.
        /// It is only read or changed under HashtableLock.
        /// </summary>
        private static readonly Hashtable hashtable = new Hashtable();

        private static readonly object HashtableLock = new object();

        /// <summary>
        /// Set once by GetBlankHtmlFileName and reused by every later call.
        /// </summary>
        private static string blankHtmlFilePath;
        #endregion
        /// <summary>
        /// Returns the asset's path under HtmlAssetPath. The file is written when the name is new
        /// to this process or the file is missing, using content when given and the embedded
        /// resource text otherwise. If the name was already seen and its file exists, content is
        /// ignored and nothing is written.
        /// </summary>
        public static string CacheAsset(string fileName, string content = null)
        {
            string filePath = FileUtils.Combine(FileManager.HtmlAssetPath, fileName);

            bool hasKey;

            lock (HashtableLock)
            {
                hasKey = hashtable.ContainsKey(fileName);
                if (!hasKey)
                {
                    hashtable.Add(fileName, fileName);
                }
            }

            if (!hasKey || !File.Exists(filePath))
            {
                if (content == null)
                {
                    content = ManifestManager.GetText(fileName);
                }

                FileUtils.EnsureDirectoryExists(FileManager.HtmlAssetPath);
                lock (FileLock)
                {
                    if (filePath != null)
                    {
                        File.WriteAllText(filePath, content);
                    }
                }
            }

            return filePath;
        }

        public static string ConvertToFileUri(string fileName)
        {
            var uri = new Uri(fileName);
            return uri.AbsoluteUri;
        }

        /// <summary>
        /// An existing file is never overwritten, so a changed resource is not deployed again while
        /// its old file remains.
        /// </summary>
        public static void DeployAsset(string manifestName, string subPath)
        {
            var subDirPath = FileUtils.Combine(FileManager.HtmlAssetPath, subPath);
            var fileName = GetFileNameFromResourceName(manifestName);
            var path = FileUtils.Combine(subDirPath, fileName);

            if (string.IsNullOrEmpty(path) || File.Exists(path))
            {
                return;
            }

            FileUtils.EnsureDirectoryExists(subDirPath);
            File.WriteAllBytes(path, ManifestManager.GetBytes(manifestName));
        }

        public static string DeployHtmlContent(string content)
        {
            // Each call writes a new page with a GUID name, so calls never collide. Earlier pages
            // are neither reused nor removed here.
            var fileName = Guid.NewGuid() + ".htm";
            var path = FileUtils.Combine(FileManager.HtmlAssetPath, fileName);
            FileUtils.EnsureDirectoryExists(FileManager.HtmlAssetPath);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// The style sheet embedded in the page.
        /// </summary>
        public static string GetAssetHtmlCss(string fileName) => GetAssetHtmlCss(fileName, true);

        public static string GetAssetHtmlCss(string fileName, bool embed, string content = null)
        {
            embed = true;
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            if (OptionManager.Options.AlwaysEmbedAssetsInHtml)
            {
                embed = true;
            }

            if (embed)
            {
                // Supplied content takes priority over the embedded resource text.
                return "<style type=\"text/css\">" + ((content) ?? ManifestManager.GetText(fileName)) + "</style>";
            }

            fileName = CacheAsset(fileName, content);
            return "<link type=\"text/css\" rel=\"stylesheet\" href=\"" + ConvertToFileUri(fileName) + "\"/>";
        }

        public static string GetAssetHtmlImage(string fileName, bool embed, string content = null, string width = "")
        {
            embed = true;
            var filePath = FileUtils.Combine(FileManager.HtmlAssetPath, fileName);

            // An existing valid file at the asset path takes priority over any supplied content.
            if (FileUtils.FileIsValid(filePath))
            {
                content = Convert.ToBase64String(File.ReadAllBytes(filePath));
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            if (OptionManager.Options.AlwaysEmbedAssetsInHtml)
            {
                embed = true;
            }

            var resourceName = fileName;
            fileName = FileUtils.Combine(FileManager.HtmlAssetPath, fileName);

            // The width attribute is left out when width is blank.
            var widthAttribute = string.IsNullOrWhiteSpace(width) ? string.Empty : $"width=\"{width}\"";
            // The data URI is always labelled image/png. A missing resource falls back to an empty
            // byte array, which gives an empty data URI rather than an exception.
            var src = embed ? "data:image/png;base64, " + (content ?? Convert.ToBase64String(ManifestManager.GetBytes(resourceName) ?? Array.Empty<byte>()))
                : ConvertToFileUri(fileName);

            return $"<img src=\"{src}\" {widthAttribute}/>";
        }

        public static string GetAssetHtmlScript(string fileName, bool embed)
        {
            embed = true;
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            if (OptionManager.Options.AlwaysEmbedAssetsInHtml)
            {
                embed = true;
            }

            if (embed)
            {
                // The script text is inserted exactly as the embedded resource holds it.
                return "<script type=\"text/javascript\">" + ManifestManager.GetText(fileName) + "</script>";
            }

            fileName = CacheAsset(fileName);
            return "<script type=\"text/javascript\" src=\"" + ConvertToFileUri(fileName) + "\"></script>";
        }

        public static string GetBlankHtmlFileName()
        {
            // The path is computed, and the file written, only on the first call.
            if (string.IsNullOrEmpty(blankHtmlFilePath))
            {
                string fileName = "daldevel-blank-page.html";
                blankHtmlFilePath = FileUtils.Combine(FileManager.HtmlAssetPath, fileName);

                try
                {
                    if (!File.Exists(blankHtmlFilePath))
                    {
                        File.WriteAllText(blankHtmlFilePath, "<html></html>");
                    }
                }
                catch (Exception e)
                {
                    // A failed write is only logged. The path is still kept and returned, and
                    // later calls do not try the write again.
                    LogManager.LogSilentError(e);
                }
            }

            return blankHtmlFilePath;
        }

        public static string GetOpenSansCssFont(bool embed = false)
        {
            embed = true;
            if (OptionManager.Options.AlwaysEmbedAssetsInHtml)
            {
                embed = true;
            }
            if (embed)
            {
                // This branch returns the stylesheet text itself rather than an @import rule.
                return ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSansEmbedded.css");
            }

            if (SystemManager.AllowInternetAccess)
            {
                return "@import url('https://fonts.example/OpenSans/variable-font/OpenSans.css');";
            }

            HtmlAssetManager.DeployAsset("Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSans.css", "");
            HtmlAssetManager.DeployAsset("Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSans.ttf", "");
            HtmlAssetManager.DeployAsset("Daldevel.RemoteDesktopManager.Resources.Fonts.OpenSans.OpenSansItalic.ttf", "");

            return "@import url('" + HtmlAssetManager.ConvertToFileUri(FileManager.HtmlAssetPath + "\\OpenSans.css") + "');";
        }

        public static bool HasCachedAssetFiles()
        {
            lock (HashtableLock)
            {
                return hashtable.Count > 0;
            }
        }


        public static void RegisterExternalCss(IHandlebars context, string templateName, string asset)
        {
            // WriteSafeString writes the string without HTML encoding, so the CSS markup reaches
            // the output as it is. A null context registers nothing.
            context?.RegisterHelper(templateName, (writer, _, _) => { writer.WriteSafeString(asset); });
        }

        public static void RegisterExternalFont(IHandlebars context, string templateName, string fontText)
        {
            // A null fontText writes an empty string.
            context?.RegisterHelper(templateName, (writer, _, _) => { writer.WriteSafeString(fontText ?? ""); });
        }

        public static void RegisterLanguage(IHandlebars context)
        {
            // Unlike the helpers above, Write HTML-encodes its value. The language is read each
            // time the helper runs, not at registration.
            context?.RegisterHelper("lang", (writer, _, _) => { writer.Write(OptionManager.Options.CurrentLanguage); });
        }

        /// <summary>
        /// Keeps the last two dot-separated parts of a resource name, so
        /// "X.Fonts.OpenSans.OpenSans.ttf" yields "OpenSans.ttf". A name with no dot makes
        /// Substring throw.
        /// </summary>
        private static string GetFileNameFromResourceName(string resourceName)
        {
            var index = resourceName.LastIndexOf('.');
            var name = resourceName.Substring(0, index);
            var indexFolderName = name.LastIndexOf('.');

            return resourceName.Substring(indexFolderName + 1);
        }
    }
}
