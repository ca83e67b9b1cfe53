using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The handbook's image markup, ![name](image:ID), as the editors insert and preview it (the export's
    /// ChangeImagesToRelativePathForExport reads the same form).
    /// </summary>
    public static class HandbookManagerImages
    {
        extension(HandbookManager)
        {
            public static string GetHandbookImageLink(AttachmentItem image)
                => image == null ? string.Empty : $"![{image.Filename}](image:{image.IDString})";

            /// <summary>
            /// The images are cached (CacheImages) and each image:ID of the text points at its cached file.
            /// </summary>
            public static string ProcessImage(string text, AttachmentItem[] images, Connection connection)
            {
                if (text == null || connection == null)
                    return string.Empty;
                if (images == null || images.Length == 0)
                    return text;

                HandbookManager.CacheImages(images, false);
                string imageFolder = FileUtils.Combine(FileManager.HtmlAssetPath, "images");
                foreach (AttachmentItem image in images)
                    text = text.Replace("image:" + image.IDString, new Uri(FileUtils.Combine(imageFolder, image.IDString)).AbsoluteUri, StringComparison.OrdinalIgnoreCase);
                return text;
            }
        }
    }
}
