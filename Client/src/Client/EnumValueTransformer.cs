/*
 * Maps an integer-valued object to a boolean that tells whether its text parses to the given
 * constant; the reverse direction always yields the constant.
 */
using AppKit;
using Foundation;
using System;
namespace Client
{
    public class EnumValueTransformer : NSValueTransformer
    {
        private int _constant;
        public EnumValueTransformer(int constant)
        {
            _constant = constant;
        }
        public override NSObject TransformedValue(NSObject value)
        {
            return new NSNumber(Convert.ToInt32(value.ToString()) == _constant);
        }
        public override NSObject ReverseTransformedValue(NSObject value)
        {
            return new NSNumber(_constant);
        }
    }
}
