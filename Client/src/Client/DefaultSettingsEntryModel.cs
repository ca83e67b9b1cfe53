using Daldevel.RemoteDesktopManager;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Client 
{
    /// <summary>
    /// Row model for per-connection-type default settings. The exported keys feed Cocoa bindings,
    /// and the setters notify observers so bound cells refresh.
    /// </summary>
    public class DefaultSettingsEntryModel : NSObject
    {
        private NSImage _image;
        private IConnectionTypeDescriptor _descriptor;
        /// <summary>
        /// Starts empty, not null, until a caller sets it.
        /// </summary>
        private string _hasDefaultString = string.Empty;

        public DefaultSettingsEntryModel(IConnectionTypeDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        [Export("hasDefaultString")]
        public string HasDefaultString
        {
            get
            {
                return _hasDefaultString;
            }

            set
            {
                WillChangeValue("HasDefaultString");
                _hasDefaultString = value;
                DidChangeValue("HasDefaultString");
            }
        }

        [Export("image")]
        public NSImage Image
        {
            get
            {
                return _image;
            }

            set
            {
                WillChangeValue("Image");
                _image = value;
                DidChangeValue("Image");
            }
        }

        /// <summary>
        /// Read-only and tied to the descriptor; empty when no descriptor was given.
        /// </summary>
        [Export("text")]
        public string Text
        {
            get
            {
                if (Descriptor == null)
                {
                    return string.Empty;
                }
                return Descriptor.Name;
            }
        }

        /// <summary>
        /// Unlike Text, this reads the descriptor directly and expects one to be set.
        /// </summary>
        public string TypeID
        {
            get
            {
                return Descriptor.TypeID;
            }
        }

        private IConnectionTypeDescriptor Descriptor
        {
            get
            {
                return _descriptor;
            }

            set
            {
                _descriptor = value;
            }
        }
    }
}
