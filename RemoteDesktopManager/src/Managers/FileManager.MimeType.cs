namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The file extension for a MIME type, for files saved from data the web views hand over
    /// (data: URLs name only the MIME type).
    /// </summary>
    internal static class FileManagerMimeType
    {
        extension(FileManager)
        {
            /// <summary>
            /// ".png" for "image/png": the subtype, without a "+xml"-like suffix; JPEG gives ".jpg"
            /// and text/plain ".txt". Empty for a value with no subtype.
            /// </summary>
            internal static string GetExtensionFromMimeType(string mimeType)
            {
                var slash = mimeType?.IndexOf('/') ?? -1;
                if (slash < 0 || slash == mimeType.Length - 1)
                {
                    return string.Empty;
                }

                var subType = mimeType[(slash + 1)..].Split('+', ';')[0].Trim().ToLowerInvariant();
                return subType switch
                {
                    "jpeg" or "pjpeg" => ".jpg",
                    "plain" => ".txt",
                    "x-icon" or "vnd.microsoft.icon" => ".ico",
                    _ => "." + subType,
                };
            }
        }
    }
}
