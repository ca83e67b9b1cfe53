/*
 * Shows a message sheet that closes itself after a set number of seconds while a bound progress
 * value counts up. The constructor clamps the duration to at least one second, sets Maximum to
 * that many milliseconds and starts a 50 ms timer. Each tick adds 50 to the elapsed count and
 * pushes it to Current; once the count reaches the limit, the timer stops and the sheet closes
 * with DialogResult.None. Appearing starts the timer and disappearing stops it.
 */
using AppKit;
using System;
using System.Timers;
using System.Windows.Forms;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager
{
    [Register("TimedMessageViewController")]
    public class TimedMessageViewController : BaseViewController
    {
	    readonly bool _hideCancelButton;
		public TimedMessageViewController(IntPtr handle) : base(handle)
		{
		    
		}


	    [Export("initWithCoder:")]
	    public TimedMessageViewController(NSCoder coder) : base(coder)
	    {
		    
	    }


	    public TimedMessageViewController(string text, int seconds, NSImage icon, bool hideCancelButton = false) : base("TimedMessageViewController", NSBundle.MainBundle)
	    {
		    Message = text;
		    Icon = icon;
		    _hideCancelButton = hideCancelButton;

		    // Zero or negative durations become one second, so the sheet never closes instantly.
		    if (seconds < 1)
		    {
			    seconds = 1;
		    }

		    _seconds = seconds;

		    _timer.Interval = 50;
		    _timer.Elapsed += _timer_Elapsed;

			_maximum = seconds * 1000;
		    
			_timer.Start();
	    }

	    void ReleaseDesignerOutlets()
	    {
		    
	    }
	    
		public new TimedMessageView View => (TimedMessageView) base.View;

		int _current;
		[Export("current")]
		int Current
		{
			get { return _current; }
			set { WillChangeValue("current"); _current = value; DidChangeValue("current"); }
		}

		NSImage _icon;
		[Export("icon")]
		NSImage Icon
		{
			get { return _icon; }
			set { WillChangeValue(nameof(Icon)); _icon = value; DidChangeValue(nameof(Icon)); }
		}

		int _maximum = 1;
		[Export("maximum")]
		int Maximum
		{
			get { return _maximum; }
		}
		
		string _message = string.Empty;
		[Export("message")]
		string Message
		{
			get { return _message; }
			set { WillChangeValue(nameof(Message)); _message = value; DidChangeValue(nameof(Message)); }
		}
		
		readonly System.Timers.Timer _timer = new System.Timers.Timer();
        int _timeCpt;
        readonly int _seconds;

		public static DialogResult Show(string text, int seconds, NSImage icon = null, bool hideCancelButton = false)
		{
			return DialogHelper.RunSheetForController(new TimedMessageViewController(text, seconds, icon, hideCancelButton));
		}

		public override void AwakeFromNib()
	    {
		    base.AwakeFromNib();

		    // Applies the hideCancelButton choice stored by the constructor.
		    DialogHost.CancelButton.Hidden = _hideCancelButton;
	    }

	    public override void ViewDidAppear()
	    {
		    base.ViewDidAppear();

		    _timer.Start();
	    }

	    public override void ViewDidDisappear()
	    {
		    base.ViewDidDisappear();

		    _timer.Stop();
	    }

        /// <summary>
        /// Example with 3 seconds: the count grows 50, 100, … up to 3000 over 60 ticks. The 61st
        /// tick, about 3.05 seconds in, finds 3000 not below the limit and closes the sheet.
        /// </summary>
        void _timer_Elapsed(object sender, EventArgs e)
        {
            if (_timeCpt < _seconds * 1000)
            {
                _timeCpt += (int)_timer.Interval;
                
                // Elapsed fires on a thread-pool thread, so the property change is routed through
                // ThreadManager.Invoke rather than set directly.
                ThreadManager.Invoke(() => { Current = _timeCpt; }, false, false);
            }
            else
            {
                _timer.Stop();
                ThreadManager.Invoke(() =>
                {
                    Current = Maximum;
                    DialogHost.Close(DialogResult.None);
                }, false, false);
            }
        }
    }
}
