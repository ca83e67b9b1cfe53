/*
 * Plays back a recorded terminal session file in a window by hosting a PlayerTerminal view inside
 * the container box and keeping the key-value-observed properties for current time, total time,
 * slider position and playing state in step with it. AwakeFromNib builds the terminal, wires its
 * events and calls OpenFile, which connects and sizes the window from the session info. Terminal
 * time events move the slider and clock, and slider changes seek only while paused. Loading
 * another file stops, rewinds and disconnects the current one, and the Disconnected event that
 * follows, flagged as expected, reopens with the new path.
 */
using AppKit;
using Client;
using CoreText;
using Daldevel.Protocols;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    #region TrpPlayerWindowController

    [Register("TrpPlayerWindowController")]
    public class TrpPlayerWindowController : BaseWindowController, ITRPPlayerWindow
    {

        #region Fields

        long _currentPlayTime;
        string _currentTime;
        private string _file;
        /// <summary>
        /// Set by LoadFile so that TerminalDisconnected shows no error and calls OpenFile, and
        /// cleared again by OpenFile.
        /// </summary>
        private bool _disconnectExpected;
        private bool _isPlaying;
        private int _sliderValue;
        private PlayerTerminal _terminal;
        private string _totalTime;

        #endregion

        #region Constructors

        public TrpPlayerWindowController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TrpPlayerWindowController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "TrpPlayerWindow" nib; AwakeFromNib builds the player only when this file name
        /// is non-empty.
        /// </summary>
        public TrpPlayerWindowController(string file) : base("TrpPlayerWindow")
        {
            _file = file;
        }

        #endregion

        #region Properties

        public new TrpPlayerWindow Window => (TrpPlayerWindow)base.Window;

        public BaseWindowController ToForm() => this;

        /// <summary>
        /// Exported so window bindings can observe it; the setter brackets the change with
        /// WillChangeValue and DidChangeValue so observers are notified.
        /// </summary>
        [Export("currentTime")]
        string CurrentTime
        {
            get
            {
                return _currentTime;
            }
            set
            {
                WillChangeValue("currentTime");
                _currentTime = value;
                DidChangeValue("currentTime");
            }
        }

        [Export("isPlaying")]
        bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            // The button image is switched by SetIsPlaying before DidChangeValue, so observers see
            // the new state with the image already updated.
            set
            {
                WillChangeValue("isPlaying");
                _isPlaying = value;
                SetIsPlaying();
                DidChangeValue("isPlaying");
            }
        }

        /// <summary>
        /// Setting this also fires ObserveSliderValueChange, which seeks the terminal when playback
        /// is paused.
        /// </summary>
        [Export("sliderValue")]
        int SliderValue
        {
            get
            {
                return _sliderValue;
            }
            set
            {
                WillChangeValue("sliderValue");
                _sliderValue = value;
                DidChangeValue("sliderValue");
            }
        }

        [Export("totalTime")]
        string TotalTime
        {
            get
            {
                return _totalTime;
            }
            set
            {
                WillChangeValue("totalTime");
                _totalTime = value;
                DidChangeValue("totalTime");
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Returns early without a file, leaving _terminal null; LoadFile calls this method again
        /// once a file is chosen.
        /// </summary>
        public override void AwakeFromNib()
        {
            if (string.IsNullOrEmpty(_file))
            {
                return;
            }

            IsPlaying = false;

            _terminal = new PlayerTerminal();

            boxTerminalContainer.AddSubview(_terminal);

            // The terminal fills the container box and resizes with it.
            _terminal.Frame = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(0, 0), boxTerminalContainer.Frame.Size);
            _terminal.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;

            _terminal.CurrentPlayTime += TerminalCurrentPlayTime;
            _terminal.Disconnected += TerminalDisconnected;
            _terminal.PlayStopped += TerminalPlayStopped;

            // Registered before OpenFile, so slider changes from then on can seek the terminal.
            ObservingHandler.StartObserving(this, "sliderValue", NSKeyValueObservingOptions.New, ObserveSliderValueChange);

            OpenFile();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ignores an empty name or the file already loaded. When a terminal exists, the new file
        /// is not opened here: the Disconnect call ends the current session, and
        /// TerminalDisconnected reopens with the updated _file.
        /// </summary>
        public void LoadFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && fileName != _file)
            {
                // Opened without a file, the player has no terminal yet; it is created for this one.
                if (_terminal == null)
                {
                    _file = fileName;
                    AwakeFromNib();
                    return;
                }

                _terminal.Stop();
                _terminal.MoveTo(0);

                SliderValue = 0;

                _terminal.Disconnect();

                _disconnectExpected = true;

                // Writes the backing field directly, so no change notification or button image
                // update happens here.
                _isPlaying = false;

                _file = fileName;
            }
        }

        /// <summary>
        /// Detaches the terminal handlers only when the base release succeeds, and relies on
        /// _terminal having been created by AwakeFromNib.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            _terminal.CurrentPlayTime -= TerminalCurrentPlayTime;
            _terminal.Disconnected -= TerminalDisconnected;
            _terminal.PlayStopped -= TerminalPlayStopped;
            return true;
        }

        /// <summary>
        /// Hours appear only from one hour upward and use the total, so 1h2m5s gives "1:02:05", 125
        /// seconds gives "02:05", and 25 hours gives "25:00:00".
        /// </summary>
        string GetTimeString(TimeSpan timeSpan)
        {
            string val = string.Empty;

            if (timeSpan.TotalHours >= 1)
            {
                val += ((int)timeSpan.TotalHours).ToString() + ":";
            }

            val += timeSpan.Minutes.ToString("00") + ":";
            val += timeSpan.Seconds.ToString("00");

            return val;
        }

        void SetIsPlaying()
        {
            if (IsPlaying)
            {
                butStopPlay.Image = Managers.ImageResources.RibbonPauseLarge;
            }
            else
            {
                butStopPlay.Image = Managers.ImageResources.RibbonStartLarge;
            }
        }

        #endregion

        #region Events

        void ObserveSliderValueChange(string keyPath, NSObject observedObject, NSDictionary change)
        {
            if (!IsPlaying)
            {
                // Maps the slider position onto the recording length, e.g. slider 25 with MaxValue
                // 100 and a total of 60000 gives 25 * 60000 / 100 = 15000.
                var newTime = ((SliderValue * _terminal.PlayerTotalTime) / (int)sliderVideoLength.MaxValue);

                _terminal.MoveTo(newTime);
            }
        }

        void TerminalCurrentPlayTime(object sender, long arg)
        {
            _currentPlayTime = arg;

            // A zero or negative total is replaced by 1 so the slider computation below cannot
            // divide by zero.
            var totalTime = _terminal.PlayerTotalTime <= 0 ? 1 : _terminal.PlayerTotalTime;

            Managers.ThreadManager.Invoke(() =>
            {
                // Inverse of the seek mapping: 15000 of 60000 with MaxValue 100 gives 25. While
                // playing, the slider observer does not seek, so this update does not move
                // playback.
                SliderValue = System.Convert.ToInt32((arg * sliderVideoLength.MaxValue) / totalTime);

                var time = TimeSpan.FromMilliseconds(arg);
                CurrentTime = GetTimeString(time);
                // Scrolls the terminal back to its origin after each time update.
                _terminal.ScrollPoint(new CoreGraphics.CGPoint(0, 0));
            });
        }

        /// <summary>
        /// An error is shown only for a non-None reason on an unplanned disconnect, and the file is
        /// reopened only for a clean, planned one; any other case just marks playback as stopped.
        /// </summary>
        void TerminalDisconnected(object sender, EventArgs e)
        {
            IsPlaying = false;

            if (_terminal.DisconnectionReason != CompletionCode.None)
            {
                if (!_disconnectExpected)
                {
                    Managers.UIManager.ShowErrorMessage(string.Format(Properties.MsgResources.AnUnexpectedErrorOccuredErrorCodeX, _terminal.DisconnectionReason));
                }
            }

            if (_terminal.DisconnectionReason == CompletionCode.None && _disconnectExpected)
            {
                OpenFile();
            }
        }

        void TerminalPlayStopped(object sender, EventArgs e)
        {
            Managers.ThreadManager.Invoke(() =>
            {
                IsPlaying = false;
            });
        }

        #endregion

        #region UI events

        void OpenFile()
        {
            // Resets both clocks with TimeSpan's own format, which differs from GetTimeString's
            // until the first update.
            CurrentTime = TimeSpan.Zero.ToString();
            TotalTime = TimeSpan.Zero.ToString();
            _disconnectExpected = false;

            _terminal.PlaybackPath = _file;

            // Session info, total time, window size and title are updated only when the connection
            // succeeds.
            if (_terminal.Connect())
            {
                var info = PlayerTerminal.GetSessionInfo(_file);

                /* Setting the total time */
                TimeSpan time = TimeSpan.FromMilliseconds(info.TotalTime);
                TotalTime = GetTimeString(time);

                SetWindowSize(info);
                Window.Title = _file;
            }
        }

        /// <summary>
        /// Measures a string of MaxWidth spaces in the terminal font to get the pixel width of the
        /// widest recorded line, e.g. 80 spaces for MaxWidth 80, then adds a legacy scroller's
        /// width and keeps the window height.
        /// </summary>
        void SetWindowSize(PlayerTerminal.Info totalTime)
        {
            string s = string.Empty;
            var font = _terminal.TerminalControl.Font;

            for (int i = 1; i <= totalTime.MaxWidth; i++)
            {
                s += " ";
            }

            NSAttributedString originalText = new NSAttributedString(s, new CTStringAttributes()
            {
                ForegroundColorFromContext = true,
                Font = new CTFont(font.FontName, font.PointSize)
            });

            CoreGraphics.CGSize textSize = new CoreGraphics.CGSize(originalText.Size.Width + NSScroller.GetScrollerWidth(NSControlSize.Regular, NSScrollerStyle.Legacy), boxTerminalContainer.Bounds.Height);

            // Only the width changes; the origin and height stay as they were, with the frame
            // change animated.
            Window.SetFrame(new CoreGraphics.CGRect(Window.Frame.Location, new CoreGraphics.CGSize(textSize.Width, Window.Frame.Height)), true);

            Window.Center();
        }

        #endregion

        #region UI events

        [Action("butSearchFile_Click:")]
        void OnClickButSearchFile(NSObject sender)
        {
            string filename = string.Empty;

            // Keeps the first selected path; if none is set, filename stays empty and LoadFile
            // leaves the current file in place.
            DialogHelper.ShowOpenPanel(new string[] { Properties.MsgResources.TrpFileMatchingCriteriasFilter }, false, (files) =>
             {
                 if (files != null && files.Length > 0)
                 {
                     filename = files[0];
                 }
             }, false, true);

            LoadFile(filename);
        }

        [Action("butStopPlay_Click:")]
        void OnClickButStopPlay(NSObject sender)
        {
            // The state is flipped first, and the branches below act on the new value.
            IsPlaying = !IsPlaying;

            if (IsPlaying)
            {
                // At the end of the recording, the player rewinds terminal, slider and clock
                // before starting again.
                if (SliderValue >= sliderVideoLength.MaxValue)
                {
                    _terminal.MoveTo(0);
                    SliderValue = 0;

                    CurrentTime = TimeSpan.Zero.ToString();
                }

                _terminal.Start();
            }
            else
            {
                _terminal.Stop();
            }
        }

        #endregion

        #region Outlets

        [Outlet]
        NSBox boxTerminalContainer { get; set; }

        [Outlet]
        NSButton butStopPlay { get; set; }

        [Outlet]
        NSView cvContent { get; set; }

        [Outlet]
        NSSlider sliderVideoLength { get; set; }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes each designer outlet still set and clears the reference so it is not disposed
        /// twice.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (cvContent != null)
            {
                cvContent.Dispose();
                cvContent = null;
            }

            if (boxTerminalContainer != null)
            {
                boxTerminalContainer.Dispose();
                boxTerminalContainer = null;
            }

            if (butStopPlay != null)
            {
                butStopPlay.Dispose();
                butStopPlay = null;
            }

            if (sliderVideoLength != null)
            {
                sliderVideoLength.Dispose();
                sliderVideoLength = null;
            }
        }

        #endregion
    }

    #endregion
}
