/*
 * A centered, single-line text view that records a pressed key instead of accepting typed text.
 * Depending on Mode, it stores either the raw key code or a key-equivalent string, and shows it in
 * Mac or Windows notation. KeyDown writes through the KeyCode or KeyEquivalent setters, which
 * raise KVO change notices and redraw the text through SetDisplayText. FlagsChanged keeps the held
 * modifiers in trackedModifiers and reports newly pressed ones to FlagsDidChange subscribers; that
 * set is cleared when the view loses focus or this application deactivates. Initialize creates the
 * binding observer and workspace subscription, and Dispose removes them.
 */
#pragma warning disable CS0618

using System;
using Foundation;
using AppKit;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using ObjCRuntime;
using CoreGraphics;

namespace Client
{
    [Register("KeyCodeView")]
    public class KeyCodeView : NSTextView
    {
        #region Enum

        /// <summary>
        /// Chooses what KeyDown stores. KeyCode keeps the raw hardware key code; KeyEquivalent
        /// keeps the string from ShortcutManager.GetKeyEquivalent.
        /// </summary>
        public enum DataMode
        {
            KeyCode,
            KeyEquivalent,
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Receives either the newly changed mask from FlagsChanged or the last tracked mask after
        /// a recorded key.
        /// </summary>
        public delegate void FlagsChangedEventHandler(NSEventModifierMask modifierMasks);

        #endregion

        private const string KeyCodeKey = "keyCode";
        private const string KeyEquivalentKey = "keyEquivalent";

        #region Private Members

        /// <summary>
        /// Modifier flags seen at the last FlagsChanged event, used to spot modifiers that were
        /// just pressed. They are reset to zero on resign or when this app deactivates.
        /// </summary>
        private NSEventModifierMask trackedModifiers;
        /// <summary>
        /// Null until a key is first recorded, so the first set always notifies and redraws, even
        /// for -1, which the getter otherwise reports.
        /// </summary>
        private int? keyCode;
        /// <summary>
        /// After any set this is never null, because the setter turns null into an empty string.
        /// </summary>
        private string keyEquivalent;
        private TwoWayBindingObserver bindingObserver;
        /// <summary>
        /// Backing field for FlagsDidChange; the event accessors replace it atomically.
        /// </summary>
        private FlagsChangedEventHandler flagsDidChange;
        private DataMode mode;
        private bool useWindowsRepresentation;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Every constructor runs Initialize, so the observer, text style and deactivation
        /// subscription exist however the view is created.
        /// </summary>
        public KeyCodeView()
        {
            Initialize();
        }
        
        public KeyCodeView(NSCoder coder)
            : base(coder)
        {
            Initialize();
        }

        public KeyCodeView(NSObjectFlag t) : base(t)
        {
            Initialize();
        }

        public KeyCodeView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        public KeyCodeView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }
        
        #endregion

        #region Event Handlers

