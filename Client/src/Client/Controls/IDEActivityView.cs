/*
 * Shows status messages in a panel, sliding each new text in over the old one. Any thread may
 * queue messages with PostMessage. One background task started in CommonInit drains the queue and
 * hands each text to ApplyMessage on the main thread. It then holds the text until the message's
 * reset token is signalled or its display time runs out. Two text fields take turns being visible.
 * If no message arrives within a second after one ends, the default text is shown again; it is the
 * application name unless the constructor gets another.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Data;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Controls
{
    [Register ("IDEActivityView")]
    public class IDEActivityView : LCDPanelView
    {
        const int MessageFieldTop = 8;
        const int MessageFieldHeight = 17;
        NSView CurrentTextField;
        NSTextField TextFieldClassic;
        NSTextField TextFieldAnimating;
        readonly string defaultText = ApplicationManager.ApplicationName;
        readonly BlockingCollection<IDEActivityMessage> messageQueue = new BlockingCollection<IDEActivityMessage> (new ConcurrentQueue<IDEActivityMessage> ());
        readonly NSTextAlignment textAlignment = NSTextAlignment.Center;

        public IDEActivityView (CGRect frameRect, LCDPanelViewStyle style, string defaultText = null, NSTextAlignment textAlignment = NSTextAlignment.Center) : base (frameRect)
        {
            this.Style = style;
            WantsLayer = true;
            if (defaultText != null) {
                this.defaultText = defaultText;
            }
            this.textAlignment = textAlignment;
            CommonInit ();
        }

        public IDEActivityView (IntPtr handle) : base (handle)
        {
            CommonInit ();
        }

        public void PostMessage (IDEActivityMessage message)
        {
            messageQueue.Add (message);
        }

        void ApplyMessage (string messageText)
        {
            var previousTextField = CurrentTextField;
            // The field that is not showing takes the new text, so calls in a row alternate
            // between the two fields.
            var nextTextField = previousTextField == TextFieldClassic ? TextFieldAnimating : TextFieldClassic;
            CurrentTextField = nextTextField;
            nextTextField.StringValue = messageText;
            NSAnimationContext.RunAnimation(delegate(NSAnimationContext animationContext) {
                animationContext.Duration = 0.25;
                // The old field moves to the top edge with zero height and fades to 0.2, while the
                // new one grows to full height at the centre. In a panel 40 points tall it lands
                // at y 12, 17 high.
                previousTextField.Animator.Frame = new CGRect (8, Frame.Height, Frame.Width - 16, 0);
                previousTextField.Animator.AlphaValue = 0.2f;

                nextTextField.Animator.Frame = new CGRect(8, Frame.Height / 2 - 8, Frame.Width - 16, MessageFieldHeight);
                nextTextField.Animator.AlphaValue = 1;
            },
            delegate {
                // Important! Must use actual param and not member to unset the textfield so it persist in this async call
                if (CurrentTextField != previousTextField) {
                    previousTextField.Frame = new CGRect(8, Frame.Height / 2 - 8, Frame.Width - 16, 0);
                }
                // The roles swapped when the animation started. The old field is parked at the
                // centre with zero height, ready to grow in next time, unless it is shown again.
            });
        }

        void CommonInit ()
        {
            TextFieldClassic = new NSTextField (new CGRect (8, Frame.Height / 2 - 8, Frame.Width - 16, MessageFieldHeight));
            SetLabelStyle (TextFieldClassic, defaultText);
            AddSubview (TextFieldClassic);
            CurrentTextField = TextFieldClassic;
            TextFieldAnimating = new NSTextField (new CGRect (8, Frame.Height / 2 - 8, Frame.Width - 16, 0)) {
                AlphaValue = 0.2f
            };
            SetLabelStyle(TextFieldAnimating, string.Empty);
            AddSubview (TextFieldAnimating);

            Task.Factory.StartNew (() => {
                // When first is true, the next read blocks with no timeout. It starts true so the
                // task sleeps until the first post. It is set again after the default text is
                // shown, so an idle panel does not keep showing the default over and over.
                bool first = true;
                // Nothing signals this event, so a timed wait on it just pauses for DisplayFor.
                var allAvailableTime = new AutoResetEvent (false);
                while (true) {
                    IDEActivityMessage message;
                    if (first) {
                        message = messageQueue.Take ();
                        first = false;
                    } else {
                        // For example, a message with a 3-second DisplayFor is held 3 seconds,
                        // then the task waits up to 1 second for another. If none comes, the
                        // default text is shown; after its own display time, the next read blocks.
                        if (!messageQueue.TryTake (out message, TimeSpan.FromMilliseconds (1000))) {
                            if (!first) {
                                message = new IDEActivityMessage (defaultText);
                                first = true;
                            } else {
                                continue;
                            }
                        }
                    }

                    // AppKit views are changed only on the main thread. message is declared inside
                    // the loop, so each posted closure keeps its own message.
                    InvokeOnMainThread (() => ApplyMessage (message.MessageText));
                    if (message.ResetToken != null) {
                        message.ResetToken.WaitHandle.WaitOne ();
                    } else {
                        allAvailableTime.WaitOne (message.DisplayFor);
                    }                    
                }
            });
        }

        void SetLabelStyle (NSTextField label, string text)
        {
            label.StringValue = text;
            label.AutoresizingMask = NSViewResizingMask.WidthSizable;
            label.TextColor = ColorConstants.HightlightedGray;
            label.Editable = false;
            label.Selectable = false;
            label.DrawsBackground = false;
            label.Bezeled = false;
            label.Alignment = textAlignment;
        }
    }
}
