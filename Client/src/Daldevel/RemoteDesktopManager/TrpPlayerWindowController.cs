/*
 * Replays a recorded .trp terminal session inside a PlayerTerminal view hosted in
 * boxTerminalContainer. AwakeFromNib builds that view, subscribes to its play-time, disconnect and
 * play-stopped events, and starts observing the sliderValue key; OpenTerminal then connects to the
 * file, shows its length and widens the window to fit. Progress events move the slider and time
 * label through ThreadManager.Invoke, and moving the slider seeks only while paused. Loading
 * another file stops and disconnects the current one and sets an auto-play flag, so the disconnect
 * handler reopens the terminal on the new path.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Classes;
using Daldevel.Wayk.Net.Crypto;
using Daldevel.Wayk.Net.Security;
using Daldevel.Protocols;
using CoreText;
using Daldevel.Core;
using Daldevel.RemoteDesktopManager.Business.CredentialEntry;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Server.ApiWrapper;
using Newtonsoft.Json;
using Client;
using Daldevel.RemoteDesktopManager.Modules.PreLaunch;
using Daldevel.RemoteDesktopManager.Business.SessionManagement;
using Device = Daldevel.RemoteDesktopManager.Business.Device;

namespace Daldevel.RemoteDesktopManager
{
	public partial class TrpPlayerWindowController : BaseWindowController, ITRPPlayerWindow
	{
        string _currentFile;

	    bool _isUpdatingSlider = false;
        /// <summary>
        /// Set by LoadFile when a file replaces an open one; a clean disconnect then reopens the
        /// terminal instead of reporting an error, and OpenTerminal clears it.
        /// </summary>
        bool _enableAutoPlay = false;
	    int _sliderValue;

	    string _totalTime;
        string _currentTime;
		bool _isPlaying = false;

        PlayerTerminal _playerTerminal;

		long _currentPlayTime = 0;

		public TrpPlayerWindowController(IntPtr handle) : base(handle)
		{

		}

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public TrpPlayerWindowController(NSCoder coder) : base(coder)
		{
		}

	    /// <summary>
	    /// Only stores the path; AwakeFromNib does the opening once the nib has loaded.
	    /// </summary>
	    public TrpPlayerWindowController(string file) : base("TrpPlayerWindow")
	    {
	        _currentFile = file;
	    }

		public new TrpPlayerWindow Window
		{
			get { return (TrpPlayerWindow)base.Window; }
		}

		[Export("currentTime")]
		string CurrentTime
        {
            get => _currentTime;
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
	        get => _isPlaying;
	        set
	        {
	            WillChangeValue("isPlaying");
	            _isPlaying = value;
	            // The button image is swapped between the two change notifications, before
	            // observers are told.
	            PlayStopPropertyChanged();
	            DidChangeValue("isPlaying");
	        }
	    }

	    [Export("sliderValue")]
	    int SliderValue
	    {
            get => _sliderValue;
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
            get => _totalTime;
            set
            {
                WillChangeValue("totalTime");
                _totalTime = value;
                DidChangeValue("totalTime");
            }
        }

        public override void AwakeFromNib()
		{
		    // With no file there is nothing to play, so the terminal is not created; LoadFile
		    // later sets the path and calls this again.
		    if (string.IsNullOrEmpty(_currentFile))
		    {
		        return;
		    }

            IsPlaying = false;
		    _playerTerminal = new PlayerTerminal();

		    boxTerminalContainer.AddSubview(_playerTerminal);
		    _playerTerminal.Frame = new CGRect(new CGPoint(0, 0), boxTerminalContainer.Frame.Size);
		    _playerTerminal.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
		    _playerTerminal.CurrentPlayTime += CurrentPlayTimeChanged;
            _playerTerminal.Disconnected += PlayerTerminalDisconnected;
            _playerTerminal.PlayStopped += PlayerTerminalPlayStopped;

            // Every slider change reaches SliderValueChanged, including those made by
            // CurrentPlayTimeChanged during playback.
            ObservingHandler.StartObserving(this, "sliderValue", NSKeyValueObservingOptions.New, SliderValueChanged);

            OpenTerminal();
        }

		public void LoadFile(string fileName)
		{
            if (!string.IsNullOrEmpty(fileName))
            {
                if (fileName != _currentFile)
                {
                    // A window opened without a file has no terminal yet, so the first load goes
                    // through the full AwakeFromNib setup.
                    if (_playerTerminal == null)
                    {
                        _currentFile = fileName;
                        AwakeFromNib();
                        return;
                    }

                    _playerTerminal.Stop();
                    _playerTerminal.MoveTo(0);

                    SliderValue = 0;
                    // PlayerTerminalDisconnected reopens the terminal on _currentFile when the
                    // disconnection is OK and _enableAutoPlay is set.
                    _playerTerminal.Disconnect();

                    _enableAutoPlay = true;
                    // Writes the field directly, so no change notification fires and the button
                    // image is not updated.
                    _isPlaying = false;

                    _currentFile = fileName;
                    
                }
            }
        }

		public override bool Release()
		{
		    // If the base release fails, the handlers stay attached.
		    if (!base.Release())
		    {
		        return false;
		    }

		    _playerTerminal.CurrentPlayTime -= CurrentPlayTimeChanged;
		    _playerTerminal.Disconnected -= PlayerTerminalDisconnected;
		    _playerTerminal.PlayStopped -= PlayerTerminalPlayStopped;

		    return true;
		}

        /// <summary>
        /// Hours come from TotalHours and are shown only from one hour up. For example, 1h 5m 9s
        /// gives "1'05'09", and 65 seconds gives "01'05".
        /// </summary>
        string SessionTimeText(TimeSpan time)
        {
            var timeText = string.Empty;

            if (time.TotalHours >= 1)
            {
                timeText += $"{(int)time.TotalHours}'";
            }

            timeText += $"{time.Minutes:D2}'";
            timeText += $"{time.Seconds:D2}";

            return timeText;
        }

        void PlayStopPropertyChanged()
		{
			if (_isPlaying)
			{
				butStopPlay.Image = ImageResources.RibbonPauseLarge;
			}
			else
			{
				butStopPlay.Image = ImageResources.RibbonStartLarge;
			}
		}

		void SliderValueChanged(string notifiedObject, Foundation.NSObject observerdObject, NSDictionary change)
		{
		    if (!IsPlaying)
		    {
		        // Scales the slider position to playback time. For example, a MaxValue of 1000, a
		        // total of 60000 and a slider at 250 seek to 15000.
		        var time = SliderValue * _playerTerminal.PlayerTotalTime / (int)sliderVideoLength.MaxValue;
		        _playerTerminal.MoveTo(time);
		    }
		}

		void CurrentPlayTimeChanged(object sender, long NewPlayTime)
		{
			_currentPlayTime = NewPlayTime;

            // A zero or negative total would divide by zero below, so 1 is used instead.
            var totalPlayTime = _playerTerminal.PlayerTotalTime > 0 ? _playerTerminal.PlayerTotalTime : 1;

            ThreadManager.Invoke(new Action(() =>
            {
                // For example, time 30000 of 60000 with a MaxValue of 1000 gives 500. The
                // resulting SliderValueChanged does not seek, because IsPlaying is true during
                // playback.
                SliderValue = Convert.ToInt32((NewPlayTime * sliderVideoLength.MaxValue) / totalPlayTime);

                var time = TimeSpan.FromMilliseconds(NewPlayTime);
                CurrentTime = SessionTimeText(time);

                // Keeps the terminal scrolled to its left edge on every progress update.
                _playerTerminal.HorizontalScroller.ScrollPoint(new CGPoint(0f, 0f));
            }));
        }

		void PlayerTerminalDisconnected(object sender, EventArgs e)
		{
            IsPlaying = false;

            // An error is shown only for a failed disconnection with no file switch pending.
            if(_playerTerminal.DisconnectionReason != CompletionCode.OK && !_enableAutoPlay)
			{
                UIManager.ShowErrorMessage(string.Format(MsgResources.AnUnexpectedErrorOccuredErrorCodeX, _playerTerminal.DisconnectionReason));
			}

            // A clean disconnect after LoadFile opens the newly chosen file.
            if (_playerTerminal.DisconnectionReason == CompletionCode.OK && _enableAutoPlay) 
            {
                OpenTerminal();
            }
		}

		void PlayerTerminalPlayStopped(object sender, EventArgs e)
		{
            ThreadManager.Invoke(new Action(() => { IsPlaying = false; }));
        }

	    void OpenTerminal()
	    {
            // Both labels are reset first, so a failed Connect leaves them at zero.
            CurrentTime = TotalTime = "00'00";

            _enableAutoPlay = false;
            _playerTerminal.PlaybackPath = _currentFile;
	        if (_playerTerminal.Connect())
	        {
	            var sessionInfo = PlayerTerminal.GetSessionInfo(_currentFile);
                TimeSpan totalTime = TimeSpan.FromMilliseconds(sessionInfo.TotalTime);

                TotalTime = SessionTimeText(totalTime);

                // Fits the window width to the widest recorded line.
                ReduceTerminalSize(sessionInfo);

                Window.Title = _currentFile;
	        }
        }

        private void ReduceTerminalSize(PlayerTerminal.Info SessionInfo)
        {
            string terminalLine = string.Empty;

            NSFont originalFont = _playerTerminal.TerminalControl.Font;

            // Builds MaxWidth copies of "W", a wide glyph, to measure the widest possible line in
            // the terminal's font. For example, 80 columns give 80 W's.
            for (int i = 1; i <= SessionInfo.MaxWidth; i++)
            {
                terminalLine += "W";
            }

            NSAttributedString aString = new NSAttributedString(terminalLine, new CTStringAttributes { ForegroundColorFromContext = true, Font = new CTFont(originalFont.FontName, originalFont.PointSize) });
           
            // The vertical scroller's width is added. Only the width is applied below, and the
            // window keeps its current height.
            var terminalSize = new CGSize(aString.Size.Width + _playerTerminal.VerticalScroller.Frame.Width, boxTerminalContainer.Bounds.Height);

            Window.SetFrame(new CGRect(Window.Frame.Location, new CGSize(terminalSize.Width, Window.Frame.Height)), true);
            Window.Center();
        }

		#region Buttons Events

		partial void butSearchFile_Click(NSObject sender)
		{
		    var path = string.Empty;
		    // The path stays empty when no file is chosen, and LoadFile does nothing for an empty
		    // path.
		    DialogHelper.ShowOpenPanel(new[] { "*.trp" }, false, files =>
		    {
		        if (files?.Length > 0)
		        {
		            path = files[0];
		        }
		    }, false, true);

			LoadFile(path);
		}

		partial void butStopPlay_Click(NSObject sender)
		{
		    // Flips the state, so the branch below acts on the new value.
		    IsPlaying ^= true;

            if (IsPlaying)
            {
                // At the end of the recording, playback rewinds to the start before playing again.
                if (SliderValue >= sliderVideoLength.MaxValue)
                {
                    _playerTerminal.MoveTo(0);
                    SliderValue = 0;
                    CurrentTime = "00'00";
                }

                _playerTerminal.Start();
            }
            else
            {
                _playerTerminal.Stop();
            }
		}

		#endregion
	}
}
