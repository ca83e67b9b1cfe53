/*
 * Mutable holder for a flag marking a thread as blocked and for the most recently shown
 * DialogFragment; it performs no logic itself.
 */
using AndroidX.Fragment.App;

namespace Client.Objects
{
    public class OpenedModalDialog
    {
        bool isThreadBlocked;
        DialogFragment lastShownDialog;

        public bool IsThreadBlocked
        {
            get { return isThreadBlocked; }
            set { isThreadBlocked = value; }
        }

        public DialogFragment LastShownDialog
        {
            get { return lastShownDialog; }
            set { lastShownDialog = value; }
        }
    }
}
