/*
 * Turns any value into a boolean NSNumber: true only for a string with at least one non-whitespace
 * character.
 */
using Foundation;

namespace Client
{
    [Register("IsNotNullNorEmptyNorWhitespacesTransformer")]
    public class IsNotNullNorEmptyNorWhitespacesTransformer : NSValueTransformer
    {
        public IsNotNullNorEmptyNorWhitespacesTransformer()
        {
        }

        public override NSObject TransformedValue(NSObject value)
        {
            var valueNSString = value as NSString;

            // Anything that is not an NSString maps to false, including null.
            if (valueNSString == null)
            {
                return (NSObject)new NSNumber(false);
            }

            var str = valueNSString.ToString();

            // Trimming makes whitespace-only text such as "  " empty, so it also yields false.
            if (str != null)
            {
                str = str.Trim();
            }

            return (NSObject)new NSNumber(!string.IsNullOrEmpty(str));
        }
    }
}
