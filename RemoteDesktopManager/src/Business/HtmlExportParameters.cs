/*
 * Holds the options for an HTML export, including appearance, mode, asset embedding, an optional
 * password and which content to include.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System.Security;
    using RemoteDesktopManager;

    public class HtmlExportParameters
    {
        public bool AllowUnencryptedPassword { get; set; }
        public HtmlExportAppearance Appearance { get; set; }
        public bool EmbedAsset { get; set; }
        public HtmlExportMode Mode { get; set; }
        public SecureString? Password { get; set; }
        public bool ShowState { get; set; }
        /// <summary>
        /// Connection passwords and creation metadata are included unless a caller turns them off,
        /// while the other flags start false.
        /// </summary>
        public bool IncludeConnectionPassword { get; set; } = true;
        public bool IsIncludeCreationMetadata { get; set; } = true;
    }
}
