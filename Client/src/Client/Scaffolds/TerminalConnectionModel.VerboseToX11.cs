/*
 * Exposes four settings of the wrapped cd086811d5d8f7c62d7377123c5ff2e40 object to Objective-C
 * key-value coding under the exported keys. Each getter reads through to that object. Each setter
 * writes through only when the value differs, wraps the write in WillChangeValue and
 * DidChangeValue for Cocoa observers, then raises OnPropertyChanged for TerminalConnection.
 */
namespace Client.Scaffolds
{
    using Foundation;
    using CoreGraphics;
    using Daldevel.RemoteDesktopManager.Business;

    // ReSharper disable once InconsistentNaming
    public partial class TerminalConnectionModel : NSObject
    {
        [Export(@"verboseLevel")]
        public int VerboseLevel
        {
            get
            {
                // With no wrapped object the level reads as 0 instead of throwing.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return 0;

                return cd086811d5d8f7c62d7377123c5ff2e40.VerboseLevel;
            }
            set
            {
                // Equal values skip the block, so assigning the current level raises no
                // notifications.
                if(cd086811d5d8f7c62d7377123c5ff2e40.VerboseLevel != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it,
                    // since observers take the old value from the first call and the new value
                    // from the second.
                    WillChangeValue(@"verboseLevel");
                    cd086811d5d8f7c62d7377123c5ff2e40.VerboseLevel = value;
                    DidChangeValue(@"verboseLevel");
                    OnPropertyChanged(@"TerminalConnection");//show the session has changed
                }
            }
        }

        [Export(@"verboseSFTP")]
        public int VerboseSFTP
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return 0;

                return cd086811d5d8f7c62d7377123c5ff2e40.VerboseSFTP;
            }
            set
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40.VerboseSFTP != value)
                {
                    WillChangeValue(@"verboseSFTP");
                    cd086811d5d8f7c62d7377123c5ff2e40.VerboseSFTP = value;
                    DidChangeValue(@"verboseSFTP");
                    OnPropertyChanged(@"TerminalConnection");//show the session has changed
                }
            }
        }



        [Export("x11AuthorityFilePath")]
        public string X11AuthorityFilePath
        {
            get
            {
                // Two fallbacks apply: no wrapped object gives null, while a wrapped object with
                // no stored path gives an empty string.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;

                return cd086811d5d8f7c62d7377123c5ff2e40.X11AuthorityFilePath ?? string.Empty;
            }
            set
            {
                // The comparison uses the stored value, not the getter's result. If the stored
                // path is null, assigning an empty string counts as a change and fires all three
                // notifications, although the getter reads an empty string both before and after.
                if (cd086811d5d8f7c62d7377123c5ff2e40.X11AuthorityFilePath != value)
                {
                    WillChangeValue(@"x11AuthorityFilePath");
                    cd086811d5d8f7c62d7377123c5ff2e40.X11AuthorityFilePath = value;
                    DidChangeValue(@"x11AuthorityFilePath");
                    OnPropertyChanged(@"TerminalConnection");//show the session has changed
                }
            }
        }

        [Export(@"x11DisplayLocation")]
        public string X11DisplayLocation
        {
            get
            {
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;

                return cd086811d5d8f7c62d7377123c5ff2e40.X11DisplayLocation ?? string.Empty;
            }
            set
            {
                // This is the same check as the path setter, so replacing a null stored location
                // with an empty string also notifies.
                if (cd086811d5d8f7c62d7377123c5ff2e40.X11DisplayLocation != value)
                {
                    WillChangeValue(@"x11DisplayLocation");
                    cd086811d5d8f7c62d7377123c5ff2e40.X11DisplayLocation = value;
                    DidChangeValue(@"x11DisplayLocation");
                    OnPropertyChanged(@"TerminalConnection");//show the session has changed
                }
            }
        }

    }
}
