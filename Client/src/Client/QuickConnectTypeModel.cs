using Foundation;
using AppKit;

namespace Client
{
    /// <summary>
    /// Bindable row for the quick-connect type picker. Every property starts null, and each setter
    /// raises change notifications so bound views update.
    /// </summary>
    public class QuickConnectTypeModel : NSObject
    {
        private NSImage _image;
        private string _name;
        private string _typeId;

        /// <summary>
        /// Parameterless, so an instance is created empty and filled in through the setters.
        /// </summary>
        public QuickConnectTypeModel()
        {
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

        [Export("name")]
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                WillChangeValue("Name");
                _name = value;
                DidChangeValue("Name");
            }
        }

        [Export("typeId")]
        public string TypeId
        {
            get
            {
                return _typeId;
            }

            set
            {
                WillChangeValue("TypeId");
                _typeId = value;
                DidChangeValue("TypeId");
            }
        }
    }
}
