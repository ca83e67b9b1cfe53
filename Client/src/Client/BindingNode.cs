using Foundation;

namespace Client
{
    /// <summary>
    /// A row of an array controller: the text it shows, the object it stands for and the index of its
    /// image in the view model's image list, under the key-value coding names the bindings use.
    /// </summary>
    [Register("BindingNode")]
    public class BindingNode : NSObject, IImageNode
    {
        private NSObject _contentObject;
        private int _imageIndex = -1;
        private string _text;

        public BindingNode()
        {
        }

        public BindingNode(string text)
        {
            _text = text;
        }

        public BindingNode(NSObject contentObject)
        {
            _contentObject = contentObject;
        }

        [Export("contentObject")]
        public NSObject ContentObject
        {
            get => _contentObject;
            set
            {
                WillChangeValue("contentObject");
                _contentObject = value;
                DidChangeValue("contentObject");
            }
        }

        [Export("imageIndex")]
        public int ImageIndex
        {
            get => _imageIndex;
            set
            {
                WillChangeValue("imageIndex");
                _imageIndex = value;
                DidChangeValue("imageIndex");
            }
        }

        [Export("text")]
        public string Text
        {
            get => _text;
            set
            {
                WillChangeValue("text");
                _text = value;
                DidChangeValue("text");
            }
        }

        /// <summary>
        /// The content as T, or null when there is none or it is of another type.
        /// </summary>
        public T GetContentObject<T>() where T : class
        {
            return _contentObject as T;
        }
    }
}