        /// <summary>
        /// The accessors take no lock. Each loop combines or removes the handler against a
        /// snapshot, then retries if CompareExchange finds that another thread changed the field in
        /// the meantime.
        /// </summary>
        public event FlagsChangedEventHandler FlagsDidChange
        {
            add
            {
                FlagsChangedEventHandler tmpEventHandler = flagsDidChange;
                FlagsChangedEventHandler expectedEventHandler;
                
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    var newFlags = (FlagsChangedEventHandler)System.Delegate.Combine(expectedEventHandler, value);
                    tmpEventHandler = System.Threading.Interlocked.CompareExchange(ref flagsDidChange, newFlags, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
            
            remove
            {
                FlagsChangedEventHandler tmpEventHandler = flagsDidChange;
                FlagsChangedEventHandler expectedEventHandler;
                
                do
                {
                    expectedEventHandler = tmpEventHandler;
                    var newFlags = (FlagsChangedEventHandler)System.Delegate.Remove(expectedEventHandler, value);
                    tmpEventHandler = System.Threading.Interlocked.CompareExchange(ref flagsDidChange, newFlags, expectedEventHandler);
                } while (!ReferenceEquals(tmpEventHandler, expectedEventHandler));
            }
        }

        #endregion

        /// <summary>
        /// Making the view read-only also hides its background and switches the text colour to the
        /// disabled colour.
        /// </summary>
        public override bool Editable
        {
            get
            {
                return base.Editable;
            } 
            set
            {
                base.Editable = value;
                DrawsBackground = Editable;
                TextColor = Editable ? NSColor.ControlText : NSColor.DisabledControlText;
            }
        }

        /// <summary>
        /// Returns -1 when no key has been recorded yet.
        /// </summary>
        [Export("keyCode")]
        public int KeyCode
        {
            get
            {
                return keyCode ?? -1;
            }
            set
            {
                // Only a real change notifies observers and rebuilds the display, so recording the
                // same key twice leaves the text untouched.
                if (keyCode == null || keyCode.Value != value)
                {
                    WillChangeValue("keyCode");
                    keyCode = value;
                    DidChangeValue("keyCode");
                    // The notation follows UseWindowsRepresentation as it is at this moment;
                    // changing that flag later does not redraw until the next change.
                    SetDisplayText(UseWindowsRepresentation ? KeyCodeHelper.GetWindowsKeyCodeRepresentation(keyCode.Value) : KeyCodeHelper.GetMacKeyCodeRepresentation(keyCode.Value));
                }
            }
        }

        [Export("keyEquivalent")]
        public string KeyEquivalent
        {
            get
            {
                return StringUtils.NullToEmpty(keyEquivalent);
            }
            set
            {
                var newValue = StringUtils.NullToEmpty(value);

                if (keyEquivalent != newValue)
                {
                    WillChangeValue("keyEquivalent");
                    keyEquivalent = newValue;
                    DidChangeValue("keyEquivalent");
                }

                // Unlike KeyCode, the display is rebuilt on every set, even when the value did not
                // change.
                var representation = UseWindowsRepresentation ? KeyEquivalentHelper.GetWindowsKeyEquivalentRepresentation(newValue) : KeyEquivalentHelper.GetMacKeyEquivalentRepresentation(newValue);
                SetDisplayText(representation);
            }
        }

        /// <summary>
        /// Read by KeyDown and FlagsChanged on each event; switching it does not clear the stored
        /// value.
        /// </summary>
        public DataMode Mode 
        {
            get
            {
                return mode;
            } 
            set
            {
                mode = value;
            }
        }

        /// <summary>
        /// Set by UIKeyCodeViewCell; false unless the cell asks for the modifiers.
        /// </summary>
        public bool ShowModifiers { get; set; }

        public bool UseWindowsRepresentation 
        {
            get
            {
                return useWindowsRepresentation;
            } 
            set
            {
                useWindowsRepresentation = value;
            }
        }

        [Obsolete]
        public override void Bind(string binding, NSObject observable, string keyPath, NSDictionary options)
        {
            // For the two recorded keys, the standard binding is made and bindingObserver is also
            // given the key path and observed object under the binding name. Every other binding
            // goes only to the base.
            if (string.Equals(binding, "keyCode"))
            {
                base.Bind(binding, observable, keyPath, options);
                bindingObserver.AddObserver("keyCode", keyPath, observable);
            }
            else if (string.Equals(binding, "keyEquivalent"))
            {
                base.Bind(binding, observable, keyPath, options);
                bindingObserver.AddObserver("keyEquivalent", keyPath, observable);
            }
            else
            {
                base.Bind(binding, observable, keyPath, options);
            }
        }

        /// <summary>
        /// Returns right after the base call when the view is not editable.
        /// </summary>
        public override void FlagsChanged(NSEvent theEvent)
        {
            base.FlagsChanged(theEvent);
            
            if (!Editable)
            {
                return;
            }
            
            // Key code 57 is handled apart from the other modifiers. In KeyCode mode it is stored
            // as the recorded key, and subscribers get the tracked mask unchanged.
            if (theEvent.KeyCode == 57)
            {
                if (Mode == DataMode.KeyCode)
                {
                    KeyCode = theEvent.KeyCode;
                }
                
                if (flagsDidChange != null)
                {
                    flagsDidChange(trackedModifiers);
                }
            }
            else
            {
                var masks = theEvent.ModifierFlags;

                if (flagsDidChange != null)
                {
                    // Subscribers hear only when Option, Command, Control or Shift turns on after
                    // being off in the tracked mask, so releases alone never notify. Example:
                    // tracked holds Command and the new mask holds Command and Shift, so Shift is
                    // new and the whole new mask is sent.
                    if ((masks & NSEventModifierMask.AlternateKeyMask) > 0L && (trackedModifiers & NSEventModifierMask.AlternateKeyMask) == 0L || 
                        (masks & NSEventModifierMask.CommandKeyMask) > 0L && (trackedModifiers & NSEventModifierMask.CommandKeyMask) == 0L || 
                        (masks & NSEventModifierMask.ControlKeyMask) > 0L && (trackedModifiers & NSEventModifierMask.ControlKeyMask) == 0L || 
                        (masks & NSEventModifierMask.ShiftKeyMask) > 0L && (trackedModifiers & NSEventModifierMask.ShiftKeyMask) == 0L)
                    {
                        flagsDidChange(masks);
                    }
                }

                // Updated whether or not anyone subscribed, so the next event is compared against
                // this one.
                trackedModifiers = masks;
            }
        }
        
        /// <summary>
        /// The base handler is never called, so keystrokes are recorded rather than inserted as
        /// text. Afterwards, subscribers get the modifiers tracked from earlier FlagsChanged
        /// events.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            if (!Editable)
            {
                return;
            }
            
            if (Mode == DataMode.KeyCode)
            {
                KeyCode = theEvent.KeyCode;
            }
            else
            {
                KeyEquivalent = ShortcutManager.GetKeyEquivalent(theEvent);
            }
            
            if (flagsDidChange != null)
            {
                flagsDidChange(trackedModifiers);
            }
        }
        
        /// <summary>
        /// While the view has focus, key equivalents such as Command combinations are treated as
        /// ordinary presses. Returning true claims the event so it is not handled further.
        /// </summary>
        public override bool PerformKeyEquivalent(NSEvent theEvent)
        {
            if (this.IsFirstResponder())
            {
                KeyDown(theEvent);
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Forgets held modifiers, so a stale mask is not compared against when focus returns.
        /// </summary>
        public override bool ResignFirstResponder()
        {
            trackedModifiers = 0L;
            return base.ResignFirstResponder();
        }
        
        [Obsolete]
        public override void Unbind(string binding)
        {
            // Mirrors Bind: the two recorded keys are also removed from bindingObserver by name.
            if (string.Equals(binding, "keyCode"))
            {
                base.Unbind(binding);
                bindingObserver.RemoveObserver("keyCode");
            }
            else if (string.Equals(binding, "keyEquivalent"))
            {
                base.Unbind(binding);
                bindingObserver.RemoveObserver("keyEquivalent");
            }
            else
            {
                base.Unbind(binding);
            }
        }
        
        /// <summary>
        /// Undoes Initialize's workspace subscription and clears bindingObserver before the base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            NSWorkspace.SharedWorkspace.NotificationCenter.RemoveObserver(this, "NSWorkspaceDidDeactivateApplicationNotification", null);
            bindingObserver.Clear();
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Runs whenever any application deactivates. The mask is cleared only when the deactivated
        /// app is this process, because modifier releases made while another app is frontmost never
        /// reach this view.
        /// </summary>
        [Export("appDeactivated:")]
        private void AppDeactivated(NSNotification notification)
        {
            if ((notification.UserInfo.ObjectForKey(new NSString("NSWorkspaceApplicationKey")) as NSRunningApplication).ProcessIdentifier == NSRunningApplication.CurrentApplication.ProcessIdentifier)
            {
                trackedModifiers = 0L;
            }
        }
        
        /// <summary>
        /// Sets a centered, 13-point style with lines fixed at 17 points as the typing style. It
        /// also removes the context menu and subscribes AppDeactivated to workspace deactivation
        /// notices by selector.
        /// </summary>
        private void Initialize()
        {
            bindingObserver = new TwoWayBindingObserver(this);
            var nsmutableParagraphStyle = (NSParagraphStyle.Default.MutableCopy() as NSMutableParagraphStyle);
            nsmutableParagraphStyle.Alignment = NSTextAlignment.Center;
            nsmutableParagraphStyle.MaximumLineHeight = 17f;
            nsmutableParagraphStyle.MinimumLineHeight = 17f;
            DefaultParagraphStyle = nsmutableParagraphStyle;
            var nsfont = NSFont.SystemFontOfSize(13f);
            TypingAttributes = NSDictionary.FromObjectsAndKeys(new NSObject[]
            {
            nsfont,
            nsmutableParagraphStyle,
            NSColor.ControlText
            }, new NSString[]
            {
            AppkitConstants.NSFontAttributeName,
            AppkitConstants.NSParagraphStyleAttributeName,
            AppkitConstants.NSForegroundColorAttributeName
            });
            Menu = null;
            NSWorkspace.SharedWorkspace.NotificationCenter.AddObserver(this, new Selector("appDeactivated:"), new NSString("NSWorkspaceDidDeactivateApplicationNotification"), null);
        }
        
        /// <summary>
        /// Replaces all content: Value is emptied, then one attributed run is appended. The run
        /// uses Initialize's font and paragraph style, with a colour matching the current
        /// editability.
        /// </summary>
        private void SetDisplayText(string text)
        {
            var nsmutableParagraphStyle = (NSParagraphStyle.Default.MutableCopy() as NSMutableParagraphStyle);
            nsmutableParagraphStyle.Alignment = NSTextAlignment.Center;
            nsmutableParagraphStyle.MaximumLineHeight = 17f;
            nsmutableParagraphStyle.MinimumLineHeight = 17f;
            var nsfont = NSFont.SystemFontOfSize(13f);
            var nsdictionary = NSDictionary.FromObjectsAndKeys(new NSObject[]
            {
            nsfont,
            nsmutableParagraphStyle,
            Editable ? NSColor.ControlText : NSColor.DisabledControlText
            }, new NSString[]
            {
            AppkitConstants.NSFontAttributeName,
            AppkitConstants.NSParagraphStyleAttributeName,
            AppkitConstants.NSForegroundColorAttributeName
            });
            Value = string.Empty;
            TextStorage.Append(new NSAttributedString(text, nsdictionary));
        }
    }
}
