using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Turns a value into whether it holds no text (null or empty); the opposite of
    /// StringNotNullOrEmptyValueTransformer.
    /// </summary>
    public class StringNullOrEmptyValueTransformer : NSValueTransformer
    {
        public override NSObject TransformedValue(NSObject value)
        {
            return NSNumber.FromBoolean(string.IsNullOrEmpty(value?.ToString()));
        }
    }
}
