/*
 * Downloads a URL to a local path while a dialog shows progress, speed and time left, and lets the
 * user cancel or reveal the file. AwakeFromNib starts an NSUrlDownload whose nested delegate
 * handles the response, data chunks, completion and failure, and passes each update to the UI
 * thread through Kernel.UIService.Invoke. Exported properties raise key-value notifications so
 * anything bound to them in the nib redraws. A half-second timer turns byte growth into a rate,
 * and the shared _canceled flag stops that timer.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DownloadProgressViewController")]
    public class DownloadProgressViewController : BaseViewController
    {
        private readonly string _destinationPath;
        private readonly string _sourceUrl;

        /// <summary>
        /// Set by the OK button and by a failed download; the rate timer reads it to stop itself,
        /// and Canceled exposes it after the dialog closes.
        /// </summary>
        private bool _canceled;

        /// <summary>
        /// Bytes per second, written by the rate timer and read by RefreshProgressInfo; zero until
        /// a tick sees progress.
        /// </summary>
        private long _rate;
        private long cExpectedSize;
        private NSImage fileImage;
        /// <summary>
        /// Limits the lookup of the real file icon to one attempt.
        /// </summary>
        private bool _fileIconUpdated;
        private string cFileName;
        private long cProgress;
        private string cProgressInfo;

        /// <summary>
        /// Each exported property wraps its setter in WillChangeValue/DidChangeValue under the same
        /// key, so observers of that key are notified; writing the backing field directly would
        /// skip them.
        /// </summary>
        [Export("expectedSize")]
        private long _expectedSize
        {
            get { return cExpectedSize; }
            set
            {
                WillChangeValue("expectedSize");
                cExpectedSize = value;
                DidChangeValue("expectedSize");
            }
        }

        [Export("fileImage")] private NSImage _fileImage_
        {
            get { return this.fileImage; }
            set
            {
                WillChangeValue("fileImage");
                this.fileImage = value;
                DidChangeValue("fileImage");
            }
        }

        [Export("fileName")] private string _fileName_
        {
            get { return this.cFileName; }
            set
            {
                WillChangeValue("fileName");
                this.cFileName = value;
                DidChangeValue("fileName");
            }
        }

        [Export("progress")]
        private long _progress_
        {
            get { return cProgress; }
            set
            {
                WillChangeValue("progress");
                this.cProgress = value;
                DidChangeValue("progress");
            }
        }

        [Export("progressInfo")]
        private string _progressInfo_
        {
            get { return cProgressInfo; }
            set
            {
                WillChangeValue("progressInfo");
                cProgressInfo = value;
                DidChangeValue("progressInfo");
            }
        }

        public DownloadProgressViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DownloadProgressViewController(NSCoder coder) : base(coder)
        {
        }

        public DownloadProgressViewController(string sourceUrl, string destinationPath) : base(
            "DownloadProgressViewController", NSBundle.MainBundle)
        {
            _destinationPath = destinationPath;
            _sourceUrl = sourceUrl;
        }

        /// <summary>
        /// Shows the downloaded file selected in its folder; does nothing until the file exists on
        /// disk.
        /// </summary>
        [Action("butShowFileClick:")]
        private void ButShowFileClick(NSObject sender)
        {
            if (File.Exists(_destinationPath))
            {
                NSWorkspace.SharedWorkspace.SelectFile(_destinationPath, Path.GetDirectoryName(_destinationPath));
            }
        }

        public bool Canceled
        {
            get { return _canceled; }
        }

        public DownloadProgressView View
        {
            get { return (DownloadProgressView) base.View; }
        }


        /// <summary>
        /// Hides the host's own Cancel button and relabels OK as Cancel, so the single remaining
        /// button aborts the download through OnBeforeOKClick.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.butCancel;
            }

            // Generic icon for an empty file type, kept until ReceivedData can fetch the icon of
            // the real file.
            _fileImage_ = NSWorkspace.SharedWorkspace.IconForFileType(String.Empty);
            NSUrlRequest urlRequest = new NSUrlRequest(new NSUrl(this._sourceUrl));

            // Creating the download starts it; the delegate keeps this controller to push updates
            // back.
            _download = new NSUrlDownload(urlRequest, new UrlDownloadDelegate(this));
        }

        private void _Init()
        { }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Set before cancelling so the rate timer stops and disposes itself on its next tick.
            _canceled = true;

            if (_download != null)
            {
                _download.Cancel();
            }

            // Removes the partial file so an aborted download leaves nothing at the destination.
            if (File.Exists(_destinationPath))
            {
                File.Delete(_destinationPath);
            }

            return true;
        }

        /// <summary>
        /// Builds "received of expected (rate/s), time left". Remaining bytes divided by the rate
        /// gives whole seconds: expected 10,000,000, received 4,000,000, rate 1,000,000 gives 6
        /// seconds. Without a positive rate the speed and time are left out, avoiding a division by
        /// zero.
        /// </summary>
        private void RefreshProgressInfo()
        {
            var secondLeft = (_expectedSize - _progress_);

            if (_rate > 0 )
            {
                var time = secondLeft / _rate;
                _progressInfo_ = string.Format("{0} {1} {2} ({3}/s), {4}",
                    FormatManager.FormatByteToString(_progress_, false, false),
                    UIResources.lblOf,
                    FormatManager.FormatByteToString(_expectedSize, false, false),
                    FormatManager.FormatByteToString( _rate, false, false),
                    FormatManager.FormatTimeSpan(TimeSpan.FromSeconds(time)));
            }
            else
            {
                _progressInfo_ = string.Format("{0} {1} ({2})", FormatManager.FormatByteToString(_progress_, false, false), UIResources.lblOf, FormatManager.FormatByteToString(_expectedSize, false, false));
            }
        }

        private NSUrlDownload _download;
        private class UrlDownloadDelegate : NSUrlDownloadDelegate
        {
            private readonly DownloadProgressViewController _parentControl;
            private long _lastProgress;
            /// <summary>
            /// Fires every 500 ms on a thread-pool thread, which is why its UI work goes through
            /// Kernel.UIService.Invoke.
            /// </summary>
            private readonly System.Timers.Timer _rateTimer = new System.Timers.Timer(500);
            public UrlDownloadDelegate(DownloadProgressViewController parentControl)
            {
                _parentControl = parentControl;
                _rateTimer.Elapsed += _rateTimer_Elapsed;
            }

            public override void DecideDestination(NSUrlDownload download, string suggestedFilename)
            {
                // Ignores the suggested name and writes to the chosen path, overwriting any
                // existing file.
                download.SetDestination(_parentControl._destinationPath, true);
            }

            public override void FailedWithError(NSUrlDownload download, NSError error)
            {
                _rateTimer.Stop();

                Kernel.UIService.Invoke(() =>
                {
                    LogManager.LogSilentError(string.Format("Error: {0}", error.LocalizedDescription), true);

                    _parentControl._progressInfo_ = UIResources.lblFailed;

                    // The dialog closes with DialogResult.OK on failure as on success, so this
                    // flag is what tells the two apart.
                    _parentControl._canceled = true;

                    if (File.Exists(_parentControl._destinationPath))
                    {
                        File.Delete(_parentControl._destinationPath);
                    }

                    _parentControl.DialogHost.Close(DialogResult.OK);
                });
            }

            private void _rateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                // A cancelled download reports nothing further, so the timer ends itself here.
                if (_parentControl._canceled)
                {
                    _rateTimer.Stop();
                    _rateTimer.Dispose();
                    return;
                }

                var progress = _parentControl._progress_;
                // Bytes received since the previous half-second tick; doubling gives bytes per
                // second, e.g. 300,000 bytes in a tick gives a rate of 600,000.
                var diff = progress - this._lastProgress;
                this._lastProgress = progress;

                _parentControl._rate = diff * 2;

                Kernel.UIService.Invoke(() =>
                {
                    _parentControl.RefreshProgressInfo();
                });
            }

            public override void Finished(NSUrlDownload download)
            {
                // Stops rate ticks so they no longer replace the finished text.
                _rateTimer.Stop();

                Kernel.UIService.Invoke(() =>
                { 
                    _parentControl._progressInfo_ = UIResources.lblFinished;
                    _parentControl.DialogHost.Close(DialogResult.OK);
                });
            }

            public override void ReceivedData(NSUrlDownload download, nuint length)
            {
                Kernel.UIService.Invoke(() =>
                {
                    if (!_parentControl._fileIconUpdated)
                    {
                        // Data has reached the destination by now, so its real icon can be
                        // fetched; the flag is set even when this returns null, so the lookup
                        // isn't repeated for every chunk.
                        var tmpImg = NSWorkspace.SharedWorkspace.IconForFile(_parentControl._destinationPath);

                        if (tmpImg != null)
                        {
                            _parentControl._fileImage_ = tmpImg;
                        }

                        _parentControl._fileIconUpdated = true;
                    }
                    _parentControl._progress_ += (long)length;
                });
            }

            public override void ReceivedResponse(NSUrlDownload download, NSUrlResponse response)
            {
                Kernel.UIService.Invoke(() =>
                { 
                    // Counters reset on each response so a repeated response restarts the count;
                    // _lastProgress resets too, otherwise the next rate would come out negative.
                    _parentControl._progress_ = 0;
                    this._lastProgress = 0;
                    _parentControl._expectedSize = response.ExpectedContentLength;
                    _parentControl.RefreshProgressInfo();
                });

                _rateTimer.Start();
            }
        }
    }
}
