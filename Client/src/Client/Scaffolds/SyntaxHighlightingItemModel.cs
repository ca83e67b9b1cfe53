/*
 * Wraps a SyntaxHighlightingItem so that AppKit bindings and key-value observing can read and edit
 * it through exported Objective-C keys. Each editable setter compares against the wrapped item,
 * writes straight through to it, brackets the write with WillChangeValue and DidChangeValue, then
 * raises PropertyChanged with the same lowercase key. AutomaticallyNotifiesObserversForKey turns
 * off automatic notification for those keys, so the manual calls are what observers receive. The
 * color selectors take an EnumValueModel, map it onto the item's color enum and then push the
 * matching NSColor through the color properties. Getters turn a missing item into null, false or
 * 0, and a missing string into an empty string.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktop.Manager.Macintosh;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Macintosh.Controls;
using MMTabBarBinding;
using Daldevel.RemoteDesktopManager.Macintosh.Presenters;

using DaldevelDotNet.Utils.Resources;

namespace Client.Scaffolds
{
	public partial class SyntaxHighlightingItemModel : NSObject
	{

	    /// <summary>
	    /// The native-handle constructor starts with a new, empty item, so the setters, which use
	    /// the item without a null check, always have something to write to.
	    /// </summary>
	    public SyntaxHighlightingItemModel(IntPtr handle) : base(handle)
	    {
			_syntaxHighlightingItem = new SyntaxHighlightingItem();
	    }

        /// <summary>
        /// The caller's instance is held by reference, not copied, so every setter here changes
        /// that same object.
        /// </summary>
        public SyntaxHighlightingItemModel(SyntaxHighlightingItem syntaxHighlightingItem)
        {
            _syntaxHighlightingItem = syntaxHighlightingItem;
        }

	    public event PropertyChangedEventHandler PropertyChanged;

	    /// <summary>
	    /// Callers pass the Objective-C key (for example "iD"), not the C# property name, so
	    /// PropertyChanged listeners see the lowercase key.
	    /// </summary>
	    protected void OnPropertyChanged(string name)
	    {
	        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	    }

	    [Export("backgroundString")]
	    public string BackgroundString
	    {
	        // Only a missing item yields null; an item whose string is null yields an empty
	        // string, so bound text fields never get a null from a present item.
	        get { return _syntaxHighlightingItem == null ? null : _syntaxHighlightingItem.BackgroundString ?? string.Empty; }
	    }

	    [Export("foregroundString")]
	    public string ForegroundString
	    {
	        get { return _syntaxHighlightingItem == null ? null : _syntaxHighlightingItem.ForegroundString ?? string.Empty; }
	    }

        [Export("iD")]
        public string ID
        {
            get { return _syntaxHighlightingItem == null ? null : _syntaxHighlightingItem.ID ?? string.Empty; }
            set
            {
                // Assigning the current value is a no-op, so rebinding the same text raises no
                // change notifications.
                if (_syntaxHighlightingItem.ID != value)
                {
                    // The Will/Did pair must surround the write so observers can read the old and
                    // new values; it is sent by hand because automatic notification is disabled
                    // for this key.
                    WillChangeValue("iD");
                    _syntaxHighlightingItem.ID = value;
                    DidChangeValue("iD");
                    OnPropertyChanged("iD");
                }
            }
        }

        [Export("isCaseSensitive")]
        public bool IsCaseSensitive
	    {
            // With no item the checkbox reads as unchecked.
            get { return _syntaxHighlightingItem?.IsCaseSensitive ?? false; }
            set
            {
                if (_syntaxHighlightingItem.IsCaseSensitive != value)
                {
                    WillChangeValue("isCaseSensitive");
                    _syntaxHighlightingItem.IsCaseSensitive = value;
                    DidChangeValue("isCaseSensitive");
                    OnPropertyChanged("isCaseSensitive");
                }
            }
        }

        [Export("isCompleteWord")]
        public bool IsCompleteWord
        {
            get { return _syntaxHighlightingItem?.IsCompleteWord ?? false; }
            set
            {
                if (_syntaxHighlightingItem.IsCompleteWord != value)
                {
                    WillChangeValue("isCompleteWord");
                    _syntaxHighlightingItem.IsCompleteWord = value;
                    DidChangeValue("isCompleteWord");
                    OnPropertyChanged("isCompleteWord");
                }
            }
        }

        [Export("isRegex")]
        public bool IsRegex
        {
            get { return _syntaxHighlightingItem?.IsRegex ?? false; }
            set
            {
                if (_syntaxHighlightingItem.IsRegex != value)
                {
                    WillChangeValue("isRegex");
                    _syntaxHighlightingItem.IsRegex = value;
                    DidChangeValue("isRegex");
                    OnPropertyChanged("isRegex");
                }
            }
        }

        [Export("isUnderlined")]
        public bool IsUnderlined
        {
            get { return _syntaxHighlightingItem?.IsUnderlined ?? false; }
            set
            {
                if (_syntaxHighlightingItem.IsUnderlined != value)
                {
                    WillChangeValue("isUnderlined");
                    _syntaxHighlightingItem.IsUnderlined = value;
                    DidChangeValue("isUnderlined");
                    OnPropertyChanged("isUnderlined");
                }
            }
        }

        [Export("keyword")]
        public string Keyword
        {
            // Same null rules as the other string getters: null only when there is no item.
            get { return _syntaxHighlightingItem == null ? null : _syntaxHighlightingItem.Keyword ?? string.Empty; }
            set
            {
                if (_syntaxHighlightingItem.Keyword != value)
                {
                    WillChangeValue("keyword");
                    _syntaxHighlightingItem.Keyword = value;
                    DidChangeValue("keyword");
                    OnPropertyChanged("keyword");
                }
            }
        }

        [Export("name")]
        public string Name
        {
            get { return _syntaxHighlightingItem == null ? null : _syntaxHighlightingItem.Name ?? string.Empty; }
            set
            {
                if (_syntaxHighlightingItem.Name != value)
                {
                    WillChangeValue("name");
                    _syntaxHighlightingItem.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("name");
                }
            }
        }

        [Export("nameString")]
        public string NameString
        {
            get { return _syntaxHighlightingItem == null ? null : _syntaxHighlightingItem.NameString ?? string.Empty; }
        }

        [Export("sortOrder")]
        public int SortOrder
        {
            // With no item the sort order reads as 0.
            get { return _syntaxHighlightingItem?.SortOrder ?? 0; }
            set
            {
                if (_syntaxHighlightingItem.SortOrder != value)
                {
                    WillChangeValue("sortOrder");
                    _syntaxHighlightingItem.SortOrder = value;
                    DidChangeValue("sortOrder");
                    OnPropertyChanged("sortOrder");
                }
            }
        }

        /// <summary>
        /// Holds C# property names, not the lowercase-first Objective-C keys; Contains compares
        /// case-sensitively, so "Name" matches here while "name" is matched by the switch below.
        /// </summary>
        private static readonly string[] _automaticallyNotifyingAction =
        {
            "ID",
            "IsCaseSensitive",
            "IsCompleteWord",
            "IsRegex",
            "IsUnderlined",
            "Keyword",
            "Name",
            "SortOrder"
        };
        /// <summary>
        /// Returning false for a key tells key-value observing not to send its own notifications,
        /// leaving the manual Will/Did calls in the setters as the only ones, so a change is not
        /// reported twice.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (_automaticallyNotifyingAction != null && (_automaticallyNotifyingAction.Contains(key)))
                return false;

            // The exported keys handled by the hand-written setters; for example "keyword" skips
            // the array above, lands here and returns false.
            switch (key)
            {
                case "iD":
                case "isCaseSensitive":
                case "isCompleteWord":
                case "isRegex":
                case "isUnderlined":
                case "keyword":
                case "name":
                case "sortOrder":
                    return false;
            }

            // Every other key, such as "backgroundColorColor" or "selectedForegroundColor", keeps
            // automatic notification.
            return true;
        }

        [Export("backgroundColorColor")]
        public NSColor BackgroundColorColor
        {
            get
            {
                // Built afresh from the item's enum on each read, so it follows the value set
                // through SelectedBackgroundColor.
                return ToNSColor(_syntaxHighlightingItem.BackgroundColor);
            }
            set
            {
                // The change notifications make bound views re-read the getter, which is what
                // refreshes a color swatch.
                WillChangeValue("backgroundColorColor");
                _backgroundColorColor = value;
                DidChangeValue("backgroundColorColor");
            }
        }

        [Export("foregroundColorColor")]
        public NSColor ForegroundColorColor
        {
            get
            {
                return ToNSColor(_syntaxHighlightingItem.ForegroundColor);
            }
            set
            {
                WillChangeValue("foregroundColorColor");
                _foregroundColorColor = value;
                DidChangeValue("foregroundColorColor");
            }
        }

        /// <summary>
        /// Returns the wrapped instance itself, carrying every edit made through this model.
        /// </summary>
        public SyntaxHighlightingItem GetSyntaxHighlightingItem => _syntaxHighlightingItem;

        [Export("isCaseSensitiveImage")]
        public NSImage IsCaseSensitiveImage
	    {
            // A check mark when the flag is set, and null otherwise so the cell stays empty.
            get { return IsCaseSensitive ? (NSImage)ImageResources.StatusSuccessSmall : null; }
	    }

        [Export("isCompleteWordImage")]
        public NSImage IsCompleteWordImage
        {
            get { return IsCompleteWord ? (NSImage)ImageResources.StatusSuccessSmall : null; }
        }

        [Export("isRegexImage")]
        public NSImage IsRegexImage
        {
            get { return IsRegex ? (NSImage)ImageResources.StatusSuccessSmall : null; }
        }

        [Export("isUnderlinedImage")]
        public NSImage IsUnderlinedImage
        {
            get { return IsUnderlined ? (NSImage)ImageResources.StatusSuccessSmall : null; }
        }

        [Export("selectedBackgroundColor")]
        public EnumValueModel SelectedBackgroundColor
        {
            set
            {
                WillChangeValue("selectedBackgroundColor");
                // A null selection or an integer outside the enum falls back to None; for example
                // a value of 999 that is not a defined member gives None.
                if (value == null || !Enum.IsDefined(typeof(TerminalSyntaxHighlightingColorValue), value.Value))
                {
                    _syntaxHighlightingItem.BackgroundColor = TerminalSyntaxHighlightingColorValue.None;
                }
                else
                {
                    _syntaxHighlightingItem.BackgroundColor = (TerminalSyntaxHighlightingColorValue)value.Value;
                }
                // Assigning through the property sends the backgroundColorColor notifications
                // nested inside the selectedBackgroundColor ones, so swatch bindings refresh too.
                BackgroundColorColor = ToNSColor(_syntaxHighlightingItem.BackgroundColor);
                DidChangeValue("selectedBackgroundColor");
            }
        }

        [Export("selectedForegroundColor")]
        public EnumValueModel SelectedForegroundColor
        {
            set
            {
                WillChangeValue("selectedForegroundColor");
                // Unlike the background, which falls back to None, an unusable foreground
                // selection becomes Black.
                if (value == null || !Enum.IsDefined(typeof(TerminalSyntaxHighlightingColorValue), value.Value))
                {
                    _syntaxHighlightingItem.ForegroundColor = TerminalSyntaxHighlightingColorValue.Black;
                }
                else
                {
                    _syntaxHighlightingItem.ForegroundColor = (TerminalSyntaxHighlightingColorValue)value.Value;
                }
                // Same nesting as the background selector: the color property's notifications are
                // sent before selectedForegroundColor completes.
                ForegroundColorColor = ToNSColor(_syntaxHighlightingItem.ForegroundColor);
                DidChangeValue("selectedForegroundColor");
            }
        }

        /// <summary>
        /// Set only in the constructors; every property reads and writes through it.
        /// </summary>
        private readonly SyntaxHighlightingItem _syntaxHighlightingItem;

        /// <summary>
        /// The Export attribute makes this private property visible to Objective-C, so bindings can
        /// read the list even though C# callers cannot.
        /// </summary>
        [Export("availableSyntaxHighLightingColors")]
        private NSArray AvailableSyntaxHighLightingColors
        {
            // Built on first read and cached in the field, so later reads return the same array.
            get { return _availableSyntaxHighLightingColors ?? (_availableSyntaxHighLightingColors = UIHelper.GetEnumValues<TerminalSyntaxHighlightingColorValue>(null)); }
        }

        /// <summary>
        /// Matches a list entry whose integer value equals the item's current background color cast
        /// to int.
        /// </summary>
        private bool FindColorEnumValueModel(EnumValueModel value)
        {
            return value.Value == (int)_syntaxHighlightingItem.BackgroundColor;
        }

        /// <summary>
        /// The foreground counterpart: matches the entry equal to the item's current foreground
        /// color.
        /// </summary>
        private bool FindForegroundColorEnumValueModel(EnumValueModel value)
        {
            return value.Value == (int)_syntaxHighlightingItem.ForegroundColor;
        }

        /// <summary>
        /// Starts null and is filled by the first read of AvailableSyntaxHighLightingColors.
        /// </summary>
        private NSArray _availableSyntaxHighLightingColors;

        /// <summary>
        /// Written by the color setters; the color getters read the item's enums instead.
        /// </summary>
        private NSColor _backgroundColorColor;
        private NSColor _foregroundColorColor;
	}
}
