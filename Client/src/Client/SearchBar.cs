/*
 * Provides a find bar for terminal text that does no searching itself: it loads its layout from
 * the SearchBar nib, pins the loaded view to its own edges, and reports user actions through the
 * OnSearch and OnClose events. The search mode and case flag are read from and written to
 * OptionManager.Options, so the choice made in the popup menu is kept outside this view. The Next
 * and Previous buttons, and Return in the field, convert the stored mode to a TextSearchType and
 * raise OnSearch with a direction flag. Done and Escape raise OnClose. ValidateMenuItem checks the
 * menu item that matches the stored settings whenever AppKit validates the menu.
 */
using System;

using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Protocols;

namespace Client
{
    [Register ("SearchBar")]
    public class SearchBar : Client.BaseView
    {
        /// <summary>
        /// Backing field for SearchInput; it is null until the first assignment and is passed to
        /// OnSearch unchanged.
        /// </summary>
        private string _SearchInput;

        public SearchBar ()
        {
        }

        public SearchBar (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public SearchBar (NSCoder coder) : base (coder)
        {
        }

        public event SearchBar.CloseEventHandler OnClose;

        public event SearchBar.SearchEventHandler OnSearch;

        /// <summary>
        /// Reads and writes the TextSearchIsCaseSensitive option directly; its value becomes the
        /// caseSensitive argument of OnSearch, and mnuIgnoreCaseClick toggles it.
        /// </summary>
        private bool IgnoreCase
        {
            get
            {
                return OptionManager.Options.Terminal.TextSearchIsCaseSensitive;
            }
            set
            {
                OptionManager.Options.Terminal.TextSearchIsCaseSensitive = value;
            }
        }

        /// <summary>
        /// Stored search mode; menu clicks write it, and each search converts it with
        /// ConvertToTextSearchType at the moment it runs.
        /// </summary>
        private SSHTerminalSearchType SearchType
        {
            get
            {
                return OptionManager.Options.Terminal.TextSearchType;
            }
            set
            {
                OptionManager.Options.Terminal.TextSearchType = value;
            }
        }

        [Export ("value")]
        private string SearchInput
        {
            get
            {
                return _SearchInput;
            }
            set
            {
                // The will/did change notifications around the assignment let key-value observers
                // and bindings on SearchInput pick up the new text.
                WillChangeValue ("SearchInput");
                _SearchInput = value;
                DidChangeValue ("SearchInput");
            }
        }

        /// <summary>
        /// Makes the search field first responder so that keystrokes go straight into it.
        /// </summary>
        public void GetFocus ()
        {
            ((NSResponder)sfSearchBar).BecomeFirstResponder ();
        }

        [Export ("validateMenuItem:")]
        public bool ValidateMenuItem (NSMenuItem menu)
        {
            // These identifiers must match the ones handled in mnuSearchTypeClick, or an item will
            // set a mode that is never shown as checked, or the reverse.
            string identifier = menu.Identifier;
            if (identifier == "ignoreCase")
            {
                // The checkmark reflects the stored case option.
                menu.State = ((IgnoreCase ? 1: 0) != 0) ? NSCellStateValue.On : NSCellStateValue.Off;
            }
            else
            {
                if (identifier == "regex")
                {
                    menu.State = ((SearchType == SSHTerminalSearchType.Regex) ? 1 : 0) != 0 ? NSCellStateValue.On : NSCellStateValue.Off;
                }
                else
                {
                    if (identifier == "standard")
                    {
                        menu.State = ((SearchType == SSHTerminalSearchType.Standard) ? 1 : 0) != 0 ? NSCellStateValue.On : NSCellStateValue.Off;
                    }
                    else
                    {
                        if (identifier == "wildcard")
                        {
                            menu.State = ((SearchType == SSHTerminalSearchType.Wildcard) ? 1 : 0) != 0 ? NSCellStateValue.On : NSCellStateValue.Off;
                        }
                        else
                        {
                            if (identifier == "word")
                            {
                                menu.State = ((SearchType == SSHTerminalSearchType.WholeWord) ? 1 : 0) != 0 ? NSCellStateValue.On : NSCellStateValue.Off;
                            }
                            else
                            {
                                if (identifier == "partialWord")
                                {
                                    menu.State = ((SearchType == SSHTerminalSearchType.Word) ? 1 : 0) != 0 ? NSCellStateValue.On : NSCellStateValue.Off;
                                }
                            }
                        }
                    }
                }
            }
            // Returning true keeps every item enabled, including items with unmatched identifiers,
            // whose state is left untouched.
            return true;
        }

        protected override void Initialize()
        {
            base.Initialize();

            NSArray nsarray;
            // Loading the nib with this view as owner fills in the outlets, so sfSearchBar and
            // topView can be used only after this call.
            NSBundle.MainBundle.LoadNibNamed("SearchBar", this, out nsarray);

            // The delegate sends Return and Escape in the field to the same events as the Next and
            // Done buttons.
            sfSearchBar.Delegate = new SearchBarDelegate(this);
            // Autoresizing-mask constraints are turned off so they don't conflict with the edge
            // constraints added below.
            topView.TranslatesAutoresizingMaskIntoConstraints = false;
            this.AddSubview(topView);

            this.TranslatesAutoresizingMaskIntoConstraints = false;
            // Four edge constraints with multiplier 1 and constant 0 make topView fill this view
            // exactly; for example, a 400×30 bar gives topView a 400×30 frame.
            this.AddConstraints(
                new NSLayoutConstraint[]
                {
                    NSLayoutConstraint.Create(topView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
                    NSLayoutConstraint.Create(topView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
                    NSLayoutConstraint.Create(topView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
                    NSLayoutConstraint.Create(topView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f)
                });
        }
        /// <summary>
        /// Any value without a case here falls back to CONTAINS (plain text).
        /// </summary>
        private static TextSearchType ConvertToTextSearchType(SSHTerminalSearchType value)
        {
            TextSearchType result = TextSearchType.CONTAINS;
            // Three of the five listed modes collapse to CONTAINS, so Standard, Wildcard and Word
            // searches behave alike once converted.
            switch (value)
            {
                case SSHTerminalSearchType.Regex:
                    result = TextSearchType.REGEX;
                    break;

                case SSHTerminalSearchType.Standard:
                    result = TextSearchType.CONTAINS;
                    break;

                case SSHTerminalSearchType.Wildcard:
                    result = TextSearchType.CONTAINS; // the terminal buffer's search has no wildcard kind
                    break;

                case SSHTerminalSearchType.WholeWord:
                    result = TextSearchType.MATCH;
                    break;

                case SSHTerminalSearchType.Word:
                    result = TextSearchType.CONTAINS; // nor a word kind apart from MATCH (whole word)
                    break;
            }
            return result;
        }

        [Outlet ("menuSearch")]
        private NSMenu menuSearch
        {
            get;
            set;
        }

        [Outlet ("sfSearchBar")]
        private NSSearchField sfSearchBar
        {
            get;
            set;
        }

        [Outlet ("topView")]
        private SearchBar topView
        {
            get;
            set;
        }

        [Action("butDoneClick:")]
        private void butDone_Click (NSObject sender)
        {
            // With no subscriber, the null-conditional call makes Done do nothing.
            OnClose?.Invoke();
        }

        [Action("butNextClick:")]
        private void butNext_Click (NSObject sender)
        {
            // true asks for a forward search; the mode is converted at click time, so a menu
            // change takes effect on the next click.
            OnSearch?.Invoke(SearchInput, ConvertToTextSearchType(SearchType), true, IgnoreCase);
        }

        [Action("butPreviousClick:")]
        private void butPrevious_Click (NSObject sender)
        {
            // Uses the same arguments as Next except false, which asks the subscriber to search
            // backward.
            OnSearch?.Invoke(SearchInput, ConvertToTextSearchType(SearchType), false, IgnoreCase);
        }

        [Action("mnuIgnoreCaseClick:")]
        private void mnuIgnoreCaseClick (NSObject sender)
        {
            // Flips the stored option; the checkmark follows the next time the menu is validated.
            IgnoreCase = !IgnoreCase;
        }

        [Action("mnuSearchTypeClick:")]
        private void mnuSearchTypeClick (NSObject sender)
        {
            // The as cast yields null for a sender that is not a menu item, and then nothing
            // changes; an unrecognised identifier also leaves SearchType as it was.
            NSMenuItem menuItem = sender as NSMenuItem;
            if (menuItem != null)
            {
                string identifier = menuItem.Identifier;
                if (identifier == "regex")
                {
                    SearchType = SSHTerminalSearchType.Regex;
                }
                else
                {
                    if (identifier == "standard")
                    {
                        SearchType = SSHTerminalSearchType.Standard;
                    }
                    else
                    {
                        if (identifier == "wildcard")
                        {
                            SearchType = SSHTerminalSearchType.Wildcard;
                        }
                        else
                        {
                            if (identifier == "word")
                            {
                                SearchType = SSHTerminalSearchType.WholeWord;
                            }
                            else
                            {
                                if (identifier == "partialWord")
                                {
                                    SearchType = SSHTerminalSearchType.Word;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes each outlet's native object and clears the reference; the null checks make a
        /// second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (sfSearchBar != null)
            {
                sfSearchBar.Dispose();
                sfSearchBar = null;
            }
            if (topView != null)
            {
                topView.Dispose();
                topView = null;
            }
            if (menuSearch != null)
            {
                menuSearch.Dispose();
                menuSearch = null;
            }
        }

        /// <summary>
        /// Holds the owning bar so it can read that bar's private state and raise its events.
        /// </summary>
        private class SearchBarDelegate : NSSearchFieldDelegate
        {
            private readonly SearchBar searchBar;

            public SearchBarDelegate(SearchBar searchBar)
            {
                this.searchBar = searchBar;
            }

            public override bool DoCommandBySelector(NSControl control, NSTextView textView, ObjCRuntime.Selector commandSelector)
            {
                // Return in the field starts a forward search, the same as Next.
                if (commandSelector.Name == "insertNewline:")
                {
                    // Copying the event to a local before the null check means a handler that
                    // unsubscribes in between can't cause a null call.
                    SearchBar.SearchEventHandler onSearchEvent = this.searchBar.OnSearch;
                    if (onSearchEvent != null)
                    {
                        onSearchEvent(this.searchBar.SearchInput, ConvertToTextSearchType(this.searchBar.SearchType), true, this.searchBar.IgnoreCase);
                    }

                    // Returning true tells AppKit the command was handled, so the field skips its
                    // default action for it.
                    return true;
                }
                // Escape closes the bar, the same as Done.
                if (commandSelector.Name == "cancelOperation:")
                {
                    var onCloseEvent = this.searchBar.OnClose;
                    if (onCloseEvent != null)
                    {
                        onCloseEvent();
                    }

                    return true;
                }
                // Any other command returns false and gets the field's normal handling.
                return false;
            }
        }

        public delegate void CloseEventHandler();

        /// <summary>
        /// next is true for a forward search and false for a backward one; caseSensitive carries
        /// the stored TextSearchIsCaseSensitive option.
        /// </summary>
        public delegate void SearchEventHandler(string value, TextSearchType type, bool next, bool caseSensitive);
    }
}
