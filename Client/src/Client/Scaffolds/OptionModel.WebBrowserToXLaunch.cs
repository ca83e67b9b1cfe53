/*
 * Exposes five settings of the object held in c243c40e8506061110f9ed0179cedfe3e as properties on
 * OptionModel that Objective-C code can reach under the names given in each Export attribute. Each
 * getter reads through to that object, returning false or null when no object is held. The four
 * string getters also turn a null stored path into an empty string. Each setter writes only when
 * the new value differs, places the write between WillChangeValue and DidChangeValue, then calls
 * OnPropertyChanged, so key-value observers and OnPropertyChanged each hear of a change once.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// @bindable
    /// </summary>
    public partial class OptionModel : NSObject
    {
        /// <summary>
        /// @property WebBrowserScriptErrorsSuppressed
        /// </summary>
        [Export("webBrowserScriptErrorsSuppressed")]
        public bool WebBrowserScriptErrorsSuppressed
        {
            // Reads straight through to the held object, so no copy of the value lives in
            // OptionModel.
            get
            {
                // With no object held there is nothing to read, so the getter reports false.
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return false;
                }

                return c243c40e8506061110f9ed0179cedfe3e.WebBrowserScriptErrorsSuppressed;
            }
            set
            {
                // The check stops assigning the same value from sending change notices, and so
                // stops observers reacting when nothing changed.
                if (c243c40e8506061110f9ed0179cedfe3e.WebBrowserScriptErrorsSuppressed != value)
                {
                    // WillChangeValue must come before the assignment and DidChangeValue after it,
                    // both with the same argument, so key-value observers can see the old and the
                    // new value.
                    WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(419949));
                    c243c40e8506061110f9ed0179cedfe3e.WebBrowserScriptErrorsSuppressed = value;
                    DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(419949));
                    // Runs after DidChangeValue with a different argument, giving a second,
                    // separate change notice.
                    OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420014));
                }
            }
        }

        /// <summary>
        /// @property WindowsVirtualPCInstallationPath
        /// </summary>
        [Export("windowsVirtualPCInstallationPath")]
        public string WindowsVirtualPCInstallationPath
        {
            // Returns null only when no object is held; a held object with no path gives an empty
            // string.
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }

                // For example, a held object whose path was never set gives "" rather than null,
                // so a caller can tell "no object" apart from "no path".
                if (c243c40e8506061110f9ed0179cedfe3e.WindowsVirtualPCInstallationPath == null)
                {
                    return string.Empty;
                }

                return c243c40e8506061110f9ed0179cedfe3e.WindowsVirtualPCInstallationPath;
            }
            set
            {
                // C# compares strings by content here, so setting an equal string, or null when
                // the stored path is already null, sends no notice.
                if (c243c40e8506061110f9ed0179cedfe3e.WindowsVirtualPCInstallationPath != value)
                {
                    // The same argument is passed to WillChangeValue and DidChangeValue, so the
                    // two calls stay paired.
                    WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420079));
                    c243c40e8506061110f9ed0179cedfe3e.WindowsVirtualPCInstallationPath = value;
                    DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420079));
                    OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420144));
                }
            }
        }

        /// <summary>
        /// @property WinSCPInstallationPath
        /// </summary>
        [Export("winSCPInstallationPath")]
        public string WinSCPInstallationPath
        {
            // Follows the same rules as WindowsVirtualPCInstallationPath: null when no object is
            // held, empty string when the stored path is null.
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }

                if (c243c40e8506061110f9ed0179cedfe3e.WinSCPInstallationPath == null)
                {
                    return string.Empty;
                }

                return c243c40e8506061110f9ed0179cedfe3e.WinSCPInstallationPath;
            }
            set
            {
                // Only a real change of the stored path leads to the paired notices and
                // OnPropertyChanged below.
                if (c243c40e8506061110f9ed0179cedfe3e.WinSCPInstallationPath != value)
                {
                    WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420209));
                    c243c40e8506061110f9ed0179cedfe3e.WinSCPInstallationPath = value;
                    DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420209));
                    OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420254));
                }
            }
        }

        /// <summary>
        /// @property XenCenterInstallationPath
        /// </summary>
        [Export("xenCenterInstallationPath")]
        public string XenCenterInstallationPath
        {
            // Reads the XenCenter path by the same null rules as the other path getters.
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }

                if (c243c40e8506061110f9ed0179cedfe3e.XenCenterInstallationPath == null)
                {
                    return string.Empty;
                }

                return c243c40e8506061110f9ed0179cedfe3e.XenCenterInstallationPath;
            }
            set
            {
                // Keeps the same order as the other setters: check, WillChangeValue, assign,
                // DidChangeValue, then OnPropertyChanged.
                if (c243c40e8506061110f9ed0179cedfe3e.XenCenterInstallationPath != value)
                {
                    WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420299));
                    c243c40e8506061110f9ed0179cedfe3e.XenCenterInstallationPath = value;
                    DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420299));
                    OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420350));
                }
            }
        }

        /// <summary>
        /// @property XLaunchInstallationPath
        /// </summary>
        [Export("xLaunchInstallationPath")]
        public string XLaunchInstallationPath
        {
            // Reads the XLaunch path with the same null rules, giving null, an empty string or the
            // stored value.
            get
            {
                if (c243c40e8506061110f9ed0179cedfe3e == null)
                {
                    return null;
                }

                if (c243c40e8506061110f9ed0179cedfe3e.XLaunchInstallationPath == null)
                {
                    return string.Empty;
                }

                return c243c40e8506061110f9ed0179cedfe3e.XLaunchInstallationPath;
            }
            set
            {
                // As in every setter here, an unchanged value leaves the stored path alone and
                // sends no notice.
                if (c243c40e8506061110f9ed0179cedfe3e.XLaunchInstallationPath != value)
                {
                    WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420401));
                    c243c40e8506061110f9ed0179cedfe3e.XLaunchInstallationPath = value;
                    DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420401));
                    OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(420448));
                }
            }
        }
    }
}
