using Client;
using Foundation;

namespace SessionLogs
{
    /// <summary>
    /// The AppKit binding options, value transformer names and KVO change keys the session controllers bind and read,
    /// under the names they use; the values are AppKit's, most of them held by <see cref="AppkitConstants"/>.
    /// </summary>
    public static class ChangeKeys
    {
        public static readonly NSString NewKey = AppkitConstants.NSKeyValueChangeNewKey;
        public static readonly NSString ContinuouslyUpdatesValue = AppkitConstants.NSContinuouslyUpdatesValueBindingOption;
        public static readonly NSString ContinuouslyUpdatesValueOption = AppkitConstants.NSContinuouslyUpdatesValueBindingOption;
        public static readonly NSString ValueTransformerKey = AppkitConstants.NSValueTransformerBindingOption;
        public static readonly NSString ValueTransformerNameKey = AppkitConstants.NSValueTransformerNameBindingOption;
        public static readonly NSString ValueTransformerNameOption = AppkitConstants.NSValueTransformerNameBindingOption;
        public static readonly NSString NegateBooleanTransformer = AppkitConstants.NSNegateBooleanTransformerName;
        public static readonly NSString NegateBooleanTransformerName = AppkitConstants.NSNegateBooleanTransformerName;
        public static readonly NSString NullPlaceholderOption = AppkitConstants.NSNullPlaceholderBindingOption;
        public static readonly NSString ValidatesImmediately = new NSString("NSValidatesImmediately");
        public static readonly NSString ConditionallySetsEnabledKey = new NSString("NSConditionallySetsEnabled");
        public static readonly NSNumber TrueValue = NSNumber.FromBoolean(true);
        public static readonly NSString EmptyPlaceholder = new NSString(string.Empty);
    }
}
