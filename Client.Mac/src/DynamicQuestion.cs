/*
 * Holds one question and its answer for Cocoa bindings. Answer and Secured raise key-value change
 * notifications around each assignment; Question does not, so bound views are not told of later
 * Question changes.
 */
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DynamicQuestion")]
    public class DynamicQuestion : NSObject
    {
        private bool secured;

        private string question;

        /// <summary>
        /// Starts as an empty string rather than null, so a bound field begins with empty text.
        /// </summary>
        private string answer = string.Empty;



        #region Bindings

        [Export("answer")]
        public string Answer
        {
            get { return answer; }
            set
            {
                WillChangeValue(StringHelper.ObjcSelector("answer"));
                answer = value;
                DidChangeValue(StringHelper.ObjcSelector("answer"));
            }
        }

        [Export("question")]
        public string Question
        {
            get { return question; }
            set
            {
                question = value;

            }
        }


        [Export("secured")]
        public bool Secured
        {
            get { return secured; }
            set
            {
                WillChangeValue(StringHelper.ObjcSelector("secured"));
                secured = value;
                DidChangeValue(StringHelper.ObjcSelector("secured"));
            }
        }

        #endregion
    }
}
