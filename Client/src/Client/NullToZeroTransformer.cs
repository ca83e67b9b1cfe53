using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Shows a missing number as 0, and stores an emptied field as 0.
    /// </summary>
    public class NullToZeroTransformer : NSValueTransformer
    {
        public override NSObject TransformedValue(NSObject value)
        {
            return value ?? NSNumber.FromInt32(0);
        }

        public override NSObject ReverseTransformedValue(NSObject value)
        {
            return value == null || (value is NSString text && string.IsNullOrWhiteSpace(text.ToString())) ? NSNumber.FromInt32(0) : value;
        }
    }
}
