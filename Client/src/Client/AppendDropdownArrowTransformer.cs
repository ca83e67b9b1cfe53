/*
 * Value transformer, registered with the Objective-C runtime under its class name, that appends "
 * ▾" to string values. Null, non-string values and strings already ending in " ▾" pass through
 * unchanged, so repeated transforms add only one arrow.
 */
using System;
using Foundation;

namespace Client
{
    [Register("AppendDropdownArrowTransformer")]
    public class AppendDropdownArrowTransformer : NSValueTransformer
    {
        public override NSObject TransformedValue(NSObject value)
        {
            if (value == null || !(value is NSString))
            {
                return value;
            }

            var originalString = value.ToString();

            if (originalString.EndsWith(" ▾", StringComparison.Ordinal))
            {
                return value;
            }

            return new NSString(originalString + " ▾");
        }
    }
}
