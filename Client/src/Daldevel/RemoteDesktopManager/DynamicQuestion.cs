/*
 * Holds one authentication prompt for Cocoa bindings: the question text, the user's answer and
 * whether the answer should be masked. Answer and Secured send key-value change notifications when
 * set, so bound controls update; Question does not.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DynamicQuestion")]
    public class DynamicQuestion : NSObject
    {
        /// <summary>
        /// Starts as an empty string rather than null, so a bound field has text to show before the
        /// user types.
        /// </summary>
        string _answer = string.Empty;

        [Export("answer")]
        public string Answer
        {
            get
            {
                return _answer;
            }
            set
            {
                // The Will/DidChangeValue pair around the write lets bound observers read the new
                // value.
                this.WillChangeValue("answer");
                _answer = value;
                this.DidChangeValue("answer");
            }
        }

        string _question;

        [Export("question")]
        public string Question
        {
            get
            {
                return _question;
            }
            set
            {
                // No change notification is sent here, so a bound view only sees a value that was
                // set before it first read the key.
                _question = value;
            }
        }

        bool _secured;

        [Export("secured")]
        public bool Secured
        {
            get
            {
                return _secured;
            }
            set
            {
                this.WillChangeValue("secured");
                _secured = value;
                this.DidChangeValue("secured");
            }
        }
    }
}
