using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Turns a string into whether it holds any text (to enable or show a control once a field is filled in).
    /// </summary>
    public class StringNotNullOrEmptyValueTransformer : NSValueTransformer
    {
        public override NSObject TransformedValue(NSObject value)
        {
            return NSNumber.FromBoolean(!string.IsNullOrEmpty(value?.ToString()));
        }
    }
}
