/*
 * Hosts one terminal session inside an embedded tab and wires it to menu actions, view resizing
 * and broadcast input. Setup must run before Connect, because it builds the NativeContainer that
 * every other method uses. Each iTermViewController the container creates gets a NativeObject,
 * which passes its broadcast data on to TerminalBroadcastManager, while SendInput is the way data
 * comes back in. Status changes from the terminal call OnSessionChangeStatus, which adds or
 * removes the session view and can start a timer that closes the connection result later. Ten menu
 * items all run one handler that sends the item's Name to the terminal, whether they are clicked
 * or triggered by keys. Teardown goes through Release and then Terminate, and a closed flag makes
 * that work happen once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.iTerm;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Client;
using Client.Controls;
using Client.Scaffolds;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
	public partial class EmbeddediTermViewController : BaseEmbeddedViewController, IBroadcastableTerminal
    {
        private static readonly string resourceKey;
        private static readonly string resourceName;
        private static readonly string resourcePath;

        /// <summary>
        /// Handed to every iTermViewController that Setup creates, so one object carries broadcast
        /// data for the whole life of this controller, across reconnects.
        /// </summary>
        private readonly NativeObject nativeObject;
        /// <summary>
        /// The ten items are built once in the constructor and kept for the controller's life.
        /// ContextualActions lists them in number order, not in the order they are declared here.
        /// </summary>
        private readonly IToolStripMenuItem messageMenuItem1;
        private readonly IToolStripMenuItem messageMenuItem6;
        private readonly IToolStripMenuItem messageMenuItem2;
        private readonly IToolStripMenuItem messageMenuItem3;
        private readonly IToolStripMenuItem messageMenuItem5;
        private readonly IToolStripMenuItem messageMenuItem8;
        private readonly IToolStripMenuItem messageMenuItem10;
        private readonly IToolStripMenuItem messageMenuItem9;
        private readonly IToolStripMenuItem messageMenuItem4;
        private readonly IToolStripMenuItem messageMenuItem7;
        /// <summary>
        /// Created in the constructor and disposed in Terminate. OnSessionChangeStatus enables it
        /// and its Elapsed handler disables it again.
        /// </summary>
        private readonly Timer lateCloseTimer;
        /// <summary>
        /// Replaced by each Setup call. Connect, Reconnect, SendInput and the resize and menu
        /// handlers all act on whichever container is current, so Setup must have run before any of
        /// them.
        /// </summary>
        private NativeContainer terminal;
        /// <summary>
        /// Remembered by Setup so that Reconnect can rebuild the terminal with the same mode.
        /// </summary>
        private OpenConnectionMode connectionMode;

        /// <summary>
        /// Runs once before the class is first used, so all instances share the two looked-up
        /// strings and the bundle path derived from the second.
        /// </summary>
        static EmbeddediTermViewController()
        {
            resourceKey = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11850);
            resourceName = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11879);
            // PathForResource with a null type looks for a resource whose full name equals
            // resourceName and returns null when the main bundle has none, so resourcePath can be
            // null.
            resourcePath = NSBundle.MainBundle.PathForResource(resourceName, null);
        }

        /// <summary>
        /// Reading View here makes AppKit load the view, which runs LoadView, so the RDMBaseView
        /// exists and its key-value observer is registered before the two events are hooked.
        /// Terminate removes both handlers again.
        /// </summary>
        public EmbeddediTermViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, null)
        {
            View.DidEndLiveResize += OnViewDidLiveResize;
            View.DidPerformKeyEquivalent += OnDidPerformKeyEquivalent;

            // Created here rather than in Setup, so every terminal built there receives this same
            // object.
            nativeObject = new NativeObject(this);

            // 5000 ms is how long a finished session stays on screen before auto-close. The timer
            // starts disabled and is turned on only by the Disconnected status.
            lateCloseTimer = new Timer(5000);
            lateCloseTimer.Enabled = false;
            lateCloseTimer.Elapsed += OnLateCloseTimerElapsed;

            // Each item's Command calls the (object, EventArgs) overload of
            // mnuSendMessageFromName_Click, so activating any item sends that item's Name to the
            // terminal. The Name is the message, and Text is only what the user sees.
            messageMenuItem1 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11894),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(3614),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11919),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            messageMenuItem2 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11960),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12008),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11983),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            // Items 3, 4, 5 and 8 need Command and Shift together. OnDidPerformKeyEquivalent
            // compares masks exactly, so Command alone with the same key does not trigger them.
            messageMenuItem3 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12011),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12101),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12054),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            messageMenuItem4 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12104),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12158),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12141),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            messageMenuItem5 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12161),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12237),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12212),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            messageMenuItem6 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12240),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(1946),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12261),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            messageMenuItem7 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12294),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(1949),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12317),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            messageMenuItem8 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12352),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12428),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12385),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            // No key equivalent or modifier mask is set on this item here, unlike the other nine.
            messageMenuItem9 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12431),
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12454),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
            // The only item whose shortcut combines Command with Option.
            messageMenuItem10 = new ToolStripMenuItem
            {
                LargeImage = ImageResources.RibbonKeyboardRedirectSmall,
                Name = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12479),
                KeyEquivalent = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12573),
                KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask,
                Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(12506),
                Command = new Command { Target = this, Handler = mnuSendMessageFromName_Click }
            };
        }

        /// <summary>
        /// Builds a new list on every read, in the fixed order 1 to 10, and returns only the items
        /// whose Visible is true as an array. OnDidPerformKeyEquivalent searches this same list, so
        /// a hidden item cannot be triggered by its keys either. When two visible items share keys
        /// and mask, the lower-numbered one wins.
        /// </summary>
        public override IEnumerable<IToolStripMenuItem> ContextualActions
        {
            get
            {
                var actions = new List<IToolStripMenuItem>();

                actions.Add(messageMenuItem1);
                actions.Add(messageMenuItem2);
                actions.Add(messageMenuItem3);
                actions.Add(messageMenuItem4);
                actions.Add(messageMenuItem5);
                actions.Add(messageMenuItem6);
                actions.Add(messageMenuItem7);
                actions.Add(messageMenuItem8);
                actions.Add(messageMenuItem9);
                actions.Add(messageMenuItem10);

                return actions.Where(menu => menu.Visible).ToArray();
            }
        }

        /// <summary>
        /// Created empty and passed unchanged both to the NativeContainer in Setup and, through
        /// NSDictionary.FromDictionary, to terminal.Connect.
        /// </summary>
        NSDictionary options = new NSDictionary();

        /// <summary>
        /// Hides the base View behind the RDMBaseView type. If the view is already disposed, the
        /// getter logs the error and returns null instead of throwing, which is why Terminate and
        /// Release check for null.
        /// </summary>
        public new RDMBaseView View
        {
            get
            {
                try
                {
                    return (RDMBaseView)base.View;
                }
                catch (ObjectDisposedException e)
                {
                    LogManager.LogSilentError(e);
                    return null;
                }
            }
            set
            {
                base.View = value;
            }
        }

        /// <summary>
        /// Sets the processing flag before connecting, and OnSessionChangeStatus clears it on the
        /// next status change. If the terminal's Connect throws, the controller is closed, the
        /// error is logged at debug level and false is returned without focusing. Setup must have
        /// run first, since only Setup assigns terminal.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                EmbeddedContainer.IsProcessing = true;
                // NSDictionary.FromDictionary builds a new dictionary with the entries of options,
                // and that new dictionary is what the terminal receives.
                terminal.Connect(NSDictionary.FromDictionary(options));
            }
            catch (Exception e)
            {
                Close();
                LogManager.LogDebug(e);
                return false;
            }
            // Focus is reached only when Connect returned without throwing.
            terminal.Focus();
            return true;
        }

        /// <summary>
        /// Builds a new terminal for the connection and mode, replacing the current one: the iTerm
        /// view controller is created with this controller's native object as its broadcasting
        /// delegate, and its status changes reach OnSessionChangeStatus.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            connectionMode = openConnectionMode;
            terminal = new NativeContainer((owner, settings) => new iTermViewController(owner, settings, nativeObject), options);
            // Each new container needs its own subscription. Without it, the terminal's status
            // changes would not reach OnSessionChangeStatus and the session view would never be
            // added.
            AttachSessionStatusChanged();
            return true;
        }

        /// <summary>
        /// Runs the base steps first, then drops this controller from TerminalBroadcastManager,
        /// which knows it as an IBroadcastableTerminal.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();
            TerminalBroadcastManager.UnregisterTerminal(this);
        }

        /// <summary>
        /// AppKit calls this the first time View is read, which happens in the constructor. The
        /// key-value observer added here is removed in Release with the same key path, because
        /// AppKit expects observers to be removed before the observed view goes away.
        /// </summary>
        public override void LoadView()
        {
            View = new RDMBaseView();

            View.BackgroundColour = ColorConstants.DefaultBackground;
            View.Text = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10059).ToNSString();
            View.PreventDrawingWithSubViews = false;
            // Observes the view's property at that key path and asks only for new values. Changes
            // arrive in ObserveValue with a zero context.
            View.AddObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10972), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Only a change on this controller's own view at the registered key path is handled here.
        /// Every other notification is passed to the base class, so observations made elsewhere
        /// keep working.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, nint context)
        {
            if ((string)keyPath == A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10972) && observed == View)
            {
                // Skipped while a live resize is running. OnViewDidLiveResize sends the same
                // message once when the resize ends, so a drag does not send it on each change
                // along the way.
                if (!View.InLiveResize)
                {
                    terminal.SendMessage(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11519));
                }
            }
            else
            {
                base.ObserveValue(keyPath, observed, change, context);
            }
        }

        /// <summary>
        /// Exposes the timer to subclasses. OnSessionChangeStatus goes through this property and
        /// checks it for null.
        /// </summary>
        protected Timer LateCloseTimer { get { return lateCloseTimer; } }

        /// <summary>
        /// Tears down the current terminal, builds a fresh one with the Connection and the mode
        /// saved by Setup, then connects it. Any exception clears the processing flag, closes the
        /// controller and logs at debug level. The old container must be disconnected and disposed
        /// before Setup overwrites the terminal field, because afterwards this controller holds no
        /// reference to it.
        /// </summary>
        public override void Reconnect()
        {
            try
            {
                EmbeddedContainer.IsProcessing = true;

                // Disconnect comes before Dispose, so the session ends while the container is
                // still usable.
                terminal.Disconnect();
                terminal.Dispose();

                Setup(Connection, connectionMode);
                Connect();

                // Connect has set the flag to true again, and this clears it once the rebuild has
                // finished.
                EmbeddedContainer.IsProcessing = false;
            }
            catch (Exception e)
            {
                EmbeddedContainer.IsProcessing = false;
                Close();
                LogManager.LogDebug(e);
                return;
            }
        }

        /// <summary>
        /// The IBroadcastableTerminal entry point: the data goes straight to the current terminal
        /// without changes.
        /// </summary>
        public void SendInput(NSData data)
        {
            terminal.SendInput(data);
        }

        /// <summary>
        /// Only messageMenuItem5 follows terminal state: it is enabled exactly when the terminal
        /// answers true to the message passed to SendMessageBool.
        /// </summary>
        public override void SetControlStates(Connection currentConnection)
        {
            messageMenuItem5.Enabled = terminal.SendMessageBool(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11532));
        }

        /// <summary>
        /// Set at the end of the first Terminate, so the teardown inside it runs once even if
        /// Terminate is called again, either directly or through Release.
        /// </summary>
        bool closed;

        /// <summary>
        /// The event handlers, the timer and the terminal are released only on the first call, but
        /// base.Terminate runs on every call.
        /// </summary>
        public override void Terminate()
        {
            if (!closed)
            {
                var view = View;
                if (view != null)
                {
                    // Unhooks the handlers that the constructor added, using the view read once
                    // above. If the view was disposed, View returned null and this step is
                    // skipped.
                    view.DidEndLiveResize -= OnViewDidLiveResize;
                    view.DidPerformKeyEquivalent -= OnDidPerformKeyEquivalent;
                }
                // The timer is stopped, its handler removed and the timer disposed, in that order,
                // before the terminal is torn down.
                lateCloseTimer.Stop();
                lateCloseTimer.Elapsed -= OnLateCloseTimerElapsed;
                lateCloseTimer.Dispose();
                terminal.Disconnect();
                // The status handler is removed before the terminal is disposed, so no status
                // change from the disposed container reaches OnSessionChangeStatus.
                DetachSessionStatusChanged();
                terminal.Dispose();
                closed = true;
            }

            base.Terminate();
        }

        /// <summary>
        /// Returns false and changes nothing when the base refuses the release. Otherwise it
        /// removes the key-value observer from LoadView, using the same key path, and runs
        /// Terminate, whose closed flag keeps it from repeating its work.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (View != null)
            {
                View.RemoveObserver(this, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(10972), IntPtr.Zero);
            }

            Terminate();
            return true;
        }

        /// <summary>
        /// An NSObject subclass, so it can be passed into the native iTermViewController. It keeps
        /// a reference back to its owning controller.
        /// </summary>
        class NativeObject : NSObject
        {
            private readonly EmbeddediTermViewController viewController;

            public NativeObject(EmbeddediTermViewController viewController)
            {
                this.viewController = viewController;
            }

            /// <summary>
            /// Exported under the selector broadcastData:, so Objective-C code that holds this
            /// object can call it. The data is handed to TerminalBroadcastManager together with the
            /// owning controller.
            /// </summary>
            [Export("broadcastData:")]
            void broadcastData(NSData data)
            {
                TerminalBroadcastManager.Broadcast(data, viewController);
            }
        }

        /// <summary>
        /// Holds 116 read-only strings, each set once when the class is initialized, with no other
        /// logic.
        /// </summary>
        private static class StringKeys
        {
            public static readonly string Key1 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149023);
            public static readonly string Key2 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149066);
            public static readonly string Key3 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149111);
            public static readonly string Key4 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149136);
            public static readonly string Key5 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149161);
            public static readonly string Key6 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149188);
            public static readonly string Key7 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149215);
            public static readonly string Key8 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149242);
            public static readonly string Key9 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149269);
            public static readonly string Key10 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149296);
            public static readonly string Key11 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149323);
            public static readonly string Key12 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149348);
            public static readonly string Key13 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149373);
            public static readonly string Key14 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149398);
            public static readonly string Key15 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149423);
            public static readonly string Key16 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149448);
            public static readonly string Key17 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149473);
            public static readonly string Key18 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149498);
            public static readonly string Key19 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149523);
            public static readonly string Key20 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149550);
            public static readonly string Key21 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149587);
            public static readonly string Key22 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149640);
            public static readonly string Key23 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149675);
            public static readonly string Key24 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149714);
            public static readonly string Key25 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149747);
            public static readonly string Key26 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149784);
            public static readonly string Key27 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149815);
            public static readonly string Key28 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149858);
            public static readonly string Key29 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149895);
            public static readonly string Key30 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149928);
            public static readonly string Key31 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(149979);
            public static readonly string Key32 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150030);
            public static readonly string Key33 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150041);
            public static readonly string Key34 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150068);
            public static readonly string Key35 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150099);
            public static readonly string Key36 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150108);
            public static readonly string Key37 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150131);
            public static readonly string Key38 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150152);
            public static readonly string Key39 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150179);
            public static readonly string Key40 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150210);
            public static readonly string Key41 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150257);
            public static readonly string Key42 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150274);
            public static readonly string Key43 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150311);
            public static readonly string Key44 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150328);
            public static readonly string Key45 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150371);
            public static readonly string Key46 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150386);
            public static readonly string Key47 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150401);
            public static readonly string Key48 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150426);
            public static readonly string Key49 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150461);
            public static readonly string Key50 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150484);
            public static readonly string Key51 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150513);
            public static readonly string Key52 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150546);
            public static readonly string Key53 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150579);
            public static readonly string Key54 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150622);
            public static readonly string Key55 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(138768);
            public static readonly string Key56 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150641);
            public static readonly string Key57 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150666);
            public static readonly string Key58 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150699);
            public static readonly string Key59 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150738);
            public static readonly string Key60 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150785);
            public static readonly string Key61 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150816);
            public static readonly string Key62 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150843);
            public static readonly string Key63 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150876);
            public static readonly string Key64 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150899);
            public static readonly string Key65 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150908);
            public static readonly string Key66 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150945);
            public static readonly string Key67 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(150982);
            public static readonly string Key68 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151001);
            public static readonly string Key69 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151026);
            public static readonly string Key70 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151055);
            public static readonly string Key71 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151080);
            public static readonly string Key72 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151113);
            public static readonly string Key73 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151140);
            public static readonly string Key74 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(15084);
            public static readonly string Key75 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151173);
            public static readonly string Key76 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151200);
            public static readonly string Key77 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151229);
            public static readonly string Key78 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151274);
            public static readonly string Key79 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151297);
            public static readonly string Key80 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151330);
            public static readonly string Key81 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151357);
            public static readonly string Key82 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151404);
            public static readonly string Key83 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151447);
            public static readonly string Key84 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151492);
            public static readonly string Key85 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151501);
            public static readonly string Key86 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151514);
            public static readonly string Key87 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151575);
            public static readonly string Key88 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151608);
            public static readonly string Key89 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151661);
            public static readonly string Key90 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151700);
            public static readonly string Key91 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151731);
            public static readonly string Key92 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151770);
            public static readonly string Key93 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151823);
            public static readonly string Key94 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151840);
            public static readonly string Key95 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151865);
            public static readonly string Key96 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151902);
            public static readonly string Key97 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151945);
            public static readonly string Key98 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151956);
            public static readonly string Key99 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151977);
            public static readonly string Key100 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(151986);
            public static readonly string Key101 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152019);
            public static readonly string Key102 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152046);
            public static readonly string Key103 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152071);
            public static readonly string Key104 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152116);
            public static readonly string Key105 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152133);
            public static readonly string Key106 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152166);
            public static readonly string Key107 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152207);
            public static readonly string Key108 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152234);
            public static readonly string Key109 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152265);
            public static readonly string Key110 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152306);
            public static readonly string Key111 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152337);
            public static readonly string Key112 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152370);
            public static readonly string Key113 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152393);
            public static readonly string Key114 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152416);
            public static readonly string Key115 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152451);
            public static readonly string Key116 = A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(152482);
        }

        /// <summary>
        /// Builds a three-entry dictionary that pairs objects and keys by position: red with the
        /// first key, green with the second and blue with the third. For a color whose components
        /// are 1, 0.5 and 0, the values are NSNumbers 1, 0.5 and 0. AppKit's component accessors
        /// raise an exception for colors outside an RGB-based color space, so callers must pass an
        /// RGB-based color.
        /// </summary>
        private NSDictionary DictForColor(NSColor color)
        {
            return NSDictionary.FromObjectsAndKeys(new NSObject[]
            {
                NSNumber.FromNFloat(color.RedComponent),
                NSNumber.FromNFloat(color.GreenComponent),
                NSNumber.FromNFloat(color.BlueComponent)
            }, new NSObject[]
            {
                A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11751).ToNSString(),
                A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11778).ToNSString(),
                A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11809).ToNSString()
            });
        }

        /// <summary>
        /// Runs at Connected. The session view gets the host view's bounds and resizes with it on
        /// both axes, so later resizes only need the terminal to be told to redraw.
        /// </summary>
        private void StartSession()
        {
            terminal.SessionView.Frame = View.Bounds;
            terminal.SessionView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            View.AddSubview(terminal.SessionView);
            terminal.SendMessage(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11519));
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default. The
        /// handler therefore disables the timer so it fires once, and moves the close onto the main
        /// thread, where AppKit work must run.
        /// </summary>
        void OnLateCloseTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lateCloseTimer.Enabled = false;

            // A connection whose PinEmbeddedMode is DefaultBoolean.True stays open, and any other
            // value lets it close.
            if (Connection.PinEmbeddedMode != DefaultBoolean.True)
            {
                // InvokeOnMainThread runs CloseConnectionResult on the main thread and blocks this
                // timer thread until it has run.
                new NSObject().InvokeOnMainThread(CloseConnectionResult);
            }
        }

        /// <summary>
        /// Exported so it can be called by selector with the menu item as sender. A sender that is
        /// not a ToolStripMenuItem is ignored; otherwise the item's Name is sent to the terminal as
        /// the message.
        /// </summary>
        [Export("mnuSendMessageFromName_Click:")]
        private void mnuSendMessageFromName_Click(NSObject menuItem)
        {
            ToolStripMenuItem itm = menuItem as ToolStripMenuItem;

            if (itm != null)
            {
                terminal.SendMessage(itm.Name);
            }
        }
        /// <summary>
        /// Adapter with the handler signature that Command uses. The sender is cast to NSObject and
        /// passed on, so a sender of any other type arrives as null and is ignored. On the
        /// key-equivalent path the sender is the item itself.
        /// </summary>
        private void mnuSendMessageFromName_Click(object sender, EventArgs e)
        {
            mnuSendMessageFromName_Click(sender as NSObject);
        }

        /// <summary>
        /// Called by the terminal whenever its session status changes. Connected puts the session
        /// view into the tab, and Disconnected takes it out. The processing flag is cleared on every
        /// status change, including ones not handled in the switch.
        /// </summary>
        private void OnSessionChangeStatus(object sender, EventArgs e)
        {
            switch (terminal.SessionStatus)
            {
                case SessionStatus.Connected:
                    StartSession();
                    break;
                case SessionStatus.Disconnected:
                    FinishSession();

                    // Auto-close is a global option. When it is on, the timer closes the
                    // connection result 5000 ms later unless the connection is pinned, and when it
                    // is off the finished session stays in place.
                    if (OptionManager.Options.AutoCloseTabOnDisconnect)
                    {
                        if (LateCloseTimer != null)
                        {
                            LateCloseTimer.Enabled = true;
                        }
                    }
                    break;
            }
            // The null check keeps a status change that arrives without a container from throwing.
            // The flag is cleared for every status, whichever branch ran.
            if (EmbeddedContainer != null)
            {
                EmbeddedContainer.IsProcessing = false;
            }
        }


        /// <summary>
        /// Takes the session view out of this controller's view. StartSession adds it again on the
        /// next Connected status.
        /// </summary>
        private void FinishSession()
        {
            terminal.SessionView.RemoveFromSuperview();
        }

        /// <summary>
        /// Paired with DetachSessionStatusChanged. Both act on the current terminal, so they
        /// balance only when run against the same container instance.
        /// </summary>
        void AttachSessionStatusChanged()
        {
            terminal.SessionStatusChanged += OnSessionChangeStatus;
        }

        void DetachSessionStatusChanged()
        {
            terminal.SessionStatusChanged -= OnSessionChangeStatus;
        }

        /// <summary>
        /// Maps false to one string and true to another, returning each as a new NSString.
        /// </summary>
        private NSString MapWhat(bool yes)
        {
            if (!yes) return A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11838).ToNSString();
            return A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11843).ToNSString();
        }

        /// <summary>
        /// Runs once at the end of a live resize and sends the message that ObserveValue skips
        /// while the resize is in progress.
        /// </summary>
        void OnViewDidLiveResize()
        {
            terminal.SendMessage(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(11519));
        }

        /// <summary>
        /// Handles key equivalents raised by the view. An item matches when its KeyEquivalent
        /// equals the pressed characters without modifiers and its mask equals the filtered
        /// modifiers. Returning true reports the key as handled and false reports it unhandled.
        /// Example: Command+Shift pressed with Caps Lock on filters to Command|Shift, which can
        /// only match items 3, 4, 5 or 8 with the same character.
        /// </summary>
        private bool OnDidPerformKeyEquivalent(NSEvent theEvent)
        {
            // Only device-independent modifier bits other than Caps Lock are kept, so a press matches an item only when
            // its modifiers equal the item's mask exactly; Command+Shift does not match an item
            // that wants Command alone.
            NSEventModifierMask filter = theEvent.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask & ~NSEventModifierMask.AlphaShiftKeyMask;

            // The query is lazy, so the FirstOrDefault call and both First calls read
            // ContextualActions again. Over the same readonly fields, all three land on the first
            // visible match in list order.
            var foundMenuItem = ContextualActions.Where((itm) =>
            {
                return itm.KeyEquivalent == theEvent.CharactersIgnoringModifiers && itm.KeyEquivalentModifierMask == filter;
            });

            if (foundMenuItem.FirstOrDefault() != null)
            {
                // The item itself is passed as sender, which is how the (object, EventArgs)
                // handler finds its Name.
                foundMenuItem.First().Command.Handler(foundMenuItem.First(), EventArgs.Empty);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Does nothing when ConnectionResult is null and otherwise closes it. The late-close timer
        /// calls this on the main thread.
        /// </summary>
        void CloseConnectionResult()
        {
            ConnectionResult?.Close();
        }
    }
}
