using Foundation;

namespace Client 
{
    /// <summary>
    /// Bindable row for an enum value. Value and Text are taken at construction, so later changes
    /// to BaseModel are not reflected.
    /// </summary>
    public class CustomEnumValueModel : NSObject 
    {
        private int _value;
        private string _text;
        private Scaffolds.EnumValueModel _baseModel;

        public CustomEnumValueModel(Scaffolds.EnumValueModel model)
        {
            BaseModel = model;
            _value = model.Value;
            _text = model.Text;
        }

        public Scaffolds.EnumValueModel BaseModel
        {
            get
            {
                return _baseModel;
            }

            private set
            {
                _baseModel = value;
            }
        }

        /// <summary>
        /// Read-only, so the value that identifies the row stays as it was constructed.
        /// </summary>
        [Export("value")]
        public int Value
        {
            get
            {
                return _value;
            }
        }

        [Export("text")]
        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                WillChangeValue("text");
                _text = value;
                DidChangeValue("text");
            }
        }
    }
}
