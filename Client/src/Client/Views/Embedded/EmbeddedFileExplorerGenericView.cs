using System;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Embedded
{
    /// <summary>
    /// Base of the embedded file explorers (SFTP, SCP, FTP, blob storage). Holds the data the
    /// explorers and the terminal's SFTP pane share: the rows of a remote listing, the clipboard
    /// of a copy or cut, and the progress of a transfer.
    /// </summary>
    public abstract partial class EmbeddedFileExplorerGenericView : BaseEmbeddedView
    {
        protected EmbeddedFileExplorerGenericView(EmbeddedConnectionResult result = null) : base(result)
        {
            InitializeExplorer();
        }

        /// <summary>
        /// How a transfer or a paste goes: NORMAL, OVERWRITE and Resume for the engines, Upload for
        /// the direction, Copy and Cut for the clipboard.
        /// </summary>
        public enum TransferMode
        {
            NORMAL,
            OVERWRITE,
            Resume,
            Upload,
            Copy,
            Cut,
            Overwrite = OVERWRITE,
        }

        /// <summary>
        /// One file or folder of a remote listing, as a tree or list row holds it.
        /// </summary>
        public class ItemData
        {
            public string Name { get; set; }

            public string FullPath { get; set; }

            /// <summary>
            /// The path the row stands for in the tree.
            /// </summary>
            public virtual string TreePath => FullPath;

            public bool IsDirectory { get; set; }

            public bool IsRoot { get; set; }

            /// <summary>
            /// The ".." row of a list, standing for the folder's parent.
            /// </summary>
            public bool IsParentDirectoryLink { get; set; }

            /// <summary>
            /// The placeholder child of a folder not listed yet.
            /// </summary>
            public bool IsDummy { get; set; }

            public DateTime LastModified { get; set; }

            public long Size { get; set; }

            public string CustomIconKey { get; set; }

            public TreeIter Iter { get; set; }
        }

        /// <summary>
        /// The rows a copy or cut put on the explorer's clipboard.
        /// </summary>
        public class ItemTransferData
        {
            public TransferMode Mode { get; set; }

            public ItemData[] SelectedData { get; set; } = Array.Empty<ItemData>();
        }

        /// <summary>
        /// The progress of one transfer, with the texts of its row: direction, percent, speed and
        /// time left, worked out from the bytes done since it started.
        /// </summary>
        public class ItemTransferProgress
        {
            private readonly DateTime started = DateTime.Now;

            public nint ID { get; set; }

            public string Filename { get; set; }

            public string OriginPath { get; set; }

            public string DestinationPath { get; set; }

            public ulong FileSize { get; set; }

            public ulong FileProgress { get; set; }

            public bool IsDownload { get; set; }

            public bool Completed { get; set; }

            public bool IsPaused { get; set; }

            public bool Canceled { get; set; }

            public string Direction => IsDownload ? UIResources.lblDownloading : UIResources.lblUploading;

            public int Percent => Completed ? 100 : FileSize == 0 ? 0 : (int)Math.Min(100, FileProgress * 100 / FileSize);

            private double BytesPerSecond
            {
                get
                {
                    double seconds = (DateTime.Now - started).TotalSeconds;
                    return seconds > 0 ? FileProgress / seconds : 0;
                }
            }

            public string CurrentSpeed => FormatManager.FormatFileSize((long)BytesPerSecond).Trim() + "/s";

            public string EstimatedTime
            {
                get
                {
                    if (Completed || FileProgress >= FileSize)
                    {
                        return TimeSpan.Zero.ToString(@"hh\:mm\:ss");
                    }

                    double speed = BytesPerSecond;
                    return speed > 0 ? TimeSpan.FromSeconds((FileSize - FileProgress) / speed).ToString(@"hh\:mm\:ss") : string.Empty;
                }
            }
        }
    }
}
