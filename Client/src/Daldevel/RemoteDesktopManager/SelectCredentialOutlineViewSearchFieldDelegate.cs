/*
 * Makes Return and Shift-Tab in a search field move the selection in the linked outline view
 * instead of editing the text.
 */
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    public class SelectCredentialOutlineViewSearchFieldDelegate : NSSearchFieldDelegate
    {
        private readonly NSOutlineView _outlineView;

        public SelectCredentialOutlineViewSearchFieldDelegate(NSOutlineView outlineView)
        {
            this._outlineView = outlineView;
        }

        public override bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
        {
            if (commandSelector.Name == "insertNewline:")
            {
                _outlineView.SelectNext();
                return true;
            }
            if (commandSelector.Name == "insertBacktab:")
            {
                _outlineView.SelectPrevious();
                return true;
            }

            // Returning false lets the text view handle every other command in its usual way.
            return false;
        }
    }
}
