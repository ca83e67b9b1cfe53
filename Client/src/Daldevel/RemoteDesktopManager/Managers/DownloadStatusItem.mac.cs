/*
 * Tracks one download for display through Cocoa key-value bindings, where each exported property
 * raises will/did-change notifications under its exported key. Update only caches the byte count.
 * A repeating 500 ms timer copies that count to CurrentSize on each tick and derives
 * DownloadSpeed, dispatching the changes through ThreadManager.Invoke. Failed and Finished publish
 * the final state, and Finished also releases the timer. WKDownloadStatusItem feeds this from a
 * WebKit WKDownload by polling its Progress, and keeps the resume data so a stopped or failed
 * download can be resumed.
 */
using System;
using System.IO;
using System.Timers;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using SystemTimers = System.Timers;
using WebKit;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public abstract class BaseDownloadStatusItem : NSObject
    {
        /// <summary>
        /// Ticks every 500 ms from construction; the speed formula in OnTimerElapsed depends on
        /// this interval, and Release stops and disposes the timer.
        /// </summary>
        protected readonly SystemTimers.Timer timer = new SystemTimers.Timer(500d);
        /// <summary>
        /// Latest byte count from Update, stored without dispatch and copied to CurrentSize on each
        /// tick or by Failed and Finished.
        /// </summary>
        protected long cachedCurrentSize;
        /// <summary>
        /// Set once by Release, so the timer is unhooked and disposed only a single time.
        /// </summary>
        protected bool released;
        private bool canResume = true;
        private bool completed;
        private long currentSize;
        private long downloadSpeed;
        private long expectedSize;
        private NSImage fileIcon = NSWorkspace.SharedWorkspace.IconForFileType(string.Empty);
        private string fileName;
        private string filePath;
        private bool isDownloading = true;
        private string message;
        /// <summary>
        /// Value of CurrentSize at the previous tick, used as the baseline for the speed.
        /// </summary>
        private long previousSize;

        public BaseDownloadStatusItem()
        {
            timer.Elapsed += TimerElapsed;
            timer.AutoReset = true;
            timer.Start();
        }

        [Export("expectedSize")]
        public long ExpectedSize
        {
            get { return expectedSize; }
            protected set
            {
                // nameof yields "expectedSize", the same key as the Export, so bound observers
                // receive the change; the other setters follow the same pattern.
                WillChangeValue(nameof(expectedSize));
                expectedSize = value;
                DidChangeValue(nameof(expectedSize));
            }
        }

        [Export("fileName")]
        public virtual string FileName
        {
            get { return fileName; }
            protected set
            {
                WillChangeValue(nameof(fileName));
                fileName = value;
                DidChangeValue(nameof(fileName));
            }
        }

        [Export("filePath")]
        public string FilePath
        {
            get { return filePath; }
            protected set
            {
                WillChangeValue(nameof(filePath));
                filePath = value;
                DidChangeValue(nameof(filePath));
            }
        }

        [Export("isDownloading")]
        public bool IsDownloading
        {
            get { return isDownloading; }
            protected set
            {
                WillChangeValue(nameof(isDownloading));
                isDownloading = value;
                DidChangeValue(nameof(isDownloading));
            }
        }

        [Export("canResume")]
        protected bool CanResume
        {
            get { return canResume; }
            set
            {
                WillChangeValue(nameof(canResume));
                canResume = value;
                DidChangeValue(nameof(canResume));
            }
        }

        [Export("completed")]
        protected bool Completed
        {
            get { return completed; }
            set
            {
                WillChangeValue(nameof(completed));
                completed = value;
                DidChangeValue(nameof(completed));
            }
        }

        [Export("currentSize")]
        protected long CurrentSize
        {
            get { return currentSize; }
            set
            {
                WillChangeValue(nameof(currentSize));
                currentSize = value;
                DidChangeValue(nameof(currentSize));
            }
        }

        [Export("downloadLabel")]
        protected string DownloadLabel
        {
            get
            {
                // With no known total (0 or less) the label is empty instead of showing "x of 0".
                if (!(expectedSize > 0))
                {
                    return string.Empty;
                }
                var current = FormatManager.FormatByteToString(CurrentSize, false, true);
                var expected = FormatManager.FormatByteToString(ExpectedSize, false, true);
                var downloadLabel = $"{current} {UIResources.lblOf} {expected}";

                // A stopped or failed download shows just the current size, or the full progress
                // followed by its message when one is set.
                if (!isDownloading)
                {
                    if (string.IsNullOrEmpty(Message))
                    {
                        return current;
                    }
                    return downloadLabel + " — " + Message;
                }

                if (!(downloadSpeed > 0))
                {
                    return downloadLabel;
                }
                var speed = FormatManager.FormatByteToString(downloadSpeed, false, true) + "/" + UIResources.lblSec;
                // Whole seconds by long division: 10,000,000 expected and 4,000,000 done at
                // 2,000,000 B/s gives 3. Less than one second falls back to the plain progress
                // label, and the speed check above keeps this from dividing by zero.
                var timeRemaining = (ExpectedSize - CurrentSize) / DownloadSpeed;

                if (timeRemaining < 1)
                {
                    return downloadLabel;
                }
                return $"{downloadLabel} ({speed}) — {FormatManager.FormatTimeSpan(TimeSpan.FromSeconds(timeRemaining))} {UIResources.lblRemaining.ToLower()}";
            }
        }

        [Export("downloadSpeed")]
        protected long DownloadSpeed
        {
            get { return downloadSpeed; }
            set
            {
                WillChangeValue(nameof(downloadSpeed));
                downloadSpeed = value;
                DidChangeValue(nameof(downloadSpeed));
            }
        }

        [Export("fileIcon")]
        protected NSImage FileIcon
        {
            get { return fileIcon; }
            set
            {
                WillChangeValue(nameof(fileIcon));
                fileIcon = value;
                DidChangeValue(nameof(fileIcon));
            }
        }

        [Export("message")]
        protected string Message
        {
            get { return message; }
            set
            {
                WillChangeValue(nameof(message));
                message = value;
                DidChangeValue(nameof(message));
            }
        }

        [Export("progressPercentage")]
        protected float ProgressPercentage
        {
            // Float division, so 250 of 1,000 bytes gives 25; with an expectedSize of 0 it yields
            // NaN or infinity rather than throwing.
            get { return currentSize / (float)expectedSize * 100; }
        }

        /// <summary>
        /// Follows the keyPathsForValuesAffecting&lt;Key&gt; convention, so observers of
        /// downloadLabel are notified when any of these four keys change.
        /// </summary>
        [Export("keyPathsForValuesAffectingDownloadLabel")]
        public static NSSet GetKeyValuePathsForValuesAffectingDownloadLabel()
        {
            return new NSSet("currentSize", "downloadSpeed", "expectedSize", "message");
        }

        /// <summary>
        /// Same convention for progressPercentage, which is computed from currentSize and
        /// expectedSize.
        /// </summary>
        [Export("keyPathsForValuesAffectingProgressPercentage")]
        public static NSSet GetKeyValuePathsForValuesAffectingProgressPercentage()
        {
            return new NSSet("currentSize", "expectedSize");
        }

        [Export("reload")]
        public abstract void Reload();

        [Export("stopDownloading")]
        public abstract void StopDownloading();

        public abstract void Cancel();

        /// <summary>
        /// Stops the tick but does not release the timer, then publishes the last cached size and
        /// the error; resumeData is not used at this level.
        /// </summary>
        public virtual void Failed(string errorMessage, NSData resumeData = null)
        {
            timer.Stop();

            ThreadManager.Invoke(() =>
            {
                IsDownloading = false;
                DownloadSpeed = 0;
                CurrentSize = cachedCurrentSize;
                Message = errorMessage;
            }, false, false);
        }

        /// <summary>
        /// Releases the timer first so no later tick overwrites the final values, then publishes
        /// the path and final size.
        /// </summary>
        public virtual void Finished(string filePath)
        {
            Release();

            ThreadManager.Invoke(() =>
            {
                FilePath = filePath;
                IsDownloading = false;
                DownloadSpeed = 0;
                CurrentSize = cachedCurrentSize;
            }, false, false);
        }

        /// <summary>
        /// Does its work only once through released; subclasses extend it to drop their own
        /// references.
        /// </summary>
        public virtual void Release()
        {
            if (!released)
            {
                released = true;
                timer.Stop();
                timer.Elapsed -= TimerElapsed;
                timer.Dispose();
            }
        }

        [Export("revealInFinder")]
        public void RevealInFinder()
        {
            // Only reveals a file that exists, so nothing happens before Finished sets FilePath or
            // after the file has been moved.
            if (File.Exists(FilePath))
            {
                Client.FileHelper.RevealInFinder(FilePath);
            }
        }

        public virtual void Update(long currentSize, long expectedSize)
        {
            // Only caches the count, and CurrentSize follows on the next tick; ExpectedSize is
            // dispatched only when it differs from the published value.
            cachedCurrentSize = currentSize;

            if (ExpectedSize != expectedSize)
            {
                ThreadManager.Invoke(() => ExpectedSize = expectedSize, false, false);
            }
        }

        protected virtual void OnTimerElapsed()
        {
            // Speed is the growth of the published CurrentSize over one 500 ms interval, doubled
            // to bytes per second: 1,500,000 now after 1,000,000 gives 1,000,000 B/s. Because
            // CurrentSize is only refreshed below, the figure trails cachedCurrentSize by one
            // tick.
            var currentSize = CurrentSize;
            var intervalSize = currentSize - previousSize;
            previousSize = currentSize;

            ThreadManager.Invoke(() =>
            {
                DownloadSpeed = intervalSize * 2;
                CurrentSize = cachedCurrentSize;
            }, false, false);
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            OnTimerElapsed();
        }
    }

    /// <summary>
    /// Binds the base tracking to a WKDownload, reading progress from its Progress counts and
    /// keeping the resume data that WebKit hands back on failure or stop.
    /// </summary>
    public class WKDownloadStatusItem : BaseDownloadStatusItem
    {
        private WKDownload download;
        private NSData resumeData;

        public WKDownloadStatusItem(WKDownload download, string suggestedFileName, string temporaryFilePath)
        {
            this.download = download;
            FileName = suggestedFileName;
            TemporaryFilePath = temporaryFilePath;
            // FileName is set first because the icon is looked up from its extension.
            FileIcon = NSWorkspace.SharedWorkspace.IconForFileType(Path.GetExtension(FileName));
        }

        public WKDownload Download
        {
            get { return download; }
        }

        public string TemporaryFilePath { get; }

        /// <summary>
        /// Stops the tick and cancels without keeping any resume data, so CanResume is not updated
        /// here, unlike in StopDownloading.
        /// </summary>
        public override void Cancel()
        {
            timer.Stop();
            download?.CancelAsync();
        }

        public override void Failed(string errorMessage, NSData resumeData = null)
        {
            // CanResume mirrors whether WebKit supplied resume data, and the final counts are
            // pulled before base.Failed copies them to CurrentSize.
            this.resumeData = resumeData;

            ThreadManager.Invoke(() => CanResume = this.resumeData != null, false, false);
            Update(download.Progress.CompletedUnitCount, download.Progress.TotalUnitCount);
            base.Failed(errorMessage);
        }

        public override void Finished(string filePath)
        {
            // Must run before base.Finished, whose Release sets download to null.
            Update(download.Progress.CompletedUnitCount, download.Progress.TotalUnitCount);
            base.Finished(filePath);
        }

        public override void Release()
        {
            base.Release();

            // Detaching the delegate stops the WKDownload from calling back into this item after
            // release.
            if (download != null)
            {
                download.Delegate = null;
                download = null;
            }

            resumeData = null;
        }

        public override void Reload()
        {
            // Resumes through the download's web view, and ResumeCompleted then swaps in the new
            // WKDownload. The resume data is single use, so it and CanResume are cleared whether
            // or not a resume was started.
            if (resumeData != null)
            {
                download?.WebView?.ResumeDownload(resumeData, ResumeCompleted);
            }

            resumeData = null;
            ThreadManager.Invoke(() => CanResume = false, false, false);
        }

        public override void StopDownloading()
        {
            // Sets the observable properties directly rather than through ThreadManager.Invoke;
            // CancelCompleted later stores the resume data and may turn CanResume back on.
            CanResume = false;
            timer.Stop();
            download.Cancel(CancelCompleted);
            IsDownloading = false;
            DownloadSpeed = 0;
            Message = UIResources.lblStopped;
        }

        protected override void OnTimerElapsed()
        {
            // Refreshes cachedCurrentSize and ExpectedSize from WebKit before the base computes
            // the speed.
            Update(download.Progress.CompletedUnitCount, download.Progress.TotalUnitCount);
            base.OnTimerElapsed();
        }

        private void CancelCompleted(NSData data)
        {
            resumeData = data;
            ThreadManager.Invoke(() => CanResume = resumeData != null, false, false);
        }

        private void ResumeCompleted(WKDownload download)
        {
            // The resumed download is a new object, so it takes over the old delegate and replaces
            // the stored reference before the tick restarts.
            download.Delegate = this.download.Delegate;
            this.download = download;
            timer.Start();

            ThreadManager.Invoke(() =>
            {
                IsDownloading = true;
                Message = string.Empty;
            }, false, false);
        }
    }
}
